/*
 * Modal custom filter editor: ShowDialog returns the dialog result, Result gives a string form and
 * Value the ICustomFilter object.
 */
using System.Windows.Forms;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces;
using TalbeVia.CommonTypes;

namespace TalbeVia.Common.Client.Interfaces.VisualControlInterfaces
{
    public interface ICustomFilterEditForm
    {
        DialogResult ShowDialog();

        string Result
        {
            get;
        }

        ICustomFilter Value
        {
            get;
        }
    }
}
