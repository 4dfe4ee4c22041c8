/*
 * Adapts a DevExpress RibbonPage to the IBar interface so ribbon pages can sit in a BarCollection
 * beside ordinary bars. Visibility, name and caption go straight to the page. Docking values have
 * no meaning for a ribbon page: the row and column read as -1 and the offset as 0, their setters
 * discard what they are given, and ApplyDockRowCol does nothing, so restored layout values never
 * move the page.
 */
using System;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;

namespace TalbeVia.GuiBase
{
    public class RibbonPageBar : IBar
    {
        private readonly RibbonPage _ribbonPage;

        public RibbonPageBar(RibbonPage ribbonPage)
        {
            _ribbonPage = ribbonPage;
        }

        public bool Visible
        {
            get
            {
                // Reads and writes the wrapped page's Visible, so hiding this bar hides the ribbon
                // page.
                return _ribbonPage.Visible;
            }
            set
            {
                _ribbonPage.Visible = value;
            }
        }

        public BarOptions OptionsBar
        {
            get { throw new NotImplementedException(); }
        }

        public bool IsMainMenu
        {
            // A ribbon page is never reported as the main menu, the status bar or a floating bar.
            get { return false; }
        }

        public bool IsStatusBar
        {
            get { return false; }
        }

        public bool IsFloating
        {
            get
            {
                return false;
            }
        }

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
                return 0;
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
            get { return _ribbonPage.Name; }
        }

        public BarItemLinkCollection ItemLinks
        {
            get { throw new NotImplementedException(); }
        }

        public string Text
        {
            get { return _ribbonPage.Text; }
            set { _ribbonPage.Text = value; }
        }
    }
}
