/*
 * Exposes the ProcessingCanceled and ProcessingCompleted events, both of type
 * ProcessingEventHandler, so listeners can tell how processing ended.
 */
using TalbeVia.VisualControls.Interfaces;

namespace TalbeVia.SmartControls.Interfaces
{
    public interface IProgressInformer
    {
        event ProcessingEventHandler ProcessingCanceled;
        event ProcessingEventHandler ProcessingCompleted;
    }
}
