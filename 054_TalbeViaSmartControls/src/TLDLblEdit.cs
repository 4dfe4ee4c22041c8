/*
 * Shows a filter parameter as a label and a text box. DisplayData puts the stored value in the
 * box, ResultData returns the text as typed, and ClearParameter empties it.
 */
using System;
using DevExpress.XtraEditors;
using TalbeVia.CommonTypes;

namespace TalbeVia.SmartControls
{
    /// <summary>
    /// Параметр фильтра: подпись и поле ввода; значение параметра - введённый текст.
    /// </summary>
    public class TLDLblEdit : BaseFilterParameterControl
    {
        private LabelControl lblName;
        private TextEdit txtValue;

        public TLDLblEdit()
        {
            lblName = LayOut(txtValue = new TextEdit { Name = "txtValue" });
        }

        public override string ResultData
        {
            get { return txtValue.Text; }
        }

        public override void DisplayData(FilterParameterInfo parameter, string labelText, string logOperationText, string paramValue)
        {
            lblName.Text = labelText;
            // A null parameter still sets the label text and the value, only without a tooltip.
            if (parameter != null)
                lblName.ToolTip = parameter.DisplayLabel;
            txtValue.Text = paramValue;
        }

        public override void ClearParameter()
        {
            txtValue.Text = string.Empty;
        }
    }
}
