/*
 * Reports whether active and offers configure and download calls.
 */
using ShellInterop;

namespace Providers
{
    public interface IWindowsDesktopSearch
    {
        bool IsActive { get; }
        void Configure();
        void Download(string appLangDir);
    }
}
