/*
 * Loads the instruction view for an instruction that is still active. After the base class fills
 * the fields, the receiver row's left image is shown only when the current user, or their
 * replacer, is the receiver. That image gets localized tooltip texts, and then the layout is
 * recalculated.
 */
#region Using

using System;
using System.Windows.Forms;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.GuiBase;

#endregion

namespace TalbeVia.SmartControls.InstructionSmartControls
{
    public partial class LDInstructionTabMailActive : LDInstructionTabMail
    {
        #region Constructors
        public LDInstructionTabMailActive()
        {
            InitializeComponent();
        }

        public LDInstructionTabMailActive(Instruction instruction)
            : base(instruction)
        {
            InitializeComponent();
        }
        #endregion

        public override void LoadData()
        {
            // In the designer, loading is skipped entirely, so no instruction data is touched
            // there.
            if (DesignMode) return;

            base.LoadData();
            // Runs after base.LoadData, which must already have set the displayed instruction that
            // this reads.
            lblReceiver.LeftImageControl.control.Visible = instructionDataProvider.DisplayedInstructionObject.CurrentUserOrReplacerIsReceiver;
            lblReceiver.ToolTipLeftImageControl = TalbeVia.GuiBase.ResourceLoader.GetFormString("lblInstructionFormTakeForWorkToolTip");
            lblReceiver.ToolTipTitleLeftImageControl = TalbeVia.GuiBase.ResourceLoader.GetFormString("lblInstructionFormTakeForWorkToolTipTitle");
            // Calls the size-changed handler directly with empty event arguments, so layout runs
            // again after the image's visibility may have changed.
            LDInstructionTabMail_SizeChanged(this, new EventArgs());
        }
    }
}
