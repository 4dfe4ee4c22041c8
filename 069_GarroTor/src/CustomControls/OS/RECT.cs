using System.Runtime.InteropServices;

namespace CustomControls.OS
{
    /// <summary>
    /// Прямоугольник Win32 (координаты краев в пикселях), как его раскладывает неуправляемый код.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct RECT
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }
}
