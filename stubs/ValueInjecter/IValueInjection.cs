// Stand-in for Omu.ValueInjecter (ValueInjecter 3.x), which no registry serves.

namespace Omu.ValueInjecter.Injections
{
    /// <summary>
    /// Maps values from a source object onto a target object.
    /// </summary>
    public interface IValueInjection
    {
        /// <summary>
        /// Injects the values of <paramref name="source"/> into <paramref name="target"/> and returns the target.
        /// </summary>
        object Map(object source, object target);
    }
}
