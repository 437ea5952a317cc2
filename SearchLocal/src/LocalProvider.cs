using System;
using System.Collections.Generic;
using System.ComponentModel;
using Providers;
using Microsoft.Search.Interop;
using System.Diagnostics;
using SearchLocal;

namespace SearchLocal
{
  /// <summary>
  /// Exposes the local folder tree and decides for each search whether the Windows index or a
  /// file-system walk is used.
  /// </summary>
  [SearchProvider]
  public class LocalProvider : IProvider, IWindowsDesktopSearch, INotifyPropertyChanged
  {
    RootFolder m_RootFolder = new RootFolder();

    public LocalProvider()
    {
      // A root folder change is reported to listeners as a change of the RootFolder property.
      m_RootFolder.PropertyChanged += new PropertyChangedEventHandler(OnRootFolderChanged);
    }

    public string Title
    {
      get { return ""; }
    }

    public Guid Guid
    {
      // Returns the same value on every call.
      get { return new Guid("e1a3fc58-c7f3-46f4-a8b2-2ea781f48aac"); }
    }

    public override string ToString()
    {
      return this.Title;
    }

    public bool IsAvailable
    {
        get { return true; } // for non WDS search, we're always available
    }

    public bool IsRegisterable
    {
      get { return false; }
    }

    public bool IsLibrary
    {
      get { return false; }
    }

    public ISearchFolder RootFolder
    {
      get { return m_RootFolder; }
    }
    #region INotifyPropertyChanged Members

    public event PropertyChangedEventHandler PropertyChanged;
    void OnRootFolderChanged(object sender, PropertyChangedEventArgs e)
    {
      if (this.PropertyChanged != null)
      {
        PropertyChanged(this, new PropertyChangedEventArgs("RootFolder"));
      }
    }

    #endregion

    public ISearch NewSearch(ISearchFolder searchScope, bool bRecursive, List<string> includeFilterList, List<string> includeIfNotTheseFilterList, bool bIncludeFolders)
    {
      if (!(searchScope is NetworkFolder)) // we know WDS doesn't like us calling GetIncludedInCrawlScope() on a network path, so always use the slow search in that case
      {
        try
        {
          // If the search service cannot be created or queried, the exception falls through to the
          // file-system walk.
          CSearchManager searchManager = new CSearchManager();
          CSearchCatalogManager searchCatalog = searchManager.GetCatalog("SystemIndex");
          CSearchCrawlScopeManager searchCrawlScope = searchCatalog.GetCrawlScopeManager();
          // The index is used for a null scope, for MyComputerFolder, or when IncludedInCrawlScope
          // is non-zero. Only a folder reported as 0 takes the walk.
          if (!((searchScope != null) && !(searchScope is MyComputerFolder) && (searchCrawlScope.IncludedInCrawlScope(searchScope.Path) == 0))) // We use WDS unless specifically NOT in the crawler (e.g. excluded, etc.)
            return new WDSSearch(searchScope, bRecursive, includeFilterList, includeIfNotTheseFilterList, bIncludeFolders);
        }
        catch (Exception)
        {
        }
      }
      return new SlowSearch(searchScope, bRecursive, includeFilterList, includeIfNotTheseFilterList, bIncludeFolders);
    }

    /// <summary>
    /// Any path is wrapped as a folder; whether it exists is not checked.
    /// </summary>
    public ISearchFolder GetFolder(string path)
    {
      return new Folder(path);
    }

    // IWindowsDesktopSearch functions
    public bool IsActive
    {
      get
      {
        try
        {
          // Reports active exactly when the search manager can be created without an exception.
          CSearchManager searchManager = new CSearchManager();
          if (searchManager != null)
            return true;
        }
        catch (Exception)
        {
        }
        return false;
      }
    }

    public void Configure()
    {
      // snapshot current set of "rundll32" processes
      Process[] prevProcesses = Process.GetProcessesByName("rundll32");

      // launch Indexing Options
      Process.Start("control.exe", "/name Microsoft.IndexingOptions");

      // give Indexing Options half a second to spawn its rundll32.exe host process
      System.Threading.Thread.Sleep(500);

      // snapshot new set of "rundll32" processes
      Process[] nextProcesses = Process.GetProcessesByName("rundll32");

      // look for new "rundll32" process spawned by "control.exe"
      foreach (Process nextProcess in nextProcesses)
      {
        // The flag is set when the id already appears in the earlier snapshot. Only a process
        // missing from it is treated as spawned by control.exe.
        bool isOld = false;
        foreach (Process prevProcess in prevProcesses)
        {
          if (nextProcess.Id == prevProcess.Id) // not a new process
          {
            isOld = true;
            break;
          }
        }
        if (!isOld)
        {
          // new process found, so enumerate its threads ...
          Win32API.CallBack callback = new Win32API.CallBack(BringWindowForward);
          IntPtr ptrLParam = IntPtr.Zero;
          foreach (ProcessThread thread in nextProcess.Threads)
          {
            // ... and bring its "visible" windows to the front
            Win32API.EnumThreadWindows((IntPtr)thread.Id, callback, ref ptrLParam);
          }
          // Only the first new process is handled. If none has appeared within the wait, nothing
          // is brought forward.
          return;
        }
      }
    }

    /// <summary>
    /// Called once per window of a thread. Returning true keeps enumeration going, so every visible
    /// window is raised.
    /// </summary>
    public static bool BringWindowForward(IntPtr hwnd, ref IntPtr lParam)
    {
      int windowStyle = Win32API.GetWindowLong(hwnd, Win32API.GWL_STYLE);
      if ((windowStyle & Win32API.WS_VISIBLE) != 0)
      {
        Win32API.SetForegroundWindow(hwnd);
        Win32API.BringWindowToTop(hwnd);
      }
      return true;
    }

    // Let the provider download the search application
    public void Download(string appLangDir)
    {
      string downloadUrl = @"http://apps.example/redirect?_redirect=command&app=cdgs&version=x5&function=msds&lang=" + appLangDir;
      // Starting a URL relies on shell execution, the default for ProcessStartInfo in .NET
      // Framework, which opens the default handler.
      Process.Start(new System.Diagnostics.ProcessStartInfo(downloadUrl));
    }

    public ISearchResult ConstructSearchResult(string Title, string URI, string CompositeURI, string ThumbnailURI, string PurchaseURI)
    {
      return new Providers.Helpers.FileSystemResult(URI);
    }
  }
}
