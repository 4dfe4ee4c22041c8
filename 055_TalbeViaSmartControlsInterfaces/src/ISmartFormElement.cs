/*
 * A view that takes part in bar management. InitializeBars hands it an IBarManagerSafe, which is
 * then read back through Manager. FireBarNeeded and FireBarNotNeeded pair with the BarNeeded and
 * BarNotNeeded events, and UpdateBarItemsStatus refreshes item state.
 */
using System;
using System.Windows.Forms;
using TalbeVia.BusinessObjects;

namespace TalbeVia.SmartControls.Interfaces
{
    /// <summary>
	/// Интерфейс контрола, который может отображать объекты-ссылки для любой аппликации.
    /// </summary>
    public interface ISmartFormElement : IView
    {
        Guid PetitionerID { get; }

        IBarManagerSafe Manager { get; }

        event BarEventHandler BarNeeded;

        event BarEventHandler BarNotNeeded;

        void InitializeBars(IBarManagerSafe manager);

        void UpdateBarItemsStatus();

        void FireBarNeeded();

        void FireBarNotNeeded();
    }
}
