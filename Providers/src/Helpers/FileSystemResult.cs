/*
 * Presents one file or folder path as a search result. Its title, folder, size and images are all
 * derived from that path, which is also the only value written to and read from XML. Reading
 * Thumbnail while Visible starts loading. The getter first tries the shell's extracted image and
 * then the system image list on the calling thread. If both fail, it returns a frozen empty
 * placeholder and starts a single-threaded apartment thread that extracts the file's icon, or
 * falls back to a frozen no-thumbnail image. Two flags stop repeat loads, and a Thumbnail change
 * notification tells bindings when the image arrives.
 */
using System;
using System.Drawing;
using Providers;
using System.Xml;
using System.Threading;
using ShellInterop;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.IO;

namespace Providers.Helpers
{
    public class FileSystemResult : IconicObject, Providers.ISearchResult, System.Xml.Serialization.IXmlSerializable
    {
        //new Empty PNG Images for Loading/Metadata missing
        private static BitmapImage m_EmptyThumb =
            new BitmapImage(new Uri("pack://application:,,,/Providers;component/EmptyThumb.png",
            UriKind.Absolute));

        private static BitmapImage m_NoThumb =
            new BitmapImage(new Uri("pack://application:,,,/Providers;component/NoThumb.png",
            UriKind.Absolute));

        // Frozen on the thread that made them, so that any thread, the STA loader's among them,
        // may use them.
        static FileSystemResult()
        {
            m_EmptyThumb.Freeze();
            m_NoThumb.Freeze();
        }

        /// <summary>
        /// _path is the only state that WriteXml stores; every other member is computed from it or
        /// cached from it.
        /// </summary>
        private string _path;

        /// <summary>
        /// Thumbnail loading starts or continues only while this is Visible; a hidden result keeps
        /// whatever image it already has.
        /// </summary>
        private Visibility m_Visibility = Visibility.Visible;

        #region Constructors

        public FileSystemResult()
        {

        }

        public FileSystemResult(string path)
        {
            _path = path;
        }

        #endregion

        #region ISearchResult Implementation

        public string Title
        {
            get
            {
                // For C:\Pics\a.jpg this gives a.jpg. A path ending in a separator gives an empty
                // file name, so the directory name is used instead: C:\Pics\ gives Pics, and C:\
                // gives C: once the trailing separator is trimmed.
                string strName = Path.GetFileName(this._path);
                if (strName == "")
                {
                    DirectoryInfo di = new DirectoryInfo(this._path);
                    strName = di.Name.TrimEnd(Path.DirectorySeparatorChar);
                }
                return strName;
            }
        }

        public string URI
        {
            get
            {
                return _path;
            }
        }

        public override string ToString()
        {
            return Title;
        }

        public Guid ProviderGuid
        {
            get
            {
                return SearchProviders.kFileSystemProviderGuid;
            }
        }

        public string Folder
        {
            get
            {
                // Returns null for a root such as C:\.
                return Path.GetDirectoryName(this._path);
            }
        }

        public Visibility Visible
        {
            get { return m_Visibility; }
            set { m_Visibility = value; }
        }

        //FullImage Property
        private BitmapImage _fullImage = null;
        public BitmapImage FullImage
        {
            get
            {
                // Loading failures are swallowed and leave the cache null, so each later read
                // tries again.
                if (_fullImage == null)
                {
                    try
                    {
                        _fullImage = new BitmapImage(new Uri(URI));
                        _fullImage.Freeze();
                    }
                    catch
                    {
                    }
                }
                return _fullImage;
            }
        }

        public string FileSize
        {
            get
            {
                FileInfo info = new FileInfo(URI);
                long lSize = info.Length;
                // Integer division truncates: 1536 bytes gives 1, and anything under 1024 bytes
                // gives 0. FileInfo.Length throws if the file is missing.
                return (lSize / 1024).ToString(); // convert kbytes
            }
        }

        public Uri Logo
        {
            get
            {
                return null;
            }
        }

        public bool IsCompositeAvailable
        {
            get
            {
                string ext = Path.GetExtension(this._path);
                // Only the extension is tested, ignoring case, so photo.JPG counts; the file's
                // contents are never checked.
                bool supported_file = string.Compare(ext, ".jpg", true) == 0 ||
                                      string.Compare(ext, ".png", true) == 0 ||
                                      string.Compare(ext, ".bmp", true) == 0 ||
                                      string.Compare(ext, ".tif", true) == 0 ||
                                      string.Compare(ext, ".gif", true) == 0 ||
                                      string.Compare(ext, ".ico", true) == 0 ||
                                      string.Compare(ext, ".wdp", true) == 0 ||
                                      string.Compare(ext, ".cdr", true) == 0 ||
                                      string.Compare(ext, ".cdt", true) == 0 ||
                                      string.Compare(ext, ".cmx", true) == 0 ||
                                      string.Compare(ext, ".des", true) == 0 ||
                                      string.Compare(ext, ".cpt", true) == 0;

                return supported_file;
            }
        }

        public string ThumbnailURI
        {
            get
            {
                return null;
            }
        }

        public string CompositeURI
        {
            get
            {
                return null;
            }
        }

        public object Composite
        {
            get
            {
                // Falls back to Thumbnail, which can start thumbnail loading as a side effect.
                if (this.FullImage != null)
                    return FullImage;
                else
                    return this.Thumbnail;
            }
        }

        public string PurchaseURI
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// Once a real image or the no-thumbnail image is stored, bRealThumbLoaded stays true and
        /// ends all loading; bLoadingRealThumb blocks a second load while one is pending.
        /// </summary>
        private bool bRealThumbLoaded = false;
        private bool bLoadingRealThumb = false;

        private System.Windows.Media.ImageSource m_Thumbnail = null;
        public object Thumbnail
        {
            get
            {
                if (bRealThumbLoaded)
                    return m_Thumbnail;

                // A hidden result, or one with a load already in progress, returns the current
                // image, which may still be null or the placeholder.
                if (!bLoadingRealThumb && Visible == Visibility.Visible)
                {
                    bLoadingRealThumb = true;
                    LoadThumbMTA();
                    // Null means both the extracted image and the image list failed, so icon
                    // extraction is tried next.
                    if (m_Thumbnail == null)
                    {
                        //else we end up on a bad thread

                        ThreadStart ts = new ThreadStart(() =>
                            {
                                LoadThumbSTA();
                            });
                        //Temporarily Leave Blank
                        m_EmptyThumb.Freeze();
                        m_Thumbnail = m_EmptyThumb;

                        // The fallback runs on its own STA thread, started after the placeholder
                        // is set so that it cannot overwrite the real image. The getter returns the
                        // empty placeholder at once, and the "Thumbnail" notification from that
                        // thread replaces it.
                        Thread aThread = new Thread(ts);
                        // Icon extraction runs in a single-threaded apartment, which the shell's
                        // COM objects expect, instead of on the caller's thread.
                        aThread.SetApartmentState(ApartmentState.STA);
                        aThread.Start();
                    }
                }

                return m_Thumbnail;
            }

        }

        //Updates Thumbnail in MTA 
        public void LoadThumbMTA()
        {
            try
            {
                if (Visible == Visibility.Visible)
                {
                    ImageSource retval = Shell.GetThumbnailFromIExtractImage(_path);

                    if (retval == null)
                    {
                        if (Visible == Visibility.Visible)
                        {
                            retval = GetThumbFromShellImageList();
                        }
                    }

                    // On failure nothing is stored and the loading flag stays set; the getter then
                    // starts the STA thread, whose last step clears it.
                    if (retval != null)
                    {
                        // Freezing lets the UI thread read an image that was created on this
                        // thread.
                        retval.Freeze();
                        m_Thumbnail = retval;
                        bRealThumbLoaded = true;
                        NotifyPropertyChanged("Thumbnail");
                        // reset this flag back
                        bLoadingRealThumb = false;
                    }
                }


            }
            catch (Exception)
            {
            }
        }

        //Updates Thumbnail in STA 
        public void LoadThumbSTA()
        {
            try
            {
                if (Visible == Visibility.Visible)
                {
                    ImageSource image = Shell.GetThumbnailFromIExtractIcon(_path);

                    if (image == null)
                    {
                        // Storing the no-thumbnail image counts as loaded, so the getter never
                        // retries this file.
                        image = m_NoThumb;
                    }

                    image.Freeze();
                    m_Thumbnail = image;
                    bRealThumbLoaded = true;
                    NotifyPropertyChanged("Thumbnail");
                }
            }
            catch (Exception)
            {
            }
            // This is cleared even after an exception or while hidden; bRealThumbLoaded is then
            // still false, so the next Thumbnail read retries the whole load.
            bLoadingRealThumb = false;
        }

        //Alternative way to load thumbnails
        private ImageSource GetThumbFromShellImageList()
        {
            Shell32.SHFILEINFO shinfo = new Shell32.SHFILEINFO();
            // SHGFI_USEFILEATTRIBUTES makes the shell pick the icon from the name and the given
            // attributes, so the file need not exist; iIcon receives an index into the system
            // image list.
            IntPtr uResult = Shell32.SHGetFileInfo(
                _path,
                (int)Shell32.FILE_ATTRIBUTE_NORMAL,
                ref shinfo,
                (uint)Marshal.SizeOf(shinfo),
                Shell32.SHGFI.SHGFI_SYSICONINDEX | Shell32.SHGFI.SHGFI_USEFILEATTRIBUTES);


            // could not find an icon
            if (shinfo.iIcon == 0)
                return null;

            // Lets get a handle to the shell32 ImageList of icons
            IntPtr imglst = IntPtr.Zero;
            // SHIL_JUMBO selects the largest system image list, so the icon is taken at its
            // biggest size.
            Shell32.SHGetImageList(
                (int)Shell32.SHIL.SHIL_JUMBO,
                ref Shell32.IID_IImageList,
                ref imglst);

            //extract the icon from the image list
            IntPtr hIcon =
                Shell32.ImageList_GetIcon(
                imglst,
                shinfo.iIcon,
                (int)Shell32.ILD_FLAGS.ILD_NORMAL);
            // Icon.FromHandle does not take ownership of hIcon, so it is destroyed explicitly
            // below.
            System.Drawing.Icon icon = System.Drawing.Icon.FromHandle(hIcon);
            System.Drawing.Bitmap bitmap = icon.ToBitmap();

            IntPtr hBitmap = bitmap.GetHbitmap();

            // The pixels are copied into a WPF bitmap, so hIcon, hBitmap and the GDI+ bitmap can
            // all be released right after.
            ImageSource wpfBitmap =
                 Imaging.CreateBitmapSourceFromHBitmap(
                     hBitmap,
                     IntPtr.Zero,
                     Int32Rect.Empty,
                     BitmapSizeOptions.FromEmptyOptions());
            wpfBitmap.Freeze();

            Shell32.DestroyIcon(hIcon);
            Shell32.DeleteObject(hBitmap);
            bitmap.Dispose();

            return wpfBitmap;

        }

        #endregion

        #region IXmlSerializable Members

        public void WriteXml(System.Xml.XmlWriter writer)
        {
            writer.WriteAttributeString("path", this._path);
        }

        public void ReadXml(System.Xml.XmlReader reader)
        {
            _path = reader.GetAttribute("path");
            // Skip moves the reader past this element, so the serializer resumes at the next node.
            reader.Skip();
        }

        public System.Xml.Schema.XmlSchema GetSchema()
        {
            return null;
        }

        #endregion
    }
}
