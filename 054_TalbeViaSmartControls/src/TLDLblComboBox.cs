/*
 * Shows a filter parameter as a label and a drop-down whose items are the distinct InfoField
 * values from the parameter's vocabulary. DisplayData refills the items on every call and then
 * sets the text. ResultData returns whatever text the box holds, whether typed or picked.
 */
using System;
using System.Data;
using DevExpress.XtraEditors;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Repository;
using TalbeVia.CommonTypes;

namespace TalbeVia.SmartControls
{
    /// <summary>
    /// Параметр фильтра: подпись и выпадающий список значений поля InfoField справочника параметра.
    /// </summary>
    public class TLDLblComboBox : BaseFilterParameterControl
    {
        private readonly FilterHelper _filterHelper = new FilterHelper();
        private LabelControl lblName;
        private ComboBoxEdit cboValue;

        public TLDLblComboBox()
        {
            lblName = LayOut(cboValue = new ComboBoxEdit { Name = "cboValue" });
        }

        public override string ResultData
        {
            get { return cboValue.Text; }
        }

        public override void DisplayData(FilterParameterInfo parameter, string labelText, string logOperationText, string paramValue)
        {
            lblName.Text = labelText;
            // Items are cleared before the null check, so a null parameter leaves an empty list
            // while the label text and value are still set.
            cboValue.Properties.Items.Clear();
            if (parameter != null)
            {
                lblName.ToolTip = parameter.DisplayLabel;
                IChild voc = _filterHelper.FindVocabularyForParameter(parameter);
                DataTable content = voc == null ? null : VocabulariesLists.Instance[voc.Name].GetContent();
                // No vocabulary, no content or no InfoField column leaves the list empty. The
                // Contains check keeps one item per value, so rows A, B, A give two items.
                if (content != null && content.Columns.Contains(parameter.InfoField))
                    foreach (DataRow row in content.Rows)
                        if (!cboValue.Properties.Items.Contains(row[parameter.InfoField].ToString()))
                            cboValue.Properties.Items.Add(row[parameter.InfoField].ToString());
            }
            cboValue.Text = paramValue;
        }

        public override void ClearParameter()
        {
            cboValue.Text = string.Empty;
        }
    }
}
