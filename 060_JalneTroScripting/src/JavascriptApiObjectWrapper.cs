/*
 * Exposes a .NET object to Jint scripts as something that can both be called and have its
 * properties accessed. Property reads, writes, deletes and enumeration all pass through to a Jint
 * ObjectWrapper around the target. Calling the object itself invokes the public method marked with
 * DefaultJavascriptMethodAttribute, so a script can write source("key") instead of
 * source.getValue("key"). When no method name is given, the default name is found by reflection,
 * and its function is looked up once in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Jint;
using Jint.Native;
using Jint.Native.Function;
using Jint.Native.Object;
using Jint.Runtime.Descriptors;
using Jint.Runtime.Interop;

namespace JalneTro.Scripting
{
    public sealed class JavascriptApiObjectWrapper : FunctionInstance, IObjectWrapper
    {
        private readonly ObjectWrapper _wrapper;
        private readonly FunctionInstance _defaultFunction;

        public JavascriptApiObjectWrapper(Engine engine, object target, string method) : base(engine, null, null, false)
        {
            Target = target;
            this._wrapper = new ObjectWrapper(engine, Target);
            if (method != null)
            {
                // The function is fetched from the wrapper rather than the target, so later calls
                // go through the same interop binding as ordinary property access.
                _defaultFunction = _wrapper.Get(method).As<FunctionInstance>();
            }
        }

        public JavascriptApiObjectWrapper(Engine engine, object target) : this(engine, target,
            GetDefaultMethod(target.GetType()))
        {
        }

        private static string GetDefaultMethod(Type type)
        {
            // Picks the first public instance method carrying the attribute, including attribute
            // declarations inherited from base methods. It yields null when none carries it, which
            // leaves the wrapper callable but returning undefined.
            return type.GetMethods(BindingFlags.Public|BindingFlags.Instance).FirstOrDefault(m => m.GetCustomAttributes(typeof(DefaultJavascriptMethodAttribute), true).Any())?.Name;

        }

        public override JsValue Call(JsValue thisObject, JsValue[] arguments)
        {
            if (_defaultFunction == null)
            {
                return JsValue.Undefined;
            }

            // The script's this value is ignored: the method always runs with the wrapper as this,
            // so only the arguments affect the result.
            return _defaultFunction.Call(_wrapper, arguments);
        }

        public override string Class => _wrapper.Class;

        public object Target { get; set; }

        #region Pass through

        public override bool DefineOwnProperty(string propertyName, PropertyDescriptor desc, bool throwOnError)
        {
            return _wrapper.DefineOwnProperty(propertyName, desc, throwOnError);
        }

        public override bool Delete(string propertyName, bool throwOnError)
        {
            return _wrapper.Delete(propertyName, throwOnError);
        }

        public override bool Equals(object obj)
        {
            return _wrapper.Equals(obj);
        }

        public override JsValue Get(string propertyName)
        {
            return _wrapper.Get(propertyName);
        }

        public override int GetHashCode()
        {
            return _wrapper.GetHashCode();
        }

        public override IEnumerable<KeyValuePair<string, PropertyDescriptor>> GetOwnProperties()
        {
            return _wrapper.GetOwnProperties();
        }

        public override PropertyDescriptor GetOwnProperty(string propertyName)
        {
            return _wrapper.GetOwnProperty(propertyName);
        }

        public override bool HasOwnProperty(string p)
        {
            return _wrapper.HasOwnProperty(p);
        }

        public override void Put(string propertyName, JsValue value, bool throwOnError)
        {
            _wrapper.Put(propertyName, value, throwOnError);
        }

        public override void RemoveOwnProperty(string p)
        {
            _wrapper.RemoveOwnProperty(p);
        }
        #endregion
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public class DefaultJavascriptMethodAttribute : Attribute
    {
    }
}
