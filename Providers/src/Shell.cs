using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Providers;

namespace ShellInterop
{
    /// <summary>
    /// Thumbnails and icons of a file from the shell's extractors; each returns null on any failure
    /// instead of throwing, and frees every handle, PIDL and COM object it used.
    /// </summary>
    public class Shell
    {
        /// <summary>
        /// The item's thumbnail from its IExtractImage handler, as a frozen ImageSource.
        /// </summary>
        public static ImageSource GetThumbnailFromIExtractImage(string path)
        {
            IUnknown unknown = GetUIObject(path, Shell32.IID_IExtractImage);
            if (unknown == null)
                return null;

            IntPtr hBitmap = IntPtr.Zero;
            ImageSource image = null;
            try
            {
                IExtractImage extractImage = (IExtractImage)unknown;
                StringBuilder location = new StringBuilder(Shell32.MAX_PATH);
                int priority = 0;
                SIZE size = new SIZE(256, 256);
                int flags = (int)(Shell32.IEIFLAG.IEIFLAG_ORIGSIZE | Shell32.IEIFLAG.IEIFLAG_QUALITY);
                // Both calls throw on a failed HRESULT, E_PENDING included.
                extractImage.GetLocation(location, location.Capacity, ref priority, ref size, 32, ref flags);
                extractImage.Extract(out hBitmap);
                image = ToImageSource(hBitmap);
            }
            catch (Exception)
            {
            }
            finally
            {
                if (hBitmap != IntPtr.Zero)
                    Shell32.DeleteObject(hBitmap);
                Marshal.ReleaseComObject(unknown);
            }

            return image;
        }

        /// <summary>
        /// The item's icon from its IExtractIcon handler, or from IExtractIconA where the item has
        /// only that, as a frozen ImageSource.
        /// </summary>
        public static ImageSource GetThumbnailFromIExtractIcon(string path)
        {
            IUnknown unknown = GetUIObject(path, Shell32.IID_IExtractIcon);
            if (unknown == null)
                unknown = GetUIObject(path, Shell32.IID_IExtractIconA);
            if (unknown == null)
                return null;

            IntPtr hIconLarge = IntPtr.Zero;
            IntPtr hIconSmall = IntPtr.Zero;
            ImageSource image = null;
            try
            {
                StringBuilder iconFile = new StringBuilder(Shell32.MAX_PATH);
                // Low word: the large icon's size; high word: the small icon's size.
                UInt32 nIconSize = Shell32.MakeLong(256, 16);
                if (unknown is IExtractIcon)
                {
                    IExtractIcon extractIcon = (IExtractIcon)unknown;
                    int index = 0;
                    uint flags = 0;
                    if (extractIcon.GetIconLocation((uint)Shell32.GILFLAG.GIL_FORSHELL, iconFile, iconFile.Capacity, ref index, ref flags) == IntPtr.Zero)
                        extractIcon.Extract(iconFile, index, out hIconLarge, out hIconSmall, nIconSize);
                }
                else
                {
                    IExtractIconA extractIcon = (IExtractIconA)unknown;
                    int index;
                    uint flags;
                    if (extractIcon.GetIconLocation((uint)Shell32.GILFLAG.GIL_FORSHELL, iconFile, iconFile.Capacity, out index, out flags) == IntPtr.Zero)
                        extractIcon.Extract(iconFile.ToString(), (uint)index, out hIconLarge, out hIconSmall, nIconSize);
                }

                if (hIconLarge != IntPtr.Zero)
                {
                    // As in FileSystemResult.GetThumbFromShellImageList: icon, then a GDI bitmap.
                    System.Drawing.Icon icon = System.Drawing.Icon.FromHandle(hIconLarge);
                    System.Drawing.Bitmap bitmap = icon.ToBitmap();
                    IntPtr hBitmap = bitmap.GetHbitmap();
                    image = ToImageSource(hBitmap);
                    Shell32.DeleteObject(hBitmap);
                    bitmap.Dispose();
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                if (hIconLarge != IntPtr.Zero)
                    Shell32.DestroyIcon(hIconLarge);
                if (hIconSmall != IntPtr.Zero)
                    Shell32.DestroyIcon(hIconSmall);
                Marshal.ReleaseComObject(unknown);
            }

            return image;
        }

        /// <summary>
        /// Copies the pixels of an HBITMAP into a frozen WPF image; the caller still frees the
        /// handle.
        /// </summary>
        static ImageSource ToImageSource(IntPtr hBitmap)
        {
            ImageSource wpfBitmap = Imaging.CreateBitmapSourceFromHBitmap(
                hBitmap,
                IntPtr.Zero,
                Int32Rect.Empty,
                BitmapSizeOptions.FromEmptyOptions());
            wpfBitmap.Freeze();
            return wpfBitmap;
        }

        /// <summary>
        /// Asks the item's parent folder for a UI object of the given interface; the caller owns
        /// and releases the result. Returns null on any failure.
        /// </summary>
        static IUnknown GetUIObject(string path, Guid riid)
        {
            IShellFolder parentFolder = null;
            IntPtr pidl = IntPtr.Zero;
            IUnknown unknown = null;

            try
            {
                parentFolder = ShellUtils.GetShellFolder(Path.GetDirectoryName(path));
                if (parentFolder != null)
                {
                    // The PIDL is relative to the parent, as GetUIObjectOf wants it.
                    uint cbEaten = 0;
                    Shell32.SFGAO sfInOut = 0;
                    if (parentFolder.ParseDisplayName(IntPtr.Zero, IntPtr.Zero, Path.GetFileName(path), ref cbEaten, out pidl, ref sfInOut) == Shell32.S_OK)
                    {
                        int reserved;
                        if (parentFolder.GetUIObjectOf(IntPtr.Zero, 1, ref pidl, ref riid, out reserved, ref unknown) != Shell32.S_OK)
                            unknown = null;
                    }
                }
            }
            catch (Exception)
            {
                unknown = null;
            }
            finally
            {
                if (pidl != IntPtr.Zero)
                    Marshal.FreeCoTaskMem(pidl);
                if (parentFolder != null)
                    Marshal.ReleaseComObject(parentFolder);
            }

            return unknown;
        }
    }
}
