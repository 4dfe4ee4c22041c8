using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using TalbeVia.CommonTypes;

namespace TalbeVia.SmartControls
{
    public partial class BaseFilterParameterControl
    {
        private string _resultData;

        /// <summary>
        /// Отображает значения по параметру для выбора; базовый контрол только запоминает значение параметра.
        /// </summary>
        public virtual void DisplayData(FilterParameterInfo parameter, String labelText, String logOperationText, String paramValue)
        {
            _resultData = paramValue;
        }

        /// <summary>
        /// Значение, заданное для параметра.
        /// </summary>
        public virtual String ResultData
        {
            get { return _resultData; }
        }

        public virtual void ClearParameter()
        {
            _resultData = null;
        }

        /// <summary>
        /// Раскладка простых контролов параметра: подпись над редактором; Enter в редакторе запрашивает фильтрацию.
        /// </summary>
        protected LabelControl LayOut(Control editor)
        {
            var label = new LabelControl { Dock = DockStyle.Fill, Name = "lblName", Padding = new Padding(0, 3, 0, 4) };
            editor.Dock = DockStyle.Bottom;
            editor.Size = new Size(150, 22);
            editor.KeyDown += (sender, e) => ProcessKeyDown(e);
            AutoSize = true;
            MinimumSize = new Size(150, 40);
            Controls.Add(editor);
            Controls.Add(label);
            return label;
        }
    }
}
