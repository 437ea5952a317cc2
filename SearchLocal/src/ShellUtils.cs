/*
 * Thin helpers over the shell's COM interfaces that the folder classes use to bind IShellFolder
 * objects, enumerate their children and read names. Each helper turns a raw interface pointer into
 * a runtime callable wrapper and then releases the raw pointer. Each also frees the item IDs it
 * allocates itself and returns null instead of throwing when a call fails. Callers own the
 * wrappers returned and release them with Marshal.ReleaseComObject, as NetworkFolder does.
 */
using System;
using System.Text;
using Providers;

using System.Runtime.InteropServices;

namespace SearchLocal
{
  public class ShellUtils
  {
    public static IShellFolder GetDesktopFolder()
    {
      // Get a pointer to the desktop folder. 
      IntPtr pUnknown = IntPtr.Zero;
      IShellFolder iSF = null;
      if (Shell32.SHGetDesktopFolder(out pUnknown) == Shell32.S_OK)
      {
        // The wrapper holds its own reference, so the one handed out by SHGetDesktopFolder is
        // released at once.
        iSF = (IShellFolder)Marshal.GetTypedObjectForIUnknown(pUnknown, typeof(IShellFolder));
        Marshal.Release(pUnknown);
      }
      return iSF;
    }

    public static IShellFolder GetShellFolder(CSIDL csidl)
    {
      IShellFolder shellFolder = null;
      IShellFolder desktopFolder = null;
      IntPtr pidl = IntPtr.Zero;
      try
      {
        // The special-folder ID is absolute, so it is bound relative to the desktop. The finally
        // block frees both the ID and the desktop wrapper, leaving only the bound folder for the
        // caller.
        if (Shell32.SHGetSpecialFolderLocation(IntPtr.Zero, csidl, out pidl) == Shell32.S_OK)
        {
          // Get the desktop shell 
          desktopFolder = GetDesktopFolder();
          shellFolder = GetShellFolder(desktopFolder, pidl);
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
      return shellFolder;
    }

    public static IShellFolder GetShellFolder(IShellFolder parentFolder, IntPtr relativePidl)
    {
      IShellFolder shellFolder = null;
      IntPtr pUnknown = IntPtr.Zero;
      try
      {
        // relativePidl must be relative to parentFolder and stays owned by the caller. Any result
        // other than S_OK returns null.
        if (parentFolder.BindToObject(relativePidl, IntPtr.Zero, ref Shell32.IID_IShellFolder, out pUnknown) == Shell32.S_OK)
        {
          shellFolder = (IShellFolder)Marshal.GetTypedObjectForIUnknown(pUnknown, typeof(IShellFolder));
        }
      }
      catch (System.Exception)
      {
      }
      finally
      {
        if (pUnknown != IntPtr.Zero)
        {
          Marshal.Release(pUnknown);
        }
      }
      return shellFolder;
    }

    // http://stackoverflow.com/questions/10943046/c-sharp-winforms-display-folder-name
    // http://pinvoke.net/default.aspx/shell32.shgetspecialfolderlocation
    public static string GetFolderName(CSIDL csidl)
    {
      IntPtr pidl = IntPtr.Zero;
      string folder = null;
      try
      {
        if (Shell32.SHGetSpecialFolderLocation(IntPtr.Zero, csidl, out pidl) == Shell32.S_OK)
        {
          Shell32.SHFILEINFO info = new Shell32.SHFILEINFO();
          // SHGFI_PIDL makes the first argument an item ID rather than a path. A zero return means
          // failure and leaves the name null.
          if (Shell32.SHGetFileInfo(pidl, 0, ref info, Marshal.SizeOf(info), Shell32.SHGFI.SHGFI_DISPLAYNAME | Shell32.SHGFI.SHGFI_PIDL) != IntPtr.Zero)
          {
            folder = info.szDisplayName;
          }
        }
      }
      catch (System.Exception)
      {
      }
      finally
      {
        if (pidl != IntPtr.Zero)
        {
          Marshal.FreeCoTaskMem(pidl);
        }
      }
      return folder;
    }

    //  GetEnumerator returns an IEnumIDList object corresponding to the type of folder
    //  you've identified with SHGetSpecialFolderLocation.
    public static IEnumIDList GetEnumerator(IShellFolder shellFolder, Shell32.SHCONTF shcont)
    {
      IntPtr pUnknown = IntPtr.Zero;
      IEnumIDList enumIDList = null;
      try
      {
        // http://msdn.microsoft.com/en-us/library/bb761876.aspx
        if (shellFolder.EnumObjects(IntPtr.Zero, (Providers.Shell32.SHCONTF)shcont, out pUnknown) == Shell32.S_OK)
        {
          enumIDList = (IEnumIDList)Marshal.GetTypedObjectForIUnknown(pUnknown, typeof(IEnumIDList));
        }
      }
      catch (System.Exception)
      {
      }
      finally
      {
        if (pUnknown != IntPtr.Zero)
        {
          Marshal.Release(pUnknown);
        }
      }
      return enumIDList;
    }

    public static string GetDisplayName(IShellFolder shellFolder, IntPtr pidl, Shell32.SHGDN displayNameFormat)
    {
      IntPtr pStr = IntPtr.Zero;
      string displayName = null;
      try
      {
        // http://msdn.microsoft.com/en-us/library/bb773381(VS.85).aspx
        // NOTE: MSFT managed code VolumeFolder.FolderName uses IShellFolder directly, with SetSize, GetData, etc.
        // but I think this method is easier.
        pStr = Marshal.AllocCoTaskMem(523 + 1);
        // The allocated block is passed to GetDisplayNameOf as a STRRET, with uType at offset 0
        // followed by the union, and it is freed in finally.
        Marshal.WriteInt32(pStr, 0, 0);	// strret.uType = STRRET_CSTR;

        // http://msdn.microsoft.com/en-us/library/bb776618(VS.85).aspx
        if (shellFolder.GetDisplayNameOf(pidl, (Providers.Shell32.SHGDN)displayNameFormat, pStr) == Shell32.S_OK)
        {
          // StrRetToBuf copies the name into this buffer of MAX_PATH characters and frees any OLE
          // string the shell placed in the STRRET. That leaves pStr as the only allocation to
          // free.
          StringBuilder path = new StringBuilder(Shell32.MAX_PATH);

          // http://msdn.microsoft.com/en-us/library/bb773326(VS.85).aspx
          // Converts a STRRET structure returned by IShellFolder::GetDisplayNameOf into a string.
          Shell32.StrRetToBuf(pStr, pidl, path, Shell32.MAX_PATH);
          displayName = path.ToString();
        }
      }
      catch (System.Exception)
      {
      }
      finally
      {
        if (pStr != IntPtr.Zero)
        {
          Marshal.FreeCoTaskMem(pStr);
        }
      }
      return displayName;
    }
  }
}
