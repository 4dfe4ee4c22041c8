/*
 * Controller attached to a view it can test, with deinitialization and validation suspension.
 */
namespace TalbeVia.VisualControls.Interfaces
{
    public interface IAttachedController : IController, IValidationSupport
    {
        IControlledView ControlledView { get; set; }

        bool CanControlView(IControlledView view);

        void Deinitialize();
    }
}
