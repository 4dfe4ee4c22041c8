using System;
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
    }
}
