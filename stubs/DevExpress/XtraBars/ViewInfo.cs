// Stand-in for the DevExpress library: the bar manager's selection state, which finds the item of a shortcut.
using System.Windows.Forms;

namespace DevExpress.XtraBars.ViewInfo
{
	/// <summary>Finds and clicks the enabled, shown item whose shortcut was pressed.</summary>
	public class BarSelectionInfo
	{
		public BarSelectionInfo(BarManager manager) { Manager = manager; }

		public BarManager Manager { get; }

		protected virtual BarItem ItemByShortcut(BarShortcut barShortcut)
		{
			if (!barShortcut.IsExist) return null;
			foreach (BarItem item in Manager.Items)
				if (item.Enabled && item.IsShown && item.ItemShortcut == barShortcut) return item;
			return null;
		}

		internal bool ProcessShortcut(Keys keyData)
		{
			var item = ItemByShortcut(new BarShortcut(keyData));
			if (item == null) return false;
			item.PerformClick();
			return true;
		}
	}
}

namespace DevExpress.XtraBars.ViewInfo
{
	public class RibbonSelectionInfo : BarSelectionInfo
	{
		public RibbonSelectionInfo(DevExpress.XtraBars.Ribbon.RibbonBarManager manager) : base(manager) { }
	}
}

namespace DevExpress.XtraBars.Ribbon.ViewInfo
{
	public enum RibbonHitTest { None, PageHeader, PageGroup, Item, Toolbar, ApplicationButton }
}
