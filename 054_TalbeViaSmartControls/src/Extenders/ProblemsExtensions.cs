/*
 * Turns an OperationResult into a modal message box picked by its InfoType and returns the user's
 * answer, first converting its ButtonsType to WinForms buttons.
 */
using System;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Common.Client.ApiInterfaces;
using TalbeVia.GuiBase;
using System.Windows.Forms;

namespace TalbeVia.SmartControls.Extenders
{
    public static class ProblemsExtensions
    {
        public static DialogResult DisplayProblems(this OperationResult operResult, IWin32Window owner)
        {
            // Converted before the switch, so a ButtonsType with no same-named MessageBoxButtons
            // member throws even when the box would not use the buttons.
            var buttonsType = ButtonsType2MBoxButtons(operResult.ButtonsType);
            // Any InfoType other than the three handled below shows nothing and returns Cancel.
            var result = DialogResult.Cancel;
            switch (operResult.InfoType)
            {
                case MessageType.Warning:
                    result = ResourceMessageBox.ShowWarningFormat(owner, buttonsType, operResult.Message, operResult.AdditionalText);
                    break;
                case MessageType.Error:
                    // Error boxes ignore buttonsType.
                    result = ResourceMessageBox.ShowErrorFormat(owner, operResult.Message, operResult.AdditionalText);
                    break;
                case MessageType.Information:
                    ResourceMessageBox.ShowInfoFormat(owner, operResult.Message, operResult.AdditionalText);
                    // The info box's own result is discarded, so Information always reports OK.
                    result = DialogResult.OK;
                    break;
            }
            return result;
        }

        private static MessageBoxButtons ButtonsType2MBoxButtons(OperationResult.MessageButtonsType messageButtonsType)
        {
            // Default has no same-named member, so it is mapped before the name-based parse.
            if (messageButtonsType == OperationResult.MessageButtonsType.Default)
                return MessageBoxButtons.OK;
            // Maps by member name, so every MessageButtonsType value other than Default needs a
            // MessageBoxButtons member of the same name; otherwise Enum.Parse throws
            // ArgumentException.
            var res = Enum.Parse(typeof (MessageBoxButtons), messageButtonsType.ToString());
            return (MessageBoxButtons) res;
        }
    }
}
