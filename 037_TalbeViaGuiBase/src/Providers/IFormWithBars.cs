using System.Collections.Generic;
using DevExpress.XtraBars;
using TalbeVia.GuiBase.Providers;

namespace TalbeVia.GuiBase.Providers
{
    /// <summary>
    /// Interface for form that uses Bar Component (Ribbon)
    /// </summary>
    public interface IFormWithBars
    {
        /// <summary>
        /// Manager owning the bars, items and menus exposed below.
        /// </summary>
        BarManager Manager { get; }

        BarCollection Bars { get; }
        BarItemCollection BarItems { get; }

        List<PopupMenu> PopupMenus { get; }

        /// <summary>
        /// Settable so a provider can record that saved bar settings exist.
        /// </summary>
        bool HasBarSettings { get; set; }
        /// <summary>
        /// Sub-menu that holds action items.
        /// </summary>
        BarSubItem SubItemActions { get; }
    }
}
