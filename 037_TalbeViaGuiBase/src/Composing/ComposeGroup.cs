/*
 * Wraps a RibbonPageGroup so composing code can read its name and item links and match it against
 * a given group.
 */
using DevExpress.XtraBars.Ribbon;
using TalbeVia.Common.Client.Plugins.CustomComposing.Ribbon;

namespace TalbeVia.GuiBase.Composing
{
    public class ComposeGroup : IComGroup
    {
        private readonly RibbonPageGroup _group;

        public ComposeGroup(RibbonPageGroup group)
        {
            _group = group;
        }

        #region Implementation of IComposeGroup

        public IComBarItemLinkCollection ItemLinks
        {
            get
            {
                return new ComBarItemLinkCollection(_group.Ribbon, _group.ItemLinks);
            }
        }

        public string Name
        {
            get { return _group.Name; }
        }

        /// <summary>
        /// This is a reference comparison: it is true only for the same group object, not for a
        /// different group with an equal name.
        /// </summary>
        public bool IsA(RibbonPageGroup group)
        {
            return _group == group;
        }
        #endregion
    }
}
