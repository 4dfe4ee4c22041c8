/*
 * Returns the IControlOrderedSubscriptions object for the given WinForms control.
 */
using System.Windows.Forms;

namespace TalbeVia.SmartControls.Interfaces
{
    public interface IOrderedSubscriptionFactory
    {
        IControlOrderedSubscriptions GetControlSubscriptions(Control control);
    }
}
