using System;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;
using NetOffice;
using NetOffice.WordApi.Enums;

namespace JalneTro.Core.Helper
{
    /// <summary>
    /// Identity and liveness of the Office objects behind NetOffice wrappers, and calls of Office
    /// members that the wrappers do not pass on as Office expects them.
    /// </summary>
    public static class ComObjectHelper
    {
        /// <summary>
        /// The IUnknown pointer of the Office object (of the wrapped one for a NetOffice wrapper):
        /// the same object gives the same pointer through every wrapper. The reference taken to
        /// read it is released again.
        /// </summary>
        public static IntPtr GetComObjectPointer(this object comObject)
        {
            if (comObject is COMObject wrapper)
                comObject = wrapper.UnderlyingObject;

            var pointer = Marshal.GetIUnknownForObject(comObject);
            Marshal.Release(pointer);
            return pointer;
        }

        /// <summary>
        /// Whether both wrap the same Office object.
        /// </summary>
        public static bool AreEqual(COMObject first, COMObject second)
        {
            return ReferenceEquals(first, second) || (first != null && first.EqualsOnServer(second));
        }

        /// <summary>
        /// A Windows LCID as Word's language id (Word numbers its languages by LCID).
        /// </summary>
        public static WdLanguageID ConvertLcids(int lcid)
        {
            return (WdLanguageID)lcid;
        }

        /// <summary>
        /// False when the Office object behind the wrapper is gone (released or disconnected).
        /// </summary>
        public static bool IsAlive(this COMObject comObject)
        {
            if (comObject == null)
                return false;

            try
            {
                GetComObjectPointer(comObject);
                return true;
            }
            catch (Exception e) when (e is InvalidComObjectException || e is COMException)
            {
                return false;
            }
        }

        /// <summary>
        /// Calls a member of the Office object late bound, as VBA would.
        /// </summary>
        internal static object InvokeMember(this COMObject target, string name, BindingFlags flags, params object[] args)
        {
            var comObject = target.UnderlyingObject;
            return comObject.GetType().InvokeMember(name, flags, null, comObject, args, CultureInfo.InvariantCulture);
        }
    }
}
