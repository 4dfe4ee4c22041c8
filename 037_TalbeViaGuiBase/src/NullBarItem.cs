using System;
using DevExpress.XtraBars;

namespace TalbeVia.GuiBase
{
	/// <summary>
	/// Если есть xaml разметка, то там ссылка на элемент есть, а кода нет
	/// Специальный объект-пустышка удачно решает проблему
	/// </summary>
	public class NullBarItem : IBarItem, IDisposable
	{
		#region IBarItem Members

		public BarItemVisibility Visibility
		{
			get
			{
				return BarItemVisibility.Never;
			}
			set
			{
			}
		}

		public bool Enabled
		{
			get
			{
				return false;
			}
			set
			{
			}
		}

		public bool Down
		{
			get
			{
				return false;
			}
			set
			{
			}
		}

		public object Tag
		{
			get
			{
				return null;
			}
			set
			{
			}
		}

		public BarButtonStyle ButtonStyle
		{
			get
			{
				return BarButtonStyle.Default;
			}
			set
			{
			}
		}

		public string Name
		{
			get
			{
				return string.Empty;
			}
			set
			{
			}
		}

		public string Caption
		{
			get
			{
				return string.Empty;
			}
			set
			{
			}
		}

		public string Hint
		{
			get
			{
				return string.Empty;
			}
			set
			{
			}
		}

		public BarShortcut ItemShortcut
		{
			get
			{
				return BarShortcut.Empty;
			}
			set
			{
			}
		}

		/// <summary>
		/// Handlers can be attached, but nothing here raises either event, so a subscriber is never
		/// called.
		/// </summary>
		public event ItemClickEventHandler ItemClick;
		public event ItemClickEventHandler CheckedChanged;

		/// <summary>
		/// Each read returns a new empty collection, so links added to it are not kept.
		/// </summary>
		public BarItemLinkCollection ItemLinks
		{
			get { return new BarItemLinkCollection(); }
		}

		public LinksInfo LinksPersistInfo
		{
			get { return new LinksInfo(); }
			set {}
		}

		public bool Checked
		{
			get
			{
				return false;
			}
			set
			{
			}
		}

		public void AddItem(BarItem barItem)
		{
		}

		public void ClearLinks()
		{
		}

		public void PerformClick()
		{
		}

		/// <summary>
		/// Returns false even after AddItem, since AddItem keeps nothing.
		/// </summary>
		public bool ContainsItem(BarItem item)
		{
			return false;
		}

		public void BeginUpdate()
		{
		}

		public void EndUpdate()
		{
		}
		#endregion

		/// <summary>
		/// Nulling the event fields releases the subscriber delegates this placeholder would
		/// otherwise keep referencing.
		/// </summary>
		public void Dispose()
		{
			ItemClick = null;
			CheckedChanged = null;
		}

	}
}
