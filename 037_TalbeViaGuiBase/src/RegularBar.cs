/*
 * Wraps a DevExpress Bar behind the IBar interface, forwarding every property and the one method
 * straight to the wrapped bar without keeping state of its own, so callers change the real bar's
 * visibility, docking position and text.
 */
using DevExpress.XtraBars;
using TalbeVia.Common.Client.Interfaces.MVP.GuiBase;

namespace TalbeVia.GuiBase
{
    public class RegularBar : IBar
    {
        /// <summary>
        /// Set once in the constructor, and every member reads and writes through it, so a null
        /// argument makes each member throw NullReferenceException when used.
        /// </summary>
        private readonly Bar _bar;

        public RegularBar(Bar bar)
        {
            _bar = bar;
        }

        public bool Visible
        {
            get { return Bar.Visible; }
            set { Bar.Visible = value; }
        }

        public BarOptions OptionsBar
        {
            get { return Bar.OptionsBar; }
        }

        private Bar Bar
        {
            get { return _bar; }
        }

        public bool IsMainMenu
        {
            get { return Bar.IsMainMenu; }
        }

        public bool IsStatusBar
        {
            get { return Bar.IsStatusBar; }
        }

        public bool IsFloating
        {
            get { return Bar.IsFloating; }
        }

        public int DockRow
        {
            get { return Bar.DockRow; }
            set { Bar.DockRow = value; }
        }

        public int DockCol
        {
            get { return Bar.DockCol; }
            set { Bar.DockCol = value; }
        }

        public int Offset
        {
            get { return Bar.Offset; }
            set { Bar.Offset = value; }
        }

        public void ApplyDockRowCol()
        {
            Bar.ApplyDockRowCol();
        }

        /// <summary>
        /// Returns the bar's BarName, not its displayed Text, which is a separate property further
        /// down.
        /// </summary>
        public string Name
        {
            get { return Bar.BarName; }
        }

        public BarItemLinkCollection ItemLinks
        {
            get { return Bar.ItemLinks; }
        }

        public string Text
        {
            get { return _bar.Text; }
            set { _bar.Text = value; }
        }
      }
}
