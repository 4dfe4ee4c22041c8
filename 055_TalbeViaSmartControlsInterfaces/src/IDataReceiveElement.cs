/*
 * Joins ISmartFormElement and IView and adds a DataDisplayed event typed as
 * ProcessingEventHandler.
 */
using TalbeVia.BusinessObjects;
using TalbeVia.VisualControls.Interfaces;

namespace TalbeVia.SmartControls.Interfaces
{
    public interface IDataReceiveElement : ISmartFormElement, IView
    {
        event ProcessingEventHandler DataDisplayed;
    }
}
