/*
 * Declares a disposable layer over the DevExpress BarManager and RibbonControl through which
 * controls obtain bars, bar items and popup menus. RegisterControl gives a control a Guid, the
 * same type the lookup and release members take as petitionerID alongside a name. The underlying
 * Manager and Ribbon are exposed as well.
 */
using System;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using TalbeVia.GuiBase;

namespace TalbeVia.SmartControls.Interfaces
{
    public interface IBarManagerSafe : IDisposable
    {
        void ReleaseBarItem(Guid petitionerID, String barItemName);
        Guid RegisterControl(System.Windows.Forms.Control petitioner);
        IBar GetBar(Guid petitionerID, String barName);
        IBar FindBar(Guid petitionerID, String barName);
        IBarItem GetBarItem(Guid petitionerID, String barItemName);
        IBarItem FindBarItem(Guid petitionerID, String barItemName);
        PopupMenu GetBarPopupMenu(Guid petitionerID, String popupName);
        PopupMenu FindBarPopupMenu(Guid petitionerID, String popupName);
        void SetBarPopupMenu(System.Windows.Forms.Control control, PopupMenu popupMenu);
        void SetBarPopupMenuToGrid(IObjectListGridView grid, PopupMenu popupMenu);
        void BeginUpdate();
        void EndUpdate();
        BarManager Manager { get; }
        RibbonControl Ribbon { get; }
        void SelectRibbonPage(IBar bar);
    }
}
