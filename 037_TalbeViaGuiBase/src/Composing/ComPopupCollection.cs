/*
 * Exposes a form's popup menus to composing code as a list of ComposePopup wrappers. The
 * constructor collects every PopupMenu among the components of a container. Add appends further
 * menus later and binds each one to the ribbon's bar manager. Both routes fill the same list that
 * the two enumerators walk.
 */
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using TalbeVia.Common.Client.Plugins.CustomComposing.Ribbon;

namespace TalbeVia.GuiBase.Composing
{
    public class ComPopupCollection : IComPopupCollection
    {
        private IContainer container;
        private RibbonBarManager ribbonBarManager;

        public void Add(PopupMenu popup)
        {
            // There is no duplicate check, so adding a menu the constructor already found gives it
            // a second wrapper.
            _popups.Add(new ComposePopup(popup));

            popup.Manager = ribbonBarManager;
        }

        private List<IComposePopup> _popups { get; set; }

        public ComPopupCollection(IContainer componentContainer, RibbonBarManager ribbonBarManager)
        {
            this.ribbonBarManager = ribbonBarManager;
            _popups = new List<IComposePopup>();
            // A null container leaves the list empty, so enumeration and Add still work.
            if (componentContainer == null)
                return;
            foreach (IComponent component in componentContainer.Components)
            {
                var pme = component as PopupMenu;

                if (pme != null)
                    _popups.Add(new ComposePopup(pme));
            }
        }

        #region Implementation of IEnumerable

        IEnumerator<IComposePopup> IEnumerable<IComposePopup>.GetEnumerator()
        {
            return _popups.GetEnumerator();
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            return _popups.GetEnumerator();
        }

        #endregion
    }
}
