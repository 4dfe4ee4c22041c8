/*
 * Adapts a ribbon status bar to IComStatusBar. ItemLinks builds a new ComBarItemLinkCollection on
 * each read from the status bar's ribbon and item links.
 */
using DevExpress.XtraBars.Ribbon;
using TalbeVia.Common.Client.Plugins.CustomComposing.Ribbon;

namespace TalbeVia.GuiBase.Composing
{
    public class ComStatusBar : IComStatusBar
    {
        private readonly RibbonStatusBar _statusBar;

        public ComStatusBar(RibbonStatusBar statusBar)
        {
            _statusBar = statusBar;
        }

        #region Implementation of IComStatusBar

        public IComBarItemLinkCollection ItemLinks
        {
            get { return new ComBarItemLinkCollection(_statusBar.Ribbon, _statusBar.ItemLinks); }
        }

        #endregion
    }
}
