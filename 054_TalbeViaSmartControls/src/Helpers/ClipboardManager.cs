/*
 * Wraps the Windows Forms clipboard behind IClipboardManager. Setting a null or empty string
 * clears the clipboard instead of storing text, and reading returns the clipboard's current text.
 */
using TalbeVia.SmartControls.Interfaces;
using System.Windows.Forms;

namespace TalbeVia.SmartControls.Helpers
{
    public class ClipboardManager : IClipboardManager
    {
        public void SetText(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                Clipboard.Clear();
                return;
            }
            Clipboard.SetText(text);
        }

        public string GetText()
        {
            return Clipboard.GetText();
        }
    }
}
