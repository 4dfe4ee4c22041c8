/*
 * Treats a set of ribbon pages as one IBar, so they can be shown, hidden and searched for commands
 * together. The constructor puts the first page into the list, so the list is never empty and
 * FirstPage can always index it. Later pages are only appended. The first page stands in for the
 * whole set when Visible or Name is read, while ItemLinks collects items from every page.
 */
using System.Collections.Generic;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;

namespace TalbeVia.GuiBase
{
    public class RibbonPagesBar : IBar
    {
        private readonly List<RibbonPage> _pages = new List<RibbonPage>();

        public RibbonPagesBar(RibbonPage firstPage)
        {
            Pages.Add(firstPage);
        }

        public void AddSimilarPage(RibbonPage page)
        {
            Pages.Add(page);
        }
        public void AddSimilarPages(RibbonPage[] pages)
        {
            // Appends the pages in array order. A null array makes AddRange throw
            // ArgumentNullException.
            Pages.AddRange(pages);
        }

        public bool Visible
        {
            set
            {
                // Every page gets the same value, but the getter reads only the first page. A page
                // hidden directly elsewhere does not change what Visible reports.
                foreach (var page in Pages)
                {
                    page.Visible = value;
                }
            }
            get { return FirstPage.Visible; }
        }
        public BarOptions OptionsBar
        {
            get { return new BarOptions(); }
        }
        public bool IsMainMenu
        {
            get { return true; }
        }
        public bool IsStatusBar
        {
            get { return true; }
        }
        public bool IsFloating
        {
            get { return true; }
        }
        public int DockRow
        {
            set { throw new System.NotImplementedException("Свойство не должно использоваться."); }
            get { return 0; }
        }

        public int DockCol
        {
            set { throw new System.NotImplementedException("Свойство не должно использоваться."); }
            get { return 0; }
        }

        public int Offset
        {
            set { throw new System.NotImplementedException("Свойство не должно использоваться."); }
            get { return 0; }
        }

        public void ApplyDockRowCol()
        {
            throw new System.NotImplementedException();
        }
        public string Name
        {
            get { return FirstPage.Name; }
        }
        public BarItemLinkCollection ItemLinks
        {
            get
            {
                // Rebuilt on each read by walking every page's groups and links, so items from
                // pages added later are included.
                var res = new BarItemLinkCollection();
                foreach (RibbonPage page in Pages)
                {
                    foreach (RibbonPageGroup pg in page.Groups)
                    {
                        foreach (BarItemLink link in pg.ItemLinks)
                        {
                            res.Add(link.Item);
                        }
                    }
                }
                return res;
            }
        }

        public string Text
        {
            set { throw new System.NotImplementedException(); }
            get { throw new System.NotImplementedException(); }
        }


        private RibbonPage FirstPage
        {
            get { return Pages[0]; }
        }

        private List<RibbonPage> Pages
        {
            get { return _pages; }
        }
    }
}
