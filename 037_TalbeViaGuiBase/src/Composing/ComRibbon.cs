/*
 * Wraps a RibbonControl in the composing interfaces. The constructor builds the page, page
 * category, popup and status bar wrappers once, from the control's own collections. The two Add
 * methods put bar items and repository items straight into the control, so they appear in the same
 * collections the wrappers read.
 */
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors.Repository;
using TalbeVia.Common.Client.Plugins.CustomComposing.Ribbon;
using TalbeVia.GuiBase.Providers;

namespace TalbeVia.GuiBase.Composing
{
    public class ComRibbon : IComRibbon
    {
        private RibbonControl RibbonControl { get; set; }

        public IComPageCollection Pages { get; private set; }
        public IComPopupCollection Popups { get; private set; }
        public IComPageCaterogyCollection PageCategories { get; private set; }
        public IComStatusBar StatusBar { get; private set; }

        public ComRibbon(ILocalizableForm ownerForm, RibbonControl ribbonControl)
        {
            RibbonControl = ribbonControl;
            Pages = new ComPageCollection(RibbonControl.Pages);
            PageCategories = new ComPageCaterogyCollection(RibbonControl.PageCategories);
            // Without an owner form, Popups stays null, and callers must check it before use.
            if (ownerForm != null)
            {
                // The ribbon's Manager is passed along so that menus added later through Add are
                // bound to the same bar manager as the ribbon.
                Popups = new ComPopupCollection(ownerForm.ComponentContainer, ribbonControl.Manager);
            }
            StatusBar = new ComStatusBar(ribbonControl.StatusBar);
        }

        #region Implementation of IComRibbon
        public void AddBarItem(BarItem barItem)
        {
            RibbonControl.Items.Add(barItem);
        }

        public void AddRepositoryItem(RepositoryItem repositoryItem)
        {
            RibbonControl.RepositoryItems.Add(repositoryItem);
        }

        #endregion
    }
}
