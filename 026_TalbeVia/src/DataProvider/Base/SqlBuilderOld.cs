using log4net;
using System.Collections.Generic;
using System.Data;
using System.Text;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.DataProvider.Interface;
using TalbeVia.Repository;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.Server.Repository.Interfaces;

namespace TalbeVia.DataProvider.Base
{
    /// <summary>
    /// Позволяет создавать строки SQL  запучссов, которые получают сущности (Models).
    /// </summary>
    public sealed class SqlBuilderOld : SqlBuilder
    {
        #region   Static private fields

        /// <summary>
        /// У работы этото класса могут быть разные режимы - View или Table.
        /// В первом селекте генерируется с помощью View, во втором - с помощью Table
        /// </summary>
        private const string View = "View";

        /// <summary>
        /// Работа в режиме Table.
        /// </summary>
        private const string Table = "Table";

        /// <summary>
        /// Default mode: the source is a view only when the request filters records, otherwise a
        /// table.
        /// </summary>
        private const string Conditional = "Conditional";

        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Read once per process, so a changed setting takes effect only after restart; the value
        /// is compared case-sensitively.
        /// </summary>
        private static readonly string sqlBuilderMode = AppSettingsHelper.GetAppSettingsString("SqlBuilderMode", Conditional);
        #endregion

        #region   Constructors

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="SqlBuilderOld"/>.
        /// </summary>
        /// <param name="request">
        /// Обрабатывемый запрос
        /// </param>
        /// <param name="command">
        /// Команда.
        /// </param>
        /// <param name="resolver">
        /// MacroResolver.
        /// </param>
        /// <param name="provider">
        /// Поставщик данных.
        /// </param>
        /// <param name="sqlVendorHelper">
        /// Диалект SQL.
        /// </param>
        /// <param name="unicodeHelper">
        /// Объект-помошник для преобразования текста в unicode.
        /// </param>
        /// <param name="filterManager">
        /// Объект, обрабатывающий атрибуты, требующие сертификата.
        /// </param>
        /// <param name="fullTextSearchProvider">
        /// Провайдер полнотекстового поиска.
        /// </param>
        /// <param name="operationRightProvider">
        /// Поставщик проверки наличия доступа.
        /// </param>
        /// <param name="tracedUsers">
        /// Список id (server uid) пользователей, обращения которых логируются по уровню Trace.
        /// </param>
        public SqlBuilderOld(DataRequest request, IDbCommand command, IMacroResolver resolver, IDataProvider provider, ISqlVendorHelper sqlVendorHelper, IUnicodeHelper unicodeHelper, IFilterManager filterManager, IFullTextSearchProvider fullTextSearchProvider, IOperationRightProvider operationRightProvider, ICollection<long> tracedUsers)
            : base(request, command, resolver, provider, sqlVendorHelper, unicodeHelper, filterManager, fullTextSearchProvider, operationRightProvider, tracedUsers)
        {
        }

        #endregion

        /// <summary>
        /// Every requested attribute is treated as simple, so all of them go into the select list
        /// directly.
        /// </summary>
        protected override ICollection<IAttributeEntry<IServerAttribute>> SelectSimpleAttributes(IReadQuery query)
        {
            return query.Attributes;
        }

        private static readonly TalbeVia.Server.DataLayer.IAttributeEntry[] EmptyAttributeList = new TalbeVia.Server.DataLayer.IAttributeEntry[0];

        /// <summary>
        /// No attribute is ever treated as mixed or calculated in this builder.
        /// </summary>
        protected override TalbeVia.Server.DataLayer.IAttributeEntry[] SelectMixedAndCalculatedAttributes(TalbeVia.Server.DataLayer.IReadQuery query)
        {
            return EmptyAttributeList;
        }

        /// <summary>
        /// A reference attribute that has a primary key of the referenced model is replaced by that
        /// key; otherwise the attribute is returned unchanged.
        /// </summary>
        protected override IServerAttribute AdjustReferenceAttribute(IServerAttribute attribute)
        {
            IServerReferenceAttribute attr = attribute as IServerReferenceAttribute;
            if (attr != null && attr.ReferencedModelPK != null)
            {
                attribute = attr.ReferencedModelPK;
            }

            return attribute;
        }

        /// <summary>
        /// Определяет, присутствуют ли в константе ограничения типа "По фильтру".
        /// </summary>
        /// <param name="constraint">
        /// Константа.
        /// </param>
        /// <returns>
        /// true, если хотябы одна из под-констант является ограничением типа "По фильтру", иначе false.
        /// </returns>
        private static bool IsFilterConstraint(IConstraint constraint)
        {
            // A missing constraint counts as no filter, which in Conditional mode selects the
            // table source.
            if (constraint == null)
            {
                return false;
            }

            if (constraint is IFilterConstraint)
            {
                return true;
            }

            // Group constraints are searched recursively, so a filter nested at any depth is
            // found.
            if (constraint is IGroupConstraint)
            {
                foreach (var constr in ((IGroupConstraint)constraint).SubConstraints)
                {
                    if (IsFilterConstraint(constr))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        protected override void HandleJoins()
        {
            log.Debug("Метод HandleJoins(), вход");
            bool isFilterConstraint = IsFilterConstraint(this.Query.Constraint);

            // && binds tighter than ||, so this reads (Conditional and filtered) or View.
            if (sqlBuilderMode == Conditional && isFilterConstraint == true || sqlBuilderMode == View)
            {
                this.FromClause = new StringBuilder(this.GetViewEntry(Query.Entity.RootJoin, Query.Entity.RootJoin.Alias));
            }
            else if (sqlBuilderMode == Conditional && isFilterConstraint == false || sqlBuilderMode == Table)
            {
                this.FromClause = new StringBuilder(this.GetTableEntry(Query.Entity.RootJoin, Query.Entity.RootJoin.Alias));
            }
            else
            {
                // Any value other than Conditional, View or Table ends up here, and the query is
                // not built.
                string message = string.Format("[{0}] является недопустимым значением параметра SqlBuilderMode. Возможные значения - View или Table", sqlBuilderMode);
                throw new LoggedException(message, log);
            }

            // Runs after FromClause is set, since the dialect helper receives this builder and the
            // filter flag to add the remaining joins.
            this._sqlVendorHelper.HandleJoins(this, isFilterConstraint);
            log.Debug("Метод HandleJoins(), выход");
        }
    }
}
