/*
 * Mail tab for instructions in project form. Its designer moves the subject row and hides two
 * panels. When built from an instruction, it also locks two panels whenever the user may not edit
 * it.
 */
#region Using

using System.Windows.Forms;
using DevExpress.XtraGrid.Columns;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.CommonTypes.BusinessObjects;
using TalbeVia.CommonTypes.BusinessObjects.Grids;
using TalbeVia.GuiBase;
using TalbeVia.SmartControls.Interfaces;
using TalbeVia.VisualControls;
using TalbeVia.VisualControls.Interfaces;
using TalbeVia.Common.Client.Utils;

#endregion

namespace TalbeVia.SmartControls.InstructionSmartControls
{
    public partial class LDInstructionTabMailProject : LDInstructionTabMail
    {
        #region Constructors
        public LDInstructionTabMailProject()
        {
            InitializeComponent();
        }

        public LDInstructionTabMailProject(Instruction instruction)
            : base(instruction)
        {
            InitializeComponent();

            // The panels are disabled in either of two cases. One is an existing project that the
            // current user has not locked, and the other is any project without edit rights. The
            // parameterless constructor never runs this check, so its panels stay enabled.
            if ((instruction.IsExistingProject && !instruction.IsMyLock) || (instruction.IsProjectAny && !instruction.IsEditRightEnabled))
            {
                ldPanelControl2.Enabled = false;
                ldPanelControl12.Enabled = false;
            }
        }
        #endregion
    }
}
