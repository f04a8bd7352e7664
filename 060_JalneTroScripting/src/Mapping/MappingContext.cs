/*
 * Read-only bundle of everything one Mapper run passes down its recursive calls: the source, the
 * target and its apply callback, the API object, the run's TargetDictionary, and whether a missing
 * source key throws.
 */
using JalneTro.Scripting.Mapping.Sources;
using JalneTro.Scripting.Mapping.Targets;

namespace JalneTro.Scripting.Mapping
{
    public class MappingContext<T>
    {
        public MappingContext(IMappingSource source, T target, System.Action<string, object, T> apply, IApiObject ooApiObject, TargetDictionary targetDictionary, bool throwOnNotFound)
        {
            this.Source = source;
            Target = target;
            Apply = apply;
            OoApiObject = ooApiObject;
            TargetDictionary = targetDictionary;
            ThrowOnNotFound = throwOnNotFound;
        }

        public IMappingSource Source { get; }
        public T Target { get; }
        public System.Action<string, object, T> Apply { get; }
        public IApiObject OoApiObject { get; }
        public TargetDictionary TargetDictionary { get; }
        public bool ThrowOnNotFound { get; }
    }
}
