/*
 * Presents a ribbon page category through the IBar contract, so code written for bars can show,
 * hide, rename and list the category's commands. Visible and Text pass through to the wrapped
 * category, while ItemLinks and Pages build new collections from its pages on each read. The
 * docking getters return 0 and their setters throw.
 */
using System.Collections.Generic;
using System.Linq;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;

namespace TalbeVia.GuiBase
{
    public class RibbonCategoryBar : IBar
    {
        private readonly RibbonPageCategory _pageCategory;
        public RibbonCategoryBar(RibbonPageCategory pageCategory)
        {
            _pageCategory = pageCategory;
        }

        public bool Visible 
        { 
            set 
            { 
                PageCategory.Visible = value;
                // Showing the category also selects its first page. Pages[0] is read here, so the
                // category must hold at least one page when it is made visible.
                if (PageCategory.Visible)
                {
                    PageCategory.Ribbon.SelectedPage = PageCategory.Pages[0];                    
                }
            }
            get { return PageCategory.Visible; }
        }
        public BarOptions OptionsBar
        {
            // A new BarOptions is returned on every read, so changes made to it are not kept.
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
            get { return PageCategory.Name; }
        }
        public string Text
        {
            set { PageCategory.Text = value; }
            get { return PageCategory.Text; }
        }
        public BarItemLinkCollection ItemLinks
        {
            get
            {
                // Walks pages, then groups, then links, and adds each link's item. For example,
                // two pages of three links each yield six entries.
                var res =  new BarItemLinkCollection();
                foreach (RibbonPage page in PageCategory.Pages)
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

        public List<RibbonPage> Pages
        {
            // A new list is made on each read, so changing it leaves the category unchanged.
            get { return PageCategory.Pages.Cast<RibbonPage>().ToList(); }
        }

        public RibbonPage GetPage(string pageName)
        {
            // Returns the first page whose Name matches exactly, or null when none does.
            return Pages.Where(x => x.Name == pageName).FirstOrDefault();
        }

        private RibbonPageCategory PageCategory
        {
            get { return _pageCategory; }
        }
    }
}
