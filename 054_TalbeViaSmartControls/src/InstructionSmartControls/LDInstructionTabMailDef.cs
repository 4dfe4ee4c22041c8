/*
 * Project-style mail tab used for defaults. Its designer docks the execution date editor to the
 * top and hides its time part, and its constructor passes the receiver box on.
 */
#region Using

using System.Windows.Forms;
using DevExpress.Utils.Menu;
using DevExpress.XtraGrid.Columns;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.CommonTypes.BusinessObjects.Grids;
using TalbeVia.GuiBase;
using TalbeVia.SmartControls.Interfaces;
using TalbeVia.VisualControls;

#endregion

namespace TalbeVia.SmartControls.InstructionSmartControls
{
    public partial class LDInstructionTabMailDef : LDInstructionTabMailProject
    {
        #region Constructors
        /// <summary>
        /// Takes no instruction, so the parameterless base constructor runs.
        /// </summary>
        public LDInstructionTabMailDef(ILDMultipleAdvancedInputBox receiver)
        {
            InitializeComponent();
            AddContextMenu(receiver);
        }

        /// <summary>
        /// Despite its name, this builds no menu and only forwards the receiver box to
        /// DisableEventSetMenu.
        /// </summary>
        private void AddContextMenu(ILDMultipleAdvancedInputBox receiver)
        {
            DisableEventSetMenu(receiver);
        }
        #endregion
    }
}
