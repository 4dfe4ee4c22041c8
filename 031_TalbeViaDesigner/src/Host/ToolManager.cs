using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using TalbeVia.Designer.DataLayer;

namespace TalbeVia.Designer.Host
{
	/// <summary>
	/// Панель инструментов дизайнера: визуальные элементы управления карточки (TalbeVia.VisualControls),
	/// которые перетаскиваются на форму
	/// </summary>
	public class ToolManager
	{
		private const string controlNamespace = "TalbeVia.VisualControls";

		private readonly ToolStrip _toolStrip = new ToolStrip();
		private readonly Dictionary<string, ToolboxItem> _tools = new Dictionary<string, ToolboxItem>();

		public ToolManager(ToolStripPanel panel)
		{
			// Tools are the public, non-abstract controls of the visual controls namespace.
			foreach (Type type in typeof(ToolManager).Assembly.GetTypes()
				.Where(t => t.Namespace == controlNamespace && t.IsPublic && !t.IsAbstract && typeof(Control).IsAssignableFrom(t))
				.OrderBy(t => t.Name))
			{
				ToolboxItem tool = new ToolboxItem(type);
				_tools[type.FullName] = tool;
				ToolStripButton button = new ToolStripButton(tool.DisplayName) { Tag = tool };
				button.MouseDown += (sender, e) => BeginDragDrop((ToolboxItem)((ToolStripItem)sender).Tag);
				_toolStrip.Items.Add(button);
			}
			_toolStrip.Enabled = false;
			panel.Join(_toolStrip);
		}

		/// <summary>
		/// Инструменты доступны, пока в дизайнере открыта карточка
		/// </summary>
		public void Update(CardEntry.TypeOfView viewType)
		{
			_toolStrip.Enabled = viewType != CardEntry.TypeOfView.Undefined;
		}

		/// <summary>
		/// Инструмент по полному имени типа элемента управления; null, если такого нет
		/// </summary>
		public ToolboxItem GetToolByTypeFullName(string typeName)
		{
			ToolboxItem tool;
			return _tools.TryGetValue(typeName, out tool) ? tool : null;
		}

		/// <summary>
		/// Начинает перетаскивание инструмента на форму дизайнера
		/// </summary>
		public void BeginDragDrop(ToolboxItem tool)
		{
			_toolStrip.DoDragDrop(tool, DragDropEffects.Copy);
		}
	}
}
