/*
 * Builds the flat DataTable behind the instruction tree list. It loads the INSTRUCTIONS and SHEAFS
 * tables and extra instruction attributes from the session's data source, then turns each
 * instruction into an InstructionTreeNode. A fixed chain of filter methods then regroups,
 * reorders, captions, classifies and prunes those nodes in place. All filters share the root node
 * list, the raw DataSet and a per-build attribute cache, and later filters read fields that
 * earlier ones set (IsReport, IsProject, Order, IsMain, SendTypeId), so the order in
 * CreateFilterChain matters. Finally the tree is written out depth-first, each parent row before
 * its children and each row holding its parent's Id; the loaded DataSet is kept between calls and
 * reloaded only on a full rebuild or when none exists yet.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Exceptions;
using TalbeVia.CommonTypes.Extenders;
using TalbeVia.DataLayer.Extensions;
using TalbeVia.CommonTypes;
using TalbeVia.Repository;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.GuiBase;
using log4net;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.CommonConstants;

namespace TalbeVia.BusinessObjects.Instructions
{
    /// <summary>
    /// Структура поручений нужна лишь одна. Создавать её нужно по последовательным шагам (линк к функция). Значит,
    /// последовательность шагов мы можем создать заранее при инициализации базовой области.
    /// </summary>
    public class TreeListDataSourceCreator: TreeListDataSourceCreatorBase
    {
        /// <summary>
        /// Table and column names used to read the DataSet from GetInstructionsTreeData; a SHEAFS
        /// row links a master instruction id to a slave instruction id and carries a numeric sheaf
        /// type in INSTRUCTIONSHEAFTYPE.
        /// </summary>
        private const string InstructionsTableName = "INSTRUCTIONS";
        private const string SheafsTableName = "SHEAFS";
        private const string MasterMailIdColumnName = "MasterMailID";
        private const string SlaveMailIdColumnName = "SlaveMailID";
        private const string SheafTypeIdColumnName = "INSTRUCTIONSHEAFTYPE";
        /// <summary>
        /// "Order" is read from both instruction rows and sheaf rows; in a sheaf row a DBNull value
        /// means no stored order, and the chain computation is used instead.
        /// </summary>
        private const string OrderColumnName = "Order";

        

        /// <summary>
        /// Raw data kept between builds; replaced only when CreateTreeDataTableInternal reloads it.
        /// </summary>
        private DataSet _treeData;
        /// <summary>
        /// Ids from the latest CreateTreeDataTable call; they are read only when the data is loaded
        /// or reloaded.
        /// </summary>
        private HashSet<long> _instructionIds;

        /// <summary>
        /// Shared signature of every step in the chain: a step mutates the root list and the nodes
        /// reachable from it in place and returns nothing, so each step sees what the earlier steps
        /// left.
        /// </summary>
        private delegate void InstructionNodeFilter(List<InstructionTreeNode> nodes, IInstructionTreeInfoProvider info, DataSet rawData);

        /// <summary>
        /// Built once in the constructor and run in list order on every build.
        /// </summary>
        List<InstructionNodeFilter> _filters;
        /// <summary>
        /// Supplies the repository (for the INSTRUCTION entity) and the data source used by both
        /// load methods.
        /// </summary>
        private readonly ISessionContext _sessionContext;

        /// <summary>
        /// Логгер log4net
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Order matters: FillCommonFields sets IsReport, which many later steps test;
        /// ComputeProjectField must precede AddMessageCaption and
        /// OrderInstructionsInsideGroupNodes, which read IsProject; the Order values from the
        /// ordering steps decide the main node in ComputeSendTypeAndMainFlag, whose IsMain and
        /// SendTypeId feed AddSubjectAndTypeName and UpdateSheafTypeId; ApplyNodeOrderings runs
        /// last so that children end up sorted by their final Order.
        /// </summary>
        private List<InstructionNodeFilter> CreateFilterChain()
        {
            var filters = new List<InstructionNodeFilter>
                              {
                                  FillCommonFields,
                                  GroupBySend, //Группировка должна идти в начале, группировать элементы по рассылокам.
                                  ComputeProjectField, 
                                  AddMessageCaption, 
                                  OrderInstructionsInsideGroupNodes, 
                                  OrderGroupNodes,
                                  LinkGroupNodes, 
                                  RemoveDeletedInstructions,
                                  ComputeSendTypeAndMainFlag, 
                                  AddSubjectAndTypeName, 
                                  AddSendStatus, 
                                  UpdateSheafTypeId, 
                                  RemoveCoExecInSendProjects, 
                                  RemoveForbiddenInstructions, // Фильтр - убрать невидимые пользователю.
                                  RemoveEmptyGroupNodes, //Убрать пустые связки рассылки, если таковые найдутся.
                                  UpdateGroupNodeOrdering,
                                  LinkReports, 
                                  ApplyNodeOrderings
                              };
            return filters;
        }

        public TreeListDataSourceCreator(ISessionContext sessionContext)
        {
            _filters = CreateFilterChain();
            _sessionContext = sessionContext;
        }

        /// <summary>
        /// Extra instruction attributes that filters and row output read through
        /// GetInstructionAttribute; they are merged with the base ColumnNames before
        /// LoadAdditionalAttributes requests them.
        /// </summary>
        readonly List<String> _additionColumns = new List<string>(@"ViewFlag,State,UseControl,RedirectFlag,ReportFlag,Subject,SendTypeID,ATTACHEDDOCUMENT,InstructionTypeName,CreatorName,ReceiverID,CreatorID,ReportReceiverID,InitiatorID,EXECAUDITOR,Order".Split(','));
        /// <summary>
        /// Maps an attribute name to its AttributeValueCache&lt;T&gt;, stored as object; cleared at
        /// the start of every run of the filter chain, so cached values never outlive one build.
        /// </summary>
        private Dictionary<string, object> _attributeValueCache = new Dictionary<string, object>();
        /// <summary>
        /// Collects ids from the list's IdColumnName member into a new set, so ids from a previous
        /// call are dropped.
        /// </summary>
        protected override DataTable CreateTreeDataTable(IObjectList instructionsList, IInstructionTreeInfoProvider info, bool fullRebuild)
        {
            _instructionIds = new HashSet<long>();
            _instructionIds.AddAll(instructionsList.SelectMember<long>(IdColumnName));

            return CreateTreeDataTableInternal(info, fullRebuild);
        }

        /// <summary>
        /// Same as the object-list overload, but takes the ids from IInstruction.ID.
        /// </summary>
        protected override DataTable CreateTreeDataTable(IInstruction[] instructions, IInstructionTreeInfoProvider info, bool fullRebuild)
        {
            _instructionIds = new HashSet<long>();
            _instructionIds.AddAll(instructions.Select(x => x.ID));

            return CreateTreeDataTableInternal(info, fullRebuild);
        }
        
        /// <summary>
        /// Returns one row per tree node; the nodes are rebuilt from _treeData on every call, even
        /// when the raw data is reused.
        /// </summary>
        private DataTable CreateTreeDataTableInternal(IInstructionTreeInfoProvider info, bool fullRebuild)
        {
            //Если нет данных для построения - их нужно загрузить, за один подход загружаем все штуки сразу,
            //и всегда, для полной перестройки - грузим снова
            if (fullRebuild || _treeData == null)
            {
                log.Debug("Загружаем данные по дереву поручений");
                //Загрузить базовые данные
                _treeData = LoadTreeDataStructure(_instructionIds.ToArray());

                //Запустить на одной таблице левую прогрузку всех остальных столбцов
                var additionalAttributes = new HashSet<string>(ColumnNames);
                // Adding to a HashSet drops names present in both lists, so each attribute is
                // requested once.
                additionalAttributes.AddAll(_additionColumns);
                LoadAdditionalAttributes(_treeData, additionalAttributes.ToList());
            }

            // Every instruction row starts as a flat root node carrying only its Id; GroupBySend
            // builds the first hierarchy from these.
            var instructionNodes = _treeData.Tables[InstructionsTableName].Select().Select(x => new InstructionTreeNode {Id = CommonUtils.ConvertTo<long>(x[IdColumnName])}).ToList();
            _attributeValueCache.Clear();

            foreach (var filter in _filters)
            {
                // Filters change instructionNodes in place; after GroupBySend it holds group nodes
                // instead of the flat instructions.
                filter.Invoke(instructionNodes, info, _treeData);
            }

            //создание таблицы
            var instructionEntity = _sessionContext.RepositoryManager.GetEntity("INSTRUCTION");
            var resultTable = CreateEmptyTable(instructionEntity);

            foreach(var instructionTreeNode in instructionNodes)
            {
                // Each root writes itself and then its subtree, so a parent row always precedes
                // its children in resultTable.
                AddInstructionTreeNodeRowRecurse(instructionTreeNode, resultTable, _treeData, info);
            }
            return resultTable;
        }

        #region Фильтры

        private void FillCommonFields(List<InstructionTreeNode> nodes, IInstructionTreeInfoProvider info, DataSet rawData)
        {
            foreach (var instructionNode in new InstructionTreeNodeEnumeration(nodes))
            {
                // Only ever sets the flag to true; nodes start with IsReport false, so a false
                // ReportFlag needs no write.
                if (GetInstructionAttribute<bool>(instructionNode.Id, "ReportFlag", rawData)) instructionNode.IsReport = true;                
            }
        }

        /// <summary>
        /// Сгруппировать элемент по рассылкам.
        /// </summary>
        /// <remarks>Удаленные и отозванные поручения в группы рассылок не попадают.</remarks>
        /// <param name="nodes">Элементу структуры.</param>
        /// <param name="info">Параметры фильтр.</param>
        /// <param name="rawData">Исходные данные.</param>
        private void GroupBySend(List<InstructionTreeNode> nodes, IInstructionTreeInfoProvider info, DataSet rawData)
        {
            //копируем для рекурсии
            var allNodes = new List<InstructionTreeNode>(nodes);

            //Формируем список для обработки путем группировки по связкам рассылки
            var iterEnum = new InstructionTreeNodeEnumeration(nodes);
            // Both dictionaries index the same node objects by Id: remainingNodes holds nodes not
            // yet placed in a group, and instructionsToSheafsType is the queue of seeds. Both are
            // filled before nodes.Clear, so the flat input is read first.
            var remainingNodes = iterEnum.ToDictionary(x => x.Id);
            var instructionsToSheafsType = iterEnum.ToDictionary(x => x.Id);

            // Ids already placed in a group; AddChildProjectNodesByParentIdRecursive skips these,
            // so no instruction is added twice.
            var processedInstructions = new HashSet<long>();
            nodes.Clear();

            // Each pass takes one seed and grows a group around it; ids pulled into a group leave
            // the queue, so they never seed a second group.
            while (instructionsToSheafsType.Any())
            {
                //берем первый элемент (любой)
                var current = instructionsToSheafsType.First().Value;
                instructionsToSheafsType.Remove(current.Id);

                // Seeds in state 5 or 11 are skipped but stay in remainingNodes, so such an
                // instruction can still be pulled into another group through a sheaf.
                var state = GetInstructionAttribute<long>(current.Id, "State", rawData);

                //удаленные и отозванные должны быть обработаны отдельно
                if (state == 5 || state == 11) continue;



                //формируем список поручений которые удовлетворяют критерию
                remainingNodes.Remove(current.Id);
                processedInstructions.Add(current.Id);
                var currentGroup = new List<InstructionTreeNode> { current };

                bool done = true;
                do
                {
                    // One pass selects sheaf rows that touch a member of the current group, are
                    // not of type 2, and have at least one end still in remainingNodes. Each row
                    // maps to that remaining end: the master if it remains, else the slave. Type-2
                    // links are left for LinkGroupNodes, which hangs a whole group under an
                    // instruction instead of merging the two groups.
                    IEnumerable<InstructionTreeNode> accepptedNodes = rawData.Tables[SheafsTableName].Select().Where(r => currentGroup.Any(x => x.Id == r.AsLong(MasterMailIdColumnName) || x.Id == r.AsLong(SlaveMailIdColumnName)) && r.AsInt(SheafTypeIdColumnName) != 2 && remainingNodes.Any(x => x.Key == r.AsLong(MasterMailIdColumnName) || x.Key == r.AsLong(SlaveMailIdColumnName))).Select(x => remainingNodes.ContainsKey(x.AsLong(MasterMailIdColumnName)) ? remainingNodes[x.AsLong(MasterMailIdColumnName)] : remainingNodes[x.AsLong(SlaveMailIdColumnName)]).Distinct().ToList();

                    foreach (var accepptedNode in accepptedNodes)
                    {
                        remainingNodes.Remove(accepptedNode.Id);
                        instructionsToSheafsType.Remove(accepptedNode.Id);
                        currentGroup.Add(accepptedNode);
                        processedInstructions.Add(accepptedNode.Id);
                    }
                    // Repeats until a pass adds nothing, which gives the transitive closure.
                    // Example: seed 10 with sheafs 10→11 (type 1) and 11→12 (type 3): pass one
                    // adds 11, pass two adds 12, and pass three adds nothing and ends the loop.
                    done = !accepptedNodes.Any();
                }
                while (!done);



                // A group node has no instruction row; its Id is set to minus its smallest child
                // Id at the end of this method.
                var groupNode = new InstructionTreeNode { IsGroupNode = true };
                foreach (var node in currentGroup)
                {
                    var t = node;
                    t.Parent = groupNode;
                }
                groupNode.Children.AddAll(currentGroup);
                nodes.Add(groupNode);
            }

            // Nodes never taken into a group by the loop above; only those in state 1 get a
            // single-child group of their own, and the rest are left out of the tree.
            foreach (var remainingNode in remainingNodes.Values)
            {
                var instruction = remainingNode;

                var state = GetInstructionAttribute<long>(instruction.Id, "State", rawData);
                if (state == 1)
                {
                    //Проекты при добавлении выглядят точно так же, как и последующие отправки по ним: связки совместной работы имеют тип 3, связка рассылки - тип 1
                    //Самый простой способ отличать проекты от совместной работы - узел проекта всегда первый пришедший в БД, поэтому его всегда можно определить по ID
                    //Так что в таблице SHEAFS должна быть только одна связка для "секции" совместных работ в проекте.

                    var groupNode = new InstructionTreeNode { IsGroupNode = true};
                    instruction.Parent = groupNode;
                    groupNode.Children.Add(instruction);
                    nodes.Add(groupNode);
                    processedInstructions.Add(instruction.Id);
                }
            }

            //Добавление сущностей разосланных с помощью совместных действий.
            //Это любые приказы - ищем у найденных узлов есть ли родитель-Id - добавляем их.
            foreach (var node in nodes)
            {
                // Head ids for this group: children in state 1, plus the master of any type-5
                // sheaf whose slave is a child. AddChildProjectNodesByParentIdRecursive then adds
                // instructions related to these heads through ParentID into the same group.
                var newIds = new HashSet<long>();
                foreach (var childInstruction in node.Children)
                {
                    var state = GetInstructionAttribute<long>(childInstruction.Id, "State", rawData);
                    if (state == 1) newIds.Add(childInstruction.Id);

                    DataRow sheafRow = rawData.Tables[SheafsTableName].Select().Where(r => r.AsLong(SlaveMailIdColumnName) == childInstruction.Id && r.AsInt(SheafTypeIdColumnName) == 5).FirstOrDefault();
                    if (sheafRow != null) newIds.Add(sheafRow.AsLong(MasterMailIdColumnName));
                }

                if (newIds.Any())
                    AddChildProjectNodesByParentIdRecursive(newIds, processedInstructions, node, allNodes, rawData);
            }

            //Идентификатор группы - минимальный Id дочернего поручения со знаком минус
            foreach (var processedNode in nodes)
            {
                // Every group here was created with at least one child. Example: children 12 and
                // 15 give group Id -12. AddInstructionTreeNodeRowRecurse tests Id > 0 to tell
                // instruction rows from group rows.
                long childId = processedNode.Children.Min(x => x.Id);
                processedNode.Id = -childId;
            }
        }

        /// <summary>
        /// Вычислить проект ли нода
        /// </summary>
        private void ComputeProjectField(List<InstructionTreeNode> nodes, IInstructionTreeInfoProvider info, DataSet rawData)
        {
            // Snapshot list of groups at any depth.
            var allGroupNodes = GetAllGroupNodes(nodes);

            foreach (var groupNode in allGroupNodes)
            {
                IEnumerable<long> states = groupNode.Children.Where(x => !x.IsGroupNode).Select(x => GetInstructionAttribute<long>(x.Id, "State", rawData));

                var statesCount = states.Count();
                // A group with no instruction children keeps IsProject false.
                if (statesCount == 0) continue;

                // isZap stays true only while every state is 1, 11 or 5, and hasDoneInstr needs at
                // least one state other than 5. Example: states {1, 5} give IsProject true, {5, 5}
                // give false, and {1, 3} give false as soon as the 3 is seen.
                bool isZap = true;
                bool hasDoneInstr = false;
                foreach (var state in states)
                {
                    if (state != 1 && state != 11 && state != 5)
                    {
                        isZap = false;
                        break;
                    }
                    if (state != 5) hasDoneInstr = true;
                }
                groupNode.IsProject = isZap && hasDoneInstr;
            }
        }

        /// <summary>
        /// Добавит название
        /// </summary>
        private void AddMessageCaption(List<InstructionTreeNode> nodes, IInstructionTreeInfoProvider info, DataSet rawData)
        {
            foreach (var instructionNode in new InstructionTreeNodeEnumeration(nodes))
            {
                //Описательную часть нужно добавлять только для "листовых" узлов группирующих рассылки - внутреннего узла нифига брать не нужно.
                if (instructionNode.IsGroupNode) continue;

                // A report's caption is its creator's name rather than a receiver's.
                if (instructionNode.IsReport)
                {
                    instructionNode.Caption = GetInstructionAttribute<string>(instructionNode.Id, "CreatorName", rawData);
                    continue;
                }

                var parent = instructionNode.Parent;
                // Inside a project group only state-1 children get a caption; other project
                // members keep a null Caption, and AddInstructionTreeNodeRowRecurse later shows
                // the "ProjectHasNoReceivers" text for them.
                if (parent != null && parent.IsGroupNode && parent.IsProject)
                {
                    var state = GetInstructionAttribute<int>(instructionNode.Id, "State", rawData);

                    if (state == 1)
                    {
                        var projectIds = new HashSet<long>(from x in parent.Children select x.Id);

                        // Rows for the project's direct children, leaving out those in state 5.
                        IEnumerable<DataRow> coExecs = from x in rawData.Tables[InstructionsTableName].Select()
                                                       where projectIds.Contains(x.AsLong("ID"))
                                                       where x.AsLong("State") != 5
                                                       select x;
                        // The stored Order column is used only when there is more than one row and
                        // at most one of them has Order 0; otherwise the rows are ordered by ID.
                        // Example: Orders 0, 1, 2 sort by Order, while Orders 0, 0, 3 sort by ID.
                        if (coExecs.Count() > 1 && coExecs.Count(x => x.AsLong(OrderColumnName) == 0) <= 1)
                            coExecs = coExecs.OrderBy(x => x.AsLong(OrderColumnName));
                        else
                            coExecs = coExecs.OrderBy(x => x.AsLong(IdColumnName));

                        var recievers = from x in coExecs select x.AsString("ReceiverName");
                        // Example: receivers "A" and "B" give the caption "A, B".
                        instructionNode.Caption = string.Join(", ", recievers);
                    }
                }
                else
                {
                    instructionNode.Caption = GetInstructionAttribute<string>(instructionNode.Id, "ReceiverName", rawData);
                }
            }
        }

        /// <summary>
        /// Определить порядок узлов в группах.
        /// </summary>
        /// <remarks>
        /// Нужно отобразить, что председатель поставил резолюцию, а члены комиссии по этой резолюции отчитались(может и не так сработать).
        /// для совместок определяется первый по Id в обратном порядке(! не очень - тоже нужно как-то учитывать перенаправление)
        /// для перенаправлений/направлений/залинкованных - наверх переносится родитель. (отдельным шагом)
        /// </remarks>
        private void OrderInstructionsInsideGroupNodes(List<InstructionTreeNode> nodes, IInstructionTreeInfoProvider info, DataSet rawData)
        {
            // Id → instruction node for the whole tree, built on first use; the chain walk below
            // can assign Order to nodes outside the current group.
            var mapping = new Lazy<Dictionary<long, InstructionTreeNode>>(() => new InstructionTreeNodeEnumeration(nodes)
                .Where(x => !x.IsGroupNode)
                .ToDictionary(y => y.Id));

            // Ids that already have an Order; later groups skip them, so the first assignment
            // wins.
            var orderedInstructionIds = new HashSet<long>();


            //Выставление порядка для элементов графы - групп
            var allGroupNodes = GetAllGroupNodes(nodes);

            foreach (var groupNode in allGroupNodes)
            {
                if (groupNode.IsProject)
                {
                    int order = 0;
                    // Same rule as in AddMessageCaption: the Order attribute is used when the
                    // group has more than one child and at most one child has Order 0; otherwise
                    // children sort by Id. Positions 0, 1, 2… are then assigned in that sequence.
                    var sortedNodes = groupNode.Children.Count(x => GetInstructionAttribute<int>(x.Id, OrderColumnName, rawData) == 0) <= 1 && groupNode.Children.Count() > 1
                            ? groupNode.Children.OrderBy(x => GetInstructionAttribute<int>(x.Id, OrderColumnName, rawData))
                            : groupNode.Children.OrderBy(x => x.Id);

                    foreach (var instructionNode in sortedNodes)
                    {
                        orderedInstructionIds.AddAll(instructionNode.Id);
                        instructionNode.Order = order++;
                    }
                }
                else
                {
                    // In other groups, children are walked in Id order, and an instruction's Order
                    // comes from the sheafs where it is the slave.
                    foreach (var instructionNode in groupNode.Children.OrderBy(x => x.Id))
                    {
                        if (instructionNode.IsGroupNode) continue;
                        if (orderedInstructionIds.Contains(instructionNode.Id)) continue;
                        orderedInstructionIds.Add(instructionNode.Id);

                        const string sheafsWhere = "{0} = {1}";
                        var whereSlave = String.Format(sheafsWhere, SlaveMailIdColumnName, instructionNode.Id);
                        var sheafsForNode = rawData.Tables[SheafsTableName].Select(whereSlave);

                        var sheafTypeIds = from x in sheafsForNode select x.AsInt(SheafTypeIdColumnName);
                        // An instruction with no incoming sheaf gets Order 0.
                        if (!sheafTypeIds.Any())
                        {
                            instructionNode.Order = 0;
                            continue;
                        }

                        var isSend = false;
                        var isRedirected = false;

                        //Действительно можно привести к int и никто не рухнет
                        var sheafTypeId = -1;
                        // Types 1 and 2 mark the node as redirected, which forces Order 0. Types
                        // 4, 8 and 12 mark a send, and the first one seen is kept; a second one
                        // only logs a warning, because that break leaves the switch and not the
                        // loop. Types 3, 5 and 13 are ignored, and any other type is logged.
                        foreach (int sheafTypeIdTmp in sheafTypeIds)
                        {
                            switch (sheafTypeIdTmp)
                            {
                                case 1:
                                case 2:
                                    // Короткое замыкание. Всё заканчивается.
                                    isRedirected = true;
                                    break;
                                case 4:
                                case 8:
                                case 12:
                                    //Либо channel or main или redirect or main или redirect or response or
                                    isSend = true;
                                    if (sheafTypeId != -1)
                                    {
                                        var warns = "Несколько разных связок структуры рассылки входящих в одно и то же поручение, порядок поручений внутри узла может быть восстановлен неправильно: Id={0}, Sheaf1={1}, Sheaf2={2}";
                                        log.WarnFormat(warns, instructionNode.Id, sheafTypeId, sheafTypeIdTmp);
                                        break;
                                    }
                                    sheafTypeId = sheafTypeIdTmp;
                                    break;
                                case 3:
                                case 5:
                                case 13:
                                    //Ну вот это - ничего не делаем
                                    break;
                                default:
                                    string unknownWarn = "Неизвестный тип связки входящей в поручение, порядок поручений внутри узла может быть восстановлен неправильно: Id={0}, Sheaf={1}";
                                    log.WarnFormat(unknownWarn, instructionNode.Id, sheafTypeIdTmp);
                                    break;
                            }
                        }

                        if (isRedirected || !isSend)
                        {
                            instructionNode.Order = 0;
                            continue;
                        }

                        // A row of this type exists, since sheafTypeId was taken from one of these
                        // rows.
                        var sheaf = sheafsForNode.First(x => x.AsInt(SheafTypeIdColumnName) == sheafTypeId);
                        // A stored sheaf Order is used directly and skips the chain computation.
                        if (sheaf[OrderColumnName] != DBNull.Value)
                        {
                            instructionNode.Order = CommonUtils.ConvertTo<int>(sheaf[OrderColumnName]);
                            continue;
                        }

                        //Порядок отсылки определяется не просто по SheafsRowID, а образуют цепочки перенаправлений.
                        //Нужно найти первый отправленный элемент на цепи, и уже от него отсчитать последующие.
                        var id = sheaf.AsLong(MasterMailIdColumnName);
                        // All slaves sent by the same master with the same sheaf type, plus the
                        // master itself, sorted ascending.
                        var whereMaster = String.Format("{0} = {1} and {2} = {3}", MasterMailIdColumnName, id, SheafTypeIdColumnName, sheafTypeId);
                        var allSendIds = rawData.Tables[SheafsTableName].Select(whereMaster).Select(x => x.AsLong(SlaveMailIdColumnName)).ToList();
                        allSendIds.Add(id);
                        allSendIds.Sort();
                        // Groups the send ids by the root of their chain (GetRootMsgId);
                        // SortedDictionary and SortedSet make the walk go root by root, with
                        // ascending Ids inside each root.
                        var rootToBranches = new SortedDictionary<long, SortedSet<long>>();
                        foreach (var sendId in allSendIds)
                        {
                            //Найдем саму верхушку этой истории.
                            //Но в боевых условиях случается и такое, что первичные связки не созданы, поэтому стараемся
                            //определить первичный исходный Id эвристически.
                            var masterId = GetRootMsgId(sendId, rawData);
                            if (!rootToBranches.ContainsKey(masterId)) rootToBranches.Add(masterId, new SortedSet<long>());
                            rootToBranches[masterId].Add(sendId);
                        }

                        int index = 0;
                        // The master gets 0, and every other id found in the tree gets the next
                        // number. Example: master 100 with slaves 103 and 105, each its own root:
                        // keys 100, 103 and 105 give orders 0, 1 and 2. Ids not in the tree do not
                        // use up a number.
                        foreach (var item in rootToBranches)
                        {
                            foreach (var sendId in item.Value)
                            {
                                if (mapping.Value.ContainsKey(sendId))
                                {
                                    var node = mapping.Value[sendId];
                                    node.Order = (sendId == id) ? 0 : ++index;
                                    orderedInstructionIds.Add(sendId);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Сортируем связки рассылки по дате создания связки.
        /// </summary>
        private void OrderGroupNodes(List<InstructionTreeNode> nodes, IInstructionTreeInfoProvider info, DataSet rawData)
        {
            var allGroupNodes = GetAllGroupNodes(nodes);
            // The key is the earliest CreateDateTime among the group's direct instruction
            // children; a group with none gets DateTime.MaxValue and sorts last.
            var orderedGroupNodes = allGroupNodes.OrderBy(node =>
            {
                var t = DateTime.MaxValue;
                foreach (var childInstruction in node.Children)
                {
                    if (childInstruction.IsGroupNode) continue;
                    var nexT = GetInstructionAttribute<DateTime>(childInstruction.Id, "CreateDateTime", rawData);
                    if (nexT < t) t = nexT;
                }
                return t;
            });
            // Orders run from -count up to -1. Example: three groups get -3, -2 and -1 in date
            // order, so every group order is negative.
            int order = -allGroupNodes.Count;
            foreach (var group in orderedGroupNodes)
            {
                group.Order = order;
                order++;
            }
        }

        /// <summary>
        /// Привязать группы перенаправленных поручений к исходному поручению.
        /// </summary>
        private void LinkGroupNodes(List<InstructionTreeNode> nodes, IInstructionTreeInfoProvider info, DataSet rawData)
        {
            var mapping = new Lazy<Dictionary<long, InstructionTreeNode>>
                (
                () => (from node in new InstructionTreeNodeEnumeration(nodes)
                       where !node.IsGroupNode
                       select node).ToDictionary(y => y.Id)
                );

            //Выставление порядка для элементов графы - групп
            var allGroupNodes = GetAllGroupNodes(nodes);

            foreach (var groupNode in allGroupNodes)
            {
                // Groups without direct instruction children are skipped.
                var childNodeIds = from x in groupNode.Children where !x.IsGroupNode select x.Id;
                if (!childNodeIds.Any()) continue;

                // A filter such as "SlaveMailID in (12,15) and INSTRUCTIONSHEAFTYPE = 2" finds a
                // type-2 sheaf arriving at any member of the group.
                string where = String.Format("{0} in ({1}) and {2} = {3}",
                    SlaveMailIdColumnName, String.Join(",", childNodeIds),
                    SheafTypeIdColumnName, 2);
                var rows = rawData.Tables[SheafsTableName].Select(where);
                if (rows.Length == 0) continue;
                // More than one such sheaf leaves the group where it is and logs a warning.
                if (rows.Length > 1)
                {
                    var warn = "Узел был перенаправлен неоднократно: Ids=[{0}]";
                    log.WarnFormat(warn, String.Join(",", childNodeIds));
                    //Это ошибка и это происходит тогда, когда пользователь создает проект из явного перенаправления
                    //На настоящий момент нельзя создавать проекты независимыми действиями. Так что если такая
                    //ошибка возникнет - тут проблема со стороны сервера
                    continue;
                }

                var rootId = rows.First().AsLong(MasterMailIdColumnName);
                InstructionTreeNode realNode = null;
                // The master must be an instruction node in the tree; otherwise the group stays
                // where it is.
                if (!mapping.Value.TryGetValue(rootId, out realNode)) continue;

                // The group is detached from its old parent or from the root list before being
                // attached, so it sits in one Children list only.
                if (groupNode.Parent != null)
                    groupNode.Parent.Children.Remove(groupNode);
                else
                    nodes.Remove(groupNode);
                groupNode.Parent = realNode;
                realNode.Children.Add(groupNode);
            }
        }

        /// <summary>
        /// Удаление поручений
        /// </summary>
        private void RemoveDeletedInstructions(List<InstructionTreeNode> nodes, IInstructionTreeInfoProvider info,
                                               DataSet rawData)
        {
            // Snapshot list, so removing nodes from Children below does not disturb this loop.
            var allGroupNodes = GetAllGroupNodes(nodes);
            var childListToRemove = new List<InstructionTreeNode>();

            // Children to remove are collected first and removed afterwards, because removing from
            // groupNode.Children while iterating it would invalidate the List enumerator.
            foreach (var groupNode in allGroupNodes)
            {
                childListToRemove.Clear();

                foreach (var instructionNode in groupNode.Children)
                {
                    if (instructionNode.IsGroupNode) continue;

                    var state = GetInstructionAttribute<int>(instructionNode.Id, "State", rawData);
                    if (state == 5)
                        childListToRemove.Add(instructionNode);
                }

                foreach (var childNodeToRemove in childListToRemove)
                {
                    // Group children of a removed instruction (groups that LinkGroupNodes hung
                    // under it) become roots instead of vanishing; an instruction child is only
                    // logged and leaves the tree with its parent.
                    foreach (var child in childNodeToRemove.Children)
                    {
                        if (!child.IsGroupNode)
                        {
                            var warn = "На данном этапе среди дочерних для узлов поручений могут быть только группирующие узлы: Id=[{0}]";
                            log.WarnFormat(warn, child.Id);
                            continue;
                        }
                        nodes.Add(child);
                        child.Parent = null;
                    }

                    // Переназначение родителей почему-то не срабатывает, поэтому делаем просто и тупо
                    childNodeToRemove.Children.RemoveAll(x => x.IsGroupNode);

                    groupNode.Children.Remove(childNodeToRemove);
                }
            }
        }


        /// <summary>
        /// Вычислить вид рассылки для всей связки и возможен ли для данного документа перенос в Копии и для Себя
        /// </summary>
        private void ComputeSendTypeAndMainFlag(List<InstructionTreeNode> nodes, IInstructionTreeInfoProvider info, DataSet rawData)
        {
            var allGroupNodes = GetAllGroupNodes(nodes);

            foreach (var groupNode in allGroupNodes)
            {
                if (groupNode.Children.Count(x => !x.IsGroupNode) == 0) continue;

                //Определение типа рассылки - нужно искать головной ноду для всей связки
                var mainNode = default(InstructionTreeNode);
                // minOrder -1 means nothing has been chosen yet, so the first non-report
                // instruction is always taken, and later ones only with a strictly smaller Order;
                // on a tie the earlier child wins.
                int minOrder = -1;
                foreach (var instructionNode in groupNode.Children)
                {
                    //Отчет не имеет головного поручения
                    if(instructionNode.IsGroupNode) continue; 
                    if(instructionNode.IsReport) continue;

                    if (minOrder == -1 || instructionNode.Order < minOrder)
                    {
                        minOrder = instructionNode.Order;
                        mainNode = instructionNode;
                    }
                }
                // This happens when every instruction child is a report.
                if (mainNode == null)
                {
                    var warn = "Головное поручение не найдено: Ids=[{0}]";
                    log.WarnFormat(warn, String.Join(";", from x in groupNode.Children where !x.IsGroupNode select x.Id));
                    continue;
                }

                int sendType = 0, ns = 0;

                // Walks up ParentID links from the main node until it finds a non-zero SendTypeID
                // or the id becomes 0. Example: main 40 has SendTypeID 0 and ParentID 30; 30 has
                // SendTypeID 2, so sendType is 2 after two steps.
                var currentId = mainNode.Id;
                // At most 1000 steps; reaching the cap only logs a warning.
                for (ns = 0; ns < 1000 && currentId != 0; ns++)
                {
                    sendType = GetInstructionAttribute<int>(currentId, "SendTypeID", rawData);
                    if (sendType == 0)
                        currentId = GetInstructionAttribute<int>(currentId, ParentIdColumnName, rawData);
                    else
                        break;
                }
                if (ns >= 1000)
                {
                    var warn = "Слишком большое количество итерации при поптыке определить SendTypeId: Id=[{0}]";
                    log.WarnFormat(warn, mainNode.Id);
                }

                if (sendType == 0)
                {
                    log.WarnFormat("Для поручения не удалось определить тип рассылки: ID={0}. ", mainNode.Id);
                }

                // Even a send type of 0 is stored on the group.
                groupNode.SendTypeId = sendType;

                //Установка типы рассылки для остальных поручений
                foreach (var instructionNode in from x in groupNode.Children select x)
                {

                    //Отчет не имеет головного поручения
                    if (instructionNode.IsGroupNode) continue;
                    // Reports keep their SendTypeId and IsMain unchanged.
                    if (instructionNode.IsReport) continue;

                    instructionNode.SendTypeId = sendType;
                    //Определение головного поручения - нам нужно отлавливать ошибку когда головных поручений будет больше 1.
                    instructionNode.IsMain = instructionNode == mainNode;
                }
            }
        }

        /// <summary>
        /// Добавления к описательной части после узла - документы которые отправляются
        /// </summary>
        private void AddSubjectAndTypeName(List<InstructionTreeNode> nodes, IInstructionTreeInfoProvider info, DataSet rawData)
        {
            var allGroupNodes = GetAllGroupNodes(nodes);

            foreach (var groupNode in allGroupNodes)
            {
                // Only groups where ComputeSendTypeAndMainFlag found a main node get text here.
                var mainInstructionNode = groupNode.Children.FirstOrDefault(x => x.IsMain);
                if (mainInstructionNode == null) continue;

                var row = rawData.Tables[InstructionsTableName].Find(IdColumnName, mainInstructionNode.Id);
                var type = row.AsString("InstructionTypeName");
                var subj = row.AsString("Subject");
                // Appends to any caption already present. Example: type name "Letter" and subject
                // "Budget" give: Letter "Budget". A null caption plus the string is just the
                // formatted text.
                groupNode.Caption += String.Format("{0} \"{1}\"", type, subj);
            }
        }

        /// <summary>
        /// Отобразить статус отправленных поручений на текущий момент - есть ли среди них отозванные, исполненные черновики или завершенные.
        /// </summary>
        private void AddSendStatus(List<InstructionTreeNode> nodes, IInstructionTreeInfoProvider info, DataSet rawData)
        {
            var allGroupNodes = GetAllGroupNodes(nodes);

            foreach (var groupNode in allGroupNodes)
            {
                // An empty status means nothing is appended.
                var status = string.Empty;

                if (groupNode.IsProject)
                {
                    status = "SendStatusProject";
                }
                else
                {
                    //Не отменённые(или оморожены или иные заглушки)
                    int countInWorkItems = 0;

                    //Заведено контроль
                    int countWithUseControlItems = 0;

                    //Контроль завершен - поручения не на контроле(указан) и либо исполнено(в том числе и отчитано) либо активно.
                    int countCompletedInstructions = 0;

                    //Идёт работа
                    int countActInstructions = 0;

                    //Черновики
                    int countHorId = 0;

                    //Отозванные
                    int countRecInstructions = 0;

                    // Only children with UseControl true are counted; a state outside 1, 2, 3, 4,
                    // 6 and 8 undoes the increment, so such a child is not counted at all.
                    foreach (var instructionNode in groupNode.Children)
                    {
                        if (instructionNode.IsGroupNode) continue;

                        bool useControl = GetInstructionAttribute<bool>(instructionNode.Id, "UseControl", rawData);
                        if (!useControl) continue;
                        countWithUseControlItems++;

                        int state = GetInstructionAttribute<int>(instructionNode.Id, "State", rawData);
                        switch (state)
                        {
                            case 1:
                            case 2:
                                countInWorkItems++;
                                break;
                            case 3:
                            case 4:
                                countActInstructions++;
                                break;
                            case 6:
                                countHorId++;
                                break;
                            case 8:
                                countRecInstructions++;
                                break;
                            default:
                                countWithUseControlItems--;
                                break;
                        }
                    }

                    // The rules apply in order. All counted children in state 8 give
                    // SendStatusCanceled. Any in 3 or 4, or some in 6 while states 6 and 8
                    // together are fewer than all, give SendStatusInWork. Otherwise any in 1 or 2
                    // give SendStatusActive, and the rest give SendStatusCompleted. Example: two
                    // counted children in states 6 and 1: countHorId is 1 < 2 and 0 + 1 < 2, so
                    // the result is InWork.
                    if (countWithUseControlItems > 0)
                    {
                        if (countWithUseControlItems == countRecInstructions)
                            status = "SendStatusCanceled";
                        else if (countActInstructions > 0 ||
                                (countHorId > 0 && countHorId < countWithUseControlItems && countRecInstructions + countHorId < countWithUseControlItems))
                            status = "SendStatusInWork";
                        else if (countInWorkItems > 0)
                            status = "SendStatusActive";
                        else
                            status = "SendStatusCompleted";
                    }
                }
                // The status key is looked up in the "BusinessObjectsGroup" resources and appended
                // in square brackets.
                if (!string.IsNullOrEmpty(status))
                    groupNode.Caption += string.Format(" [{0}]", TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup", status));
            }
        }



        /// <summary>
        /// На основе логической структуры строим связки между ними - производим обратное нормированию, создавая нормированные
        /// связки вида "Родительское за значением" на основе логики, а не на основе вложенных узлов.
        /// </summary>
        private void UpdateSheafTypeId(List<InstructionTreeNode> nodes, IInstructionTreeInfoProvider info, DataSet rawData)
        {
            // Visits every node, group or instruction, and sets the SheafTypeId that
            // AddInstructionTreeNodeRowRecurse writes to the "SheafTypeID" column.
            foreach (var instructionNode in new InstructionTreeNodeEnumeration(nodes))
            {
                if (instructionNode.IsGroupNode)
                {
                    // Reports and nested groups are not counted; a group with none of the rest
                    // keeps SheafTypeId 0.
                    var instructionsCount = instructionNode.Children.Count(x => !x.IsGroupNode && !x.IsReport);

                    //Если в группе НЕТ поручений - оставляем как есть
                    if (instructionsCount == 0) continue;

                    if (instructionNode.IsProject)
                    {
                        // For a project only children not in the Checking state count: exactly one
                        // gives 3, otherwise the group's send type gives 1 when IsFan holds and 2
                        // when it does not.
                        int projectSendItemsCount = instructionNode.Children.Count(x => !x.IsReport && GetInstructionAttribute<int>(x.Id, "State", rawData) != (int)InstructionMessageStates.Checking);
                        if (projectSendItemsCount == 1)
                            instructionNode.SheafTypeId = 3;
                        else if (TalbeVia.CommonTypes.Utils.SendTypeBuilder.GetSendType(instructionNode.SendTypeId).IsFan())
                            instructionNode.SheafTypeId = 1;
                        else
                            instructionNode.SheafTypeId = 2;
                        continue;
                    }

                    //Если в группе одно поручение
                    if (instructionsCount == 1)
                    {
                        instructionNode.SheafTypeId = 3;
                        continue;
                    }

                    // Several instructions: 1 for a send type where IsFan holds, 2 otherwise.
                    if (TalbeVia.CommonTypes.Utils.SendTypeBuilder.GetSendType(instructionNode.SendTypeId).IsFan())
                        instructionNode.SheafTypeId = 1;
                    else
                        instructionNode.SheafTypeId = 2;
                }
                else
                {
                    //А это командная работа для одного поручения, различающуюся лишь флагом
                    var state = GetInstructionAttribute<int>(instructionNode.Id, "State", rawData);
                    bool isReport = instructionNode.IsReport;
                    // checking holds for state 1, or for a report in state 3; it takes precedence
                    // over every other case and gives 6.
                    var checking = state == 1
                                    || (state == 3 && isReport);

                    var complete = GetInstructionAttribute<bool>(instructionNode.Id, "UseControl", rawData);
                    // isGroupedWork is true when the instruction has group children (attached by
                    // LinkGroupNodes); it switches each result to its pair: 7/11, 4/9, 5/10 and
                    // 8/12.
                    bool isGroupedWork = instructionNode.Children.Any(x => x.IsGroupNode);
                    if (checking)
                    {
                        instructionNode.SheafTypeId = 6;
                    }
                    else if (isReport)
                    {
                        instructionNode.SheafTypeId = isGroupedWork ? 11 : 7;
                    }
                    else if (complete)
                    {
                        // Counts the non-report instruction siblings. The main instruction gets 4
                        // or 9 only if its send type has a responsible executor and there is more
                        // than one such sibling; otherwise a controlled instruction gets 5 or 10.
                        int countUsefulItems = instructionNode.Parent.Children.Count(x => !x.IsGroupNode && !x.IsReport);
                        if (instructionNode.IsMain && SendTypeBuilder.GetSendType(instructionNode.SendTypeId).HasResponsibleExecutor() && countUsefulItems > 1)
                        {
                            instructionNode.SheafTypeId = isGroupedWork
                                                    ? 9
                                                    : 4;
                        }
                        else
                        {
                            instructionNode.SheafTypeId = isGroupedWork
                                                        ? 10
                                                        : 5;
                        }
                    }
                    else
                    {
                        // Neither checking, a report nor under control.
                        instructionNode.SheafTypeId = isGroupedWork ? 12 : 8;
                    }
                }
            }
        }

        /// <summary>
        /// Убирает "совместные работы" другими исполнителями в поручениях типа "Перенаправление, 
        /// для сведения и для контроля" (поручения в состоянии 11).
        /// </summary>
        private void RemoveCoExecInSendProjects(List<InstructionTreeNode> nodes, IInstructionTreeInfoProvider info, DataSet rawData)
        {
            var allGroupNodes = GetAllGroupNodes(nodes);
            var childListToRemove = new List<InstructionTreeNode>();

            foreach (var groupNode in allGroupNodes)
            {
                childListToRemove.Clear();

                // Children to remove are collected first and removed afterwards, as in
                // RemoveDeletedInstructions.
                foreach (var instructionNode in groupNode.Children)
                {
                    if (instructionNode.IsGroupNode) continue;

                    var state = this.GetInstructionAttribute<int>(instructionNode.Id, "State", rawData);
                    // Every group is scanned, and any direct instruction child in state 11 is
                    // removed.
                    if (state == 11)
                        childListToRemove.Add(instructionNode);
                }

                foreach (var childNodeToRemove in childListToRemove)
                {
                    // Any children of such a node leave the tree with it; only a warning is
                    // logged.
                    if (childNodeToRemove.Children.Count > 0)
                    {
                        var warn = String.Format("У проектов поручений не должно быть дочерних узлов: Id={0}", childNodeToRemove.Id);
                        log.Warn(warn);
                    }
                    groupNode.Children.Remove(childNodeToRemove);
                }
            }
        }
        
        /// <summary>
        /// Удаление поручений, невидимых конечному пользователю.
        /// </summary>
 private void RemoveForbiddenInstructions(List<InstructionTreeNode> nodes, IInstructionTreeInfoProvider info, DataSet rawData)
        {
     // Nodes to detach; both branches only fill this list, and the removal happens at the end, so
     // no Children list changes while it is being walked.
     var uselessGroupNodes = new List<InstructionTreeNode>();

     //Фильтрация для модального окна
     if (info.ForwardFilterEnabled)
     {
      // Forward-filter mode keeps every connected part of the tree that holds at least one
      // instruction the user may see, and flags hidden instructions there instead of removing
      // them.
      var allNodes = GetAllGroupNodes(nodes);
      var nodesVisibleByFilter = new HashSet<InstructionTreeNode>();

      foreach (var groupNode in allNodes)
      {
       foreach (var instructionNode in groupNode.Children)
       {
        if (instructionNode.IsGroupNode) continue;

        var row = rawData.Tables[InstructionsTableName].Find(IdColumnName, instructionNode.Id);

        // One available direct instruction child is enough to mark the group visible.
        if (info.IsInstructionAvailableToUser(row))
        {
         //если хотя быть одно поручения в группе проходит фильтрацию - группа остается
         nodesVisibleByFilter.Add(groupNode);
         break;
        }
       }
      }

      //Найти все предки все совместно отфильтрованных поручений
      var childsForbidden = new HashSet<InstructionTreeNode>();
      // Collects every group reachable from a visible group through Parent and Children links, so
      // the ancestors and descendants of visible groups are kept.
      foreach (var node in nodesVisibleByFilter)
      {
       AddForwarededHierarchyRecurse(node, childsForbidden);
      }

      //Создание списка для удаления по принципу - был ли потомком отфильтрованного поручения
      foreach (var groupNode in allNodes)
      {
       // Groups outside that set are queued for removal together with all their direct children.
       if (!childsForbidden.Contains(groupNode))
       {
        uselessGroupNodes.Add(groupNode);
        if (groupNode.Children != null)
        {
                 foreach (var groupNodeChild in groupNode.Children)
                 {
                  uselessGroupNodes.Add(groupNodeChild);
                 }
             
        }        
        continue;
       }

       //Операции ниже только для отфильтрованных потомков, которые были детьми этих поручений - ставим флаг, соответствующий

       //Группы без дочерних узлов пропускаем
       if (groupNode.Children == null) continue;

       // Unavailable children stay in the tree but get IsVisibleOnlyByForwardFilter, which becomes
       // a SpecialFlags bit in the output row.
       var hasOrphanChild = new HashSet<InstructionTreeNode>(GetForbiddenChildInstructions(groupNode, info, rawData));
       // The group is flagged only if every instruction child is in the forbidden set; a group
       // with no instruction children is flagged as well, since isOrphan starts true.
       var isOrphan = true;
       foreach (var childInstruction in groupNode.Children)
       {
        if (childInstruction.IsGroupNode) continue;

        if (hasOrphanChild.Contains(childInstruction))
         childInstruction.IsVisibleOnlyByForwardFilter = true;
        else
         isOrphan = false;
       }

       //Флаг ставим только если все дочерние поручения - только из-за фильтрации показаны
       if (isOrphan) groupNode.IsVisibleOnlyByForwardFilter = true;
      }
     }
     //Фильтрация для стандартного действия "Входящие"
     else
     {
      //Остальные варианты - не пройдут ни при каком раскладе
      var allGroupNodes = GetAllGroupNodes(nodes);
      // In the normal mode, every forbidden instruction child of every group is queued for
      // removal.
      foreach (var groupNode in allGroupNodes)
      {
       var orphanIntroductions = GetForbiddenChildInstructions(groupNode, info, rawData);
       uselessGroupNodes.AddAll(orphanIntroductions);
      }
     }

     //Фильтрация непосредственно на удаление с сохранением вложенных связок
     foreach (var uselessClass in uselessGroupNodes)
     {
      // The node is removed from its parent or, for a root, from the root list.
      if (uselessClass.Parent != null)
       uselessClass.Parent.Children.Remove(uselessClass);
      else
       nodes.Remove(uselessClass);

      //Не удаляем совместные и перенаправления - там может быть еще пара отчетов
      foreach (var child in uselessClass.Children)
      {
       // Group children of a removed node become roots, so nested groups and any reports inside
       // them survive.
       if (!child.IsGroupNode) continue;
       child.Parent = null;
       nodes.Add(child);
      }
     }
    }
        /// <summary>
        /// Drops every group node that has no children at this point, detaching it from its parent
        /// or the root list; the nodes are collected first so the tree does not change during
        /// enumeration.
        /// </summary>
        private void RemoveEmptyGroupNodes(List<InstructionTreeNode> nodes, IInstructionTreeInfoProvider info, DataSet rawData)
        {
            var uselessClasses = new List<InstructionTreeNode>();

            foreach (var instructionNode in new InstructionTreeNodeEnumeration(nodes))
            {
                if (instructionNode.IsGroupNode && instructionNode.Children.Count == 0)
                    uselessClasses.Add(instructionNode);
            }

            foreach (var clas in uselessClasses)
            {
                if (clas.Parent != null)
                    clas.Parent.Children.Remove(clas);
                else
                    nodes.Remove(clas);
            }
        }

        /// <summary>
        /// Порядок следования группирующих узлов
        /// </summary>
        private void UpdateGroupNodeOrdering(List<InstructionTreeNode> nodes, IInstructionTreeInfoProvider info, DataSet rawData)
        {
            // Решено закидывать совместки в корень дерева;
            List<InstructionTreeNode> allGroupNodes = GetAllGroupNodes(nodes);
            // A temporary group holding the root-level groups lets the loop below order the roots
            // like any other siblings; it is never added to the tree, and the roots keep Parent
            // null.
            var tempGroup = new InstructionTreeNode {IsGroupNode = true, Parent = null};
            tempGroup.Children.AddAll(allGroupNodes.Where(x => x.Parent == null));
            allGroupNodes.Add(tempGroup);

            foreach (var groupNode in allGroupNodes)
            {
                // The first report child with a positive Id keeps its Order, and group children
                // are numbered after it.
                var potentialReport = groupNode.Children.FirstOrDefault(x => x.Id > 0 && x.IsReport);
                int reportOrdering = potentialReport != null ? potentialReport.Order : 0;
                // The number of group children; every child except that report is shifted up by
                // this amount.
                var instructionNodesCount = groupNode.Children.Count(x => x.IsGroupNode);
                // OrderBy reads all keys when the foreach starts, so the sequence follows the
                // Orders as they were before this pass.
                var sortedItems = groupNode.Children.OrderBy(x => x.Order);
                // alter the order
                foreach (var instructionNode in sortedItems)
                {
                    if (instructionNode.IsGroupNode)
                    {
                        // Group children get consecutive numbers after the report's Order in their
                        // previous sequence, and are then shifted too. Example: report Order 0 and
                        // groups with Orders -2 and -1 become 1 and 2, then 3 and 4 after a shift
                        // of 2.
                        instructionNode.Order = ++reportOrdering;
                    }
                    if (instructionNode == potentialReport)
                        continue;
                    instructionNode.Order += instructionNodesCount;
                }
            }
        }

        /// <summary>
        /// Породственные связки - отчеты по конвертам поручений. Необходимо придти к такому состоянию, когда все породственные узлы вложенны в один.
        /// Отчет переносится под исходное задание и становится первым среди его дочерних узлов.
        /// </summary>
        private void LinkReports(List<InstructionTreeNode> nodes, IInstructionTreeInfoProvider info, DataSet rawData)
        {
            // Moves are recorded in these lists and applied after the walk, because changing a
            // Children list during the tree enumeration would break it.
            var links = new List<Tuple<InstructionTreeNode, InstructionTreeNode>>();
            var throwOut = new List<Tuple<InstructionTreeNode, InstructionTreeNode>>();
            // Id → instruction node, built on first use from the tree as it is before any move.
            var mapping = new Lazy<Dictionary<long, InstructionTreeNode>>
                (
                () => (from node in new InstructionTreeNodeEnumeration(nodes)
                       where !node.IsGroupNode
                       select node).ToDictionary(y => y.Id)
                );

            foreach (var instructionNode in new InstructionTreeNodeEnumeration(nodes))
            {
                if (instructionNode.IsGroupNode) continue;

                var ownerId = instructionNode.Id;

                if (instructionNode.IsReport)
                {
                    // A report is tied to its task by a type-1 sheaf in which the report is the
                    // slave and the task is the master.
                    var where = String.Format("{0} = {1} and {2} = {3}", SlaveMailIdColumnName, ownerId, SheafTypeIdColumnName, 1);
                    var rows = rawData.Tables[SheafsTableName].Select(where);
                    // No such sheaf, or more than one, leaves the report where it is and logs a
                    // warning.
                    if (rows.Length == 0)
                    {
                        var warn = "Для отчета отсутствует исходное задание: ReportId={0}";
                        log.WarnFormat(warn, ownerId);
                        continue;
                    }
                    if (rows.Length > 1)
                    {
                        var warn = "Более одного исходного задания для отчета: ReportId={0}";
                        log.WarnFormat(warn, ownerId);
                        continue;
                    }

                    var targetId = rows.First().AsLong(MasterMailIdColumnName);
                    InstructionTreeNode parentNode = null;
                    // If the task is no longer in the tree because an earlier step removed it, the
                    // report is removed as well.
                    if (!mapping.Value.TryGetValue(targetId, out parentNode))
                    {
                        var warn = "Исходное задание было скрыто ранее: TaskId={0}, ReportId={1}";
                        log.WarnFormat(warn, targetId, ownerId);
                        // Stores the report with its current parent so it can be removed from that
                        // parent later.
                        throwOut.Add(new Tuple<InstructionTreeNode, InstructionTreeNode>(instructionNode, instructionNode.Parent));
                        continue;
                    }
                    links.Add(new Tuple<InstructionTreeNode, InstructionTreeNode>(instructionNode, parentNode));
                }
            }

            foreach (var link in links)
            {
                InstructionTreeNode n1 = link.Item1;
                InstructionTreeNode n2 = link.Item2;
                if(n1.Parent!=null) n1.Parent.Children.Remove(n1);
                n1.Parent = n2;
                var newBrothers = n2.Children;
                if (newBrothers.Count > 0)
                {
                    // The report takes the smallest Order among its new siblings, and every
                    // sibling moves up by one, so the report sorts first. Example: siblings with
                    // Orders 2 and 3 give the report 2 and the siblings 3 and 4.
                    n1.Order = newBrothers.Min(x => x.Order);
                    newBrothers.ForEach(x => x.Order += 1);
                }
                else
                {
                    // The first child under a task gets Order 0.
                    n1.Order = 0;
                }
                newBrothers.Add(n1);
            }

            foreach (var link in throwOut)
            {
                // Removes the report from its recorded parent and from the root list; List.Remove
                // does nothing where the node is absent.
                link.Item2.Children.Remove(link.Item1);
                nodes.Remove(link.Item1);
            }
        }

        /// <summary>
        /// Выставление сортировки дочерних узлов на основе дочерних элементов и функия даты-номера
        /// </summary>
        private void ApplyNodeOrderings(List<InstructionTreeNode> nodes, IInstructionTreeInfoProvider info, DataSet rawData)
        {
            // The constructor copies the root list into a temporary node's Children, so the roots
            // are sorted by the same recursion; their Parent stays as it was.
            var rootNode = new InstructionTreeNode(nodes);
            ApplyNodeOrderingsRecurse(rootNode);
            // Writes the sorted roots back into the shared list.
            nodes.Clear();
            nodes.AddRange(rootNode.Children);
        }


        #endregion

        /// <summary>
        /// Returns a snapshot of every group node in depth-first pre-order; because it is a
        /// separate list, callers may move or detach nodes while looping over it.
        /// </summary>
        private static List<InstructionTreeNode> GetAllGroupNodes(List<InstructionTreeNode> nodes)
        {
            var allGroupNodes = new List<InstructionTreeNode>();
            var iterEnum = new InstructionTreeNodeEnumeration(nodes);
            foreach (var node in iterEnum)
                if (node.IsGroupNode)
                    allGroupNodes.Add(node);
            return allGroupNodes;
        }

        /// <summary>
        /// Вычислить корневое сообщений в ветке при прямом обходе. Возвращает MsgId откуда начинат ветка.
        /// </summary>
        private static long GetRootMsgId(long instructionId, DataSet rawData)
        {
            // Follows slave→master links of types 5, 3 and 13 upward, using the first matching row
            // when there are several.
            string where = String.Format("{0} = {1} and {2} in ({3}, {4}, {5})", SlaveMailIdColumnName, instructionId, SheafTypeIdColumnName, 5, 3, 13);
            var r = rawData.Tables[SheafsTableName].Select(where).FirstOrDefault();
            // An id with no such incoming link is its own root. Example: 30 is the slave of 20
            // (type 3), and 20 is the slave of 10 (type 5): 30 → 20 → 10 gives 10.
            if (r == null) return instructionId;
            return GetRootMsgId(r.AsLong(MasterMailIdColumnName), rawData);
        }


        /// <summary>
        /// Post-order: each subtree is sorted before its parent's list, and lower Order comes
        /// first.
        /// </summary>
        private static void ApplyNodeOrderingsRecurse(InstructionTreeNode node)
        {
            foreach (var child in node.Children)
                ApplyNodeOrderingsRecurse(child);

            // sort children by order
            node.Children.Sort((l, r) => l.Order < r.Order ? -1 : 1);
        }


        /// <summary>
        /// Depth-first walk both up through Parent and down through Children that collects every
        /// group node in the connected part of the tree; visitedNodes, created on the first call
        /// and passed down, stops the walk from going back and forth between a node and its parent.
        /// </summary>
        private static void AddForwarededHierarchyRecurse(InstructionTreeNode node, HashSet<InstructionTreeNode> outputGroupNodes, HashSet<InstructionTreeNode> visitedNodes = null)
        {
            if (visitedNodes == null)
                visitedNodes = new HashSet<InstructionTreeNode>();
            if (!visitedNodes.Add(node))
                return;

            // Instruction nodes are passed through but not collected.
            if (node.IsGroupNode)
                outputGroupNodes.Add(node);

            var parentNode = node.Parent;
            if (parentNode != null)
                AddForwarededHierarchyRecurse(parentNode, outputGroupNodes, visitedNodes);

            var childNodes = node.Children;
            if (childNodes != null)
            {
                foreach (var childNode in childNodes)
                    AddForwarededHierarchyRecurse(childNode, outputGroupNodes, visitedNodes);
            }
        }

        /// <summary>
        /// Returns the direct instruction children of groupNode that the user may not see, except
        /// those allowed through a linked sibling.
        /// </summary>
        private static List<InstructionTreeNode> GetForbiddenChildInstructions(InstructionTreeNode groupNode, IInstructionTreeInfoProvider info, DataSet rawData)
        {
            var result = new List<InstructionTreeNode>();
            foreach (var childInstruction in groupNode.Children)
            {
                if (childInstruction.IsGroupNode)
                    continue;

                var row = rawData.Tables[InstructionsTableName].Find(IdColumnName, childInstruction.Id);
                // Available instructions are never returned.
                if (info.IsInstructionAvailableToUser(row))
                    continue;

                //Если поручение - отчет, надо определить имельнулась ли привязка
                DataRow linkSheaf = null;
                // Finds type-1 sheafs in which the child is at either end.
                const string where = "({0} = {1} or {2} = {3}) and {4} = {5}";
                var whereStatement = String.Format(where, SlaveMailIdColumnName, childInstruction.Id,
                    MasterMailIdColumnName, childInstruction.Id,
                    SheafTypeIdColumnName, 1);
                var rows = rawData.Tables[SheafsTableName].Select(whereStatement);
                // With more than one such sheaf the child is only logged and not returned, so it
                // stays in the tree.
                if (rows.Length > 1)
                {
                    var warn = "Более одной связки отчета: Id={0}";
                    log.WarnFormat(warn, childInstruction.Id);
                }
                else
                {
                    // A child without any such sheaf is returned.
                    linkSheaf = rows.FirstOrDefault();
                    if (linkSheaf != null)
                    {
                        //Определить ID залинкованного поручения, отчет к которому показывается из-за фильтра
                        long instructionId = linkSheaf.AsLong(MasterMailIdColumnName) == childInstruction.Id
                                                 ? linkSheaf.AsLong(SlaveMailIdColumnName)
                                                 : linkSheaf.AsLong(MasterMailIdColumnName);
                        var targetRow = rawData.Tables[InstructionsTableName].Find(IdColumnName, instructionId);
                        // The child is kept when the instruction at the other end is a sibling in
                        // the same group and the provider grants access through that related
                        // instruction for SheafTypes.ReportSheafType.
                        if (groupNode.Children.Any(x => x.Id == instructionId) && info.IsInstructionAvailableToUserViaRelatedInstruction(row, targetRow, SheafTypes.ReportSheafType))
                            continue;
                    }
                    result.Add(childInstruction);
                }
            }
            return result;
        }

        /// <summary>
        /// Returns the cache for this attribute and creates it on the first request.
        /// </summary>
        private AttributeValueCache<T> GetCacheForAttribute<T>(string attribute)
        {
            if (_attributeValueCache.ContainsKey(attribute))
                return _attributeValueCache[attribute] as AttributeValueCache<T>;
            var result = new AttributeValueCache<T>();
            _attributeValueCache.Add(attribute, result);
            return result;
        }

        /// <summary>
        /// Reads one column of one instruction row and converts it to T. Only "State" is cached, as
        /// long and converted to the requested T, because filters read it many times; every other
        /// attribute scans INSTRUCTIONS on each call. An id with no row gives default(T): 0, false
        /// or null.
        /// </summary>
        private T GetInstructionAttribute<T>(long instructionId, string attribute, DataSet treeData)
        {
            switch (attribute)
            {
                case "State":
                    var stateCache = GetCacheForAttribute<long>(attribute);
                    if (stateCache.HasValue(instructionId))
                        return stateCache.GetValue(instructionId).ConvertTo<T>();
                    break;
            }
            
            // Rows are matched by converting each "ID" value to long.
            var row = treeData.Tables[InstructionsTableName].Select().FirstOrDefault(x => x["ID"].ConvertTo<long>() == instructionId);
            if (row!=null)
            {
                var value = row[attribute];
                switch (attribute)
                {
                    case "State":
                        // The first lookup stores the state, so later calls for the same id skip
                        // the scan.
                        var stateCache = GetCacheForAttribute<long>(attribute);
                        stateCache.PutValue(instructionId, value.ConvertTo<long>());                               
                        break;                    
                }
                return value.ConvertTo<T>();
            }
            return default(T);
        }

        #region Структура итогового результата

        /// <summary>
        /// Adds HeadColumnName, a string column that receives each node's Caption.
        /// </summary>
        protected override DataTable CreateEmptyTable(IEntity instructionEntity)
        {
            var resultTable = base.CreateEmptyTable(instructionEntity);
            resultTable.Columns.Add(HeadColumnName, typeof(String));
            return resultTable;
        }

        /// <summary>
        /// One node of the working tree: either an instruction whose Id comes from INSTRUCTIONS, or
        /// a group with IsGroupNode set. The filters keep Parent and Children matching by hand; the
        /// class does not enforce it.
        /// </summary>
        private class InstructionTreeNode
        {
            public long Id { get; set; }
            public InstructionTreeNode Parent { get; set; }
            public List<InstructionTreeNode> Children { get; set; }
            public Int32 SendTypeId { get; set; }
            public Boolean IsMain { get; set; }
            /// <summary>
            /// Set by UpdateSheafTypeId; stays 0 until then.
            /// </summary>
            public Int64 SheafTypeId { get; set; }
            public Boolean IsGroupNode { get; set; }
            public Boolean IsProject { get; set; }
            /// <summary>
            /// Sort key among siblings; starts at 0 and is rewritten by several filters before
            /// ApplyNodeOrderings sorts on it.
            /// </summary>
            public Int32 Order { get; set; }
            public String Caption { get; set; }
            public Boolean IsReport { get; set; }
            /// <summary>
            /// Set by RemoveForbiddenInstructions; becomes SpecialFlags.VisibleOnlyByForwardFilter
            /// in the output row.
            /// </summary>
            public Boolean IsVisibleOnlyByForwardFilter { get; set; }

            public InstructionTreeNode():this(new List<InstructionTreeNode>())
            {
            }

            /// <summary>
            /// Copies the given list, so later changes to the caller's list do not reach this node.
            /// </summary>
            public InstructionTreeNode(List<InstructionTreeNode> children)
            {
                Children = new List<InstructionTreeNode>(children);
            }
        }

        /// <summary>
        /// Depth-first pre-order walk over a forest: each top-level node is returned, then its
        /// subtree through a nested enumerator of the same type. Example: roots A (child B, whose
        /// child is C) and D give A, B, C, D.
        /// </summary>
        private class InstructionTreeNodeEnumerator : IEnumerator<InstructionTreeNode>
        {
            private InstructionTreeNode _current = null;
            private IEnumerator<InstructionTreeNode> _children = null;
            private IEnumerator<InstructionTreeNode> _nodeEnum;

            public InstructionTreeNodeEnumerator(IEnumerator<InstructionTreeNode> nodes)
            {
                _nodeEnum = nodes;
            }

            /// <summary>
            /// Disposes only the top-level enumerator.
            /// </summary>
            public void Dispose()
            {
                _nodeEnum.Dispose();
            }

            public bool MoveNext()
            {
                // The nested child enumerator is asked first; only when it is missing or exhausted
                // does the walk move to the next top-level node.
                if (_children == null || !_children.MoveNext())
                {
                    if (!_nodeEnum.MoveNext())
                        return false;

                    _current = _nodeEnum.Current;
                    // Changing a Children list while its enumerator is in use makes List<T>'s
                    // enumerator throw on the next step, which is why filters collect nodes before
                    // moving them.
                    _children = new InstructionTreeNodeEnumerator(_current.Children.GetEnumerator());

                    return true;
                }

                _current = _children.Current;
                return true;
            }

            public void Reset()
            {
                _current = null;
                _children = null;
                // Only the top-level enumerator is restarted; nested ones are discarded.
                _nodeEnum.Reset();
            }

            public InstructionTreeNode Current
            {
                get { return _current; }
                private set { _current = value; }
            }

            object System.Collections.IEnumerator.Current
            {
                get { return Current; }
            }
        }

        /// <summary>
        /// Wraps a node sequence so that foreach and LINQ walk the whole forest; each GetEnumerator
        /// call starts a new walk.
        /// </summary>
        private class InstructionTreeNodeEnumeration : IEnumerable<InstructionTreeNode>
        {
            private IEnumerable<InstructionTreeNode> _instructions;

            public InstructionTreeNodeEnumeration(IEnumerable<InstructionTreeNode> instructions)
            {
                _instructions = instructions;
            }

            public IEnumerator<InstructionTreeNode> GetEnumerator()
            {
                return new InstructionTreeNodeEnumerator(_instructions.GetEnumerator());
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }

        /// <summary>
        /// Per-attribute map from instruction id to value; GetValue returns default(T) for an
        /// unknown id, and PutValue overwrites an existing entry.
        /// </summary>
        private class AttributeValueCache<T>
        {
            public bool HasValue(long instructionId)
            {
                return _map.ContainsKey(instructionId);
            }

            public T GetValue(long instructionId)
            {
                if (!_map.ContainsKey(instructionId)) return default(T);
                return _map[instructionId];
            }

            public void PutValue(long instructionId, T value)
            {
                if (_map.ContainsKey(instructionId))
                    _map[instructionId] = value;
                else
                    _map.Add(instructionId, value);
            }

            private Dictionary<long, T> _map = new Dictionary<long,T>();
        }

       

        private void AddInstructionTreeNodeRowRecurse(InstructionTreeNode node, DataTable targetTable, DataSet treeData, IInstructionTreeInfoProvider infoProvider)
        {
            var instructionId = node.Id;
            var row = targetTable.NewRow();

            row[IdColumnName] = instructionId;
            // Roots get parent id 0.
            row[ParentIdColumnName] = node.Parent != null ? node.Parent.Id : 0;

            row[SpecFlagColumnName] = SpecialFlags.Default;
            // Only an instruction row (positive Id) can mark the user as a viewer, through
            // ViewFlag > 0.
            row[IsUserAViewerColumnName] = instructionId > 0 && GetInstructionAttribute<int>(instructionId, "ViewFlag", treeData) > 0;

            row[HeadColumnName] = node.Caption;

            // Adds a bit to the flags without clearing Default.
            if (node.IsVisibleOnlyByForwardFilter)
                row[SpecFlagColumnName] = (SpecialFlags)row[SpecFlagColumnName] | SpecialFlags.VisibleOnlyByForwardFilter;

            foreach (var subcolumn in ColumnNames)
            {
                // SheafTypeID always comes from the node; other columns are filled only for
                // instruction rows, so group rows leave them unset.
                if (subcolumn == "SheafTypeID")
                    row[subcolumn] = node.SheafTypeId;
                else if (instructionId>0)
                    row[subcolumn] = GetInstructionAttribute<object>(instructionId, subcolumn, treeData);
            }

            var parentNode = node.Parent;
            // Under a project group the caption (the joined receiver list from AddMessageCaption)
            // replaces ReceiverName; an empty one shows the "ProjectHasNoReceivers" text and sets
            // SpecialFlags.ProjectWithoutReceivers.
            if (parentNode != null && parentNode.IsProject)
            {
                row["ReceiverName"] = node.Caption;
                if (String.IsNullOrWhiteSpace(node.Caption))
                {
                    row[HeadColumnName] = TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup", "ProjectHasNoReceivers");
                    row[SpecFlagColumnName] = (SpecialFlags)row[SpecFlagColumnName] | SpecialFlags.ProjectWithoutReceivers;
                }
            }

            targetTable.Rows.Add(row);

            // Children are written after their parent in their sorted order.
            foreach (var childNode in node.Children)
                AddInstructionTreeNodeRowRecurse(childNode, targetTable, treeData, infoProvider);
        }
        #endregion //Формирование структуры итогового результата

        /// <summary>
        /// Скармливание коэкзов к заранее определенному кругу поручений, еще не известных, 
        /// но которые должны появиться, по критерию согласующегося корневого поручения.
        /// </summary>
        private static void AddChildProjectNodesByParentIdRecursive(HashSet<long> headIds, HashSet<long> addedIds, InstructionTreeNode groupNode, List<InstructionTreeNode> allNodes, DataSet rawData, int depth = 0)
        {
            // Recursion stops after 100 levels with a warning.
            if (depth > 100)
            {
                log.Warn("AddChildProjectNodesByParentIdRecursive. Слишком много итераций");
                return;
            }

            // An instruction that is the master of a sheaf of any of these types is not pulled in,
            // either as a child or as a next head.
            var forbiddenSheafTypeIds = new int[] { 13, 3, 2, 1, 4, 12 };

            // Instructions whose ParentID is one of the heads, minus any already placed.
            var linkedCoExecIds = new HashSet<long>(from x in rawData.Tables[InstructionsTableName].Select()
                                                    where headIds.Contains(x.AsLong("ParentID")) && x.AsLong("ParentID")>0
                                                    select x.AsLong("ID"));

            foreach (var id in addedIds)
            {
                linkedCoExecIds.Remove(id);
            }

            var foreignParents = from x in rawData.Tables[SheafsTableName].Select()
                                 where forbiddenSheafTypeIds.Contains(x.AsInt(SheafTypeIdColumnName))
                                 where linkedCoExecIds.Contains(x.AsLong(MasterMailIdColumnName))
                                 select x.AsLong(MasterMailIdColumnName);

            foreach (var foreignId in foreignParents)
            {
                linkedCoExecIds.Remove(foreignId);
            }

            // Each becomes a direct instruction child of groupNode and is recorded in allNodes and
            // addedIds.
            foreach (var id in linkedCoExecIds)
            {
                var newNode = new InstructionTreeNode { Id = id, IsGroupNode = false };
                newNode.Parent = groupNode; //так как заранее определили что ParentID первым в группе приходит
                groupNode.Children.Add(newNode);
                allNodes.Add(newNode);
                addedIds.Add(id);
            }

            // Next level: the parents of the current heads, so the walk climbs the ParentID chain.
            // Example: head 50 with ParentID 40, where 40 also has child 41: the first call adds
            // 50's children and then 40; the second call adds 41 (50 is already placed) and then
            // climbs to 40's parent.
            var nextHeadIds = new HashSet<long>(from x in rawData.Tables[InstructionsTableName].Select()
                                                where headIds.Contains(x.AsLong("ID")) && x.AsLong("ParentID") != 0
                                                select x.AsLong("ParentID"));

            var foreignNextIds = from x in rawData.Tables[SheafsTableName].Select()
                                 where forbiddenSheafTypeIds.Contains(x.AsInt(SheafTypeIdColumnName))
                                 where nextHeadIds.Contains(x.AsLong(MasterMailIdColumnName))
                                 select x.AsLong(MasterMailIdColumnName);

            foreach (var foreignId in foreignNextIds)
            {
                nextHeadIds.Remove(foreignId);
            }

            //Вычисляем ID поручений-родителей, которые нам и только им нужны
            if (nextHeadIds.Count > 0)
            {
                // A parent that is already placed is not added again but still serves as a head
                // for the next level.
                foreach (var nextHead in nextHeadIds)
                {
                    var id = nextHead;

                    // Если нам тут попался родитель, который уже есть - например, отчет.
                    if (addedIds.Contains(id)) continue;

                    var newNode = new InstructionTreeNode { Id = id, IsGroupNode = false };
                    newNode.Parent = groupNode;
                    groupNode.Children.Add(newNode);
                    allNodes.Add(newNode);
                    addedIds.Add(id);
                }
                AddChildProjectNodesByParentIdRecursive(nextHeadIds, addedIds, groupNode, allNodes, rawData, ++depth);
            }
        }


        /// <summary>
        /// Запрос данных о структуре дерева поручений.
        /// </summary>
        /// <param name="instructionIds">Запрашиваемые ID сообщений</param>
        /// <returns>Датасет поручений с типом столбцов поддерживаемым BO.</returns>
        private DataSet LoadTreeDataStructure(long[] instructionIds)
        {
            Exception exception = null;
            DataSet treeData = null;
            // The callback's result and error are read right after the call returns, so this code
            // relies on the callback having run by then.
            _sessionContext.DataSource.GetInstructionsTreeData(instructionIds,
                                                               (r, e, p) => { exception = e; if (e == null) treeData = r; }, true);

            // An error from the source is wrapped in BusinessLayerException; null or table-less
            // data is also an error.
            if (exception != null)
                throw new BusinessLayerException("Произошла ошибка при загрузке основных данных о структуре дерева с сервера", exception, log);
            if (treeData == null || treeData.Tables.Count == 0)
                throw new BusinessLayerException("Пришли пустые данные основных атрибутов о структуре дерева", log);

            //Сервер выдает всё в строковом формате - приводим типы этой таблицы к Int64
            DataTable sheafs = treeData.Tables[SheafsTableName];
            // The primary key is cleared because ChangeColumnTypeToLong removes and re-adds these
            // columns.
            sheafs.PrimaryKey = new DataColumn[0];

            // These four columns become Int64 so that filter strings and AsLong reads compare them
            // with long ids.
            string[] lColumns = new string[] { MasterMailIdColumnName, SlaveMailIdColumnName, SheafTypeIdColumnName, "SheafType" };
            foreach (string column in lColumns)
                ChangeColumnTypeToLong(sheafs, column);

            var loadedIds = treeData.Tables[InstructionsTableName].Select().Select(x => x[IdColumnName].ConvertTo<long>()).ToList();

            //Некоторые поручения приходят со ссылкими на Родительские поручения, которые
            //почему-то не проложены в основной набор данных - например, для поручений которых
            //нет в текущем выборке
            foreach (DataRow row in treeData.Tables[InstructionsTableName].Rows)
            {
                // A ParentID that points outside the loaded set becomes DBNull, so no row refers
                // to an instruction missing from this DataSet.
                long parentId = row[ParentIdColumnName].ConvertTo<long>();
                if (parentId > 0 && !loadedIds.Contains(parentId))
                    row[ParentIdColumnName] = DBNull.Value;
            }
            return treeData;
        }

        /// <summary>
        /// Replaces a column with an Int64 copy of the same name: a new column is filled row by row
        /// with converted values, the old one is removed, and the new one is renamed. The column
        /// moves to the end of the table's column list.
        /// </summary>
        private void ChangeColumnTypeToLong(DataTable table, string column)
        {
            var newColumn = new DataColumn();
            newColumn.DataType = typeof(Int64);
            table.Columns.Add(newColumn);

            for (int i = 0; i < table.Select().Length; i++)
            {
                var row = table.Select()[i];
                row[newColumn] = row[column].ConvertTo<Int64>();
            }

            table.Columns.Remove(column);
            newColumn.ColumnName = column;
        }

        /// <summary>
        /// Grab an attribute with additional attribute not defined in the sql's select
        /// </summary>
        /// <param name="additionalAttributes">Columns to add</param>
        private void LoadAdditionalAttributes(DataSet mainData, List<string> additionalAttributes)
        {
            // Ids come from the first table of mainData.
            var instructionIds = (from DataRow x in mainData.Tables[0].Select() select x[IdColumnName].ConvertTo<long>()).ToArray();
            DataSet extendedData = null;
            //To build request:
            //- request for main table
            var instructionEntity = _sessionContext.RepositoryManager.CurrentRepository.GetEntity("INSTRUCTION");
            var idAttribute = instructionEntity.GetAttribute(IdColumnName);
            // An IN constraint on ID over all loaded ids, so one request fetches every row.
            var constraint = new AttributeConstraint(ConstraintOperations.In, idAttribute, instructionIds);

            try
            {
                // Any failure in the request is rethrown as BusinessLayerException with the
                // original exception inside.
                extendedData = _sessionContext.DataSource.GetObjectsList("INSTRUCTION", -1, instructionIds.Count(), GroupAttributes.AllAttributes, additionalAttributes.ToArray(), constraint.ConstraintSave(), null);
            }
            catch (Exception e)
            {
                throw new BusinessLayerException("Произошла ошибка при загрузке дополнительных данных структуры дерева с сервера", e, log);
            }

            if (extendedData == null || extendedData.Tables.Count == 0)
                throw new BusinessLayerException("Пришли пустые данные дополнительных атрибутов о структуре дерева", log);

            DataTable mainTable = mainData.Tables[0];
            DataTable detailTable = extendedData.Tables[0];

            // Only requested attributes that the main table lacks get a new column, typed like the
            // detail column; columns that already exist are kept and overwritten below.
            for (int i = 0; i < detailTable.Columns.Count; i++)
            {
                DataColumn column = detailTable.Columns[i];

                if (!additionalAttributes.Contains(column.ColumnName)) continue;

                if (!mainTable.Columns.Contains(column.ColumnName))
                    mainTable.Columns.Add(column.ColumnName, column.DataType);
            }

            var dataRows = detailTable.Select();
            for (int i = 0; i < dataRows.Length; i++)
            {
                var newSourceRow = dataRows[i];
                var id = newSourceRow[IdColumnName].ConvertTo<long>();
                // Linear scan on "ID" for each detail row; a detail row with no matching main row
                // is logged and skipped.
                var mainRow = mainTable.Select().FirstOrDefault(x => x["ID"].ConvertTo<long>() == id);
                if (mainRow == null)
                {
                    log.WarnFormat("Не найдена основная информация о поручении: id={0}", id);
                    continue;
                }

                for (int j = 0; j < detailTable.Columns.Count; j++)
                {
                    var columnName = detailTable.Columns[j].ColumnName;
                    if (!additionalAttributes.Contains(columnName)) continue;

                    mainRow[columnName] = newSourceRow[columnName];
                }
            }
            // AcceptChanges marks the merged rows as unchanged.
            mainData.AcceptChanges();
        }


    }
}
