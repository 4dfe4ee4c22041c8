using System.Windows.Forms;

namespace TalbeVia.Designer.Host.Controls
{
	/// <summary>
	/// Панель свойств выделенного на карточке элемента
	/// </summary>
	public class PropertyControlPane : UserControl
	{
		/// <summary>
		/// Сетка свойств; ее выделенные объекты задает дизайнер
		/// </summary>
		public PropertyGrid propertyGrid;

		public PropertyControlPane()
		{
			propertyGrid = new PropertyGrid();
			propertyGrid.Dock = DockStyle.Fill;
			Controls.Add(propertyGrid);
		}
	}
}
