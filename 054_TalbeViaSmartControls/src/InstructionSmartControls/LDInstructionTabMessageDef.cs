/*
 * Builds a variant of the message project tab from the parameterless base layout. It hides
 * ldPanelControl13 and has the base disable the event-set menu on the receiver input box passed to
 * the constructor.
 */
using DevExpress.XtraEditors;

using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.CommonConstants;
using TalbeVia.SmartControls.Interfaces;

namespace TalbeVia.SmartControls.InstructionSmartControls
{
    public class LDInstructionTabMessageDef : LDInstructionTabMessageProject
    {
        private System.ComponentModel.IContainer components;

        #region Constructors

        /// <summary>
        /// The receiver is only passed on to DisableEventSetMenu and is not stored; the base
        /// constructor has already built the inherited controls.
        /// </summary>
        public LDInstructionTabMessageDef(ILDMultipleAdvancedInputBox receiver) : base()
        {
            this.InitializeComponent();

            AddContextMenu(receiver);
        }

        #endregion

        #region Private methods

        private void AddContextMenu(ILDMultipleAdvancedInputBox receiver)
        {
            base.DisableEventSetMenu(receiver);
        }

        #endregion

        #region Component Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.ldPanelControl13.Visible = false;
        }

        #endregion
    }
}
