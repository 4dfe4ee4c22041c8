/*
 * Shows a filter parameter as a label and a date editor. The stored string and the editor's
 * DateTime are converted into each other through CommonUtils in both directions.
 */
using System;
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
            lblName = LayOut(dateValue = new DateEdit { Name = "dateValue" });
        }

        public override string ResultData
        {
            // An empty editor, or any EditValue that is not a DateTime, gives an empty string
            // instead of a formatted date.
            get { return dateValue.EditValue is DateTime ? CommonUtils.DateToString((DateTime)dateValue.EditValue) : string.Empty; }
        }

        public override void DisplayData(FilterParameterInfo parameter, string labelText, string logOperationText, string paramValue)
        {
            lblName.Text = labelText;
            if (parameter != null)
                lblName.ToolTip = parameter.DisplayLabel;
            DateTime date;
            // A value that TryStringToDate cannot parse leaves the editor empty instead of
            // failing.
            dateValue.EditValue = CommonUtils.TryStringToDate(paramValue, out date) ? (object)date : null;
        }

        public override void ClearParameter()
        {
            dateValue.EditValue = null;
        }
    }
}
