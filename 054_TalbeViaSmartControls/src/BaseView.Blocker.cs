using TalbeVia.GuiBase;
using TalbeVia.GuiBase.Interfaces;

namespace TalbeVia.SmartControls
{
    public partial class BaseView : ILockableContainer
    {
        private IControlBlocker _blocker;

        /// <summary>
        /// Blocker of the view: delayed and keyed actions run once the view is not blocked (released on
        /// idle). Made on first use and disposed with the view.
        /// </summary>
        public IControlBlocker Blocker
        {
            get
            {
                if (_blocker == null)
                {
                    _blocker = new ControlBlocker(true);
                    Disposed += (sender, e) => _blocker.Dispose();
                }
                return _blocker;
            }
        }
    }
}
