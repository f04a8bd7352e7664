using System.Collections.Generic;
using Omu.ValueInjecter.Injections;

namespace JalneTro.Shared.Helper
{
    /// <summary>
    /// Object mapper interface class to map one object to another one.
    /// (wrapping ValueInjection)
    /// </summary>
    public interface IObjectMapper
    {
        /// <summary>
        /// Mapps a specified instance to a specified target destination.
        /// </summary>
        /// <typeparam name="T">Target destination.</typeparam>
        /// <param name="source">Source object instance.</param>
        /// <returns>An instance of target destination.</returns>
        T Map<T>(object source) where T : class, new();

        /// <summary>
        /// Mapps a specified instance to a specified target destination with a specific injection.
        /// </summary>
        /// <typeparam name="T">Target Destination.</typeparam>
        /// <typeparam name="M">Inject type.</typeparam>
        /// <param name="source">Source object instance.</param>
        /// <returns>An instance of target destination.</returns>
        T MapWith<T, M>(object source) where T : class, new() where M : IValueInjection, new();

        /// <summary>
        /// Mapps a specified instance to a specified target destination with a specific injection.
        /// </summary>
        /// <typeparam name="T">Target destination.</typeparam>
        /// <param name="source">Source object instance.</param>
        /// <param name="valueInjection">Value injection.</param>
        /// <returns>An instance of target destination.</returns>
        T MapWith<T>(object source, IValueInjection valueInjection) where T : class, new();

        /// <summary>
        /// Mapps a specified enumerable instance to a specified target enumerable destination.
        /// </summary>
        /// <typeparam name="T">Target enumerable destination.</typeparam>
        /// <param name="source">Source enumerable object instance.</param>
        /// <returns>An enumerable instance of target destination.</returns>
        IEnumerable<T> MapMany<T>(IEnumerable<object> source) where T : class, new();

        /// <summary>
        /// Mapps a specified enumerable instance to a specified target enumerable destination with a specific injection.
        /// </summary>
        /// <typeparam name="T">Target destination.</typeparam>
        /// <typeparam name="M">Inject type.</typeparam>
        /// <param name="source">Source object instance.</param>
        /// <returns>An enumerable instance of target destination.</returns>
        IEnumerable<T> MapManyWith<T, M>(IEnumerable<object> source) where T : class, new() where M : IValueInjection, new();

        /// <summary>
        /// Mapps a specified instance to a specified target destination with a specific injection.
        /// </summary>
        /// <typeparam name="T">Target destination.</typeparam>
        /// <param name="source">Source object instance.</param>
        /// <param name="valueInjection">Value injection.</param>
        /// <returns>An enumerable instance of target destination.</returns>
        IEnumerable<T> MapManyWith<T>(IEnumerable<object> source, IValueInjection valueInjection) where T : class, new();
    }
}
