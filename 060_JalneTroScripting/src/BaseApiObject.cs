/*
 * Default API object for scripts: once SetUpSource binds a mapping source, calling it as a
 * function runs getValue, which looks names up in that source and returns JavaScript undefined
 * when no source is set or the key is missing.
 */
using JalneTro.Scripting.Mapping.Sources;

namespace JalneTro.Scripting
{
    public class BaseApiObject : IApiObject
    {
        protected IMappingSource Source;
        
        public void SetUpSource(IMappingSource source)
        {
            Source = source;
        }

        [DefaultJavascriptMethod]
        public object getValue(string name)
        {
            if (Source != null && Source.TryGetValue(name, out var value))
            {
                return value;
            }

            return Jint.Native.Undefined.Instance;
        }
    }
}
