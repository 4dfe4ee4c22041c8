/*
 * Card control that is also a controller and controlled view, exposing its view container.
 */
using System.Windows.Forms;
using TalbeVia.VisualControls.Interfaces;

namespace TalbeVia.Common.Client.Interfaces.VisualControlInterfaces
{
    public interface IFlexibleCardView : ICombinedControl, IController, IControlledView
    {
        IViewContainer CardContainer { get; }
    }
}
