/*
 * Builds a serialized DataSet that describes the instruction tree for a set of instruction IDs. It
 * asks the data manager for the IDs belonging to the tree, then reads those INSTRUCTION rows with
 * ID, ParentID and SheafTypeId plus the common attributes. Next it reads the INSTRUCTIONSHEAF rows
 * whose UpdMaster or UpdSlave is among the same IDs. The sheaf table is copied into the first
 * DataSet, the tables are renamed INSTRUCTIONS and SHEAFS, and the link columns are renamed before
 * the result is serialized into Response. A failed read, or a DataSet that is null or has no
 * tables, throws a ProcessingException.
 */
using System.Data;
using TalbeVia.Common.Interfaces;
using TalbeVia.Repository;
using TalbeVia.Server.DataLayer;
using log4net;
using TalbeVia.Server.Constants;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.CommonTypes.Exceptions;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.Server.Repository;
using TalbeVia.Server.Repository.Constraints;
using System.Reflection;
using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;
using GroupConstraint = TalbeVia.Server.Repository.Constraints.GroupConstraint;

namespace TalbeVia.Server.Processing.Instructions
{
    /// <summary>
    /// Класс запроса дерева поручений
    /// </summary>
    public sealed class GetInstructionsTreeRequest : ReadRequest
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private readonly long[] _instructionIds;

        /// <summary>
        /// Конструктор для этого запроса
        /// </summary>
        /// <param name="container">Контейнер</param>
        /// <param name="user">пользователь</param>
        /// <param name="instructionIds">идентификаторы поручений</param>
        public GetInstructionsTreeRequest(IObjectContainer container, IUserData user, long[] instructionIds)
            : base(container, user)
        {
            _instructionIds = instructionIds;
        }

        public override void Execute()
        {
            log.Debug("GetInstructionsTree, вход.");
									
            // The passed IDs are expanded into the tree's IDs, and this one list drives both
            // queries below.
            var ids = Container.DataManager.GetInstructionsTree(_instructionIds);

            log.Debug("GetInstructionsTree, загружаем необходимые данные для построения дерева.");
            DataSet resultDataSet;

            var entity = Container.DataManager.RepositoryManager.GetEntity("INSTRUCTION");
            var pk = entity.SingleModelKey;
            // IN filter on the primary key, bound to the INSTRUCTION entity.
            var constraint = new AttributeConstraint(ConstraintOperations.In, pk, ids);
            constraint.SetEntity(entity);
            var query = new ReadQuery(entity, constraint);

            string[] loadingAttributes = { "ID", "ParentID", "SheafTypeId" };
            // Requests the listed attributes together with the common-attributes-and-key group.
            AddLoadingAttributes(query, GroupAttributes.COMMON_ATTRIBUTES_AND_KEY, loadingAttributes);

            try
            {
                resultDataSet = SimpleDataLoader.GetData(Container.DataManager, query, User).Data;
            }
            catch (System.Exception ex)
            {
                throw new ProcessingException(log, ex, "Возникли ошибки при чтении данных из БД сущности {0}, запрос GetInstructionTreeData", entity.Name);
            }

            // A null set or a set with no tables throws. A table with zero rows is accepted.
            if (resultDataSet == null || resultDataSet.Tables.Count == 0)
            {
                throw new ProcessingException(log, "Возвратился пустой набор данных сущности {0}, запрос GetInstructionTreeData", entity.Name);
            }

            #region Загрузка данных о нитях

            var sheafEntity = Container.DataManager.RepositoryManager.GetEntity("INSTRUCTIONSHEAF");

            var sheafMasterConstraint = new AttributeConstraint(ConstraintOperations.In, sheafEntity.GetAttribute("UpdMaster"), ids);
            sheafMasterConstraint.SetEntity(sheafEntity);
            var sheafSlaveConstraint = new AttributeConstraint(ConstraintOperations.In, sheafEntity.GetAttribute("UpdSlave"), ids);
            sheafSlaveConstraint.SetEntity(sheafEntity);
            // OR makes a sheaf row qualify when either of its ends belongs to the tree.
            var compositeConstarint = new GroupConstraint(ConstraintGroups.Or, sheafMasterConstraint, sheafSlaveConstraint);
            query = new ReadQuery(sheafEntity, compositeConstarint);
            loadingAttributes = new[] { "UpdMaster", "UpdSlave", "INSTRUCTIONSHEAFTYPE", "Order" };
            AddLoadingAttributes(query, GroupAttributes.COMMON_ATTRIBUTES_AND_KEY, loadingAttributes);

            DataSet sheafsDataSet;
            try
            {
                sheafsDataSet = SimpleDataLoader.GetData(Container.DataManager, query, User).Data;
            }
            catch (System.Exception ex)
            {
                throw new ProcessingException(log, ex, "Возникли ошибки при чтении данных из БД сущности {0}, запрос GetInstructionTreeData", sheafEntity.Name);
            }
            
            if (sheafsDataSet == null || sheafsDataSet.Tables.Count == 0)
            {
                throw new ProcessingException(log, "Возвратился пустой набор данных сущности {0}, запрос GetInstructionTreeData", sheafEntity.Name);
            }

            // Copy is needed because a DataTable that already belongs to one DataSet cannot be
            // added to another.
            resultDataSet.Tables.Add(sheafsDataSet.Tables[0].Copy());

            #endregion Загрузка данных о нитях
            
            // The instruction rows are expected in the first table, so the copied sheaf table
            // lands at index 1.
            resultDataSet.Tables[0].TableName = "INSTRUCTIONS";
            resultDataSet.Tables[1].TableName = "SHEAFS";
            // Renaming happens after the copy, so it changes only the returned table and not the
            // entity's attribute names.
            resultDataSet.Tables[1].Columns["UpdMaster"].ColumnName = "MasterMailID";
            resultDataSet.Tables[1].Columns["UpdSlave"].ColumnName = "SlaveMailID";
            Response = DataSerializer.SerializeDataSet(resultDataSet, true);
            log.Debug("GetInstructionsTree, выход.");
        }
    }
}
