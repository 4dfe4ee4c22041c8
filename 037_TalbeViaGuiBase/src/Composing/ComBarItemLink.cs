/*
 * Adapts one DevExpress BarItemLink to IComBarItemLink, passing Caption straight through to the
 * link and reading the name from the item the link points to.
 */
using DevExpress.XtraBars;
using TalbeVia.Common.Client.Plugins.CustomComposing.Ribbon;

namespace TalbeVia.GuiBase.Composing
{
	public class ComBarItemLink: IComBarItemLink
	{
		internal BarItemLink BarItemLink { get; private set; }

		#region ctor

		public ComBarItemLink(BarItemLink barButtonItem)
		{
			BarItemLink = barButtonItem;
		}

		#endregion

		public string Caption
		{
			get
			{
				return BarItemLink.Caption;
			}
			set
			{
				BarItemLink.Caption = value;
			}
		}

		public string ItemName
		{
			get
			{
				return BarItemLink.Item.Name;
			}
		}

		/// <summary>
		/// Compares the linked item by reference, whereas IsA compares the link itself.
		/// </summary>
		public bool IsLinkOn(BarItem item)
		{
			return BarItemLink.Item == item;
		}

		public bool IsA(BarItemLink item)
		{
			return BarItemLink == item;
		}
	}
}
