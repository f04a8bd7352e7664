/*
 * Declares managed views of COM interfaces and one structure so the runtime can marshal calls
 * between managed code and a COM host. IDTExtensibility2 carries the add-in connection lifecycle,
 * IFormRegionSite hands managed controls to a form region, and IMessageFilter with Interfaceinfo
 * covers incoming and rejected calls. The types hold no state. Each interface is bound to its COM
 * counterpart by its Guid, and the IUnknown-based ones are called through slots in declaration
 * order.
 */
namespace JalneTro.AddIn.Shared
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.ConstrainedExecution;
    using System.Runtime.InteropServices;
    using System.Runtime.Versioning;
    using Microsoft.Win32.SafeHandles;
    using NetOffice.OutlookApi.Enums;

    [ComImport]
    [Guid("B65AD801-ABAF-11D0-BB8B-00A0C90F2744")] // IDTExtensibility2
    [ComVisible(true)]
    [TypeLibType((short)4160)]
    public interface IDTExtensibility2
    {
        /// <summary>
        /// The application and add-in instance arrive as IDispatch pointers, and custom is passed
        /// by reference as a SAFEARRAY of VARIANT, the same shape every method here uses for that
        /// parameter.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        void OnConnection(
            [In]
            [MarshalAs(UnmanagedType.IDispatch)]
            object application,
            [In] ext_ConnectMode connectMode,
            [In]
            [MarshalAs(UnmanagedType.IDispatch)]
            object addInInst,
            [In]
            [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_VARIANT)]
            ref Array custom);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2)]
        void OnDisconnection(
            [In] ext_DisconnectMode removeMode,
            [In]
            [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_VARIANT)]
            ref Array custom);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        void OnAddInsUpdate([In]
            [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_VARIANT)]
            ref Array custom);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        void OnStartupComplete([In]
            [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_VARIANT)]
            ref Array custom);

        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(5)]
        void OnBeginShutdown([In]
            [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_VARIANT)]
            ref Array custom);
    }

    /// <summary>
    /// IUnknown-only interface: calls bind by vtable position, so reordering or inserting members
    /// shifts every later slot. A failing HRESULT from GetMasterOFS surfaces as an exception, and
    /// its byte[] result is the native out value.
    /// </summary>
    [ComImport]
    [Guid("4F4E1B59-9872-48C1-967C-B9BFE8E3D3DB")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IFormRegionSite
    {
        byte[] GetMasterOFS();

        void SetRegionManagedControl(
            [In]
            [MarshalAs(UnmanagedType.IUnknown)]
            object userControl,
            [In]
            [MarshalAs(UnmanagedType.IUnknown)]
            object userForm);
    }

    [ComImport]
    [ComConversionLoss]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("00000016-0000-0000-C000-000000000046")]
    public interface IMessageFilter
    {
        /// <summary>
        /// PreserveSig keeps the int HRESULT as the managed return value instead of turning
        /// failures into exceptions, so an implementer chooses the returned code directly.
        /// </summary>
        [PreserveSig]
        [MethodImpl(MethodImplOptions.InternalCall)]
        int HandleInComingCall(
            [In] uint dwCallType,
            [In] IntPtr htaskCaller,
            [In] uint dwTickCount,
            [In]
            [MarshalAs(UnmanagedType.LPArray)]
            Interfaceinfo[] lpInterfaceInfo);

        [PreserveSig]
        [MethodImpl(MethodImplOptions.InternalCall)]
        int RetryRejectedCall([In] IntPtr htaskCallee, [In] uint dwTickCount, [In] uint dwRejectType);

        [PreserveSig]
        [MethodImpl(MethodImplOptions.InternalCall)]
        int MessagePending([In] IntPtr htaskCallee, [In] uint dwTickCount, [In] uint dwPendingType);
    }

    /// <summary>
    /// Sequential layout with 4-byte packing fixes field order and offsets; reordering fields or
    /// changing their types would misread the native array handed to HandleInComingCall.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct Interfaceinfo
    {
        [MarshalAs(UnmanagedType.IUnknown)]
        public object punk;

        public Guid iid;

        public ushort wMethod;
    }
}
