/*
 * Wraps a disk directory as a browsable search folder. Its title is the directory's name, and its
 * children are found on first use from the file system rather than from the catalogue.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;

namespace SearchLegacy
{
    class Folder : Providers.ISearchFolder
    {
        string the_Title;
        public string Title
        {
            get { return the_Title; }
            private set { the_Title = value; }
        }

        string _path;
        public string Path
        {
            get
            {
                return _path;
            }
        }

        public ImageSource Icon
        {
            get { 
                // Folders have no icon
                return null;
            }
        }

        public override string ToString()
        {
            return Title;
        }

        /// <summary>
        /// Reading this lists the directory on first access, so it costs a disk read.
        /// </summary>
        public bool HasChildren
        {
            get { return (Subfolders.Count > 0); }
        }

        // Lazy create a list of the subfolders
        Providers.SearchList<Providers.ISearchFolder> _subFolders = null;
        /// <summary>
        /// The list is built once and cached, so later changes on disk are not seen. A listing
        /// error leaves whatever was added before it, which may be an empty list.
        /// </summary>
        public Providers.SearchList<Providers.ISearchFolder> Subfolders
        {
            get
            {
                if (_subFolders == null)
                {
                    try
                    {
                        // The list is assigned before the loop so the Subfolders call inside the
                        // loop returns this same list instead of rebuilding it.
                        _subFolders = new Providers.SearchList<Providers.ISearchFolder>();
                        string[] strFolders = Directory.GetDirectories(_path);
                        foreach (string strFolder in strFolders)
                        {
                            DirectoryInfo dirInfo = new DirectoryInfo(strFolder);
                            Subfolders.Add(new Folder(dirInfo.FullName));
                        }
                    }
                    catch(Exception) { }
                }

                return _subFolders;
            }

        }

        public Folder(string path)
        {
            _path = path;
            DirectoryInfo dirInfo = new DirectoryInfo(path);
            // For example, D:\Animals\Cats gives the title Cats.
            Title = dirInfo.Name.TrimEnd(new char[] { System.IO.Path.DirectorySeparatorChar });
        }
    }
}
