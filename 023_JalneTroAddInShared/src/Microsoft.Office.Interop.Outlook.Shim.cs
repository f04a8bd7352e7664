/*
 * Declares Outlook object-library interfaces for managed use: Controls, a collection of form
 * controls, and FormRegionStartup, whose members supply and prepare form region content. Each
 * member's DispId must match the library so dispatch calls reach the right member. Neither
 * interface names an InterfaceType, so both default to dual, and their declaration order also
 * fixes vtable slots; members cannot be reordered or removed. Enum and FormRegion parameters reuse
 * NetOffice types. Controls extends IEnumerable and routes GetEnumerator through
 * EnumeratorToEnumVariantMarshaler, which wraps the COM enumerator returned for dispatch id -4 so
 * foreach over a Controls instance yields its COM items.
 */
namespace JalneTro.AddIn.Shared
{
#pragma warning disable 109
    using System;
    using System.CodeDom.Compiler;
    using System.Collections;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    // TlbImp Version : v16.0 otmgd.tlb - Microsoft Outlook 16.0 Object Library

    #region Interfaces
    /// <summary>
    /// Interface Controls
    /// SupportByVersion  Outlook, 9
    /// </summary>
#pragma warning disable 0419, 1574, 1587

    [ComImport]
    [DefaultMember("Item")]
    [TypeLibType(4160)]
    [Guid("04598fc7-866c-11cf-ab7c-00aa00c08fcf")]
    public interface Controls : IEnumerable
    {
        /// <summary>
        /// DISPID: 60
        /// </summary>
        [DispId(60)]
        System.Int32 Count
        {
            // Count declares only a getter, so it is read-only from managed code, and InternalCall
            // means the read has no managed body but is forwarded to the COM object. Arguments
            // such as Item's varg, Remove's varg and Add's Name and Visible are object values
            // marshaled as VARIANT, so any value convertible to a VARIANT can be passed; Name and
            // Visible default to null when omitted. Move takes Single sizes while _Move takes
            // Int32 under a different dispatch id, so the two are separate members on the COM
            // side.
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(60)]
            [TypeLibFunc(1024)]
            get;
        }

        /// <summary>
        /// SupportByVersion Outlook 9
        /// DISPID: -4
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(-4)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler")]
        new System.Collections.IEnumerator GetEnumerator();

        /// <summary>
        /// SupportByVersion Outlook 9
        /// DISPID: 0
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(0)]
        [return: MarshalAs(UnmanagedType.IDispatch)]
        System.Object Item([In, MarshalAs(UnmanagedType.Struct)] System.Object varg);

        /// <summary>
        /// SupportByVersion Outlook 9
        /// DISPID: 62
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(62)]
        void Clear();

        /// <summary>
        /// SupportByVersion Outlook 15
        /// DISPID: 1610743812
        /// Size: 8
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610743812)]
        void _Move([In] System.Int32 cx, [In] System.Int32 cy);

        /// <summary>
        /// SupportByVersion Outlook 15
        /// DISPID: 65
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(65)]
        [TypeLibFunc(64)]
        void SelectAll();

        /// <summary>
        /// SupportByVersion Outlook 15
        /// DISPID: 1610743814
        /// Size: 4
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610743814)]
        [return: MarshalAs(UnmanagedType.Interface)]
        System.Object _AddByClass([In] ref System.Int32 clsid);

        /// <summary>
        /// SupportByVersion Outlook 15
        /// DISPID: 1610743815
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610743815)]
        [TypeLibFunc(64)]
        void AlignToGrid();

        /// <summary>
        /// SupportByVersion Outlook 15
        /// DISPID: 1610743816
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610743816)]
        [TypeLibFunc(64)]
        void BringForward();

        /// <summary>
        /// SupportByVersion Outlook 15
        /// DISPID: 1610743817
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610743817)]
        [TypeLibFunc(64)]
        void BringToFront();

        /// <summary>
        /// SupportByVersion Outlook 15
        /// DISPID: 1610743818
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610743818)]
        [TypeLibFunc(64)]
        void Copy();

        /// <summary>
        /// SupportByVersion Outlook 15
        /// DISPID: 1610743819
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610743819)]
        [TypeLibFunc(64)]
        void Cut();

        /// <summary>
        /// SupportByVersion Outlook 15
        /// DISPID: 1610743820
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610743820)]
        [return: MarshalAs(UnmanagedType.IUnknown)]
        System.Object Enum();

        /// <summary>
        /// SupportByVersion Outlook 15
        /// DISPID: 1610743821
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610743821)]
        [return: MarshalAs(UnmanagedType.Interface)]
        System.Object _GetItemByIndex([In] System.Int32 lIndex);

        /// <summary>
        /// SupportByVersion Outlook 15
        /// DISPID: 1610743822
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610743822)]
        [return: MarshalAs(UnmanagedType.Interface)]
        System.Object _GetItemByName([In, MarshalAs(UnmanagedType.BStr)] System.String pstr);

        /// <summary>
        /// SupportByVersion Outlook 15
        /// DISPID: 1610743823
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610743823)]
        [return: MarshalAs(UnmanagedType.Interface)]
        System.Object _GetItemByID([In] System.Int32 ID);

        /// <summary>
        /// SupportByVersion Outlook 9
        /// DISPID: 1610743824
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610743824)]
        void SendBackward();

        /// <summary>
        /// SupportByVersion Outlook 9
        /// DISPID: 1610743825
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1610743825)]
        void SendToBack();

        /// <summary>
        /// SupportByVersion Outlook 9
        /// DISPID: 63
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(63)]
        void Move([In] System.Single cx, [In] System.Single cy);

        /// <summary>
        /// SupportByVersion Outlook 9
        /// DISPID: 66
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(66)]
        [return: MarshalAs(UnmanagedType.Interface)]
        System.Object Add([In, MarshalAs(UnmanagedType.BStr)] System.String bstrProgID, [In, MarshalAs(UnmanagedType.Struct)] System.Object Name = null, [In, MarshalAs(UnmanagedType.Struct)] System.Object Visible = null);

        /// <summary>
        /// SupportByVersion Outlook 9
        /// DISPID: 67
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(67)]
        void Remove([In, MarshalAs(UnmanagedType.Struct)] System.Object varg);
    }

#pragma warning restore 0419, 1574, 1587
    /// <summary>
    /// Return values declared as object with UnmanagedType.Struct are marshaled as VARIANT, so
    /// whatever object an implementation returns is converted to a VARIANT for the caller. Each
    /// call names the region by FormRegionName and the locale by LCID. GetFormRegionStorage also
    /// receives the item as an IDispatch pointer plus mode and size enums, GetFormRegionIcon
    /// receives which icon is wanted, and BeforeFormRegionShow gets the FormRegion object as a COM
    /// interface pointer.
    /// </summary>
    [ComImport]
    [Guid("00063059-0000-0000-C000-000000000046")]
    public interface FormRegionStartup
    {
        /// <summary>
        /// SupportByVersion Outlook 9
        /// DISPID: 64310
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(64310)]
        [return: MarshalAs(UnmanagedType.Struct)]
        System.Object GetFormRegionStorage([In, MarshalAs(UnmanagedType.BStr)] System.String FormRegionName, [In, MarshalAs(UnmanagedType.IDispatch)] System.Object Item, [In] System.Int32 LCID, [In] NetOffice.OutlookApi.Enums.OlFormRegionMode FormRegionMode, [In] NetOffice.OutlookApi.Enums.OlFormRegionSize FormRegionSize);

        /// <summary>
        /// SupportByVersion Outlook 9
        /// DISPID: 64317
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(64317)]
        void BeforeFormRegionShow([In, MarshalAs(UnmanagedType.Interface)] NetOffice.OutlookApi.FormRegion FormRegion);

        /// <summary>
        /// SupportByVersion Outlook 9
        /// DISPID: 64563
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(64563)]
        [return: MarshalAs(UnmanagedType.Struct)]
        System.Object GetFormRegionManifest([In, MarshalAs(UnmanagedType.BStr)] System.String FormRegionName, [In] System.Int32 LCID);

        /// <summary>
        /// SupportByVersion Outlook 9
        /// DISPID: 64564
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(64564)]
        [return: MarshalAs(UnmanagedType.Struct)]
        System.Object GetFormRegionIcon([In, MarshalAs(UnmanagedType.BStr)] System.String FormRegionName, [In] System.Int32 LCID, [In] NetOffice.OutlookApi.Enums.OlFormRegionIcon Icon);
    }

    #endregion
#pragma warning restore 109
}
