/*
 * Declares the Unicode shell icon extractor. GetIconLocation writes a file name into the
 * StringBuilder, whose capacity should match cchMax, plus an index; Extract takes those to produce
 * large and small icon handles. Both return the HRESULT as IntPtr.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace Providers
{
    [ComImportAttribute()]
    [GuidAttribute("000214fa-0000-0000-c000-000000000046")]
    [InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IExtractIcon
    {
        [PreserveSig()]
        IntPtr GetIconLocation(
               UInt32 uFlags,
               [MarshalAs(UnmanagedType.LPWStr)] StringBuilder szIconFile,
               Int32 cchMax,
               ref Int32 piIndex,
               ref UInt32 pwFlags);


        [PreserveSig()]
        IntPtr Extract(
            [MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszFile,
            Int32 nIconIndex,
            [Out()] out IntPtr phiconLarge,
            [Out()] out IntPtr phiconSmall,
            UInt32 nIconSize);
    }
}
