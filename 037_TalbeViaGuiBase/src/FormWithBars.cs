/*
 * Base form for windows whose DevExpress bars are saved to and restored from storage. Derived
 * forms override Manager, Bars and the menu properties to expose their own controls, while
 * BarItems is built from whatever Manager returns. The constructor registers a localizer, a saver
 * and an action-management provider, and LoadActions reaches the last of these by its interface
 * type.
 */
using System;
using System.ComponentModel.Composition.Hosting;
using System.Windows.Forms;
using DevExpress.XtraBars;
using TalbeVia.GuiBase.Providers;
using System.Collections.Generic;

namespace TalbeVia.GuiBase
{
    /// <summary>
    /// Базовый класс для форм в TalbeVia, использующих DevExpress-панели
    /// с функциями сохранения свойств конкретных панелей в базу/восстановления из базы
    /// </summary>
    public class FormWithBars : PersistentForm, IFormWithBars
    {
        public virtual BarManager Manager

        {
            get { return null; }
        }

        public virtual BarCollection Bars
        {
            get
            {
                // Derived forms must override this; GetBarsFromManager is a ready way to build the
                // result from a BarManager.
                throw new NotImplementedException("Переопределите св-во BarCollection!");
            }
        }

        public virtual BarItemCollection BarItems
        {
            get
            {
                return BarItemCollection.GetBarItemCollection(Manager);
            }
        }

        public static BarCollection GetBarsFromManager(BarManager barManager)
        {
            BarCollection barCollection = new BarCollection();
            // Each bar is wrapped in RegularBar and keyed by its index in the manager, giving ids
            // 0 to Count - 1.
            for (int i = 0; i < barManager.Bars.Count; i++)
            {
                barCollection.Add(i, new RegularBar(barManager.Bars[i]));
            }
            return barCollection;
        }

        public virtual List<PopupMenu> PopupMenus
        {
            get { return null; }
        }

        public bool HasBarSettings { get; set; }

        public virtual BarSubItem SubItemActions
        {
            get { return null; }
        }

        protected FormWithBars()
        {
            Providers.Add(new FormWithBarsLocalizer(this));
            Providers.Add(new FormWithBarsSaver(this));
            // Registered under IActionManagementProvider so that LoadActions can fetch it by that
            // interface.
            Providers.Add<IActionManagementProvider>(new ActionManagementProvider(this));
        }

        protected void LoadActions()
        {
            // Relies on the provider registered in the constructor.
            this.GetProvider<IActionManagementProvider>().LoadActions();
        }
    }
}
