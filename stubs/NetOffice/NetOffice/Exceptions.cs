// Stand-in for NetOffice.dll (NetOffice core): the namespace NetOffice.Exceptions (imported by the Word add-in).
using System.Runtime.InteropServices;

namespace NetOffice.Exceptions
{
    /// <summary>A failed call into Office.</summary>
    public class NetOfficeCOMException : COMException
    {
        public NetOfficeCOMException(string message) : base(message)
        {
        }
    }
}
