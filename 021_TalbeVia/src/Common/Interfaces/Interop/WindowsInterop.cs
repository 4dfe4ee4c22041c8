using System.Runtime.InteropServices;

namespace TalbeVia.Common.Interfaces.CommonTypes.Utils
{
    /// <summary>
    /// Вызовы Windows API.
    /// </summary>
    public static class WindowsInterop
    {
        /// <summary>
        /// Разрешает процессу processId (-1 - любому) вывести свое окно на передний план.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool AllowSetForegroundWindow(int processId);

        /// <summary>
        /// Выводит окно на передний план и делает его активным.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(System.IntPtr hWnd);
    }
}
