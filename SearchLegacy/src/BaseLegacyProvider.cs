using System;
using System.Collections.Generic;
using System.ComponentModel;
using Providers.Helpers;
using System.IO;
using Microsoft.Win32;

namespace SearchLegacy
{
    /// <summary>
    /// Base for every legacy disc provider. A subclass sets its volume labels and optional
    /// ContentSubFolder in its constructor. Content is then found either from the registry
    /// (DiscoverInstalledContent) or by watching drives for the disc (FindDisc).
    /// </summary>
    public abstract class BaseLegacyProvider : Providers.IProvider,INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised with "IsAvailable" whenever InitializeRootPath or a disc status change sets or
        /// clears the root folder.
        /// </summary>
        public void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChangedEventArgs e = new PropertyChangedEventArgs(info);
                PropertyChanged(this, e);
            }
        }

        public BaseLegacyProvider()
        {
            VolumeLabels = new List<string>();
            ContentSubFolder = "";
        }

        public abstract string Title { get; }
        public abstract string FeatureID { get; }
        
        public abstract string LandingPageTitle { get; }
        public abstract string LandingPageShortText { get; }
        public abstract string LandingPageLongText { get; }
        public abstract string LandingPageUnavailableTooltip { get; }
        public abstract Uri Logo { get; }

        /// <summary>
        /// No trademark symbol for this provider.
        /// </summary>
        public string TradeMarkSymbol
        {
            get
            {
                return "";
            }
        }

        public override string ToString()
        {
            return Title;
        }

        string the_Language;
        public string Language
        {
            get { return the_Language; }
            set { the_Language = value; }
        }

        public bool IsRegisterable
        {
            get { return false; }
        }

        public bool IsLibrary
        {
            get { return true; }
        }


        /// <summary>
        /// Returns true if our database was successfuly initialized, and the content folders are available.
        /// </summary>
        public bool IsAvailable
        {
            get 
            { 
// Both parts are needed: a content root is of no use without the index database, which maps folder
// and file names to volume labels.
return RootFolder != null && s_Database.IsAvailable; 
            }
        }

        /// <summary>
        /// Static, so every provider instance shares one database connection and one open attempt.
        /// </summary>
        static ContentDatabase s_Database = new ContentDatabase();

        // Root folder for this provider
        Providers.ISearchFolder the_RootFolder;
        public Providers.ISearchFolder RootFolder
        {
            get { return the_RootFolder; }
            private set { the_RootFolder = value; }
        }

        public ContentDatabase Database
        {
            get { return s_Database; }
        }

        // Root folder for the provider's content
        string the_ContentRoot;
        public string ContentRoot
        {
            get { return the_ContentRoot; }
            private set { the_ContentRoot = value;}
        }

        // Extra subfolder to look for in registry subfolders
        // Clipart CD: "" 
        // Photos CD: "" 
        string the_ContentSubFolder;
        public string ContentSubFolder
        {
            get { return the_ContentSubFolder; }
            set { the_ContentSubFolder = value; }
        }

        // Volume labels to look for when finding installed CDs, or installed content
        // Clipart CD: "CG11_CLPART" 
        // Photos CD: "CG11_PHOTOS" 
        // Premium Photos CD: "CG11_PPHTOS" 
        List<string> the_VolumeLabels;
        public List<string> VolumeLabels
        {
            get { return the_VolumeLabels; }
            set { the_VolumeLabels = value; }
        }

        // Call this to initialize the root path.
        // There are two ways that our page tries to find the content:
        // Method (1): read the registry for the Label and Path of any CDs that are inserted in the drive.
        // Method (2): Try to find a CD drive that looks like the CD 
        public bool InitializeRootPath(string path)
        {
            // Returns without touching the current root, so a null path or a missing database
            // leaves the previous state in place.
            if (path == null || !Database.IsAvailable)
                return false;

            string subPath = path;
            // Tries the full subfolder first, then its parent. With "Extras\Content" under "E:\"
            // that is "E:\Extras\Content", then "E:\Extras", and otherwise "E:\" unchanged.
            if (ContentSubFolder.Length > 0)
            {
                if (Directory.Exists(Path.Combine(subPath, ContentSubFolder)))
                {
                    subPath = Path.Combine(subPath, ContentSubFolder);
                }
                else if (Directory.Exists(Path.Combine(subPath, Path.GetDirectoryName(ContentSubFolder))))
                {
                    subPath = Path.Combine(subPath, Path.GetDirectoryName(ContentSubFolder));
                }
            }

            List<string> folders = new List<string>();
            // The path counts as content only if the database lists at least one top-level folder
            // for these labels that exists on disk under it.
            Database.FindTopLevelFolders(subPath, VolumeLabels, folders);
            if (folders.Count > 0)
            {
                // ContentRoot must be set before RootFolder is built, because the RootFolder
                // constructor reads it.
                ContentRoot = subPath;
                RootFolder = new RootFolder(this);
                NotifyPropertyChanged("IsAvailable");
                return true;
            }
            else
            {
                ContentRoot = null;
                RootFolder = null;
                NotifyPropertyChanged("IsAvailable");
                return false;
            }
        }

        public abstract void Initialize();

        // Get path where the content is sourced.
        // Method 1: look at the registry to see if any of our CDs are inserted
        public bool DiscoverInstalledContent(string strLabel)
        {
            // State is cleared first, so any failure, including a swallowed exception, leaves the
            // provider unavailable.
            try
            {
                ContentRoot = null;
                RootFolder = null;

                string strPath = null;

                RegistryKey localMachine = Registry.LocalMachine;
                // Each subkey is expected to hold the string values "VolumeLabel" and "Path".
                RegistryKey clipartKey = localMachine.OpenSubKey(@"SOFTWARE\Cyrofen\Media");
                if (clipartKey != null)
                {
                    string[] strNames = clipartKey.GetSubKeyNames();

                    foreach (string key in strNames)
                    {
                        RegistryKey mediaKey = clipartKey.OpenSubKey(key);
                        if (mediaKey != null)
                        {
                            string strNewLabel = (string)mediaKey.GetValue("VolumeLabel");
                            if (strNewLabel == strLabel)
                            {
                                strPath = (string)mediaKey.GetValue("Path");
                                strPath = Path.Combine(strPath, ContentSubFolder);
                                if (Directory.Exists(strPath))
                                {
                                    ContentRoot = strPath;
                                    RootFolder = new RootFolder(this);
                                }
                                // Stops at the first subkey with a matching label, even when its
                                // folder does not exist. Later subkeys with the same label are
                                // never checked.
                                mediaKey.Close();
                                break;
                            }
                            mediaKey.Close();
                        }

                    }
                    clipartKey.Close();
                }
            }
            catch (System.Exception)
            {
            }

            // Unlike InitializeRootPath, this does not raise PropertyChanged.
            return (ContentRoot != null);
        }

        // Call this to find the content, using method 2:
        // Try to find a CD drive that looks like the CD 
        public void FindDisc(string strLabel)
        {
            // The handler is attached before the label is set, so a notification raised by setting
            // the label reaches it.
            m_DiscFinder.PropertyChanged += new PropertyChangedEventHandler(OnDiscStatusChanged);
            m_DiscFinder.DiscLabel = strLabel;
        }

        Providers.DiscFinder m_DiscFinder = new Providers.DiscFinder();
        private void OnDiscStatusChanged(object sender, PropertyChangedEventArgs e)
        {
            // If the current contentRoot is still valid, ignore this event
            if (InitializeRootPath(ContentRoot))
                return; 

            // Reached only when the old root no longer holds content. The disc path, or null when
            // no disc is found, becomes the new root.
            ContentRoot = m_DiscFinder.DiscPath;
            if (ContentRoot == null)
            {
                RootFolder = null;
            }
            else
            {
                ContentRoot += ContentSubFolder;
                RootFolder = new RootFolder(this);
            }

            NotifyPropertyChanged("IsAvailable");
        }

        // ISearchProvider
        public Providers.ISearchFolder GetFolder(string path)
        {
            // Wraps any path without checking that it exists.
            return new Folder(path);
        }

        /// <summary>
        /// Construct a search object to use with this search provider.
        /// </summary>
        /// <param name="searchScope">Folder to search inside, or null to perform a search on the entire content.</param>
        /// <param name="bRecursive">True to search any subfolders also.</param>
        /// <param name="includeFilterList">List of file extensions to find, or null if all file types are acceptable.</param>
        /// <param name="includeIfNotTheseFilterList">List of file types that will qualify the file type to be returned in a search. This will override the file types currently present. This value may be null.</param>
        /// <param name="bIncludeFolders">True to also search for folders that match.</param>
        /// <returns></returns>
        public Providers.ISearch NewSearch(Providers.ISearchFolder searchScope, bool bRecursive, List<string> includeFilterList, List<string> includeIfNotTheseFilterList, bool bIncludeFolders)
        {
            return new LegacySearch(this, searchScope, bRecursive, includeFilterList, includeIfNotTheseFilterList, bIncludeFolders);
        }

        public Providers.ISearchResult ConstructSearchResult(string Title, string URI, string CompositeURI, string ThumbnailURI ,  string PurchaseURI)
        {
            return new FileSystemResult(URI);
        }

        public abstract System.Guid Guid { get; }
    }
}
