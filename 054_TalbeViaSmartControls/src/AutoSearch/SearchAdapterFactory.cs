/*
 * Maps a control to a search adapter by testing its runtime type in a fixed order, and gives each
 * adapter the shared OrderedSubscriptionFactory instance.
 */
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraRichEdit;
using TalbeVia.SmartControls.OrderedSubscription;
namespace TalbeVia.SmartControls.AutoSearch
{
    public static class SearchAdapterFactory
    {
        public static TalbeVia.Common.Client.Interfaces.VisualControlInterfaces.AutoSearch.ISearchableControl GetAdapter(Control control)
        {
            if (control is TextBox)
            {
                return new TextBoxSearchAdapter(control, OrderedSubscriptionFactory.Instance);
            }
            if (control is TextEdit)
            {
                return new TextEditSearchAdapter(control, OrderedSubscriptionFactory.Instance);
            }
            if (control is RichEditControl)
            {
                return new RichTextEditSearchAdapter(control, OrderedSubscriptionFactory.Instance);
            }

            // Any other control type gets no adapter, so callers must handle a null result.
            return null;
        }
    }
}
