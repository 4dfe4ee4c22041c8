using System;
using System.Drawing;
using System.Windows.Forms;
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
            lblName = new LabelControl { Dock = DockStyle.Fill, Name = "lblName", Padding = new Padding(0, 3, 0, 4) };
            txtValue = new TextEdit { Dock = DockStyle.Bottom, Name = "txtValue", Size = new Size(150, 22) };
            txtValue.KeyDown += (sender, e) => ProcessKeyDown(e);
            AutoSize = true;
            MinimumSize = new Size(150, 40);
            Controls.Add(txtValue);
            Controls.Add(lblName);
        }

        public override string ResultData
        {
            get { return txtValue.Text; }
        }

        public override void DisplayData(FilterParameterInfo parameter, string labelText, string logOperationText, string paramValue)
        {
            lblName.Text = labelText;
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
