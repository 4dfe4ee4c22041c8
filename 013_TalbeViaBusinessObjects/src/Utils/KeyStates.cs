/*
 * Key and mouse button flags, each a distinct power of two, so they combine bitwise: Ctrl | Shift
 * gives 12.
 */
namespace TalbeVia.BusinessObjects.Utils
{
    public class KeyStates
    {
        public const int Alt = 32;
        public const int Ctrl = 8;
        public const int LeftMouseButton = 1;
        public const int MiddleMouseButton = 16;
        public const int RightMouseButton = 2;
        public const int Shift = 4;
    }
}
