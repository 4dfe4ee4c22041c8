using DevExpress.XtraBars;

namespace TalbeVia.GuiBase
{
	/// <summary>
	/// Если есть xaml разметка, то там ссылка на элемент есть, а кода нет
	/// Специальный объект-пустышка удачно решает проблему
	/// </summary>
	public class NullBar : IBar
	{
		#region IBar Members

		public bool Visible
		{
			get
			{
				return false;
			}
			set
			{
			}
		}

		/// <summary>
		/// Each read builds a new BarOptions, so settings changed on the returned object are lost
		/// on the next read.
		/// </summary>
		public BarOptions OptionsBar
		{
			get
			{
				return new BarOptions();
			}
		}

		public bool IsMainMenu
		{
			get
			{
				return false;
			}
		}

		public bool IsStatusBar
		{
			get
			{
				return false;
			}
		}

		public bool IsFloating
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// Row, column and offset all read as minus one, and assigned values are dropped.
		/// </summary>
		public int DockRow
		{
			get
			{
				return -1;
			}
			set
			{
			}
		}

		public int DockCol
		{
			get
			{
				return -1;
			}
			set
			{
			}
		}

		public int Offset
		{
			get
			{
				return -1;
			}
			set
			{
			}
		}

		public void ApplyDockRowCol()
		{
		}


		public string Name
		{
			get { return string.Empty; }
		}

		public BarItemLinkCollection ItemLinks
		{
			get { return new BarItemLinkCollection(); }
		}

		public string Text
		{
			get
			{
				return string.Empty;
			}
			set
			{
			}
		}
		#endregion
	}
}
