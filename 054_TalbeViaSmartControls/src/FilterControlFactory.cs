/*
 * Maps a ControlClassType to a new instance of the matching filter parameter control. The date and
 * date-time types share TLDLblEditDate, and any other value throws a
 * LoggedArgumentOutOfRangeException built with this class's logger.
 */
using System.Reflection;
using log4net;
using TalbeVia.BusinessObjects;
using TalbeVia.CommonTypes;
using TalbeVia.Common.Interfaces.Exceptions;

namespace TalbeVia.SmartControls
{
    public class FilterControlFactory
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Создание объекта параметра фильтра в зависимости от типа параметра
        /// </summary>
        /// <param name="controlType">тип контрола</param>
        /// <returns>объект параметра фильтра</returns>
        public BaseFilterParameterControl CreateFilterParameterControl(ControlClassType controlType)
        {
            // Each call builds a fresh control with nothing cached, so the caller owns the
            // returned instance.
            switch (controlType)
            {
                case ControlClassType.TLDLblEdit:
                    return new TLDLblEdit();
                case ControlClassType.TLDLblEditDate:
                case ControlClassType.TLDLblDateTimeEdit:
                    return new TLDLblEditDate();
                case ControlClassType.TLDLblComboBox:
                    return new TLDLblComboBox();
                case ControlClassType.TLDLblEditBtn:
                    return new TLDLblEditBtn();
                default:
                    // The Russian message says no control class was found for the parameter type,
                    // with the type as its format argument.
                    throw new LoggedArgumentOutOfRangeException(log, "Для типа параметра {0} не найден соответствующий класс контрола", controlType);
            }
        }
    }
}
