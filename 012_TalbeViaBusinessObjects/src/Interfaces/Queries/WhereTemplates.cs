using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces.Queries;
using TalbeVia.Repository;

using log4net;


namespace TalbeVia.BusinessObjects.Interfaces.Queries
{
    /// <summary>
    /// Набор шаблонов для конструирования запросов
    /// </summary>
    public static class WhereTemplates
    {
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Шаблоны условий
        /// </summary>
        public enum Templates
        {
            /// <summary>
            /// Не архивные записи
            /// </summary>
            NotArchived,
            /// <summary>
            /// Не архивные записи и не системные
            /// </summary>
            NotArchivedNotSystem,
            /// <summary>
            /// Значения, доступные для выбора: не архивные записи
            /// </summary>
            AvaliableValues
        }

        /// <summary>
        /// Выдает экземпляр IQueryBuilder на основе набора условий заданного шаблоном
        /// </summary>
        /// <param name="queryBuilder">запрос который нужно дополнить условиями</param>
        /// <param name="template">набор условий</param>
        /// <returns>определенный шаблоном IQueryBuilder</returns>
        public static IQueryBuilder GetQuery(IQueryBuilder queryBuilder, Templates template)
        {
            // Stays null for a template value with no case below.
            IQueryBuilder result = null;

            switch (template)
            {
                case Templates.NotArchived:
                case Templates.AvaliableValues:
                    // NotArchived means StateID other than 5 and Actual equal to "+".
                    // GetConstraint builds the same conditions, so the two must be kept in step.
                    result = queryBuilder.Not().Eq("StateID", 5)
                                         .And()
                                         .Eq("Actual", "+");
                    break;
                // Adds StateID other than 2 to the NotArchived conditions.
                case Templates.NotArchivedNotSystem:
                    result = queryBuilder.Not().Eq("StateID", 5)
                                         .And()
                                         .Eq("Actual", "+")
                                         .And().Not().Eq("StateID" , 2);
                    break;
            }

            return result;
        }

        /// <summary>
        /// Выдает экземпляр IConstraint на основе набора условий заданного шаблоном
        /// </summary>
        /// <param name="entity">Сущность по которой будет строиться ограничение</param>
        /// <param name="template">набор условий</param>
        /// <returns>определенный шаблоном IConstraint</returns>
        public static IConstraint GetConstraint(IEntity entity, Templates template)
        {
            // A missing entity is logged and answered with null rather than an exception.
            if (entity == null)
            {
                log.ErrorFormat("не задана сущность. template={0}", template);
                return null;
            }

            IConstraint rezalt = null;

            // Built before the switch, so both attributes are looked up for every template,
            // including values with no case.
            var actual = new AttributeConstraint(ConstraintOperations.Equal, entity.GetAttribute("Actual"), "+", false, false);
            var stateIDArchive = new AttributeConstraint(ConstraintOperations.NotEqual, entity.GetAttribute("StateID"), 5, false, false);

            switch (template)
            {
                case Templates.NotArchived:
                case Templates.AvaliableValues:
                    rezalt = new GroupConstraint(ConstraintGroups.And, stateIDArchive, actual);
                    break;

                case Templates.NotArchivedNotSystem:
                    var stateIDSystem = new AttributeConstraint(ConstraintOperations.NotEqual, entity.GetAttribute("StateID"), 2, false, false);
                    // The order differs from GetQuery, but all parts are joined with And, so the
                    // conditions match.
                    rezalt = new GroupConstraint(ConstraintGroups.And, stateIDArchive, stateIDSystem, actual);
                    break;
            }

            // Null for a template value without a case.
            return rezalt;
        }

       /// <summary>
       /// Возвращает IQueryBuilder определенный шаблоном.
       /// </summary>
       /// <param name="list">Таблица по которой будет строится выборка</param>
       /// <param name="template">Заранее определенный шаблон условий для выборки объектов из таблицы</param>
       /// <returns>Определенный шаблоном IQueryBuilder</returns>
        public static IQueryBuilder Where(this IObjectList list, WhereTemplates.Templates template)
        {
            // Starts a query over list and hands it to GetQuery, so an unknown template gives null
            // here too.
            var query = Linq.Where(list);
            return WhereTemplates.GetQuery(query, template);
        }
    }
}
