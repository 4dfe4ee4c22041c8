using System;
using TalbeVia.CommonTypes;

namespace TalbeVia.SmartControls.Interfaces
{
    public interface IFilterParameter
    {
        /// <summary>
        /// Отображает значения по параметру для выбора
        /// </summary>
        /// <param name="parameter">параметр</param>
        /// <param name="labelText">название параметра</param>
        /// <param name="logOperationText">логическая операция</param>
        /// <param name="paramValue">значение параметра</param>
        void DisplayData(FilterParameterInfo parameter, String labelText, String logOperationText, String paramValue);
        /// <summary>
        /// Value the user entered for the parameter.
        /// </summary>
        String ResultData { get; }
        void ClearParameter();

        /// <summary>
        /// Raised when the user asks to apply the filter from this parameter.
        /// </summary>
        event EventHandler FilterRequested;
    }
}
