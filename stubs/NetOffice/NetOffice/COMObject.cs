// Stand-in for NetOffice.dll (NetOffice core), namespace NetOffice: the base of every wrapped
// Office object, without COM. No Office is reached; objects are plain .NET objects.
using System;
using System.Reflection;

namespace NetOffice
{
    /// <summary>Base of every stand-in Office object.</summary>
    public class COMObject : IDisposable
    {
        public COMObject()
        {
        }

        /// <summary>As NetOffice's wrapping constructor: keeps the parent and the wrapped object.</summary>
        public COMObject(COMObject parentObject, object comProxy)
        {
            ParentObject = parentObject;
            UnderlyingObject = comProxy;
        }

        public COMObject ParentObject { get; }

        private object underlyingObject;

        /// <summary>The wrapped object; a stand-in made without one is its own underlying object.</summary>
        public object UnderlyingObject
        {
            get { return underlyingObject ?? this; }
            private set { underlyingObject = value; }
        }

        /// <summary>Name of the Office program the object belongs to (set by the application stand-ins).</summary>
        public string UnderlyingComponentName { get; protected set; }

        /// <summary>True when both wrap the same object.</summary>
        public bool EqualsOnServer(COMObject obj)
        {
            return obj != null && ReferenceEquals(UnderlyingObject, obj.UnderlyingObject);
        }

        public virtual void Dispose()
        {
        }

        /// <summary>
        /// Stand-in only (not NetOffice): lets whoever drives the stand-in raise one of the object's events,
        /// e.g. <c>doc.RaiseEvent("CloseEvent")</c>. Returns the arguments, with what handlers set into ref parameters.
        /// </summary>
        public object[] RaiseEvent(string eventName, params object[] args)
        {
            for (var type = GetType(); type != null; type = type.BaseType)
            {
                var field = type.GetField(eventName, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (field != null)
                {
                    (field.GetValue(this) as Delegate)?.DynamicInvoke(args);
                    return args;
                }
            }

            throw new ArgumentException("No event " + eventName + " on " + GetType().Name, nameof(eventName));
        }
    }
}
