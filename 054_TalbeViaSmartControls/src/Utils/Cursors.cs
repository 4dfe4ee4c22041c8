/*
 * Loads two shared cursors from the FormsGroup resources once, when the class is first used.
 */
using TalbeVia.GuiBase;
using System.Windows.Forms;

namespace TalbeVia.SmartControls.Utils
{
    public static class Cursors
    {
        public static readonly Cursor MoveElement = TalbeViaResourceManager.Instance.GetCursor("FormsGroup","cursorMoveElement");
        public static readonly Cursor MovementForbidden = TalbeViaResourceManager.Instance.GetCursor("FormsGroup", "cursorMoveForbidden");
    }

}
