/*
 * Loads resources into a WinForms form, its components and its controls, and processes DevExpress
 * bar managers and popup menus as well as WinForms context menus.
 */
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraBars;

namespace TalbeVia.GuiBase.Interfaces
{
  public interface IResourceLoader
  {
    void LoadFormResources(Form form);
    void LoadComponentsResources(ComponentCollection components);
    void LoadControlResources(Control control);
    void ProcessBarManager(BarManager manager);
    void ProcessPopupMenu(PopupMenu menu);
    void ProcessContextMenu(ContextMenuStrip menu);
  }
}
