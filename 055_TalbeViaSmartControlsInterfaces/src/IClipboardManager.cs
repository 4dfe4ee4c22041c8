/*
 * Wraps plain-text clipboard access as a SetText and GetText pair.
 */
using System;

namespace TalbeVia.SmartControls.Interfaces
{
    public interface IClipboardManager
    {
        void SetText(String text);
        String GetText();
    }
}
