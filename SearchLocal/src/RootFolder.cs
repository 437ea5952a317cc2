/*
 * Forms the top of the folder tree: a fixed, lazily built list holding the desktop, the user
 * profile, the public or all-users profile, MyComputerFolder and NetworkFolder. A DiscFinder
 * started in the constructor reports disc changes. Each change drops the cached drive list and
 * raises PropertyChanged for Subfolders, which LocalProvider forwards as a RootFolder change.
 */
using System;
using System.ComponentModel;
using System.Windows.Media;
using Providers;
using System.Windows;
using System.IO;
using Microsoft.Win32;
using System.Drawing;
using Shell32 = SearchLocal.Shell32;

namespace SearchLocal
{
  class RootFolder : ISearchFolder, INotifyPropertyChanged
  {
    SearchList<ISearchFolder> m_subFolders = null;
    DiscFinder m_DiscFinder = new DiscFinder();

    public RootFolder()
    {
      m_DiscFinder.DiscChanged += new EventHandler<EventArgs>(OnDiscChanged);
      m_DiscFinder.BeginHandlingDiscEvents();
    }

    public string Title
    {
      get { return ""; }
    }

    public string Path
    {
      get { return null; }
    }

    public ImageSource Icon
    {
      get
      {
        return null;
      }
    }

    public override string ToString()
    {
      return this.Title;
    }

    public bool HasChildren
    {
        get { return true; }
    }

    public SearchList<ISearchFolder> Subfolders
    {
      get
      {
        if (m_subFolders == null)
        {
          try
          {
            m_subFolders = new SearchList<ISearchFolder>();
            m_subFolders.Add(new Folder(Environment.GetFolderPath(Environment.SpecialFolder.Desktop)));
            m_subFolders.Add(new Folder(Environment.GetEnvironmentVariable("USERPROFILE")));
            // Major version 6 and above reads PUBLIC, and earlier versions read ALLUSERSPROFILE. A
            // missing variable gives a Folder whose Path is null.
            if (System.Environment.OSVersion.Version.Major >= 6)
              m_subFolders.Add(new Folder(Environment.GetEnvironmentVariable("PUBLIC")));
            else
              m_subFolders.Add(new Folder(Environment.GetEnvironmentVariable("ALLUSERSPROFILE")));
            m_subFolders.Add(new MyComputerFolder());
            m_subFolders.Add(new NetworkFolder());
          }
          catch (Exception)
          {
          }
        }

        return m_subFolders;
      }
    }

    #region INotifyPropertyChanged Members

    public event PropertyChangedEventHandler PropertyChanged;

    #endregion

    void OnDiscChanged(object sender, EventArgs e)
    {
      // refresh MyComputer folder
      if (m_subFolders != null)
      {
        // Only the drive list is rebuilt, and the top-level list and the other nodes keep their
        // caches. Each entry is cast to Folder, which holds for every object the getter adds.
        foreach (Folder subFolder in m_subFolders)
        {
          if (subFolder is MyComputerFolder)
          {
            subFolder.RefreshSubFolders();
          }
        }
      }

      // If someone has handled the Subfolders property changed event, tell them that these things have changed
      if (this.PropertyChanged != null)
      {
        // The event is raised even when the list was never built.
        PropertyChangedEventArgs subfoldersChanged = new PropertyChangedEventArgs("Subfolders");
        PropertyChanged(this, subfoldersChanged);
      }
    }

  }
}
