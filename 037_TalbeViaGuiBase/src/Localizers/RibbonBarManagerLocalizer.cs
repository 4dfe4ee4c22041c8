/*
 * Localizes a DevExpress ribbon in place. Process walks the ribbon's pages, its page categories
 * (and the pages inside each), every page's groups, and all ribbon items. Texts are replaced by
 * toolbar strings looked up by control name, with the current text as the fallback. Items also get
 * icons, and those outside the menu category also get tooltips and hints.
 */
using System.Text;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using TalbeVia.GuiBase.Localizers;

namespace TalbeVia.GuiBase.Localizers
{
    internal class RibbonBarManagerLocalizer : LocalizerBase<RibbonBarManager>
    {
        protected override LocalizationProcessingFlags Process(RibbonBarManager manager)
        {
            log.Debug("Метод ProcessRibbonBarManager, вход");
            var ribbon = manager.Ribbon;
            if (ribbon == null)
            {
                // Without a ribbon nothing is touched; Stop is returned in both cases.
                return LocalizationProcessingFlags.Stop;
            }
            foreach (RibbonPage ribbonPage in ribbon.Pages)
            {
                LocalizePage(ribbonPage);
            }
            foreach (RibbonPageCategory category in ribbon.PageCategories)
            {
                LocalizeCategory(category);
            }
            foreach (BarItem item in ribbon.Items)
            {
                LocalizeItem(item);
            }
            log.Debug("Метод ProcessRibbonBarManager, выход");
            return LocalizationProcessingFlags.Stop;
        }

        private void LocalizeCategory(RibbonPageCategory category)
        {
            // The category is looked up only when it has a name, but its pages are still localized
            // either way.
            if (!string.IsNullOrEmpty(category.Name))
            {
                category.Text = ResourceLoader.GetToolbarString(category.Name, category.Text);
            }
            foreach (RibbonPage page in category.Pages)
            {
                LocalizePage(page);
            }
        }

        private void LocalizePage(RibbonPage page)
        {
            // The guard checks Text rather than Name, so a captioned page with an empty name is
            // still looked up, using an empty key.
            if (!string.IsNullOrEmpty(page.Text))
            {
                page.Text = ResourceLoader.GetToolbarString(page.Name, page.Text);
            }
            foreach (RibbonPageGroup group in page.Groups)
            {
                LocalizeGroup(group);
            }
        }

        private void LocalizeGroup(RibbonPageGroup group)
        {
            if (!string.IsNullOrEmpty(group.Text))
            {
                group.Text = ResourceLoader.GetToolbarString(group.Name, group.Text);
            }
        }

        private void LocalizeItem(BarItem item)
        {
            // A negative index means the shared image list has no icon for this name, so a bitmap
            // is loaded as the Glyph instead.
            int imageIndex = ImageManager.Instance["ToolbarIconsGroup", item.Name];
            if (imageIndex >= 0)
            {
                item.ImageIndex = imageIndex;
                item.LargeImageIndex = imageIndex;
            }
            else
            {
                item.Glyph = TalbeViaResourceManager.Instance.GetBitmap("ToolbarIconsGroup", item.Name);
            }
            if (!string.IsNullOrEmpty(item.Name))
            {
                item.Caption = ResourceLoader.GetToolbarString(item.Name, item.Caption);
            }
            // Items whose category name equals the localized menu-category string get no tooltip,
            // hint or description.
            if (null != item.Category && item.Category.Name != TalbeViaResourceManager.Instance.GetString("ToolbarGroup", "categoryMenuString"))
            {
                CreateToolTip(item);

                // The key is the item name plus "Hint", and the already localized caption is the
                // fallback.
                string hintstr = ResourceLoader.GetToolbarString(item.Name + "Hint", item.Caption);
                item.Hint = hintstr;

                // For example, "Open file" becomes "Open file." while "Save." is kept as it is.
                if (!string.IsNullOrEmpty(hintstr) && hintstr[hintstr.Length - 1] != '.')
                {
                    item.Hint = string.Format("{0}.", hintstr);
                }
                item.Description = item.Hint;
            }
            // This runs for every item, including those skipped above, whose SuperTip may never
            // have been created.
            ResourceLoader.LocalizeToolTip("ToolbarGroup", item.Name, item.SuperTip);
        }

        private static void CreateToolTip(BarItem item)
        {
            // An existing tooltip is kept, and a new one holds a title followed by an indented
            // text item.
            if (null == item.SuperTip)
            {
                item.SuperTip = new DevExpress.Utils.SuperToolTip();
                var title = new DevExpress.Utils.ToolTipTitleItem();
                var tipItem = new DevExpress.Utils.ToolTipItem();
                tipItem.LeftIndent = 6;

                item.SuperTip.Items.Add(title);
                item.SuperTip.Items.Add(tipItem);
            }
        }
    }
}
