/*
 * Declares one initialization call taking a media registry key string.
 */
using ShellInterop;

namespace Providers
{
    public interface ICyrofenContentProvider
    {
        void Initialize(string strMediaRegKey);
    }
}
