using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using log4net;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Exceptions;
using TalbeVia.BusinessObjects.Management;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.Client.CommonTypes;
using TalbeVia.CommonConstants;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Client.Interfaces.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.OFPlugins;
using TalbeVia.Repository;

namespace TalbeVia.BusinessObjects.Instructions
{
    public class LegacyTreeListDataSourceCreator : TreeListDataSourceCreatorBase
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private const string InstructionsTableName = "INSTRUCTIONS";
        private const string SheafsTableName = "SHEAFS";
        protected const string IsSheafedWithDocColumnName = "IsSheafedWithDoc";

        private readonly List<string> _additionColumns = new List<string>
                                                             { 
                                                                 "ViewFlag",
                                                                 "State",
                                                                 "UseControl",
                                                                 "RedirectFlag",
                                                                 "ReportFlag"
                                                             };

        private HashSet<long> _instructionIds;
        private readonly ISessionContext _sessionContext;

        public LegacyTreeListDataSourceCreator(ISessionContext sessionContext)
        {
            _sessionContext = sessionContext;
        }

        protected override DataTable CreateTreeDataTable(IObjectList instructionsList, IInstructionTreeInfoProvider info, bool fullRebuild)
        {
            // The id set is instance state reset on each build, so one instance must not build two
            // trees at once.
            _instructionIds = new HashSet<long>();
            _instructionIds.AddAll(instructionsList.SelectMember<long>(IdColumnName));
            return CreateTreeDataTableInternal();
        }

        protected override DataTable CreateTreeDataTable(IInstruction[] instructions, IInstructionTreeInfoProvider info, bool fullRebuild)
        {
            _instructionIds = new HashSet<long>();
            _instructionIds.AddAll(instructions.Select(x => x.ID));
            return CreateTreeDataTableInternal();
        }

        private DataTable CreateTreeDataTableInternal()
        {
            IEntity instructionEntity = _sessionContext.RepositoryManager.GetEntity("INSTRUCTION");
            DataTable result = CreateEmptyTable(instructionEntity);
            DataSet treeData = LoadTreeData(_instructionIds.ToArray());

            var additionalAttributes = new HashSet<string>(ColumnNames);
            additionalAttributes.AddAll(_additionColumns);
            LoadAdditionalAttributes(treeData, additionalAttributes.ToList());

            // Every loaded instruction is walked up to its root, so one root can be visited many
            // times. The duplicate check in AddInstructionToTable keeps each row once. Roots get
            // parent id 0.
            foreach (var instructionId in treeData.Tables[InstructionsTableName].Select().Select(x => CommonUtils.ConvertTo<long>(x[IdColumnName])).ToArray())
            {
                var x = FindRootInstruction(instructionId, -1, treeData);
                var parentSheafType = x.Value;

                //перепоручения кажуться корневыми, так что проверяем их отдельно
                if (GetInstructionAttribute<string>(x.Key, "UseControl", treeData) == "+" && x.Value == -1)
                    parentSheafType = (int)SheafType.Redirect;

                AddInstructionToTable(x.Key, 0, result, parentSheafType, treeData);
            }

            return result;
        }

        protected override DataTable CreateEmptyTable(IEntity instructionEntity)
        {
            DataTable result = base.CreateEmptyTable(instructionEntity);
            DataColumn column = result.Columns.Add(IsSheafedWithDocColumnName);
            column.DataType = typeof(bool);
            return result;
        }

        private DataSet LoadTreeData(long[] instructionIds)
        {
            DataSet treeData = null;
            Exception exception = null;
            // treeData and exception are read as soon as this call returns, so the callback must
            // have run by then. If it has not, treeData is still null and the empty-data exception
            // below is thrown.
            _sessionContext.DataSource.GetInstructionsTreeData(instructionIds, (r, e, p) =>
            {
                exception = e;
                if (e == null)
                    treeData = r;
            }, true);
            if (exception != null)
                throw new BusinessLayerException("Произошла ошибка при загрузке основных данных о структуре дерева с сервера", exception, log);
            if (treeData == null || treeData.Tables.Count == 0)
                throw new BusinessLayerException("Пришли пустые данные основных атрибутов о структуре дерева", log);
            return treeData;
        }

        private void LoadAdditionalAttributes(DataSet mainData, List<string> additionalAttributes)
        {
            // This reads and extends Tables[0], while the rest of the class reads
            // Tables[InstructionsTableName], so INSTRUCTIONS must be the first table returned.
            long[] ids = mainData.Tables[0].Select().Select(x => CommonUtils.ConvertTo<long>(x[IdColumnName])).ToArray();
            DataSet additionalAttributesData = null;
            IEntity instructionEntity = _sessionContext.RepositoryManager.CurrentRepository.GetEntity("INSTRUCTION");
            IAttribute idsAttribute = instructionEntity.GetAttribute(IdColumnName);
            AttributeConstraint constraint = new AttributeConstraint(ConstraintOperations.In, idsAttribute, ids);
            try
            {
                additionalAttributesData = _sessionContext.DataSource.GetObjectsList("INSTRUCTION", -1, ids.Count(), TalbeVia.CommonTypes.ServerTypes.GroupAttributes.Selected, additionalAttributes.ToArray(), ConstraintSaver.ConstraintSave(constraint), null);
            }
            catch (Exception e)
            {
                throw new BusinessLayerException("Произошла ошибка при загрузке дополнительных данных структуры дерева с сервера", e, log);
            }
            if (additionalAttributesData == null || additionalAttributesData.Tables.Count == 0)
                throw new BusinessLayerException("Пришли пустые данные дополнительных атрибутов о структуре дерева", log);

            DataTable mainDataTable = mainData.Tables[0];
            DataTable additionalDataTable = additionalAttributesData.Tables[0];

            // Only requested columns are copied. A column already in the main table keeps its own
            // type, and its values are overwritten below.
            for (int i = 0; i < additionalDataTable.Columns.Count; i++)
            {
                DataColumn dataColumn = additionalDataTable.Columns[i];
                if (!additionalAttributes.Contains(dataColumn.ColumnName)) continue;
                if (!mainDataTable.Columns.Contains(dataColumn.ColumnName))
                    mainDataTable.Columns.Add(dataColumn.ColumnName, dataColumn.DataType);
            }

            foreach (DataRow additionalRow in additionalDataTable.Select())
            {
                long id = CommonUtils.ConvertTo<long>(additionalRow[IdColumnName]);
                DataRow mainRow = mainDataTable.Select().FirstOrDefault(x => CommonUtils.ConvertTo<long>(x[IdColumnName]) == id);
                if (mainRow == null)
                {
                    log.WarnFormat("Не найдена основная информация о поручении: id={0}", id);
                    continue;
                }

                for (int i = 0; i < additionalDataTable.Columns.Count; i++)
                {
                    string columnName = additionalDataTable.Columns[i].ColumnName;
                    if (!additionalAttributes.Contains(columnName)) continue;
                    mainRow[columnName] = additionalRow[columnName];
                }
            }

            mainData.AcceptChanges();
        }

        private DataTable AddInstructionToTable(long instructionId, long parentId, DataTable tableToAddTo, int parentSheafType, DataSet treeData)
        {
            // The table needs a primary key, because DataRowCollection.Contains throws
            // MissingPrimaryKeyException without one. The row is added before its children are
            // walked, so an instruction reached again through another parent, or through a loop in
            // SHEAFS, is skipped and keeps its first parent and type.
            if (tableToAddTo.Rows.Contains(instructionId)) //ребра графа нередки как ни странно
                return tableToAddTo;

            DataRow row = tableToAddTo.NewRow();
            row[IdColumnName] = instructionId;
            row[ParentIdColumnName] = parentId;
            // This is true only for ids passed in by the caller. Ancestors and children pulled in
            // from the tree data get false.
            row[IsSheafedWithDocColumnName] = _instructionIds.Contains(instructionId);
            row[IsUserAViewerColumnName] = GetInstructionAttribute<int>(instructionId, "ViewFlag", treeData) == 1;
            foreach (var columnName in ColumnNames)
            {
                // SheafTypeID starts as the type inherited from the parent link, not the
                // instruction's own attribute, and is reworked after the children are added.
                if (columnName == "SheafTypeID")
                {
                    row[columnName] = parentSheafType;
                    continue;
                }

                row[columnName] = GetInstructionAttribute<object>(instructionId, columnName, treeData);
            }
            tableToAddTo.Rows.Add(row);

            int addInstSheafType;
            foreach (KeyValuePair<long, int> addInst in FindChildrenInstructions(instructionId, treeData))
            {
                // Each Sheaf, ConsequentialSheaf or Sheaves link overwrites this row's type, so
                // the last such child in SHEAFS order decides it. The child then takes this
                // instruction's own SheafTypeID, unless that is Sheaf or Sheaves, in which case
                // the child inherits parentSheafType.
                if (addInst.Value == (int)MailSheafType.Sheaf ||
                    addInst.Value == (int)SheafType.ConsequentialSheaf ||
                    addInst.Value == (int)SheafType.Sheaves)
                {
                    //стопка или множество стопок. значит устанавливаем тип для текущиго поручения.
                    //на тип добавляемых поручений это не повлияет
                    row["SheafTypeID"] = addInst.Value;

                    addInstSheafType = GetInstructionAttribute<int>(instructionId, "SheafTypeID", treeData);
                    if (addInstSheafType == (int)MailSheafType.Sheaf || addInstSheafType == (int)SheafType.Sheaves)
                    {
                        addInstSheafType = parentSheafType;
                    }
                }
                else
                {
                    //обычная стопка, ничего на этом уровне менятьне требуется
                    addInstSheafType = addInst.Value;
                }

                AddInstructionToTable(addInst.Key, instructionId, tableToAddTo, addInstSheafType, treeData);
            }

            //правим только что добавленное поручение, сыграв на ошибке в определении попадания в стопку
            switch (CommonUtils.ConvertTo<int>(row["SheafTypeID"]))
            {
                case (int)MailSheafType.Sheaf:
                case (int)SheafType.ConsequentialSheaf:
                case (int)SheafType.Sheaves:
                    //это стопка, настоящая стопка
                    break;

                default:
                    //выводим реальный тип поручения, который сохраняется и влияет на сортировку среди остальных поручений
                    bool isRedirect = GetInstructionAttribute<int>(instructionId, "RedirectFlag", treeData) == 1;
                    bool isReport = GetInstructionAttribute<string>(instructionId, "ReportFlag", treeData) == "+";
                    int docSheafType = GetInstructionAttribute<int>(instructionId, "SheafTypeID", treeData);
                    if (isRedirect && !isReport)
                    {
                        //это перепоручение документа от уполномоченного
                        //такие поручения подгружают свои документы не из стопки, а из перепоручений
                        //так что define может вывести не то
                        if (docSheafType == (int)SheafTypes.ReportSheafType)
                            row["SheafTypeID"] = (int)SheafType.ReportsRedirects;
                        else
                            row["SheafTypeID"] = (int)SheafType.RedirectsReport;
                        break;
                    }

                    if (!isRedirect && !isReport)
                    {
                        //панель перепоручения от указанного в первом случае только для панелей и потому хак с типом поручения
                        if (docSheafType == (int)SheafTypes.ReportSheafType || CommonUtils.ConvertTo<int>(row["SheafTypeID"]) == (int)SheafTypes.ReportSheafType)
                            //тут не можем мухлевать, так как тип поручения панели могли установить и по причине наличия перепоручений
                            //и по причине наличия стопок или подстопок
                            row["SheafTypeID"] = (int)SheafTypes.ReportSheafType;
                        else if (docSheafType == (int)SheafType.RedirectWithConsecutiveSheaf || CommonUtils.ConvertTo<int>(row["SheafTypeID"]) == (int)SheafType.RedirectWithConsecutiveSheaf)
                            row["SheafTypeID"] = (int)SheafType.Redirects;
                        else
                            //очевидная панель поручения
                            row["SheafTypeID"] = (int)SheafType.Regular;
                    }
                    break;
            }

            return tableToAddTo;
        }

        /// <summary>
        /// Walks MasterMailID links upward and returns the topmost instruction with the sheaf type
        /// of the last link crossed. It returns sheafTypeChild (-1 from the caller) when the start
        /// has no master. A visited set stops the walk when the master chain loops back.
        /// </summary>
        private KeyValuePair<long, int> FindRootInstruction(long instructionId, int sheafTypeChild, DataSet treeData)
        {
            var visited = new HashSet<long>();
            while (visited.Add(instructionId))
            {
                KeyValuePair<long, int> parent = FindParentInstruction(instructionId, treeData);
                // A default pair (key 0) means no master row exists, so an id of 0 never acts as a
                // parent.
                if (parent.Key == 0)
                    break;
                instructionId = parent.Key;
                sheafTypeChild = parent.Value;
            }
            return new KeyValuePair<long, int>(instructionId, sheafTypeChild);
        }

        private KeyValuePair<long, int> FindParentInstruction(long instructionId, DataSet treeData)
        {
            long[] parentIds = treeData.Tables[SheafsTableName].Select().Where(x => CommonUtils.ConvertTo<long>(x["SlaveMailID"]) == instructionId).Select(y => CommonUtils.ConvertTo<long>(y["MasterMailID"])).ToArray();
            if (parentIds.Length == 0)
                return new KeyValuePair<long, int>();

            //в RbssDocflowInstructions поиск ведется с предпочтением самых "старших" стопок
            //при нарушении целостности возможна ситуация, когда поручение относится к "стопкам" обоих типов
            IEnumerable<DataRow> instructionInSheafs =
                treeData.Tables[SheafsTableName].Select().Where(x =>
                                                                CommonUtils.ConvertTo<long>(x["SheafType"]) != (int) MailSheafType.Sheaf &&
                                                                CommonUtils.ConvertTo<long>(x["SheafType"]) !=
                                                                (int) SheafType.ConsequentialSheaf &&
                                                                parentIds.Contains(CommonUtils.ConvertTo<long>(x["MasterMailID"])));

            if (!instructionInSheafs.Any()) //никакое из поручений-родителей не является стопкой другого типа
                instructionInSheafs = treeData.Tables[SheafsTableName].Select().Where(x => CommonUtils.ConvertTo<long>(x["SlaveMailID"]) == instructionId);
            // This is never empty here: parentIds has at least one entry, so the fallback matches
            // at least one row. The first filter does not test SlaveMailID, so this row may belong
            // to a sibling, but its MasterMailID is always one of parentIds. That is why the row
            // linking parentId to this instruction is always found below.
            DataRow parentInSheaf = instructionInSheafs.First();

            //запоминаем настоящего родителя
            long parentId = CommonUtils.ConvertTo<long>(parentInSheaf["MasterMailID"]);

            //родителя может и не быть в составе документа с точки зрения сервера
            //т.е. он не возвращается в секции INSTRUCTIONS
            //это происходит, если родительское поручение отклонено, доработано, дорешено
            //тогда у текущего поручения становится тип "стопка" и оно становится корневым
            DataRow ownerSheafInfo = treeData.Tables[SheafsTableName].Select().FirstOrDefault(
                x => CommonUtils.ConvertTo<long>(x["MasterMailID"]) == parentId &&
                     CommonUtils.ConvertTo<long>(x["SlaveMailID"]) == instructionId);
            //это не реальная инормация о стопке, а означает тип инструкции, если бы она относилась к данной стопке
            //реальную информацию мы получим позже
            int ownerSheafType = CommonUtils.ConvertTo<int>(ownerSheafInfo["SheafType"]);

            //проверяем родителя
            if (CommonUtils.ConvertTo<int>(parentInSheaf["SheafType"]) == (int)SheafTypes.ReportSheafType)
            {
                //это поручение дочернее и родительское одновременно
                //нужно углубится дальше в поиск, а инфу о типе его стопки забиваем на будущее
                ownerSheafType = (int) SheafTypes.ReportSheafType;
            }

            // This is a lazy query, re-run against INSTRUCTIONS for every row tested below.
            // Masters missing from INSTRUCTIONS are not in it, so they are never returned as
            // parents.
            IEnumerable<long> notDeletedIds =
                treeData.Tables[InstructionsTableName].Select().Where(
                    x =>
                    CommonUtils.ConvertTo<int>(x["State"]) != (int) InstructionState.Deleted &&
                    CommonUtils.ConvertTo<int>(x["State"]) != (int) InstructionState.InstructionExpired).Select(
                        y => CommonUtils.ConvertTo<long>(y[IdColumnName]));

            //проверка случая, когда родитель является просто стандартной стопкой, а сам сменил статус на нечто из ряда вон
            DataRow realParent = instructionInSheafs.FirstOrDefault(x => notDeletedIds.Contains(CommonUtils.ConvertTo<int>(x["MasterMailID"])));
            // A master that is present and neither deleted nor expired wins over the first
            // candidate. Both paths return ownerSheafType, taken from the parentId-to-instruction
            // row, or Reports when parentInSheaf is of type Reports.
            if (realParent != null)
                return new KeyValuePair<long, int>(CommonUtils.ConvertTo<long>(realParent["MasterMailID"]), ownerSheafType);

            //несмотря на то что мы знаем в каком родительском документе есть родитель, нам нужно найти самый "крайний" документ, в котором есть данное поручение
            //иначе: пролетел документ вверх и приехал еще выше
            long fallbackParentId = CommonUtils.ConvertTo<long>(parentInSheaf["MasterMailID"]);
            if (!treeData.Tables[InstructionsTableName].Select().Any(x => CommonUtils.ConvertTo<long>(x[IdColumnName]) == fallbackParentId))
                return new KeyValuePair<long, int>();
            return new KeyValuePair<long, int>(fallbackParentId, ownerSheafType);
        }

        private IDictionary<long, int> FindChildrenInstructions(long instructionId, DataSet treeData)
        {
            DataRow[] addedSheafsInfo =
                treeData.Tables[SheafsTableName].Select().Where(
                    x => CommonUtils.ConvertTo<long>(x["MasterMailID"]) == instructionId).ToArray();
            var result = new Dictionary<long, int>();
            foreach (var sheafInfo in addedSheafsInfo)
            {
                // Dictionary.Add throws ArgumentException if SHEAFS holds two rows with the same
                // master and slave.
                result.Add(
                    CommonUtils.ConvertTo<long>(sheafInfo["SlaveMailID"]), CommonUtils.ConvertTo<int>(sheafInfo["SheafType"]));
            }
            return result;
        }

        private T GetInstructionAttribute<T>(long instructionId, string attribute, DataSet treeData)
        {
            // Every id asked for must have a row in INSTRUCTIONS, or indexing the null row throws
            // NullReferenceException. The whole table is scanned on each call.
            DataRow childInstructionInfo = treeData.Tables[InstructionsTableName].Select().FirstOrDefault(x => CommonUtils.ConvertTo<long>(x[IdColumnName]) == instructionId);
            return CommonUtils.ConvertTo<T>(childInstructionInfo[attribute]);
        }
    }
}
