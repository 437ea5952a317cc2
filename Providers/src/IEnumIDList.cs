/*
 * Declares the shell enumerator over child pidls that ShellUtils.GetEnumerator returns; with
 * PreserveSig, Next reports S_FALSE rather than throwing when fewer items remain than requested.
 */
using System;
using System.Runtime.InteropServices;

namespace Providers
{
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("000214F2-0000-0000-C000-000000000046")]
    public interface IEnumIDList
    {
        [PreserveSig]
        int Next(Int32 celt, [Out] out IntPtr rgelt, [Out] out Int32 pceltFetched);

        [PreserveSig]
        int Skip(UInt32 celt);

        [PreserveSig]
        int Reset();

        [PreserveSig]
        int Clone(out IEnumIDList enumIDList);
    }
}
