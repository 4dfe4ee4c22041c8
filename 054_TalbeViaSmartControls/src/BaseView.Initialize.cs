using TalbeVia.SmartControls.Interfaces;

namespace TalbeVia.SmartControls
{
    public partial class BaseView
    {
        /// <summary>
        /// Sets the window manager that all views use; called once at program start.
        /// </summary>
        public static void Initialize(IActualWindowManager windowManager)
        {
            WindowManager = windowManager;
        }
    }
}
