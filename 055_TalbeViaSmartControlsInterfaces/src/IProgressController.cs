/*
 * Adds cancellation to IProgressInformer, with CanCancel telling whether Cancel is available.
 */
namespace TalbeVia.SmartControls.Interfaces
{
    public interface IProgressController : IProgressInformer
    {
        bool CanCancel { get; }

        void Cancel();
    }
}
