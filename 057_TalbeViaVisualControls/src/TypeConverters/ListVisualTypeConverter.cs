using System.ComponentModel;
using TalbeVia.VisualControls.Interfaces;

namespace TalbeVia.VisualControls.TypeConverters
{
	/// <summary>
	/// Конвертор типа отображения списка (<see cref="ListDisplayingType"/>) для окна свойств дизайнера.
	/// </summary>
	public class ListVisualTypeConverter : EnumConverter
	{
		/// <summary>
		/// Конструктор.
		/// </summary>
		public ListVisualTypeConverter() : base(typeof(ListDisplayingType))
		{
		}
	}
}
