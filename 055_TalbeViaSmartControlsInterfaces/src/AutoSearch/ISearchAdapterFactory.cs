/*
 * Factory contract that turns any Windows Forms Control into an ISearchableControl adapter through
 * one method.
 */
using System.Windows.Forms;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces.AutoSearch;

namespace TalbeVia.SmartControls.Interfaces.AutoSearch
{
    public interface ISearchAdapterFactory
    {
        ISearchableControl GetAdapter(Control control);
    }
}
