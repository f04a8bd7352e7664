using System.Collections.Generic;
using System.Linq;
using JalneTro.Shared.Resources;
using Omu.ValueInjecter;
using Omu.ValueInjecter.Injections;

namespace JalneTro.Shared.Helper
{
    /// <summary>
    /// Instance wrapper over the static methods so it can be injected as IObjectMapper. All mapping
    /// goes through ValueInjecter's InjectFrom, which by default copies properties with the same
    /// name and type.
    /// </summary>
    public class ObjectMapper : IObjectMapper
    {
        /// <inheritdoc />
        public T Map<T>(object source) where T : class, new()
        {
            return MapFrom<T>(source);
        }

        /// <summary>
        /// Maps instance to new instance of type
        /// </summary>
        /// <typeparam name="T">Reference type to map to</typeparam>
        /// <param name="source">Source instance</param>
        /// <returns>New instance of type with mapped values by name as per source</returns>
        public static T MapFrom<T>(object source) where T : class, new()
        {
            var target = new T();
            // InjectFrom returns the target as object, hence the cast. The target is always a new
            // T, so the result is never null.
            return target.InjectFrom(source) as T;
        }

        /// <summary>
        /// Maps instance to new instance of type
        /// </summary>
        /// <typeparam name="T">Reference type to map to</typeparam>
        /// <param name="source">Source instance</param>
        /// <returns>New instance of type with mapped values by name as per source</returns>
        public static T MapFrom<T>(T source) where T : class, new()
        {
            var target = new T();
            // Chosen over the object overload when the argument's static type is T. It is a
            // shallow copy: reference-typed properties are shared with the source.
            return target.InjectFrom(source) as T; // Map T to T (e.g. for cloning)
        }

        /// <inheritdoc />
        public IEnumerable<T> MapMany<T>(IEnumerable<object> source) where T : class, new()
        {
            return MapManyFrom<T>(source);
        }

        /// <summary>
        /// Maps instance to new instances of type
        /// </summary>
        /// <typeparam name="T">Reference type to map to</typeparam>
        /// <param name="source">Source instance</param>
        /// <returns>New instances of type with mapped values by name as per source</returns>
        public static IEnumerable<T> MapManyFrom<T>(IEnumerable<object> source) where T : class, new()
        {
            // Deferred: each enumeration creates new instances again, so two passes give different
            // objects. A null source throws ArgumentNullException at once.
            return source.Select(x => new T().InjectFrom(x) as T);
        }

        /// <summary>
        /// Maps instance to new instances of type
        /// </summary>
        /// <typeparam name="T">Reference type to map to</typeparam>
        /// <param name="source">Source instance</param>
        /// <returns>New instances of type with mapped values by name as per source</returns>
        public static IEnumerable<T> MapManyFrom<T>(IEnumerable<T> source) where T : class, new()
        {
            // Same deferred behaviour, mapping T to new T items (shallow copies).
            return source.Select(x => new T().InjectFrom(x) as T);
        }

        /// <inheritdoc />
        public T MapWith<T>(object source, IValueInjection valueInjection) where T : class, new()
        {
            return MapWithValueInjectionFrom<T>(source, valueInjection);
        }

        /// <summary>
        /// Maps instance to new instance of type, using the provided property-mapping connector
        /// </summary>
        /// <typeparam name="T">Reference type to map to</typeparam>
        /// <param name="source">Source property</param>
        /// <param name="valueInjection">Property-mapping connector to be used for mapping</param>
        /// <returns>New instance of type with mapped values by name as per source</returns>
        public static T MapWithValueInjectionFrom<T>(object source, IValueInjection valueInjection) where T : class, new()
        {
            var target = new T();
            // The caller's valueInjection instance is used as given.
            return target.InjectFrom(valueInjection, source) as T;
        }

        /// <inheritdoc />
        public T MapWith<T, TM>(object source) where T : class, new() where TM : IValueInjection, new()
        {
            return MapWithValueInjectionFrom<T, TM>(source);
        }

        /// <summary>
        /// Maps instance to new instance of type, using the provided property-mapping connector
        /// </summary>
        /// <typeparam name="T">Reference type to map to</typeparam>
        /// <typeparam name="TM">Type of property-mapping connector to be used</typeparam>
        /// <param name="source">Source property</param>
        /// <returns>New instance of type with mapped values by name as per source</returns>
        public static T MapWithValueInjectionFrom<T, TM>(object source) where T : class, new() where TM : IValueInjection, new()
        {
            var target = new T();
            // InjectFrom<TM> creates a new TM for this call.
            return target.InjectFrom<TM>(source) as T;
        }

        /// <inheritdoc />
        public IEnumerable<T> MapManyWith<T, TM>(IEnumerable<object> source) where T : class, new() where TM : IValueInjection, new()
        {
            return MapManyWithValueInjectionFrom<T, TM>(source);
        }

        /// <summary>
        /// Maps instance to new instances of type, using the provided property-mapping connector
        /// </summary>
        /// <typeparam name="T">Reference type to map to</typeparam>
        /// <typeparam name="TM">Type of property-mapping connector to be used</typeparam>
        /// <param name="source">Source instance</param>
        /// <returns>New instances of type with mapped values by name as per source</returns>
        public static IEnumerable<T> MapManyWithValueInjectionFrom<T, TM>(IEnumerable<object> source) where T : class, new() where TM : IValueInjection, new()
        {
            return source.Select(x => new T().InjectFrom<TM>(x) as T);
        }

        /// <inheritdoc />
        public IEnumerable<T> MapManyWith<T>(IEnumerable<object> source, IValueInjection valueInjection) where T : class, new()
        {
            return MapManyWithValueInjectionFrom<T>(source, valueInjection);
        }

        /// <summary>
        /// Maps instance to new instances of type, using the provided property-mapping connector
        /// </summary>
        /// <typeparam name="T">Reference type to map to</typeparam>
        /// <param name="source">Source instance</param>
        /// <param name="valueInjection">Property-mapping connector to be used for mapping</param>
        /// <returns>New instances of type with mapped values by name as per source</returns>
        public static IEnumerable<T> MapManyWithValueInjectionFrom<T>(IEnumerable<object> source, IValueInjection valueInjection) where T : class, new()
        {
            // One valueInjection instance serves every item, so any state it keeps carries over
            // between items.
            return source.Select(x => new T().InjectFrom(valueInjection, x) as T);
        }

        /// <summary>
        /// Makes new instance of the mapper
        /// </summary>
        /// <returns>New ObjectMapper instance</returns>
        public static ObjectMapper New()
        {
            return new ObjectMapper();
        }
    }
}
