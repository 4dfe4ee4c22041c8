/*
 * Wraps a RibbonPageCategory, exposing its name, its pages through a ComPageCollection built once
 * in the constructor, and a value for buttons derived from its Tag.
 */
using System;
using DevExpress.XtraBars.Ribbon;
using TalbeVia.Common.Client.Plugins.CustomComposing.Ribbon;
using ArgumentException = System.ArgumentException;

namespace TalbeVia.GuiBase.Composing
{
    public class ComposePageCategory : IComposePageCategory
    {
        private readonly RibbonPageCategory _ribbonPageCategory;

        public IComPageCollection Pages { get; private set; }

        public ComposePageCategory(RibbonPageCategory ribbonPageCategory)
        {
            _ribbonPageCategory = ribbonPageCategory;
            Pages = new ComPageCollection(ribbonPageCategory.Pages);
        }

        #region Implementation of IComposePageCategory

        public string Name
        {
            get { return _ribbonPageCategory.Name; }
        }

        /// <summary>
        /// The rule matches the page wrapper: an int Tag times ten (3 gives 30), a string Tag with
        /// "0" appended ("ab" gives "ab0"), and -1 otherwise. The result may be an int or a string,
        /// so callers must handle both.
        /// </summary>
        public object TagForButtons
        {
            get
            {
                if (_ribbonPageCategory.Tag is int)
                {
                    return (int)_ribbonPageCategory.Tag * 10;
                }
                if (_ribbonPageCategory.Tag is string)
                {
                    return _ribbonPageCategory.Tag + "0";
                }
                return -1;
            }
        }

        #endregion
    }
}
