using System;
using System.Runtime.InteropServices;
using System.Text;

// Provides access to some unmanaged Win32 Functions

namespace Providers
{
    /// <summary>
    /// Thin P/Invoke and constant holder for shell32, shlwapi, comctl32, gdi32 and user32 calls; it
    /// holds no state, so every member is static or a type.
    /// </summary>
    public class Shell32
    {
        /// <summary>
        /// Character count for fixed path buffers; SHFILEINFO.szDisplayName and the display name
        /// buffers in ShellUtils are sized from it.
        /// </summary>
        public const int MAX_PATH = 260;

        /// <summary>
        /// HRESULT success values; S_FALSE also counts as success, so a check against S_OK alone
        /// treats it as failure.
        /// </summary>
        public const int S_OK = 0;
        public const int S_FALSE = 1;

        public const UInt32 FILE_ATTRIBUTE_READONLY = 0x00000001;
        public const UInt32 FILE_ATTRIBUTE_HIDDEN = 0x00000002;
        public const UInt32 FILE_ATTRIBUTE_SYSTEM = 0x00000004;
        public const UInt32 FILE_ATTRIBUTE_DIRECTORY = 0x00000010;
        public const UInt32 FILE_ATTRIBUTE_ARCHIVE = 0x00000020;
        public const UInt32 FILE_ATTRIBUTE_DEVICE = 0x00000040;
        public const UInt32 FILE_ATTRIBUTE_NORMAL = 0x00000080;
        public const UInt32 FILE_ATTRIBUTE_TEMPORARY = 0x00000100;
        public const UInt32 FILE_ATTRIBUTE_SPARSE_FILE = 0x00000200;
        public const UInt32 FILE_ATTRIBUTE_REPARSE_POINT = 0x00000400;
        public const UInt32 FILE_ATTRIBUTE_COMPRESSED = 0x00000800;
        public const UInt32 FILE_ATTRIBUTE_OFFLINE = 0x00001000;
        public const UInt32 FILE_ATTRIBUTE_NOT_CONTENT_INDEXED = 0x00002000;
        public const UInt32 FILE_ATTRIBUTE_ENCRYPTED = 0x00004000;

        /// <summary>
        /// These are mutable static fields because they are passed by ref to COM calls; reassigning
        /// one changes every later call.
        /// </summary>
        public static Guid IID_IShellFolder = new Guid("{000214E6-0000-0000-C000-000000000046}");
        public static Guid IID_IExtractImage = new Guid("{BB2E617C-0920-11d1-9A0B-00C04FC2D6C1}");
        public static Guid IID_IExtractIcon = new Guid("{000214fa-0000-0000-c000-000000000046}");
        /// <summary>
        /// Each GUID must match the GuidAttribute on the interface of the same name, or the cast of
        /// the returned pointer fails.
        /// </summary>
        public static Guid IID_IExtractIconA = new Guid("{000214eb-0000-0000-c000-000000000046}");
        public static Guid IID_IImageList = new Guid("{46EB5926-582E-4017-9FDF-E8998DAA0950}");



        /// <summary>
        /// Flags passed to IExtractIcon.GetIconLocation; GIL_CHECKSHIELD and GIL_ASYNC must not be
        /// combined.
        /// </summary>
        [Flags]
        public enum GILFLAG : uint
        {
            GIL_OPENICON = 0x0001,      // allows containers to specify an "open" look
            GIL_FORSHELL = 0x0002,      // icon is to be displayed in a ShellFolder
            GIL_ASYNC = 0x0020,         // this is an async extract, return E_PENDING
            GIL_DEFAULTICON = 0x0040,   // get the default icon location if the final one takes too long to get
            GIL_FORSHORTCUT = 0x0080,   // the icon is being retrieved for a shortcut This value is available Windows 2000 onward. 
            GIL_CHECKSHIELD = 0x0200,   // Return the icon with a UAC shield if it is required for the action.
                                        //   Introduced in Windows Vista. 
                                        // The icon location is not added to the cache.
                                        // You cannot use this value together with GIL_ASYNC.
        }

        /// <summary>
        /// Some of these values are inputs to IExtractImage.GetLocation and others come back from
        /// it in pdwFlags, so test returned flags bit by bit.
        /// </summary>
        [Flags]
        public enum IEIFLAG
        {
            IEIFLAG_ASYNC = 0x0001,     // ask the extractor if it supports ASYNC extract (free threaded)
            IEIFLAG_CACHE = 0x0002,     // returned from the extractor if it does NOT cache the thumbnail
            IEIFLAG_ASPECT = 0x0004,    // passed to the extractor to beg it to render to the aspect ratio of the supplied rect
            IEIFLAG_OFFLINE = 0x0008,   // if the extractor shouldn't hit the net to get any content neede for the rendering
            IEIFLAG_GLEAM = 0x0010,     // does the image have a gleam ? this will be returned if it does
            IEIFLAG_SCREEN = 0x0020,    // render as if for the screen (this is exlusive with IEIFLAG_ASPECT )
            IEIFLAG_ORIGSIZE = 0x0040,  // render to the approx size passed, but crop if neccessary
            IEIFLAG_NOSTAMP = 0x0080,   // returned from the extractor if it does NOT want an icon stamp on the thumbnail
            IEIFLAG_NOBORDER = 0x0100,  // returned from the extractor if it does NOT want an a border around the thumbnail
            IEIFLAG_QUALITY = 0x0200,   // passed to the Extract method to indicate that a slower, higher quality 
                                        // thumbnail should be produced
            IEIFLAG_REFRESH = 0x0400    // returned from the extractor if it would like to have Refresh be availible 
                                        // when it is invoked (this also typically means the extraction was slow)
        }

        /// <summary>
        /// Several names share one value (BLEND25 and FOCUS, BLEND50, SELECTED and BLEND), so a
        /// value cannot be turned back into a single name.
        /// </summary>
        [Flags]
        public enum ILD_FLAGS
        {
            ILD_NORMAL = 0x00000000,
            ILD_TRANSPARENT = 0x00000001,
            ILD_BLEND25 = 0x00000002,
            ILD_FOCUS = 0x00000002,
            ILD_BLEND50 = 0x00000004,
            ILD_SELECTED = 0x00000004,
            ILD_BLEND = 0x00000004, // Blend 50%
            ILD_MASK = 0x00000010,
            ILD_IMAGE = 0x00000020,
            ILD_ROP = 0x00000040,
            ILD_OVERLAYMASK = 0x00000F00,
            ILD_PRESERVEALPHA = 0x00001000,  // Preserve the alpha in ILD_BLEND. PerUser/PerMonitor.
            ILD_SCALE = 0x00002000,  // Scale the imagelist graphic. PerUser/PerMonitor.
            ILD_DPISCALE = 0x00004000,  // Scale the imagelist graphic if the image is larger than the system metric. PerMonitor.
            ILD_ASYNC = 0x00008000,
        }

        /// <summary>
        /// Attribute bits used in and out of ParseDisplayName and GetAttributesOf; CONTENTSMASK and
        /// HASSUBFOLDER share 0x80000000, as do CANMONIKER, HASSTORAGE and STREAM at 0x00400000.
        /// </summary>
        [Flags]
        public enum SFGAO : uint
        {
            SFGAO_BROWSABLE = 0x08000000,
            SFGAO_CANCOPY = 1,				    // Objects can be copied
            SFGAO_CANDELETE = 0x00000020,		// Objects can be deleted
            SFGAO_CANLINK = 4,				    // Objects can be linked
            SFGAO_CANMONIKER = 0x00400000,		// Not supported
            SFGAO_CANMOVE = 0x00000002,       	// Objects can be moved
            SFGAO_CANRENAME = 0x00000010,   	// Objects can be renamed
            /// <summary>
            /// Mask values combine several flags; test them with an AND rather than an equality
            /// check.
            /// </summary>
            SFGAO_CAPABILITYMASK = 0x00000177,
            SFGAO_COMPRESSED = 0x04000000,      // Object is compressed (use alt color)
            SFGAO_CONTENTSMASK = 0x80000000,
            SFGAO_DISPLAYATTRMASK = 0x000FC000,
            SFGAO_DROPTARGET = 0x00000100,      // Supports drop target
            SFGAO_ENCRYPTED = 0x00002000,       // Object is encrypted (use alt color)
            SFGAO_FILESYSANCESTOR = 0x10000000, // May contain children with SFGAO_FILESYSTEM
            SFGAO_FILESYSTEM = 0x40000000,      // Support file system (including root)
            SFGAO_FOLDER = 0x20000000,          // Support folder
            SFGAO_GHOSTED = 0x00008000,         // Ghosted icon
            SFGAO_HASPROPSHEET = 0x00000040,    // Has Properties
            SFGAO_HASSTORAGE = 0x00400000,
            SFGAO_HASSUBFOLDER = 0x80000000,    // Objects may contain folders beneath this folder (even if hidden)
            SFGAO_HIDDEN = 0x00080000,          // Hidden object
            SFGAO_ISSLOW = 0x00004000,          // Slow object (access ouside of kernel)
            SFGAO_LINK = 0x00010000,            // Shortcut object
            SFGAO_NEWCONTENT = 0x00200000,
            SFGAO_NONENUMERATED = 0x00100000,       // Non enumerated object (may not appear in folder view)
            SFGAO_READONLY = 0x00040000,    // Readonly object
            SFGAO_REMOVABLE = 0x02000000,   // Object is removable
            SFGAO_SHARE = 0x00020000,       // Shared
            SFGAO_STORAGE = 0x00000008,     // Support read/write stream
            SFGAO_STORAGEANCESTOR = 0x00800000,
            SFGAO_STORAGECAPMASK = 0x70C50008,		// For determining storage capabilities, ie for open/save semantics
            SFGAO_STREAM = 0x00400000,
            SFGAO_VALIDATE = 0x01000000     // Validate media before handing off to avoid thrashing of network or removable media (dangerous)
        }

        /// <summary>
        /// Enumeration filter for EnumObjects; pass FOLDERS, NONFOLDERS or both, because with
        /// neither the enumeration may return nothing.
        /// </summary>
        [Flags]
        public enum SHCONTF
        {
            SHCONTF_FOLDERS = 0x00000020,           // only want folders enumerated (SFGAO_FOLDER)
            SHCONTF_NONFOLDERS = 0x00000040,        // include non folders
            SHCONTF_INCLUDEHIDDEN = 0x00000080,     // show items normally hidden
            SHCONTF_INIT_ON_FIRST_NEXT = 0x00000100,    // allow EnumObject() to return before validating enum
            SHCONTF_NETPRINTERSRCH = 0x00000200,    // hint that client is looking for printers
            SHCONTF_SHAREABLE = 0x00000400,          // hint that client is looking sharable resources (remote shares)
            SHCONTF_STORAGE = 0x00000800                    // include all items with accessible storage and their ancestors
        }


        [DllImport("shell32.dll")]
        public static extern IntPtr ShellExecute(IntPtr hwnd, string lpOperation, string lpFile, string lpParameters, string lpDirectory, int nShowCmd);

        /// <summary>
        /// Sequential layout with fixed-size TCHAR buffers must match the native struct byte for
        /// byte; the size passed as cbFileInfo comes from Marshal.SizeOf of this type.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct SHFILEINFO
        {
            public IntPtr hIcon;
            public Int32 iIcon;
            public int dwAttributes;

            /// <summary>
            /// Fixed at MAX_PATH characters; longer display names are cut off to fit.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = Shell32.MAX_PATH)]
            public string szDisplayName;
            
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        }

        [Flags]
        public enum SHGDN : int
        {
            SHGDN_NORMAL = 0x0000,
            SHGDN_INFOLDER = 0x0001,
            SHGDN_FOREDITING = 0x1000,
            SHGDN_FORADDRESSBAR = 0x4000,
            SHGDN_FORPARSING = 0x8000
        }

        /// <summary>
        /// Values below 0x100 are modifiers (icon size, PIDL input, file attributes) and are OR-ed
        /// with one of the request flags above them.
        /// </summary>
        [Flags]
        public enum SHGFI : int
        {
            SHGFI_ICON = 0x100,
            SHGFI_DISPLAYNAME = 0x200,
            SHGFI_TYPENAME = 0x400,
            SHGFI_ATTRIBUTES = 0x800,
            SHGFI_ICONLOCATION = 0x1000,
            SHGFI_EXETYPE = 0x2000,
            SHGFI_SYSICONINDEX = 0x4000,
            SHGFI_LINKOVERLAY = 0x8000,
            SHGFI_SELECTED = 0x10000,
            SHGFI_ATTR_SPECIFIED = 0x20000,
            /// <summary>
            /// Zero, so it is the default whenever SMALLICON is not set and cannot be tested with
            /// an AND.
            /// </summary>
            SHGFI_LARGEICON = 0x0,
            SHGFI_SMALLICON = 0x1,
            SHGFI_OPENICON = 0x2,
            SHGFI_SHELLICONSIZE = 0x4,
            /// <summary>
            /// With this flag the first argument is a PIDL, so use the IntPtr overload below.
            /// </summary>
            SHGFI_PIDL = 0x8,
            SHGFI_USEFILEATTRIBUTES = 0x10,
            SHGFI_ADDOVERLAYS = 0x000000020,
            SHGFI_OVERLAYINDEX = 0x000000040,
        }

        /// <summary>
        /// String overload; the struct size is passed as uint here and as int in the PIDL overload.
        /// </summary>
        [DllImport("shell32")]
        public static extern IntPtr SHGetFileInfo(
            string pszPath,
            int dwFileAttributes,
            ref SHFILEINFO psfi,
            uint cbFileInfo,
            SHGFI uFlags);

        [DllImport("shell32")]
        public static extern IntPtr SHGetFileInfo(
            IntPtr ppidl,
            int dwFileAttributes,
            ref SHFILEINFO sfi,
            int cbFileInfo,
            SHGFI uFlags);

        [DllImport("shell32.dll")]
        public static extern IntPtr ExtractIcon(int hInst, string FileName, int nIconIndex);

        [DllImport("shell32.dll")]
        public static extern bool SHGetSpecialFolderPath(IntPtr hwndOwner, [Out] StringBuilder lpszPath, CSIDL nFolder, bool fCreate);

        [DllImport("shell32.dll")]
        public static extern int SHGetFolderPath(IntPtr hwndOwner, CSIDL nFolder, IntPtr hToken, int dwFlags, [Out] StringBuilder lpszPath);

        /// <summary>
        /// The returned PIDL is allocated by the shell, and the caller must free it with
        /// Marshal.FreeCoTaskMem.
        /// </summary>
        [DllImport("shell32.dll", SetLastError = true)]
        public static extern int SHGetSpecialFolderLocation(IntPtr hwndOwner, CSIDL nFolder, out IntPtr ppidl);

        [DllImport("shell32.dll", SetLastError = false)]
        public static extern int SHGetFolderLocation(IntPtr hwndOwner, CSIDL nFolder, IntPtr hToken, uint dwReserved, out IntPtr ppidl);

        /// <summary>
        /// Wide entry point; the buffer must hold at least MAX_PATH characters.
        /// </summary>
        [DllImport("shell32.dll")]
        public static extern bool SHGetPathFromIDListW(IntPtr pidl, [MarshalAs(UnmanagedType.LPTStr)] StringBuilder pszPath);

        /// <summary>
        /// Returns a raw IUnknown pointer that carries a reference the caller must release.
        /// </summary>
        [DllImport("shell32.dll", SetLastError = false)]
        public static extern int SHGetDesktopFolder(out IntPtr ppshf);

        [DllImport("gdi32", CharSet = CharSet.Auto)]
        public static extern int DeleteObject(IntPtr hObject);

        /// <summary>
        /// Copies and frees the string held in a STRRET; cchBuf is the buffer size in characters.
        /// </summary>
        [DllImport("shlwapi.dll", CharSet = CharSet.Auto, SetLastError = true)]
        public static extern int StrRetToBuf(IntPtr pstr, IntPtr pidl, StringBuilder pszBuf, int cchBuf);


        [DllImport("comctl32")]
        public static extern IntPtr ImageList_GetIcon(IntPtr himl, int i, int flags);

        /// <summary>
        /// Imported by ordinal because the function has no exported name on older systems.
        /// </summary>
        [DllImport("shell32.dll", EntryPoint = "#727")]
        public static extern int SHGetImageList(int iImageList, ref Guid riid, ref IntPtr handle);

        [DllImport("user32.dll")] 
        public static extern int DestroyIcon(IntPtr HICON); 



        /// <summary>
        /// Image list sizes for SHGetImageList; these are plain indexes, not bit flags, despite the
        /// Flags attribute.
        /// </summary>
        [Flags]
        public enum SHIL : uint
        {
            SHIL_LARGE = 0,
            SHIL_SMALL = 1,
            SHIL_EXTRALARGE = 2,
            SHIL_SYSSMALL = 3,
            SHIL_JUMBO = 4
        }


        /// <summary>
        /// uType picks which field of the union u is valid. u follows uType at a pointer's
        /// alignment, offset 4 in a 32-bit process and 8 in a 64-bit one, and has room for the
        /// MAX_PATH bytes of cStr.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct STRRET
        {
            public uint uType;
            public UNION u;

            [StructLayout(LayoutKind.Explicit, Size = MAX_PATH, Pack = 8)]
            public struct UNION
            {
                [FieldOffset(0)]
                public IntPtr pOleStr;
                [FieldOffset(0)]
                public IntPtr pStr;
                [FieldOffset(0)]
                public uint uOffset;   // offset into OLESTR for STRRET_OFFSET
                [FieldOffset(0)]
                public IntPtr cStr;    // buffer for STRRET_CSTR
            }
        }
        
        /// <summary>
        /// Packs two 16-bit halves into a DWORD; lowPart is cast to UInt16 first so a negative
        /// value does not sign-extend over the high half. Example: low -1, high 2 gives 0x0002FFFF.
        /// </summary>
        public static UInt32 MakeLong(Int16 lowPart, Int16 highPart)
        {
            return (UInt32)((UInt16)lowPart | (highPart << 16));
        }
    }
}
