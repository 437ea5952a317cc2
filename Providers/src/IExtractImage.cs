/*
 * Declares the shell thumbnail extractor. Without PreserveSig, a failing HRESULT throws
 * COMException. GetLocation passes the requested size, colour depth and IEIFLAG flags and gets a
 * path back; Extract then returns a bitmap handle.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace Providers
{
    [ComImportAttribute()]
    [GuidAttribute("BB2E617C-0920-11d1-9A0B-00C04FC2D6C1")]
    [InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IExtractImage
    {
        void GetLocation(
            [Out(), MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszPathBuffer,
            Int32 cch,
            ref Int32 pdwPriority,
            ref SIZE prgSize,
            Int32 dwRecClrDepth,
            ref Int32 pdwFlags);

        void Extract(
            [Out()] out IntPtr phBmpThumbnail);
    }
}
