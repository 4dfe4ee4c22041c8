/*
 * Shorthand ReopenCard overloads for both window manager types that pass true as the second
 * argument of the two-argument ReopenCard.
 */
using System.Windows.Forms;
using TalbeVia.BusinessObjects.Interfaces;

namespace TalbeVia.SmartControls.Interfaces
{
    public static class WindowManagerEx
    {
        public static Form ReopenCard( this ILegacyWindowManager manager, IBusinessObject businessObject )
        {
            return manager.ReopenCard( businessObject, true );
        }

        public static Form ReopenCard(this IActualWindowManager manager, IBusinessObject businessObject)
        {
            return manager.ReopenCard(businessObject, true);
        }
    }
}
