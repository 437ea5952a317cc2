/*
 * Declares managed views of the shell's IShellFolder and of IUnknown, bound by their interface
 * GUIDs for COM interop. PreserveSig on every method means failures come back as HRESULT ints
 * rather than exceptions, so callers compare the result against S_OK.
 */
using System;
using ShellInterop;
using System.Runtime.InteropServices;

namespace Providers
{
    [ComImport]
    [Guid("000214E6-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IShellFolder
    {
        /// <summary>
        /// On success ppidl holds a pidl relative to this folder, allocated with the COM task
        /// allocator; ShellUtils frees it with FreeCoTaskMem. pchEaten and pdwAttributes are passed
        /// in and read back out.
        /// </summary>
        [PreserveSig]
        int ParseDisplayName(
            IntPtr hwnd,
            IntPtr pbc,
            [MarshalAs(UnmanagedType.LPWStr)] string pszDisplayName,
            ref UInt32 pchEaten,
            out IntPtr ppidl,
            ref Shell32.SFGAO pdwAttributes);

        [PreserveSig]
        int EnumObjects(IntPtr hwnd, Shell32.SHCONTF grfFlags, out IntPtr enumIDList);

        [PreserveSig]
        int BindToObject(IntPtr pidl, IntPtr pbc, ref Guid riid, out IntPtr ppv);

        [PreserveSig]
        int BindToStorage(IntPtr pidl, IntPtr pbc, ref Guid riid, out IntPtr ppv);

        [PreserveSig]
        int CompareIDs(IntPtr lParam, IntPtr pidl1, IntPtr pidl2);

        [PreserveSig]
        int CreateViewObject(IntPtr hwndOwner, ref Guid riid, out IntPtr ppv);

        [PreserveSig]
        int GetAttributesOf(UInt32 cidl,
            [MarshalAs(UnmanagedType.LPArray)] IntPtr[] apidl,
            ref Shell32.SFGAO rgfInOut);

        [PreserveSig]
        int GetUIObjectOf(IntPtr hwndOwner,
            int cidl,
            ref IntPtr apidl,
            ref Guid riid,
            out int rgfReserved,
            ref IUnknown ppvOut);

        /// <summary>
        /// lpName points to a STRRET buffer the caller allocates; ShellUtils.GetDisplayName
        /// allocates it and converts it with StrRetToBuf.
        /// </summary>
        [PreserveSig]
        int GetDisplayNameOf(IntPtr pidl, Shell32.SHGDN uFlags, IntPtr lpName);

        [PreserveSig]
        int SetNameOf(IntPtr hwnd,
            IntPtr pidl,
            [MarshalAs(UnmanagedType.LPWStr)] string pszName,
            Shell32.SHGDN uFlags,
            out IntPtr ppidlOut);
    }

    /// <summary>
    /// Lets GetUIObjectOf hand back an arbitrary interface.
    /// </summary>
    [ComImport]
    [Guid("00000000-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IUnknown
    {
        [PreserveSig]
        IntPtr QueryInterface(ref Guid riid, out IntPtr pVoid);

        [PreserveSig]
        IntPtr AddRef();

        [PreserveSig]
        IntPtr Release();
    }
}
