using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;

namespace TalbeVia.SmartControls
{
    /// <summary>
    /// Параметр фильтра: подпись и поле даты; значение параметра - дата во внутреннем формате CommonUtils.
    /// </summary>
    public class TLDLblEditDate : BaseFilterParameterControl
    {
        private LabelControl lblName;
        private DateEdit dateValue;

        public TLDLblEditDate()
        {
            lblName = new LabelControl { Dock = DockStyle.Fill, Name = "lblName", Padding = new Padding(0, 3, 0, 4) };
            dateValue = new DateEdit { Dock = DockStyle.Bottom, Name = "dateValue", Size = new Size(150, 22) };
            dateValue.KeyDown += (sender, e) => ProcessKeyDown(e);
            AutoSize = true;
            MinimumSize = new Size(150, 40);
            Controls.Add(dateValue);
            Controls.Add(lblName);
        }

        public override string ResultData
        {
            get { return dateValue.EditValue is DateTime ? CommonUtils.DateToString((DateTime)dateValue.EditValue) : string.Empty; }
        }

        public override void DisplayData(FilterParameterInfo parameter, string labelText, string logOperationText, string paramValue)
        {
            lblName.Text = labelText;
            if (parameter != null)
                lblName.ToolTip = parameter.DisplayLabel;
            DateTime date;
            dateValue.EditValue = CommonUtils.TryStringToDate(paramValue, out date) ? (object)date : null;
        }

        public override void ClearParameter()
        {
            dateValue.EditValue = null;
        }
    }
}
