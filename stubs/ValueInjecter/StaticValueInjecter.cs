// Stand-in for Omu.ValueInjecter (ValueInjecter 3.x), which no registry serves.

using Omu.ValueInjecter.Injections;

namespace Omu.ValueInjecter
{
    /// <summary>
    /// Extension methods that inject values from a source object into the object they are called on.
    /// </summary>
    public static class StaticValueInjecter
    {
        /// <summary>
        /// Copies the properties of <paramref name="source"/> that the target has with the same name and type.
        /// </summary>
        /// <returns>The target.</returns>
        public static object InjectFrom(this object target, object source)
        {
            return new LoopInjection().Map(source, target);
        }

        /// <summary>
        /// Injects <paramref name="source"/> into the target with a new instance of <typeparamref name="T"/>.
        /// </summary>
        /// <returns>The target as the injection returns it.</returns>
        public static object InjectFrom<T>(this object target, object source) where T : IValueInjection, new()
        {
            return new T().Map(source, target);
        }

        /// <summary>
        /// Injects <paramref name="source"/> into the target with the given injection.
        /// </summary>
        /// <returns>The target as the injection returns it.</returns>
        public static object InjectFrom(this object target, IValueInjection injection, object source)
        {
            return injection.Map(source, target);
        }
    }
}
