using System.Data;
using System.Reflection;

using log4net;

using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Utils;

using TalbeVia.CommonTypes.ServerTypes;

using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;

using TalbeVia.GuiBase.Panel;

using TalbeVia.Repository;

namespace TalbeVia.BusinessObjects
{
    /// <summary>
    /// Условие фильтрации
    /// </summary>
    [EntityName(ConstEntityNames.FilterCondition)]
    public class FilterCondition : ViewableObject
    {
        // индекс видимости условия в панели условий
        private const string VisibleIndex = "-1";
        // изменяемы ли условия?
        private const bool isLocable = false;

        /// <summary>
        /// The logger is named after the declaring type through reflection, so it follows the class
        /// without a literal name.
        /// </summary>
        private static ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Конструктор, принимающий строку данных
        /// </summary>
        /// <param name="objectData">Строка данных</param>
        public FilterCondition(DataRow objectData)
            : base(objectData)
        {
            // Builds the condition from an already loaded row. This class adds only logging; all
            // state is handled by the base class.
            log.Debug("Конструктор FilterCondition, принимающий строку данных");
        }

        /// <summary>
        /// Конструктор, принимающий идентификатор
        /// </summary>
        /// <param name="objectID">Идентификатор</param>
        public FilterCondition(long objectID)
            : base(objectID)
        {
            // Builds the condition from an identifier. Nothing beyond logging happens in this
            // class.
            log.Debug("Конструктор FilterCondition, принимающий идентификатор");
        }

    }
}
