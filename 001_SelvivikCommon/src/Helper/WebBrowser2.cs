using System;
using System.Runtime.InteropServices;

namespace Selvivik.Common.Helper
{
    /// <summary>The browser object under the WPF WebBrowser (COM IWebBrowser2), called through IDispatch.</summary>
    [ComImport, Guid("D30C1661-CDAF-11D0-8A3E-00C04FC9E26E"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface WebBrowser2
    {
        [DispId(104)]
        void Navigate([In, MarshalAs(UnmanagedType.BStr)] string url, [In] ref object flags, [In] ref object targetFrameName, [In] ref object postData, [In] ref object headers);

        [DispId(502)]
        void ExecWB([In] OLECMDID cmdID, [In] OLECMDEXECOPT cmdexecopt, ref object pvaIn, IntPtr pvaOut);
    }

    /// <summary>COM IServiceProvider of the browser's document, through which the browser object is reached.</summary>
    [ComImport, Guid("6D5140C1-7436-11CE-8034-00AA006009FA"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IServiceProvider
    {
        [return: MarshalAs(UnmanagedType.IUnknown)]
        object QueryService(ref Guid guidService, ref Guid riid);
    }

    public enum OLECMDID
    {
        OLECMDID_OPTICAL_ZOOM = 63
    }

    public enum OLECMDEXECOPT
    {
        OLECMDEXECOPT_DONTPROMPTUSER = 2
    }
}
