/*
 * Creates a controller for a given controlled view.
 */
namespace TalbeVia.VisualControls.Interfaces
{
    public interface IAttributeControllerFactory
    {
        IController Create(IControlledView view);
    }
}
