/*
 * Shows a completed instruction. Beyond the base tab, it only applies its own designer settings,
 * such as a receiver row with no left image.
 */
#region Using
using TalbeVia.BusinessObjects;
#endregion

namespace TalbeVia.SmartControls.InstructionSmartControls
{
    public partial class LDInstructionTabMailComplete : LDInstructionTabMail
    {
        public LDInstructionTabMailComplete()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The instruction goes to the base class before the designer settings run.
        /// </summary>
        public LDInstructionTabMailComplete(Instruction instruction)
            : base(instruction)
        {
            InitializeComponent();
        }
    }
}
