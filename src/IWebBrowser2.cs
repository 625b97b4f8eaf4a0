/*
 * Declares the Internet Explorer WebBrowser automation interface so managed code can drive a COM
 * browser object: navigate, read its location and document, toggle window chrome, query and run
 * commands, and poll loading state. Because the interface is bound as IDispatch, calls go through
 * late-bound dispatch rather than a vtable, so member order does not set call slots.
 */
using System;
using System.Runtime.InteropServices;

namespace browserClient {
    [ComImport, Guid("D30C1661-CDAF-11d0-8A3E-00C04FC9E26E"),
                InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IWebBrowser2 {

        void GoBack();

        void GoForward();

        void GoHome();

        void GoSearch();

        /// <summary>
        /// Flags, TargetFrameName, PostData and Headers travel by reference as VARIANTs, so callers
        /// box each value into an object variable first; Navigate2 takes the URL the same way.
        /// </summary>
        void Navigate([MarshalAs(UnmanagedType.BStr)] string URL, [In] ref Object Flags, [In] ref Object TargetFrameName, [In] ref Object PostData, [In] ref Object Headers);

        void Refresh();

        void Refresh2([In] ref Object Level);

        void Stop();

        Object Application {[return: MarshalAs(UnmanagedType.IDispatch)] get; }

        Object Parent {[return: MarshalAs(UnmanagedType.IDispatch)] get; }

        Object Container {[return: MarshalAs(UnmanagedType.IDispatch)] get; }

        Object Document {[return: MarshalAs(UnmanagedType.IDispatch)] get; }

        /// <summary>
        /// VariantBool marshaling turns the native VARIANT_BOOL, where true is -1 and false is 0,
        /// into a managed bool.
        /// </summary>
        bool TopLevelContainer {[return: MarshalAs(UnmanagedType.VariantBool)] get; }

        string Type {[return: MarshalAs(UnmanagedType.BStr)] get; }

        float Left { get; set; }

        float Top { get; set; }

        float Width { get; set; }

        float Height { get; set; }

        string LocationName {[return: MarshalAs(UnmanagedType.BStr)] get; }

        string LocationURL {[return: MarshalAs(UnmanagedType.BStr)] get; }

        /// <summary>
        /// Only this member pins its dispatch ID, to 212; together with ReadyState it lets callers
        /// wait until a page finishes loading.
        /// </summary>
        bool Busy {[DispId(212)][return: MarshalAs(UnmanagedType.VariantBool)] get; }


        void Quit();

        /// <summary>
        /// Both arguments are in and out: callers pass a client-area width and height and get back
        /// the matching outer window size in the same variables.
        /// </summary>
        void ClientToWindow([In, Out] ref int pcx, [In, Out] ref int pcy);

        void PutProperty([MarshalAs(UnmanagedType.BStr)] string Property, object vtValue);

        object GetProperty([MarshalAs(UnmanagedType.BStr)] string Property);

        string Name {[return: MarshalAs(UnmanagedType.BStr)] get; }

        int HWND { get; }

        string FullName {[return: MarshalAs(UnmanagedType.BStr)] get; }

        string Path {[return: MarshalAs(UnmanagedType.BStr)] get; }

        bool Visible {[return: MarshalAs(UnmanagedType.VariantBool)] get; set; }

        bool StatusBar {[return: MarshalAs(UnmanagedType.VariantBool)] get; set; }

        string StatusText {[return: MarshalAs(UnmanagedType.BStr)] get; set; }

        int ToolBar { get; set; }

        bool MenuBar {[return: MarshalAs(UnmanagedType.VariantBool)] get; set; }

        bool FullScreen {[return: MarshalAs(UnmanagedType.VariantBool)] get; set; }

        void Navigate2([In] ref Object URL, [In] ref Object Flags, [In] ref Object TargetFrameName, [In] ref Object PostData, [In] ref Object Headers);

        OLECMDF QueryStatusWB(OLECMDID cmdID);

        /// <summary>
        /// pvaIn carries the command argument and pvaOut receives any result, so pvaOut needs a
        /// writable variable even when nothing comes back.
        /// </summary>
        void ExecWB(OLECMDID cmdID, OLECMDEXECOPT cmdexecopt, [In] ref Object pvaIn, [In, Out] ref Object pvaOut);

        void ShowBrowserBar([In] ref Object pvaClsid, [In] ref Object pvarShow, [In] ref Object pvarSize);

        /// <summary>
        /// Reports loading progress; READYSTATE_COMPLETE means the document has finished loading.
        /// </summary>
        tagREADYSTATE ReadyState { get; }

        bool Offline {[return: MarshalAs(UnmanagedType.VariantBool)] get; set; }

        bool Silent {[return: MarshalAs(UnmanagedType.VariantBool)] get; set; }

        bool RegisterAsBrowser {[return: MarshalAs(UnmanagedType.VariantBool)] get; set; }

        bool RegisterAsDropTarget {[return: MarshalAs(UnmanagedType.VariantBool)] get; set; }

        bool TheaterMode {[return: MarshalAs(UnmanagedType.VariantBool)] get; set; }

        bool AddressBar {[return: MarshalAs(UnmanagedType.VariantBool)] get; set; }

        bool Resizable {[return: MarshalAs(UnmanagedType.VariantBool)] get; set; }
    }
}
