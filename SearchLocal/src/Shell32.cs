using System;
using System.Runtime.InteropServices;
using System.Text;
using Providers;

namespace SearchLocal
{
  /// <summary>
  /// P/Invoke declarations and constants. Their values and layouts must match the Windows headers
  /// they mirror.
  /// </summary>
  public class Shell32
  {
    public const int MAX_PATH = 260; // only necessary when not using Unicode
    public const int S_OK = 0;
    public const int S_FALSE = 1;

    public const uint FILE_ATTRIBUTE_READONLY = (0x00000001);
    public const uint FILE_ATTRIBUTE_HIDDEN = (0x00000002);
    public const uint FILE_ATTRIBUTE_SYSTEM = (0x00000004);
    /// <summary>
    /// Attribute values are single bits combined with OR, e.g. a hidden directory is 0x10 | 0x02 =
    /// 0x12.
    /// </summary>
    public const uint FILE_ATTRIBUTE_DIRECTORY = (0x00000010);
    public const uint FILE_ATTRIBUTE_ARCHIVE = (0x00000020);
    public const uint FILE_ATTRIBUTE_DEVICE = (0x00000040);
    public const uint FILE_ATTRIBUTE_NORMAL = (0x00000080);
    public const uint FILE_ATTRIBUTE_TEMPORARY = (0x00000100);
    public const uint FILE_ATTRIBUTE_SPARSE_FILE = (0x00000200);
    public const uint FILE_ATTRIBUTE_REPARSE_POINT = (0x00000400);
    public const uint FILE_ATTRIBUTE_COMPRESSED = (0x00000800);
    public const uint FILE_ATTRIBUTE_OFFLINE = (0x00001000);
    public const uint FILE_ATTRIBUTE_NOT_CONTENT_INDEXED = (0x00002000);
    public const uint FILE_ATTRIBUTE_ENCRYPTED = (0x00004000);

    // CIID for shell32.dll version 6.0.2900.5512
    public static Guid IID_IShellFolder = new Guid("{000214E6-0000-0000-C000-000000000046}");  

    // The ShellExecute function returns a value greater than 32 if successful, or a value less than 32 if an error occurred.
    [DllImport("shell32.dll")]
    public static extern IntPtr ShellExecute(IntPtr hwnd, String lpOperation, String lpFile, String lpParameters, String lpDirectory, int nShowCmd);

    [DllImport("shell32")]
    public static extern IntPtr SHGetFileInfo(
        string pszPath,
        int dwFileAttributes,
        ref SHFILEINFO psfi,
        uint cbFileInfo,
        SHGFI uFlags);

    // C# declaration
    // 
    // MSDN for first parameter: http://msdn2.microsoft.com/en-us/library/aa939399(VS.85).aspx
    // 
    // "We just defined the first parameter as IntPtr instead of as pointer type. 
    // We used ByVal as the marshalling scheme rather than ByRef. 
    // Using ByRef specifies that you are passing a pointer to a structure, 
    // but you have already defined the pointer type on the stack as IntPtr. 
    // If you use ByRef instead of ByVal, the CLR marshals a pointer to the structure to the native code. 
    // When the DLL function tries to dereference the pointer to the pointer, 
    // it encounters an address exception and the runtime throws an exception."
    [DllImport("shell32")]
    public static extern IntPtr SHGetFileInfo(
        IntPtr ppidl,
        int dwFileAttributes,
        ref SHFILEINFO sfi,
        int cbFileInfo,
        SHGFI uFlags);


    /// <summary>
    /// The returned icon handle belongs to the caller and must be destroyed, as the folder Icon
    /// getters do.
    /// </summary>
    [DllImport("shell32.dll")]
    public static extern IntPtr ExtractIcon(int hInst, string FileName, int nIconIndex);

    [Flags]
    public enum SFGAO : uint
    {
      /// <summary>
      /// Several names share a bit: CANMONIKER, HASSTORAGE and STREAM are all 0x00400000, and
      /// CONTENTSMASK and HASSUBFOLDER are both 0x80000000. Testing one tests them all, and
      /// ToString shows only one name.
      /// </summary>
      SFGAO_BROWSABLE = 0x8000000,
      SFGAO_CANCOPY = 0x00000001,
      SFGAO_CANDELETE = 0x00000020,
      SFGAO_CANLINK = 0x00000004,
      SFGAO_CANMONIKER = 0x00400000,
      SFGAO_CANMOVE = 0x00000002,
      SFGAO_CANRENAME = 0x00000010,
      /// <summary>
      /// Mask values cover several bits. Compare against them with AND, not equality.
      /// </summary>
      SFGAO_CAPABILITYMASK = 0x00000177,
      SFGAO_COMPRESSED = 0x04000000,
      SFGAO_CONTENTSMASK = 0x80000000,
      SFGAO_DISPLAYATTRMASK = 0x000FC000,
      SFGAO_DROPTARGET = 0x00000100,
      SFGAO_ENCRYPTED = 0x00002000,
      SFGAO_FILESYSANCESTOR = 0x10000000,
      SFGAO_FILESYSTEM = 0x40000000,
      SFGAO_FOLDER = 0x20000000,
      SFGAO_GHOSTED = 0x00008000,
      SFGAO_HASPROPSHEET = 0x00000040,
      SFGAO_HASSTORAGE = 0x00400000,
      SFGAO_HASSUBFOLDER = 0x80000000,
      SFGAO_HIDDEN = 0x00080000,
      SFGAO_ISSLOW = 0x00004000,
      SFGAO_LINK = 0x00010000,
      SFGAO_NEWCONTENT = 0x00200000,
      SFGAO_NONENUMERATED = 0x00100000,
      SFGAO_READONLY = 0x00040000,
      SFGAO_REMOVABLE = 0x02000000,
      SFGAO_SHARE = 0x00020000,
      SFGAO_STORAGE = 0x00000008,
      SFGAO_STORAGEANCESTOR = 0x00800000,
      SFGAO_STORAGECAPMASK = 0x70C50008,
      SFGAO_STREAM = 0x00400000,
      SFGAO_VALIDATE = 0x01000000
    }

    [Flags]
    public enum SHCONTF : int
    {
      /// <summary>
      /// Flags combine with OR, e.g. folders plus non-folders is 32 | 64 = 96.
      /// </summary>
      SHCONTF_FOLDERS = 32,
      SHCONTF_NONFOLDERS = 64,
      SHCONTF_INCLUDEHIDDEN = 128,
      SHCONTF_INIT_ON_FIRST_NEXT = 256,
      SHCONTF_NETPRINTERSRCH = 512,
      SHCONTF_SHAREABLE = 1024,
      SHCONTF_STORAGE = 2048,
    }

    /// <summary>
    /// Field order and sizes must match the native structure, since Marshal.SizeOf of this struct
    /// is passed as its byte size.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct SHFILEINFO
    {
      public IntPtr hIcon;
      public int iIcon;
      public int dwAttributes;
      /// <summary>
      /// The fixed lengths count characters of the marshalled string: 260 for the display name and
      /// 80 for the type name.
      /// </summary>
      [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_PATH)]
      public string szDisplayName;
      [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
      public string szTypeName;
    }

    [Flags]
    public enum SHGDN : int
    {
      SHGDN_NORMAL = 0,										// Default (display purpose)
      SHGDN_INFOLDER = 0x00000001,			// Displayed under a folder (relative)
      SHGDN_FOREDITING = 0x00001000,		// For in-place editing
      SHGDN_FORADDRESSBAR = 0x00004000,	// For address bar
      SHGDN_FORPARSING = 0x00008000,		// For ParseDisplayName or path
    }

    /// <summary>
    /// SHGFI_LARGEICON is 0, so it cannot be detected in a flag set; large is simply the absence of
    /// SHGFI_SMALLICON.
    /// </summary>
    [Flags]
    public enum SHGFI : int
    {
      /// <summary>get icon</summary>
      SHGFI_ICON = 0x000000100,
      /// <summary>get display name</summary>
      SHGFI_DISPLAYNAME = 0x000000200,
      /// <summary>get type name</summary>
      SHGFI_TYPENAME = 0x000000400,
      /// <summary>get attributes</summary>
      SHGFI_ATTRIBUTES = 0x000000800,
      /// <summary>get icon location</summary>
      SHGFI_ICONLOCATION = 0x000001000,
      /// <summary>return exe type</summary>
      SHGFI_EXETYPE = 0x000002000,
      /// <summary>get system icon index</summary>
      SHGFI_SYSICONINDEX = 0x000004000,
      /// <summary>put a link overlay on icon</summary>
      SHGFI_LINKOVERLAY = 0x000008000,
      /// <summary>show icon in selected state</summary>
      SHGFI_SELECTED = 0x000010000,
      /// <summary>get file attributes</summary>
      SHGFI_ATTR_SPECIFIED = 0x000020000,
      /// <summary>get large icon</summary>
      SHGFI_LARGEICON = 0x000000000,
      /// <summary>get small icon</summary>
      SHGFI_SMALLICON = 0x000000001,
      /// <summary>get open icon</summary>
      SHGFI_OPENICON = 0x000000002,
      /// <summary>get shell size icon</summary>
      SHGFI_SHELLICONSIZE = 0x000000004,
      /// <summary>pszPath is a pidl</summary>
      SHGFI_PIDL = 0x000000008,
      /// <summary>use passed dwFileAttribute</summary>
      SHGFI_USEFILEATTRIBUTES = 0x000000010,
      /// <summary>apply the appropriate overlays</summary>
      SHGFI_ADDOVERLAYS = 0x000000020,
      /// <summary>Get the index of the overlay</summary>
      SHGFI_OVERLAYINDEX = 0x000000040,
    }

    /// <summary>
    /// A native union u: every field of it shares the same storage, and uType decides which one
    /// is meaningful. u follows uType at a pointer's alignment, offset 4 in a 32-bit process and 8
    /// in a 64-bit one, and has room for the MAX_PATH bytes of cStr.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct STRRET
    {
      public uint uType; // One of the STRRET_* values
      public UNION u;

      [StructLayout(LayoutKind.Explicit, Size = MAX_PATH, Pack = 8)]
      public struct UNION
      {
        [FieldOffset(0)]
        public IntPtr pOleStr;       // must be freed
        [FieldOffset(0)]
        public IntPtr pStr;          // no free required
        [FieldOffset(0)]
        public uint uOffset;   // Offset into SHITEMID
        [FieldOffset(0)]
        public IntPtr cStr;
      }
    };

    /// <summary>
    /// The StringBuilder must have room for MAX_PATH characters before the call.
    /// </summary>
    [DllImport("shell32.dll")]
    public static extern bool SHGetSpecialFolderPath(
        IntPtr hwndOwner,
        [Out] StringBuilder lpszPath,
        CSIDL nFolder,
        bool fCreate);

    [DllImport("shell32.dll")]
    public static extern int SHGetFolderPath(
        IntPtr hwndOwner,
        CSIDL nFolder,
        IntPtr hToken,
        int dwFlags,
        [Out] StringBuilder lpszPath);


    /// <summary>
    /// On success the returned ID list belongs to the caller and must be freed with
    /// Marshal.FreeCoTaskMem.
    /// </summary>
    [DllImport("shell32.dll", SetLastError = true)]
    public static extern int SHGetSpecialFolderLocation(
       IntPtr hwndOwner,
       CSIDL nFolder,
       out IntPtr ppidl);

    [DllImport("shell32.dll")]
    public static extern int SHGetFolderLocation(
       IntPtr hwndOwner,
       CSIDL nFolder,
       IntPtr hToken,
       uint dwReserved,
       out IntPtr ppidl);

    [DllImport("shell32.dll")]
    public static extern bool SHGetPathFromIDListW(
            IntPtr pidl,      // cannot use PIDL here, not UInt32... but these are pointers, so 64 bit
            //  StringBuilder must contain		 MAX_PATH			TChars
            [MarshalAs(UnmanagedType.LPTStr)] StringBuilder pszPath);

    /// <summary>
    /// Returns a raw interface pointer. The caller wraps it and releases the raw reference, as
    /// GetDesktopFolder does.
    /// </summary>
    [DllImport("shell32.dll")]
    public static extern int SHGetDesktopFolder(out IntPtr ppshf);


    // http://msdn.microsoft.com/en-us/library/bb759824(VS.85).aspx
    [DllImport("shlwapi.dll", CharSet = CharSet.Auto, SetLastError = true)]
    public static extern int StrRetToBuf(
       IntPtr pstr,
       IntPtr pidl,
       StringBuilder pszBuf,
       int cchBuf);
  }
}
