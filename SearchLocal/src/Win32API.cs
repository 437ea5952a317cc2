using System;
using System.Runtime.InteropServices;

namespace SearchLocal
{
  /// <summary>
  /// user32, kernel32 and gdi32 calls for raising the Indexing Options window and for the folder
  /// icons. Values must match the Windows headers.
  /// </summary>
  public class Win32API
  {
    public const int GWL_STYLE = -16;
    public const int WS_VISIBLE = 0x10000000;

    // Called once per window; returning false stops the enumeration.
    public delegate bool CallBack(IntPtr hwnd, ref IntPtr lParam);

    [DllImport("user32.dll")]
    public static extern bool EnumThreadWindows(IntPtr dwThreadId, CallBack lpfn, ref IntPtr lParam);

    [DllImport("user32.dll")]
    public static extern int GetWindowLong(IntPtr hWnd, int nIndex);

    [DllImport("user32.dll")]
    public static extern bool SetForegroundWindow(IntPtr hWnd);

    [DllImport("user32.dll")]
    public static extern bool BringWindowToTop(IntPtr hWnd);

    // The handle goes to Shell32.ExtractIcon's int hInst.
    [DllImport("kernel32.dll")]
    public static extern int GetModuleHandle(string lpModuleName);

    [DllImport("user32.dll")]
    public static extern int DestroyIcon(IntPtr hIcon);

    [DllImport("gdi32.dll")]
    public static extern int DeleteObject(IntPtr hObject);
  }
}
