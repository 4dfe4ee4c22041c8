/*
 * Wraps a RibbonPage, exposing its name, its groups through a collection built once in the
 * constructor, and a value derived from the page's Tag.
 */
using System;
using DevExpress.XtraBars.Ribbon;
using TalbeVia.Common.Client.Plugins.CustomComposing.Ribbon;
using TalbeVia.GuiBase.Providers;
using ArgumentException = System.ArgumentException;

namespace TalbeVia.GuiBase.Composing
{
    public class ComposePage : IComposePage
    {
        private readonly RibbonPage _ribbonPage;

        public IComGroupCollection Groups { get; private set; }

        public ComposePage(RibbonPage ribbonPage)
        {
            _ribbonPage = ribbonPage;
            Groups = new ComPageGroupCollection(ribbonPage.Groups);
        }

        #region Implementation of IComposePage

        public string Name
        {
            get { return _ribbonPage.Name; }
        }

        /// <summary>
        /// An int Tag is multiplied by ten, so 7 gives 70. A string Tag gets "0" appended, so "7"
        /// gives "70". Any other Tag, null included, yields -1.
        /// </summary>
        public object TagForButtons
        {
            get
            {
                if (_ribbonPage.Tag is int)
                {
                    return (int)_ribbonPage.Tag*10;
                }
                if (_ribbonPage.Tag is string)
                {
                    return _ribbonPage.Tag + "0";
                }
                return -1;
            }
        }

        #endregion
    }
}
