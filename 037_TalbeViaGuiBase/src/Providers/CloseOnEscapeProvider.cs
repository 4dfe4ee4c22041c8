/*
 * Makes a form close when Escape is pressed, as long as Enable is true, which it is from
 * construction.
 */
using System;
using System.Windows.Forms;

namespace TalbeVia.GuiBase.Providers
{
    public class CloseOnEscapeProvider : ICloseOnEscapeProvider
    {
        private readonly Form _form;

        public CloseOnEscapeProvider(Form form)
        {
            if (form == null)
            {
                throw new ArgumentNullException("form");
            }

            _form = form;

            Enable = true;

            // KeyPreview routes key presses to the form before the focused control gets them.
            _form.KeyPreview = true;
            _form.KeyDown += FormOnKeyDown;
        }

        public bool Enable { get; set; }

        private void FormOnKeyDown(object sender, KeyEventArgs keyEventArgs)
        {
            // KeyData matches bare Escape only, so Escape with Shift, Ctrl or Alt is ignored.
            if (keyEventArgs.KeyData == Keys.Escape && Enable)
            {
                _form.Close();
                keyEventArgs.Handled = true;
            }
        }
    }
}
