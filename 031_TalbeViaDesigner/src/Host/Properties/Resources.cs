/*
 * Supplies the product name and the toolbar images for the designer. Each image property builds a
 * new blank bitmap on every read, so no two callers share a Bitmap instance.
 */
using System.Drawing;

namespace TalbeVia.Designer.Host.Properties
{
	/// <summary>
	/// Ресурсы дизайнера: картинки кнопок (пустые заготовки) и название продукта
	/// </summary>
	internal static class Resources
	{
		internal static string ProductName
		{
			get { return "Дизайнер гибких карточек"; }
		}

		internal static Bitmap New { get { return Blank(); } }
		internal static Bitmap NewAsCopy { get { return Blank(); } }
		internal static Bitmap OpenFromServer { get { return Blank(); } }
		internal static Bitmap SaveToServer { get { return Blank(); } }
		internal static Bitmap OpenFromFile { get { return Blank(); } }
		internal static Bitmap SaveToFile { get { return Blank(); } }
		internal static Bitmap ManageGRK { get { return Blank(); } }
		internal static Bitmap Build { get { return Blank(); } }

		private static Bitmap Blank()
		{
			// A 16×16 bitmap in the default 32bpp ARGB format with all pixels zero, which makes it
			// fully transparent.
			return new Bitmap(16, 16);
		}
	}
}
