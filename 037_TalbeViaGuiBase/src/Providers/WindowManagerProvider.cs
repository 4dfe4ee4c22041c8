/*
 * Hands out the window manager of the form given at construction, or null when no form was given.
 */
using TalbeVia.Common.Client.ApiInterfaces;
using TalbeVia.Common.Client.Interfaces;

namespace TalbeVia.GuiBase.Providers
{
    public class WindowManagerProvider : IWindowManagerProvider
    {
        private IWindowManagerAccessForm _managerAccessForm;

        public WindowManagerProvider(IWindowManagerAccessForm form)
        {
            _managerAccessForm = form;
        }

        public IWindowManager GetWindowManager()
        {
            if (_managerAccessForm != null)
            {
                return _managerAccessForm.GetWindowManager();
            }

            return null;
        }
    }
}
