/*
 * Builds the folder tree from which search scopes are picked. Folder lists the child directories
 * of a file-system path, and MyComputerFolder lists the logical drives. NetworkFolder walks the
 * shell's network namespace through IShellFolder, making NetworkFolder nodes for servers and plain
 * Folder nodes for deeper paths. Child lists are built on the first read of Subfolders and cached
 * in m_subFolders until RefreshSubFolders clears them.
 */
using System;
using Providers;
using System.Windows.Media;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using Shell32 = SearchLocal.Shell32;
using Microsoft.Win32;
using System.Drawing;
using System.Runtime.InteropServices;

namespace SearchLocal
{
  class Folder : ISearchFolder
  {
    string m_title;
    string m_path;
    protected SearchList<ISearchFolder> m_subFolders = null;

    public Folder(string path)
    {
      this.Path = path;
      try
      {
        // Only a path equal to its own root takes this branch, and its title drops the two leading
        // backslashes. A root such as C:\ goes to the else branch, where DirectoryInfo gives C:\
        // and the trim leaves C:.
        if (IsUNC && System.IO.Path.GetPathRoot(path) == path)
        { // it's a UNC server name
          this.Title = this.Path.Substring(2);
        }
        else
        {
          DirectoryInfo di = new DirectoryInfo(path);
          this.Title = di.Name.TrimEnd(System.IO.Path.DirectorySeparatorChar);
        }
      }
      catch (Exception)
      {
      }
    }

    public string Title
    {
      get { return m_title; }
      set { m_title = value; }
    }

    public string Path
    {
      get { return m_path; }
      set { m_path = value; }
    }

    public override string ToString()
    {
      return this.Title;
    }
    
    public virtual bool HasChildren
    {
        get 
        {
            // always return true for UNC paths, rather than doing an expensive
            // network operation to evaluate the Subfolders, whether it's empty or not.
            return this.IsUNC || this.Subfolders.Count > 0; 
        }
    }

    bool IsUNC
    {
      get { return Path.StartsWith(@"\\"); }
    }

    public virtual SearchList<ISearchFolder> Subfolders
    {
      get
      {
        // The list is assigned before enumeration starts. If GetDirectories throws on an
        // unreadable folder, the empty or partial list stays cached until RefreshSubFolders is
        // called. Each child is a plain Folder whose own list loads only when it is read.
        if (m_subFolders == null)
        {
          try
          {
            m_subFolders = new SearchList<ISearchFolder>();
            string[] subFolders = System.IO.Directory.GetDirectories(Path);
            foreach(string folder in subFolders)
            {
              this.m_subFolders.Add(new Folder(folder));
            }
          }
          catch (Exception)
          {
          }
        }

        return m_subFolders;
      }
    }

    public void RefreshSubFolders()
    {
      // Clearing the cache makes the next Subfolders read enumerate again. RootFolder calls this
      // on MyComputerFolder when a disc changes.
      m_subFolders = null;
    }

    public virtual ImageSource Icon
    {
      get
      {
        return null;
      }
    }
  }

  class MyComputerFolder : Folder
  {
    /// <summary>
    /// The base path is a fixed marker rather than a directory. The title derived from it is
    /// replaced here by the shell's display name, or by null if that lookup fails.
    /// </summary>
    public MyComputerFolder()
      : base("CONNECT_VIRTUAL_PATH_MYCOMPUTER")
    {
      this.Title = ShellUtils.GetFolderName(CSIDL.CSIDL_DRIVES);
    }

    public override SearchList<ISearchFolder> Subfolders
    {
      get
      {
        if (m_subFolders == null)
        {
          try
          {
            m_subFolders = new SearchList<ISearchFolder>();
            string[] logicalDrives = System.IO.Directory.GetLogicalDrives();
            foreach (string drive in logicalDrives)
            {
              this.m_subFolders.Add(new Folder(drive));
            }
          }
          catch (Exception)
          {
          }
        }

        return m_subFolders;
      }
    }

    public override ImageSource Icon
    {
      get
      {
        RegistryKey rootKey = Registry.ClassesRoot.OpenSubKey(
           @"CLSID\{20D04FE0-3AEA-1069-A2D8-08002B30309D}\DefaultIcon", false);
        String iconValue = (String)rootKey.GetValue("");
        rootKey.Close();

        // The DefaultIcon value has the form file,index, so for file.dll,3 the icon at index 3 of
        // file.dll is extracted.
        string[] iconValues = iconValue.Split(',');
        IntPtr hIcon = Shell32.ExtractIcon(Win32API.GetModuleHandle(string.Empty),
           iconValues[0], System.Convert.ToInt32(iconValues[1]));

        System.Drawing.Icon myIcon = System.Drawing.Icon.FromHandle(hIcon);
        Bitmap image = myIcon.ToBitmap();
        IntPtr hBitmap = image.GetHbitmap();

        ImageSource wpfBitmap = Imaging.CreateBitmapSourceFromHBitmap(
             hBitmap, IntPtr.Zero, Int32Rect.Empty,
              BitmapSizeOptions.FromEmptyOptions());

        // Freezing makes the image immutable, so threads other than the one that built it can use
        // it.
        wpfBitmap.Freeze();

        // The native icon and bitmap handles are released only after the WPF image has been built
        // from them.
        Win32API.DestroyIcon(hIcon);
        Win32API.DeleteObject(hBitmap);
        image.Dispose();
        return wpfBitmap;
      }
    }
  }

  class NetworkFolder : Folder
  {
    /// <summary>
    /// This node owns the folder and its finalizer releases it. The root network node keeps it null
    /// until Subfolders binds it.
    /// </summary>
    IShellFolder m_ShellFolder;

    public NetworkFolder()
      : base("CONNECT_VIRTUAL_PATH_NETWORK")
    {
      m_ShellFolder = null;
      this.Title = ShellUtils.GetFolderName(CSIDL.CSIDL_NETWORK);
    }

    public NetworkFolder(IShellFolder shellFolder, string title, string path)
      : base(path)
    {
      m_ShellFolder = shellFolder;
      this.Title = title;
    }

    ~NetworkFolder()
    {
      if (m_ShellFolder != null)
      {
        Marshal.ReleaseComObject(m_ShellFolder);
      }
    }

    IShellFolder ShellFolder
    {
      get { return m_ShellFolder; }
      set { m_ShellFolder = value; }
    }

    public override bool HasChildren
    {
        get { return true; }
    }

    public override SearchList<ISearchFolder> Subfolders
    {
      get
      {
        if (m_subFolders == null)
        {
          m_subFolders = new SearchList<ISearchFolder>();
          IntPtr pidl = IntPtr.Zero;
          IEnumIDList folderEnumerator = null;
          int fetched;
          try
          {
            // The root network node binds to the shell's network folder here, on first
            // enumeration, rather than in its constructor.
            if (ShellFolder == null)
            {
              ShellFolder = ShellUtils.GetShellFolder(CSIDL.CSIDL_NETWORK);
            }

            folderEnumerator = ShellUtils.GetEnumerator(ShellFolder, Shell32.SHCONTF.SHCONTF_FOLDERS);
            // A folder that yields no enumerator is cached as an empty list, and this return still
            // runs the finally block.
            if (folderEnumerator == null)
              return m_subFolders;  // empty

            while (folderEnumerator.Next(1, out pidl, out fetched) == Shell32.S_OK)
            {
              // If the parsing name comes back null, path.Contains throws and enumeration stops.
              // The entries gathered up to that point are kept.
              string title = ShellUtils.GetDisplayName(this.ShellFolder, pidl, Shell32.SHGDN.SHGDN_INFOLDER);
              string path = ShellUtils.GetDisplayName(this.ShellFolder, pidl, Shell32.SHGDN.SHGDN_FORPARSING);
              if (path.Contains("{2227A280-3AEA-1069-A2DE-08002B30309D}")) // {2227A280-3AEA-1069-A2DE-08002B30309D} is the GUID for "Printers and Faxes"
              {
                Marshal.FreeCoTaskMem(pidl);
                pidl = IntPtr.Zero;
                continue;
              }

              // MSFT doesn't allow us to grab an object using a UNC path, so we need to do some hacky stuff like this
              Folder newFolder = null;
              // For example, \\server has no backslash from index 2 on and gets a bound
              // NetworkFolder. \\server\share has one at index 8 and becomes a plain Folder.
              if (path.IndexOf('\\', 2) == -1)  // no backslash after the leading pair means the path is a \\server
              {
                IShellFolder subFolder = ShellUtils.GetShellFolder(ShellFolder, pidl);
                newFolder = new NetworkFolder(subFolder, title, path);
              }
              else
              {
                newFolder = new Folder(path);
                newFolder.Title = title;
              }
              m_subFolders.Add(newFolder);
              // Each ID that Next returns belongs to the caller and comes from the COM allocator.
              // Cleared once freed, so the finally block does not free it again.
              Marshal.FreeCoTaskMem(pidl);
              pidl = IntPtr.Zero;
            }
          }
          catch (Exception)
          {
          }
          finally
          {
            // The pidl is non-zero here only when an exception left the current ID unfreed.
            if (pidl != IntPtr.Zero)
              Marshal.FreeCoTaskMem(pidl);
            if (folderEnumerator != null)
              Marshal.ReleaseComObject(folderEnumerator);
          }
          // Sorting runs after the finally block, so a list cut short by an exception is sorted
          // too.
          m_subFolders.Sort(new SortFoldersByTitle());
        }

        return m_subFolders;
      }
    }

    public override ImageSource Icon
    {
      get
      {
        RegistryKey rootKey = Registry.ClassesRoot.OpenSubKey(
           @"CLSID\{208D2C60-3AEA-1069-A2D7-08002B30309D}\DefaultIcon", false);
        String iconValue = (String)rootKey.GetValue("");
        rootKey.Close();

        string[] iconValues = iconValue.Split(',');
        IntPtr hIcon = Shell32.ExtractIcon(Win32API.GetModuleHandle(string.Empty),
           iconValues[0], System.Convert.ToInt32(iconValues[1]));
       
        System.Drawing.Icon myIcon = System.Drawing.Icon.FromHandle(hIcon);
        Bitmap image = myIcon.ToBitmap();
        IntPtr hBitmap = image.GetHbitmap();

        ImageSource wpfBitmap = Imaging.CreateBitmapSourceFromHBitmap(
             hBitmap, IntPtr.Zero, Int32Rect.Empty,
              BitmapSizeOptions.FromEmptyOptions());

        wpfBitmap.Freeze();

        Win32API.DestroyIcon(hIcon);
        Win32API.DeleteObject(hBitmap);
        image.Dispose();
        return wpfBitmap;
      }
    }
  }
}
