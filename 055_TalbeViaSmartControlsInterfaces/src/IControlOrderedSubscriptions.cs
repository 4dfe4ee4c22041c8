/*
 * Lets callers attach keyboard and mouse handlers to a control with an explicit int order. Each
 * call returns an IOrderedSubscription for that attachment. The handlers are the standard WinForms
 * KeyEventHandler, KeyPressEventHandler and MouseEventHandler types.
 */
using System.Windows.Forms;

namespace TalbeVia.SmartControls.Interfaces
{
    public interface IControlOrderedSubscriptions 
    {
        IOrderedSubscription KeyDown(int order, KeyEventHandler handler);
        IOrderedSubscription KeyPress(int order, KeyPressEventHandler handler);
        IOrderedSubscription KeyUp(int order, KeyEventHandler handler);
        IOrderedSubscription MouseClick(int order, MouseEventHandler handler);
        IOrderedSubscription MouseDoubleClick(int order, MouseEventHandler handler);
        IOrderedSubscription MouseDown(int order, MouseEventHandler handler);
        IOrderedSubscription MouseUp(int order, MouseEventHandler handler);
    }
}
