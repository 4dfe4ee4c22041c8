/*
 * Describes a disposable DevExpress bar item: its visibility, enabled, down and checked state,
 * name, caption, hint, tag, shortcut and the links it holds, plus methods for adding and clearing
 * sub-items, simulating a click and grouping updates, and its click and check-change events.
 */
using System;
using DevExpress.XtraBars;

namespace TalbeVia.GuiBase
{
    public interface IBarItem: IDisposable
    {
        BarItemVisibility Visibility { get; set; }
        bool Enabled { get; set; }
        bool Down { get; set; }
        object Tag { get; set; }
        BarButtonStyle ButtonStyle { get; set; }
        string Name { get; set; }
        string Caption { get; set; }
        string Hint { get; set; }
        BarShortcut ItemShortcut { get; set; }
        BarItemLinkCollection ItemLinks { get; }
        LinksInfo LinksPersistInfo { get; set; }
        bool Checked { get; set; }

        /// <summary>
        /// AddItem and ContainsItem take a concrete DevExpress BarItem, not an IBarItem.
        /// </summary>
        void AddItem(BarItem barItem);
        void ClearLinks();
        void PerformClick();
        bool ContainsItem(BarItem item);
        void BeginUpdate();
        void EndUpdate();

        event ItemClickEventHandler ItemClick;
        /// <summary>
        /// CheckedChanged uses the same ItemClickEventHandler delegate as ItemClick, so its
        /// handlers receive item-click arguments.
        /// </summary>
        event ItemClickEventHandler CheckedChanged;
    }
}
