/*
 * Customises a DevExpress ribbon so that keyboard shortcuts can find items even when those items
 * are hidden. The ribbon control creates its own bar manager, and that manager creates the
 * selection-info object that resolves shortcuts. A flag on the manager decides whether the custom
 * lookup or the standard one runs.
 */
using System.ComponentModel;
using DevExpress.XtraBars;
using DevExpress.XtraBars.ViewInfo;
using DevExpress.XtraBars.Ribbon;
using System.Windows.Forms;

namespace TalbeVia.GuiBase
{
    [DesignerCategory("Code"),
    DesignTimeVisible(false),
    ToolboxItem(false)]
    public class RibbonControlMenu : RibbonControl
    {
        protected override RibbonBarManager CreateBarManager()
        {
            return new RibbonBarManagerMenu(this);
        }

        /// <summary>
        /// This cast holds because CreateBarManager above supplies this manager type.
        /// </summary>
        public new RibbonBarManagerMenu RibbonBarManagerMenu
        {
            get
            {
                return (RibbonBarManagerMenu)Manager;
            }
        }
    }

    [DesignerCategory("Code"),
    DesignTimeVisible(false),
    ToolboxItem(false)]
    public class RibbonBarManagerMenu : RibbonBarManager
    {
        public RibbonBarManagerMenu(RibbonControlMenu ribbon) : base(ribbon) { }

        protected override BarSelectionInfo CreateSelectionInfo()
        {
            return new BarMenuSelectionInfo(this);
        }

        /// <summary>
        /// When true, shortcut lookup in BarMenuSelectionInfo ignores item visibility.
        /// </summary>
        public bool IgnoreItemsVisibility { get; set; }
    }

    public class BarMenuSelectionInfo : RibbonSelectionInfo
    {
        public new RibbonBarManagerMenu RibbonBarManagerMenu
        {
            get
            {
                return (RibbonBarManagerMenu)Manager;
            }
        }

        protected internal BarMenuSelectionInfo(RibbonBarManagerMenu barManager) : base(barManager)
        {
        }

        /// <summary>
        /// With the flag on, this scans Manager.Items in order and returns the first enabled item
        /// whose shortcut equals the pressed one, without looking at Visibility. Disabled items
        /// never match, and a shortcut that does not exist returns null at once.
        /// </summary>
        protected override BarItem ItemByShortcut(BarShortcut barShortcut)
        {
            if (!RibbonBarManagerMenu.IgnoreItemsVisibility)
            {
                return base.ItemByShortcut(barShortcut);
            }

            if (!barShortcut.IsExist)
                return null;

            foreach (BarItem barItem in Manager.Items)
            {
                if (barItem.Enabled)
                {
                    if (barItem.ItemShortcut == barShortcut)
                        return barItem;
                }
            }
            return null;
        }
    }
}
