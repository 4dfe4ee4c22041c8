/*
 * Exposes the static SearchAdapterFactory through the ISearchAdapterFactory interface, so code
 * holding an instance gets the same adapter for a control as the static call.
 */
using System.Windows.Forms;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces.AutoSearch;
using TalbeVia.SmartControls.Interfaces.AutoSearch;

namespace TalbeVia.SmartControls.AutoSearch
{
    public class SearchAdapterFactoryInst : ISearchAdapterFactory
    {
        public ISearchableControl GetAdapter(Control control)
        {
            return SearchAdapterFactory.GetAdapter(control);
        }
    }
}
