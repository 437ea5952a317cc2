/*
 * ANSI counterpart of IExtractIcon under its own interface GUID: strings marshal as LPStr, so file
 * names pass as single-byte characters. Here GetIconLocation returns index and flags as out
 * values, and Extract takes the file name as a plain string.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace Providers
{
    [ComImportAttribute()]
    [GuidAttribute("000214eb-0000-0000-c000-000000000046")]
    [InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IExtractIconA
    {
        [PreserveSig()]
        IntPtr GetIconLocation(
               UInt32 uFlags,
               [MarshalAs(UnmanagedType.LPStr)] StringBuilder szIconFile,
               Int32 cchMax,
               [Out()] out Int32 piIndex,
               [Out()] out UInt32 pwFlags);

        [PreserveSig()]
        IntPtr Extract(
            [MarshalAs(UnmanagedType.LPStr)] string pszFile,
            UInt32 nIconIndex,
            [Out()] out IntPtr phiconLarge,
            [Out()] out IntPtr phiconSmall,
            UInt32 nIconSize);
    }
}
