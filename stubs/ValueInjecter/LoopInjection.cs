// Stand-in for Omu.ValueInjecter (ValueInjecter 3.x), which no registry serves.

using System.Linq;
using System.Reflection;

namespace Omu.ValueInjecter.Injections
{
    /// <summary>
    /// The default injection: copies each readable public property of the source to the writable public
    /// property of the target that has the same name and the same type. Values are copied as they are
    /// (a shallow copy).
    /// </summary>
    internal class LoopInjection : IValueInjection
    {
        public object Map(object source, object target)
        {
            var targetProperties = target.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);

            foreach (var sourceProperty in source.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (sourceProperty.GetGetMethod() == null || sourceProperty.GetIndexParameters().Length != 0)
                {
                    continue;
                }

                var targetProperty = targetProperties.FirstOrDefault(p => p.Name == sourceProperty.Name
                    && p.PropertyType == sourceProperty.PropertyType
                    && p.GetSetMethod() != null
                    && p.GetIndexParameters().Length == 0);

                if (targetProperty != null)
                {
                    targetProperty.SetValue(target, sourceProperty.GetValue(source, null), null);
                }
            }

            return target;
        }
    }
}
