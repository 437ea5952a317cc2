/*
 * Represents the top of one provider's content as a search folder, titled with the provider's
 * title and located at its content root. Its children are the catalogue's top-level folders that
 * exist on disk, and they are fetched once, at construction.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Media.Imaging;

namespace SearchLegacy
{
    class RootFolder : Providers.ISearchFolder
    {
        string the_Title;
        public string Title
        {
            get { return the_Title; }
            private set { the_Title = value; }
        }

        string the_Path;
        public string Path
        {
            get
            {
                return the_Path;
            }

            private set
            {
                the_Path = value;
            }
        }

        public override string ToString()
        {
            return Title;
        }

        Providers.SearchList<Providers.ISearchFolder> the_SubFolders;
        public Providers.SearchList<Providers.ISearchFolder> Subfolders
        {
            get 
            { 
                return the_SubFolders; 
            }
            private set { the_SubFolders = value; }
        }

        public bool HasChildren
        {
            get { return (Subfolders.Count > 0); }
        }

        /// <summary>
        /// Reads ContentRoot, Title and VolumeLabels from the provider at this moment, so the
        /// provider must set ContentRoot before constructing it. The copied values are not updated
        /// later.
        /// </summary>
        public RootFolder(BaseLegacyProvider provider)
        {
            Subfolders = new Providers.SearchList<Providers.ISearchFolder>();

            Title = provider.Title;

            Path = provider.ContentRoot;

            // When the catalogue cannot open, the folder still exists but has no children, and
            // HasChildren is false.
            if (provider.Database.IsAvailable)
            {
                // Add in the subfolders that can be found at this level in the folder hierarchy, if any
                List<string> folders = new List<string>();
                provider.Database.FindTopLevelFolders(provider.ContentRoot, provider.VolumeLabels, folders);
                foreach (string path in folders)
                {
                    DirectoryInfo dirInfo = new DirectoryInfo(path);
                    Subfolders.Add(new Folder(dirInfo.FullName));
                }
            }
        }

        public ImageSource Icon
        {
            get
            {
                // A new image is created on every read. Freeze makes it immutable so WPF can share
                // it across threads.
                BitmapImage bmp = new BitmapImage(new Uri("pack://application:,,,/SearchLegacyContent;component/content_present.png", UriKind.Absolute));
                bmp.Freeze();
                return bmp;
            }
        }
    }
}
