/*
 * Wraps shell COM calls that obtain IShellFolder objects for the desktop, a special folder id or a
 * parsed path, enumerate a folder's children and read display names. GetDesktopFolder is the root.
 * The CSIDL and string overloads of GetShellFolder each produce a pidl, bind it under the desktop
 * through the (IShellFolder, IntPtr) overload, then free the pidl and release the desktop wrapper.
 * All methods but GetDesktopFolder swallow exceptions, so every failure surfaces as null and
 * callers must check. Returned COM objects belong to the caller.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Providers
{
    public class ShellUtils
    {
        /// <summary>
        /// Returns null when SHGetDesktopFolder does not return S_OK.
        /// </summary>
        public static IShellFolder GetDesktopFolder()
        {
            IntPtr pUnknown;
            IShellFolder desktopFolder = null;

            // Get the desktop folder
            if (Shell32.SHGetDesktopFolder(out pUnknown) == Shell32.S_OK)
            {
                // The wrapper holds its own reference, so the raw pointer's reference is released
                // next; skipping that release would leak one COM reference.
                desktopFolder = (IShellFolder)Marshal.GetTypedObjectForIUnknown(
                    pUnknown, typeof(IShellFolder));
                Marshal.Release(pUnknown);
            }

            return desktopFolder;
        }

        /// <summary>
        /// Resolves a special folder id to an absolute pidl, then binds it relative to the desktop.
        /// </summary>
        public static IShellFolder GetShellFolder(CSIDL csidl)
        {
            IShellFolder desktopFolder = null;
            IShellFolder thisFolder = null;
            IntPtr pidl = IntPtr.Zero;

            try
            {
                // Get the pidl for the folder
                int hr = Shell32.SHGetSpecialFolderLocation(IntPtr.Zero, csidl, out pidl);
                // Any other HRESULT leaves thisFolder null.
                if (hr == Shell32.S_OK)
                {
                    // Get a pointer to the desktop folder
                    desktopFolder = GetDesktopFolder();

                    // Bind to it
                    thisFolder = GetShellFolder(desktopFolder, pidl);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // The pidl is COM task memory owned here, so it is freed even when binding threw.
                if (pidl != IntPtr.Zero)
                {
                    Marshal.FreeCoTaskMem(pidl);
                }

                // The desktop wrapper is only needed for binding; thisFolder keeps its own
                // reference after this release.
                if (desktopFolder != null)
                {
                    Marshal.ReleaseComObject(desktopFolder);
                }
            }

            return thisFolder;
        }

        /// <summary>
        /// Parses a display name such as a file system path into a pidl relative to the desktop. A
        /// null strFolder throws at Length, which is caught, and null is returned.
        /// </summary>
        public static IShellFolder GetShellFolder(string strFolder)
        {
            IShellFolder desktopFolder = null;
            IShellFolder thisFolder = null;
            IntPtr pidl = IntPtr.Zero;

            try
            {
                // Get a pointer to the desktop folder
                desktopFolder = GetDesktopFolder();
                if (desktopFolder != null)
                {
                    // Starts as the string length and is passed by reference to ParseDisplayName.
                    uint cbEaten = (uint)strFolder.Length;
                    Shell32.SFGAO sfInOut = 0;
                    desktopFolder.ParseDisplayName(
                        IntPtr.Zero,
                        IntPtr.Zero,
                        strFolder,
                        ref cbEaten,
                        out pidl,
                        ref sfInOut);

                    // The HRESULT from ParseDisplayName is not read; a non-zero pidl is the only
                    // success test.
                    if (pidl != IntPtr.Zero)
                    {
                        // Bind to it
                        thisFolder = GetShellFolder(desktopFolder, pidl);
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                if (pidl != IntPtr.Zero)
                {
                    Marshal.FreeCoTaskMem(pidl);
                }

                if (desktopFolder != null)
                {
                    Marshal.ReleaseComObject(desktopFolder);
                }
            }

            return thisFolder;
        }

        /// <summary>
        /// Binds relativePidl under parentFolder; the pidl stays owned by the caller and is not
        /// freed here. A null parentFolder throws, is caught, and null is returned.
        /// </summary>
        public static IShellFolder GetShellFolder(IShellFolder parentFolder, IntPtr relativePidl)
        {
            IShellFolder shellFolder = null;
            IntPtr pIShellFolder = IntPtr.Zero;

            try
            {
                int hr = parentFolder.BindToObject(
                    relativePidl,
                    IntPtr.Zero,
                    ref Shell32.IID_IShellFolder,
                    out pIShellFolder);

                if (hr == Shell32.S_OK)
                {
                    // Query for an IShellFolder pointer
                    shellFolder = (IShellFolder)Marshal.GetTypedObjectForIUnknown(
                        pIShellFolder, typeof(IShellFolder));
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Same reference handling as in GetDesktopFolder: the wrapper keeps its own
                // reference and the raw one is released.
                if (pIShellFolder != IntPtr.Zero)
                {
                    Marshal.Release(pIShellFolder);
                }
            }

            return shellFolder;
        }

        /// <summary>
        /// Reads a special folder's display name via SHGetFileInfo. SHGFI_PIDL makes the first
        /// argument a pidl rather than a path. Returns null on any failure.
        /// </summary>
        public static string GetFolderName(CSIDL csidl)
        {
            IntPtr pidl = IntPtr.Zero;
            string strName = null;

            try
            {
                // Get the folder's file info
                int hr = Shell32.SHGetSpecialFolderLocation(IntPtr.Zero, csidl, out pidl);
                if (hr == Shell32.S_OK)
                {
                    Shell32.SHFILEINFO shFolderInfo = new Shell32.SHFILEINFO();
                    // A zero return means failure, and strName stays null.
                    if (Shell32.SHGetFileInfo(
                        pidl,
                        0,
                        ref shFolderInfo,
                        Marshal.SizeOf(typeof(Shell32.SHFILEINFO)),
                        Shell32.SHGFI.SHGFI_DISPLAYNAME | Shell32.SHGFI.SHGFI_PIDL) != IntPtr.Zero)
                    {
                        strName = shFolderInfo.szDisplayName;
                    }
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                if (pidl != IntPtr.Zero)
                {
                    Marshal.FreeCoTaskMem(pidl);
                }
            }

            return strName;
        }

        /// <summary>
        /// Creates an enumerator over the folder's children filtered by shcont, e.g.
        /// SHCONTF_FOLDERS | SHCONTF_NONFOLDERS. Any HRESULT other than S_OK, S_FALSE included,
        /// gives null.
        /// </summary>
        public static IEnumIDList GetEnumerator(IShellFolder shellFolder, Shell32.SHCONTF shcont)
        {
            IntPtr pEnum = IntPtr.Zero;
            IEnumIDList enumIDList = null;

            try
            {
                int hr = shellFolder.EnumObjects(IntPtr.Zero, shcont, out pEnum);
                if (hr == Shell32.S_OK)
                {
                    enumIDList = (IEnumIDList)Marshal.GetTypedObjectForIUnknown(
                       pEnum, typeof(IEnumIDList));
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Releases the raw pointer's reference; the wrapper keeps its own.
                if (pEnum != IntPtr.Zero)
                    Marshal.Release(pEnum);
            }

            return enumIDList;
        }

        /// <summary>
        /// Gets a child's name in the requested format. GetDisplayNameOf fills a STRRET in native
        /// memory, and StrRetToBuf turns it into text.
        /// </summary>
        public static string GetDisplayName(IShellFolder shellFolder, IntPtr pidl, Shell32.SHGDN displayNameFormat)
        {
            IntPtr pDisplayName = IntPtr.Zero;
            string strDisplayName = null;

            try
            {
                // 524 bytes (260 * 2 + 4) holds the STRRET: the uType field plus a union of
                // MAX_PATH bytes, even at the 8-byte union offset of a 64-bit process (8 + 260 =
                // 268).
                pDisplayName = Marshal.AllocCoTaskMem(Shell32.MAX_PATH * 2 + 4);
                // Clears the uType field so the buffer does not begin with leftover memory in its
                // type tag.
                Marshal.WriteInt32(pDisplayName, 0, 0);

                if (shellFolder.GetDisplayNameOf(pidl, displayNameFormat, pDisplayName) == Shell32.S_OK)
                {
                    StringBuilder sbName = new StringBuilder(Shell32.MAX_PATH);
                    // The pidl is passed so offset-type names, whose text lies inside the pidl,
                    // can be read. StrRetToBuf also frees a wide string the STRRET points to.
                    Shell32.StrRetToBuf(pDisplayName, pidl, sbName, Shell32.MAX_PATH);
                    strDisplayName = sbName.ToString();
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // Freed on every path, whether or not the name call succeeded.
                if (pDisplayName != IntPtr.Zero)
                {
                    Marshal.FreeCoTaskMem(pDisplayName);
                }
            }

            return strDisplayName;
        }
    }
}
