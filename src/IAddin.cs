/*
 * Declares the COM interfaces the add-in uses to talk to Office. IAddin is the add-in's own dual
 * interface: it carries the ribbon callbacks, which receive Office's ribbon and control objects,
 * and script-callable methods that convert a selection, a document or a string and undo.
 * IDTExtensibility2 and IRibbonExtensibility are imported definitions of Office's existing
 * interfaces, whose lifecycle and custom-UI methods the host calls.
 */
using System;
using System.Runtime.InteropServices;

namespace UzTranslit.Office
{
    // The add-in's COM-visible automation surface.
    [Guid("6E0B6A8C-3C0B-4F5E-9C59-0C3E4C1D2A71")]
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAddin
    {
        /// <summary>
        /// Parameters are marshalled as IDispatch, so Office's ribbon and control objects arrive as
        /// late-bound objects and need no interop assembly.
        /// </summary>
        void OnRibbonLoad([MarshalAs(UnmanagedType.IDispatch)] object ribbon);
        string GetLabel([MarshalAs(UnmanagedType.IDispatch)] object control);
        string GetScreentip([MarshalAs(UnmanagedType.IDispatch)] object control);
        string GetSupertip([MarshalAs(UnmanagedType.IDispatch)] object control);
        object GetImage([MarshalAs(UnmanagedType.IDispatch)] object control);
        void OnConvert([MarshalAs(UnmanagedType.IDispatch)] object control);
        string Convert(string mode, bool wholeDocument);
        string ConvertFast(string mode, bool wholeDocument);
        string ConvertIn(string mode, string scope);
        string UndoLast();
        bool GetVisible([MarshalAs(UnmanagedType.IDispatch)] object control);
        void OnUndo([MarshalAs(UnmanagedType.IDispatch)] object control);
        string ConvertText(string text, string mode);
        string UiLanguage();
        // Diagnostic: which imageMso names this Office build can resolve.
        string ProbeImageMso(string names);
        string CatalogGet(string context, int lcid);
        string RibbonState();
        string ShowReviewTab();
        string IconProbe();
    }

    /// <summary>
    /// ComImport binds to the existing interface with this GUID, so the method order and DispIds
    /// must match the host's definition exactly or calls reach the wrong method.
    /// </summary>
    [ComImport, Guid("B65AD801-ABAF-11D0-BB8B-00A0C90F2744"),
     InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IDTExtensibility2
    {
        [DispId(1)]
        void OnConnection(
            [MarshalAs(UnmanagedType.IDispatch)] object application,
            int connectMode,
            [MarshalAs(UnmanagedType.IDispatch)] object addInInst,
            [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_VARIANT)] ref Array custom);
        [DispId(2)]
        void OnDisconnection(
            int removeMode,
            [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_VARIANT)] ref Array custom);
        [DispId(3)]
        void OnAddInsUpdate(
            [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_VARIANT)] ref Array custom);
        [DispId(4)]
        void OnStartupComplete(
            [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_VARIANT)] ref Array custom);
        [DispId(5)]
        void OnBeginShutdown(
            [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_VARIANT)] ref Array custom);
    }

    /// <summary>
    /// Office calls GetCustomUI with a ribbon identifier and reads the returned BSTR as the
    /// ribbon's custom UI XML.
    /// </summary>
    [ComImport, Guid("000C0396-0000-0000-C000-000000000046"),
     InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IRibbonExtensibility
    {
        [DispId(1)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetCustomUI(
            [MarshalAs(UnmanagedType.BStr)] string ribbonId);
    }


}
