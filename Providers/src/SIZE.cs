/*
 * Mutable value type holding two integers, both set by its constructor.
 */
namespace Providers
{
    public struct SIZE
    {
        public SIZE(int cx, int cy)
        {
            this.cx = cx;
            this.cy = cy;
        }
        public int cx;
        public int cy;
    }
}
