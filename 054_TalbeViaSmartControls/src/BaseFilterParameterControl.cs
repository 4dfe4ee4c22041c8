/*
 * Turns a Return key press, which derived controls pass to ProcessKeyDown, into a FilterRequested
 * event whose sender is this control.
 */
using TalbeVia.SmartControls.Interfaces;
using System;
using System.Windows.Forms;

namespace TalbeVia.SmartControls
{
    public partial class BaseFilterParameterControl : UserControl, IFilterParameter
    {
        public event EventHandler FilterRequested;
        protected void OnFilterRequested(EventArgs e)
        {
            if (FilterRequested != null)
                FilterRequested(this, e);
        }

        protected void ProcessKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                // Other keys pass through untouched; Return is marked handled before subscribers
                // run.
                e.Handled = true;
                OnFilterRequested(e);
            }
        }
    }
}
