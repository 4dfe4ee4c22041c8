/*
 * Wraps a PopupMenu for composing code. It gives the menu's name and, on each read of ItemLinks, a
 * new ComBarItemLinkCollection over the menu's ribbon and item links.
 */
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using TalbeVia.Common.Client.Plugins.CustomComposing.Ribbon;

namespace TalbeVia.GuiBase.Composing
{
    public class ComposePopup : IComposePopup
    {
        private readonly PopupMenu _popupMenu;
        public ComposePopup(PopupMenu popupMenu)
        {
            _popupMenu = popupMenu;
        }

        #region Implementation of IComposePopup

        public IComBarItemLinkCollection ItemLinks
        {
            get
            {
                return new ComBarItemLinkCollection(_popupMenu.Ribbon, _popupMenu.ItemLinks);
            }
        }

        public string Name
        {
            get { return _popupMenu.Name; }
        }

        #endregion
    }
}
