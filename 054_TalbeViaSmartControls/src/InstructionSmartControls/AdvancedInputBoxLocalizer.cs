/*
 * Fills an LDAdvancedInputBox's caption and tooltips with text loaded from form resources, turns
 * off tooltips on the left control when no hint text exists, and returns the Stop flag.
 */
using TalbeVia.GuiBase.Localizers;
using DevExpress.XtraEditors;
using TalbeVia.GuiBase;

namespace TalbeVia.SmartControls.InstructionSmartControls
{
    internal class AdvancedInputBoxLocalizer : LocalizerBase<LDAdvancedInputBox>
    {
        protected override LocalizationProcessingFlags Process(LDAdvancedInputBox control)
        {
            var tooltipString = "Hint";
            control.Text = ResourceLoader.GetFormString(control.ResourceName);
            // The hint key is the resource name plus "Hint", e.g. "Name" looks up "NameHint"; a
            // missing entry yields an empty string.
            control.ToolTip = ResourceLoader.GetFormString(control.ResourceName + tooltipString, string.Empty);

            if (string.IsNullOrEmpty(control.ToolTip) && control.CurrentLeft is BaseControl)
                ((BaseControl)control.CurrentLeft).ShowToolTips = false;

            // Each property holds a resource key on entry and is overwritten with its looked-up
            // text, or an empty string if none exists.
            control.ToolTipRight = ResourceLoader.GetFormString(control.ToolTipRight, string.Empty);
            control.ToolTipLeftImageControl = ResourceLoader.GetFormString(control.ToolTipLeftImageControl, string.Empty);
            control.ToolTipTitleLeftImageControl = ResourceLoader.GetFormString(control.ToolTipTitleLeftImageControl, string.Empty);
            
            return LocalizationProcessingFlags.Stop;
        }
    }
}
