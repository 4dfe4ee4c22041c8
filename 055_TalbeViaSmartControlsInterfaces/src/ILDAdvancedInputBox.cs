/*
 * Lists the input-box members callers use: text and right text, tag, name, context menu, enabled
 * state, auto-search attribute flag and a mouse-click event.
 */
using System;
using System.Windows.Forms;

namespace TalbeVia.SmartControls.Interfaces
{
    public interface ILDAdvancedInputBox
    {
        string RightText { get; set; }
        Object Tag { get;set;}
        string Name { get; set; }
        ContextMenu ContextMenu { get; set; }
        Boolean Enabled { get; set; }
        event MouseEventHandler MouseClick;
        new string Text { get; set; }
        Boolean UseAutoSearchAttributes { get; set; }
    }
}
