/*
 * Loads one filter by its ID, together with its parameter rows, and puts it into Response as
 * FilterData, or null when no usable data was read. Execute builds a ReadQuery on FILTER with all
 * attributes and the FILTERPARAMETERS child group, adds LD3ConditionText when the entity defines
 * it, and limits the query to the key equal to the ID. After SimpleDataLoader fills the DataSet,
 * ExecSubRequest runs for each loading child of that group with the same DataSet. ParseFilterData
 * then checks the DataSet and passes the first FILTER row and any parameter rows on to
 * DataManager.ParseFilterData.
 */
using System;
using log4net;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Repository;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.DataProvider.Base;
using TalbeVia.Server.Repository.Constraints;
using TalbeVia.Server.Repository.Interfaces;
using System.Collections.Generic;
using System.Reflection;
using System.Data;
using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;

namespace TalbeVia.Server.Processing
{
    public class GetFilterRequest : ReadRequest
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private int _filterID;

        public GetFilterRequest(IObjectContainer container, IUserData user, int filterID)
            : base(container, user, "MAKECOMMEONFILTER", filterID)
        {
            _filterID = filterID;
        }

        public override void Execute()
        {
            log.DebugFormat("GetFilterRequest, вход. Идентификатор фильтра в LDOBJECT: {0}", _filterID);
            IServerRepository repository = Container.DataManager.RepositoryManager.CurrentRepository;

            FilterData filter = null;
            string entityName = EntityName.FILTER;
            IServerEntity entity = repository.GetEntity(entityName);
            ReadQuery query = new ReadQuery(entity, null);
            AddLoadingAttributes(query, GroupAttributes.All, new[] { EntityName.FILTERPARAMETERS });
            // LD3ConditionText is added only if the entity has it; without it the query still runs
            // and only a warning is logged.
            IServerAttribute ldAttr = entity.GetAttribute("LD3ConditionText");
            if (ldAttr != null)
            {
                query.AddAttribute(ldAttr);
            }
            else
            {
                log.WarnFormat("В сущности FILTER не найден атрибут '{0}'!", "LD3ConditionText");
            }
            // Limits the read to the record whose single model key equals the requested ID.
            var constraint = new AttributeConstraint(ConstraintOperations.Equal, entity.SingleModelKey, _filterID, false, false);
            query.AddConstraint(constraint);

            // The DataSet goes to ExecSubRequest for each loading child before it is parsed, so
            // ParseFilterData sees what those sub-requests add.
            DataSet data = SimpleDataLoader.GetData(Container.DataManager, query, User).Data;
            IEnumerable<IServerChild> childs = GetLoadingChild(entity, GroupAttributes.All, new[] { EntityName.FILTERPARAMETERS });

            foreach (IServerChild child in childs)
            {
                ExecSubRequest(entity, child, data, null);
            }

            if (data != null)
            {
                filter = ParseFilterData(data);
            }

            Response = filter;
        }

        /// <summary>
        /// Returns null with a warning when the DataSet has no tables, no FILTER table, or no rows
        /// in that table; only the first FILTER row is parsed. Parameter rows are optional, and
        /// null is passed when there is no FILTERPARAMETERS table.
        /// </summary>
        private static FilterData ParseFilterData(DataSet data)
        {
            if (data.Tables.Count == 0)
            {
                log.Warn("Возникла ошибка при чтении данных фильтра");
                return null;
            }
            if (!data.Tables.Contains(EntityName.FILTER))
            {
                log.Warn("Возникла ошибка при чтении данных фильтра");
                return null;
            }
            DataTable table = data.Tables[EntityName.FILTER];
            if (table.Rows.Count == 0)
            {
                log.Warn("Возникла ошибка при чтении данных фильтра");
                return null;
            }

            
            DataRow[] paramRows = null;
            if (data.Tables.Contains(EntityName.FILTERPARAMETERS))
            {
                // Select with no arguments returns every row of the table.
                paramRows = data.Tables[EntityName.FILTERPARAMETERS].Select();
            }

            return DataManager.ParseFilterData(table.Rows[0], paramRows);
        }
    }
}
