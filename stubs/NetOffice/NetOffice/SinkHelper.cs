// Stand-in for NetOffice.dll (NetOffice core): NetOffice.SinkHelper, the base of hand-written COM event sinks.
// No connection point exists here: the sink is bound to nothing and its handler methods are called by whoever drives it.
using System.Linq;
using System.Runtime.InteropServices.ComTypes;

namespace NetOffice
{
    public class SinkHelper
    {
        public SinkHelper(COMObject eventClass)
        {
        }

        /// <summary>Returns the first sink id; there is no connection point, so <paramref name="point"/> stays as it is.</summary>
        protected string GetConnectionPoint(COMObject comObject, ref IConnectionPoint point, params string[] sinkIds)
        {
            return sinkIds.FirstOrDefault();
        }

        /// <summary>Nothing to advise without COM.</summary>
        protected void SetupEventBinding(IConnectionPoint connectPoint)
        {
        }
    }
}
