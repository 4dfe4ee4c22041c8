/*
 * Reads, checks access to, and edits instructions and their reports through the server on an
 * ITalbeViaConnection. Most reads build repository constraints (attribute, group, NOT and
 * in-query), serialize them with ConstraintSaver, send them to connection.Server list calls, and
 * turn the returned DataSet tables into info objects through Adapters. GetInstructionInfo and
 * GetReportInfo first run CheckReportAccess, then prune the chain of linked instructions and add
 * files, signatures, operation signatures and documents on request. The write paths (CreateReport,
 * RepeatInstruction, DeleteInstruction, MoveInstructionToFolder) check creator, sender or receiver
 * rules before they call the server to save, create or delete. The class keeps no mutable state;
 * only the logger and a constant member list are shared.
 */
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.CommonConstants;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Repository;
using TalbeVia.Web.BusinessLogic;
using BraleMex.DataAdapter;
using BraleMex.Folders;
using BraleMex.Instructions;
using BraleMex.Utils;
using TalbeVia.Web.BusinessLogic.Exceptions.Instructions;
using TalbeVia.Web.BusinessLogic.Exceptions.Documents;
using TalbeVia.Web.BusinessLogic.Instructions;
using TalbeVia.WebServices.Server.Interfaces;
using TalbeVia.CommonTypes.Extenders;
using log4net;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.Web.BusinessLogic.Utils;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using GroupAttributes = TalbeVia.CommonTypes.ServerTypes.GroupAttributes;
using InstructionType = TalbeVia.CommonTypes.ServerTypes.InstructionType;
using ConstraintGroups = TalbeVia.Repository.ConstraintGroups;

namespace BraleMex.Instructions
{
    /// <summary>
    /// Static entry point with no instance state, so every method gets the connection, and through
    /// it the server and session id, as its first argument.
    /// </summary>
    public static class InstructionFacade
    {
        /// <summary>
        /// Text put into constraint values where a concrete user id would go; RemoveFolderLinks
        /// matches link owners with it, and GetRights builds the same text with string.Format.
        /// </summary>
        public const string MacroUserID = "%UserID%";

        /// <summary>
        /// A single logger named after the declaring type, used by the folder read, the report read
        /// and repeat paths, the member checks and the report sender and receiver checks.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Extra member names sent with GetInstructionFolderItems and GetInstructionsDataSet.
        /// GetInstructionsDataSet backs LoadInstructions, LoadProject, GetInstructionInfo and
        /// CreateReport, so the requests from all of these carry these names.
        /// </summary>
        private static readonly string[] _extraLoadMembers = new[] { "CreatorName" };


        /// <summary>
        /// Reads one page of instructions shown in a folder. It resolves the folder's type and root
        /// flag, builds the filter text, then picks one of three server calls: a root folder is
        /// queried by type with -1 as the folder id, a child folder by type and its own id, an
        /// unknown folder by default(InstructionType) and its id. startPosition and itemCount go to
        /// the server unchanged. It returns null when the server returns nothing or the expected
        /// table is missing, so callers must allow a null array.
        /// </summary>
        public static InstructionListItem[] GetInstructionFolderItems(
            ITalbeViaConnection connection,
            int folderID, ReadItemType itemType, int startPosition, int itemCount,
            SortedField[] sortedFileds, 
            Constraints filter,
            bool disableLogging)
        { 
            // Table read for child and unknown folders; the root branch replaces it after its
            // call, because its result table is named after the folder type.
            string instructionTableName = "INSTRUCTIONS";
            InstructionType folderType;
            bool isRootFolder;
            // GetFolderType reports through its return value whether the folder id is known, and
            // fills the type and root flag through out parameters; on an unknown folder those
            // values are not used for the query.
            bool isKnownFolder = FolderHelper.GetFolderType(connection, folderID, out folderType, out isRootFolder);

            // The archive flag is computed from the resolved type and only affects the filter text
            // built next.
            bool isArchiveFolder = FolderHelper.IsArchive(folderType);

            // The item type, the caller's constraints and the archive flag are combined into one
            // filter string that every branch below sends to the server.
            string filterString = Folder.BuildFolderConstraint(itemType, filter, isArchiveFolder);

            DataSet ds;

            if (isKnownFolder)
            {
                if (isRootFolder)
                {
                    log.InfoFormat("ReadFolderObject корневая папка. folderType={0}", folderType);

                    // Root folder: -1 is sent in place of a folder id, so the query is bounded
                    // only by the folder type and the filter.
                    ds = connection.Server.GetInstructionsListData(connection.SessionID,
                                folderType, -1,
                                startPosition, itemCount, GroupAttributes.ExtProperty, _extraLoadMembers, filterString,
                                TalbeVia.Common.Interfaces.CommonTypes.GetListOptions.None, disableLogging);

                    // Example: a root folder of some type T is read from the table named
                    // InstructionType2String(T) instead of INSTRUCTIONS; if the server names its
                    // table otherwise, the check below returns null.
                    instructionTableName = WebEnumHelper.InstructionType2String(folderType);
                }
                else
                {
                    log.InfoFormat("ReadFolderObject дочерняя к корневой. folderType={0}", folderType);

                    ds = connection.Server.GetInstructionsListData(connection.SessionID,
                                folderType, folderID,
                                startPosition, itemCount, GroupAttributes.ExtProperty, _extraLoadMembers, filterString,
                                TalbeVia.Common.Interfaces.CommonTypes.GetListOptions.None, disableLogging);
                }
            }
            else
            {
                log.WarnFormat("ReadFolderObject неопрделенная папка. folderID={0}", folderID);

                // Unknown folder: the type argument is left at its default and only the raw
                // folderID narrows the query; a warning is logged first.
                ds = connection.Server.GetInstructionsListData(connection.SessionID,
                            default(InstructionType), folderID,
                            startPosition, itemCount, GroupAttributes.ExtProperty, _extraLoadMembers, filterString,
                            TalbeVia.Common.Interfaces.CommonTypes.GetListOptions.None, disableLogging);
            }

            if (ds == null)
            {
                log.InfoFormat("ReadFolderObjects. Возвращен <null>");
                return null;
            }
            // A DataSet without the chosen table is treated like no data: a warning with the table
            // name and folder id is logged and null is returned.
            if (!ds.Tables.Contains(instructionTableName))
            {
                log.WarnFormat("ReadFolderObjects. Полученный в результате запроса DataSet, не содержит нужной таблицы {0}. Идентификатор входной папки {1}",
                    instructionTableName, folderID);
                return null;
            }

            // Each row of the chosen table becomes one list item, in the order the server returned
            // them.
            InstructionListItem[] infoArray = Adapters.GetInstructionListItem().GetObjectArray(ds.Tables[instructionTableName]);
            return infoArray;
        }


        /// <summary>
        /// Reads one instruction by id with the given attribute group, always adding the extra
        /// member list; the caller decides how many related tables come back through loadAttr.
        /// </summary>
        public static DataSet GetInstructionsDataSet(ITalbeViaConnection connection, long instructionId, GroupAttributes loadAttr, bool disableLogging)
        {
            return connection.Server.GetInstructionData(connection.SessionID, instructionId, loadAttr, _extraLoadMembers, disableLogging);
        }

#region GetSignedOperations

        /// <summary>
        /// Finds the operations on an instruction that carry a signature: OPERATION rows whose
        /// Object equals the instruction id AND whose Sign is not null. It asks for all attribute
        /// groups plus the object type label and id fields, with -1 for both paging arguments. The
        /// returned DataSet is read by GetSignedOperationsArray for its OPERATION and OBJECTESIGNS
        /// tables.
        /// </summary>
        internal static DataSet GetSignedOperations(ITalbeViaConnection connection, int instructionId)
        {
            IAttribute opObjectAttribute = WebRepositoryManager.GetAttribute("OPERATION", "Object");
            IAttribute opSignTypeAttribute = WebRepositoryManager.GetAttribute("OPERATION", "Sign");
            var instructionConstraint = AttributeConstraint.Equal(opObjectAttribute, instructionId);
            // The Sign = null test is wrapped in a NotConstraint, which keeps only operations
            // whose Sign has a value.
            var signedOperationConstraint = new NotConstraint(AttributeConstraint.Equal(opSignTypeAttribute, null));
            IConstraint mainConstraint = new GroupConstraint(ConstraintGroups.And, new IConstraint[] { instructionConstraint, signedOperationConstraint });

            var fieldSelection = new string[] { "ObjectTypeDisplayLabel", "ObjectTypeID" };


            DataSet ds = connection.Server.GetObjectsListData(connection.SessionID, "OPERATION",
                -1,
                -1,
                GroupAttributes.All,
                fieldSelection,
                ConstraintSaver.ConstraintSave(mainConstraint),
                null,
                GetListOptions.None);
            
            return ds;
        }
#endregion GetSignedOperations

        /// <summary>
        /// Turns the signed operations of an instruction into OperationSignInfo objects. Sign rows
        /// are matched to each operation by OperationID; an operation with no matching sign row
        /// keeps its default ChildObjectSign and SignDate. It makes one extra server call per
        /// operation to get its object type name, and reads VersionESign from the operation's own
        /// row.
        /// </summary>
        internal static OperationSignInfo[] GetSignedOperationsArray(ITalbeViaConnection connection, int instructionId)
        {
            DataSet ds = GetSignedOperations(connection, instructionId);
            DataTable operationTable = ds.Tables["OPERATION"];
            DataTable operSignTable = ds.Tables["OBJECTESIGNS"];
            // Select() with no filter returns every sign row as an array once; each operation then
            // filters that array with LINQ instead of querying the table again.
            DataRow[] signDataRows = operSignTable.Select();

            var operationInfos = Adapters.GetOperationSign().GetObjectList(operationTable);
            foreach (var info in operationInfos)
            {
                DataRow[] rowsSigns = signDataRows.Where(x => info.OperationID == Convert.ToInt32(x["OperationID"])).ToArray();
                if (rowsSigns.Any())
                {
                    info.ChildObjectSign = Adapters.GetSign().GetObjectList(rowsSigns.ToList()).ToArray();
                    // SignDate is the latest date among the operation's sign rows; for example
                    // rows signed at 10:00 and 12:00 give 12:00.
                    info.SignDate = rowsSigns.Max(x => Convert.ToDateTime(x["SignDate"]));
                }
                // One server round trip per operation, so the cost grows with the number of signed
                // operations.
                info.ObjectTypeName = connection.Server.GetObjectTypeName(connection.SessionID, info.ObjectID);

                // Если у типа операции версия задачи равна NULL, значит это служебная операция. 
                var firstRow = operationTable.Select().FirstOrDefault(x => info.OperationID == Convert.ToInt32(x["ID"]));
                info.VersionSpecified = !Convert.IsDBNull(firstRow["VersionESign"]);
            }

            return operationInfos.ToArray();
        }

#region GetInstructionChainDataSet - Коллекции объектов

        /// <summary>
        /// Reads the instruction that a given child points to through ParentID. DatabaseID is
        /// matched through an in-query against the ParentID of INSTRUCTION rows filtered to ID
        /// equal to the child id. RepeatInstruction uses it to get the instruction behind a report;
        /// an id with no parent gives a result with no matching rows.
        /// </summary>
        public static DataSet GetInstructionDataSetByChildInstruction(ITalbeViaConnection connection, int instructionChiledId, GroupAttributes loadAttr)
        {
            IAttribute idAttribute = WebRepositoryManager.GetAttribute("INSTRUCTION", "DatabaseID");
            IEntity instructionEntity = WebRepositoryManager.GetEntity("INSTRUCTION");
            IAttribute parentIdAttribute = WebRepositoryManager.GetAttribute("INSTRUCTION", "ParentID");
            InQueryConstraint inIDConstraint = new InQueryConstraint(idAttribute, instructionEntity, parentIdAttribute);
            IAttribute instructionIdAttribute = WebRepositoryManager.GetAttribute("INSTRUCTION", "ID");
            AttributeConstraint parentIdConstraint = new AttributeConstraint(ConstraintOperations.Equal, instructionIdAttribute, instructionChiledId, false, true);
            // The ID filter becomes the inner condition of the in-query, so the child row is only
            // used to supply the ParentID value.
            inIDConstraint.Constraint = parentIdConstraint;

            string[] fieldSelection = null;

            DataSet chain = connection.Server.GetObjectsListData(connection.SessionID, "INSTRUCTION",
                -1, -1,
                loadAttr, 
                fieldSelection,
                ConstraintSaver.ConstraintSave(inIDConstraint),
                null,
                GetListOptions.None);

            return chain;
        }

        /// <summary>
        /// Reads the active part of an instruction chain. An inner group matches rows with ID equal
        /// to the id OR ParentID equal to the id. Two in-queries use that group: one on DatabaseID
        /// and one on ParentID, each against the ParentID of the matched rows, and the two are
        /// ORed. The result is then ANDed with State less than 5 and State less than 8, and sent
        /// with -1 paging and no field selection.
        /// </summary>
        public static DataSet GetInstructionChainDataSet(ITalbeViaConnection connection, int instructionId, GroupAttributes loadAttr)
        {
            IAttribute idAttribute = WebRepositoryManager.GetAttribute("INSTRUCTION", "DatabaseID");
            IEntity instructionEntity = WebRepositoryManager.GetEntity("INSTRUCTION");
            IAttribute parentIdAttribute = WebRepositoryManager.GetAttribute("INSTRUCTION", "ParentID");
            InQueryConstraint inIDConstraint = new InQueryConstraint(idAttribute, instructionEntity, parentIdAttribute);
            IAttribute instructionIdAttribute = WebRepositoryManager.GetAttribute("INSTRUCTION", "ID");
            AttributeConstraint instructionIdConstraint = new AttributeConstraint(ConstraintOperations.Equal, instructionIdAttribute, instructionId, false, true);
            IAttribute parentIdAttribute2 = WebRepositoryManager.GetAttribute("INSTRUCTION", "ParentID");
            AttributeConstraint parentIdConstraint = new AttributeConstraint(ConstraintOperations.Equal, parentIdAttribute2, instructionId, false, true);
            GroupConstraint orParents = new GroupConstraint(ConstraintGroups.Or);
            orParents.AddSubConstraint(instructionIdConstraint);
            orParents.AddSubConstraint(parentIdConstraint);
            // The same orParents object becomes the inner condition of both in-queries, so a
            // change to it changes both.
            inIDConstraint.Constraint = orParents;
            IAttribute parentIdAttribute3 = WebRepositoryManager.GetAttribute("INSTRUCTION", "ParentID");
            InQueryConstraint inParentIDConstraint = new InQueryConstraint(parentIdAttribute3, instructionEntity, parentIdAttribute);
            inParentIDConstraint.Constraint = orParents;
            GroupConstraint mainConstraint = new GroupConstraint(ConstraintGroups.Or);
            mainConstraint.AddSubConstraint(inIDConstraint);
            mainConstraint.AddSubConstraint(inParentIDConstraint);
            IAttribute stateAttribute = WebRepositoryManager.GetAttribute("INSTRUCTION", "State");
            // Both state bounds are ANDed with the chain condition below, so a row must be below
            // each of the two values to be returned.
            AttributeConstraint doneConstraint = new AttributeConstraint(ConstraintOperations.Less, stateAttribute, 5, false, true);
            AttributeConstraint doneOrSubmitConstraint = new AttributeConstraint(ConstraintOperations.Less, stateAttribute, 8, false, true);
            GroupConstraint andConstraint = new GroupConstraint(ConstraintGroups.And);
            andConstraint.AddSubConstraint(mainConstraint);
            andConstraint.AddSubConstraint(doneConstraint);
            andConstraint.AddSubConstraint(doneOrSubmitConstraint);
            // The whole tree is serialized once and sent as a single constraint string.
            string selectConstraint = ConstraintSaver.ConstraintSave(andConstraint);

            string[] fieldSelection = null;

            DataSet chain = connection.Server.GetObjectsListData(connection.SessionID, "INSTRUCTION", -1, -1, loadAttr, fieldSelection, selectConstraint, null, GetListOptions.None);
            return chain;
        }

#endregion GetInstructionChainDataSet

        /// <summary>
        /// Builds the full view of an instruction and its linked chain. It loads the chain,
        /// requires the row with the given id, checks access, reloads through LoadProject when the
        /// table is in Project state, then prunes rows the caller may not see. Each remaining
        /// instruction is then read again, with all attributes when files, signs or a report id are
        /// wanted, and its signatures, files, operation signs and report id are filled in as the
        /// flags ask. The attached document is loaded last, only when requested and its id is
        /// positive.
        /// </summary>
        public static InstructionInfo GetInstructionInfo(ITalbeViaConnection connection, int instructionId, bool openFiles,
            bool openDocuments, bool openSigns, bool openOperSigns, bool openCoExecutors, bool ignoreCoExecIfDenied,
            bool fillReportID, bool disableLogging)
        {
            DataSet instructionDs = LoadInstructions(connection, instructionId, disableLogging);

            DataTable instructionTable = instructionDs.Tables["INSTRUCTION"];

            // The chain may hold several rows, so the requested one is looked up by ID; a missing
            // row is a not-found fault, not a null result.
            DataRow mainInstructionRow = instructionTable.Find("ID", instructionId);
            if (mainInstructionRow == null)
                throw new ObjectNotFoundFault("Поручение не найдено: ID={0}", instructionId);

            int userId = connection.GetCurrentUser();

            // Access is judged on the row from LoadInstructions; mainInstructionRow keeps pointing
            // at that row even if the table is replaced by the project reload below.
            bool hasAccess = CheckReportAccess(connection, instructionId, mainInstructionRow, userId);
            if (!hasAccess)
                throw new AccessDeniedFault("У пользователя {0} недостаточно прав, для просмотра поручения с идентификатором - {1}.", userId, instructionId);


            // For a project the chain is reloaded as the id plus its direct children by ParentID,
            // in ascending id order, and the pruning below then works on that table.
            if (Instruction.IsState(instructionTable, MailState.Project))
            {
                instructionDs = LoadProject(connection, instructionId);
                instructionTable = instructionDs.Tables["INSTRUCTION"];
            }

            // Pruning only happens when the chain has more than one row; a single row is always
            // returned as is.
            if (instructionTable.Rows.Count > 1)
            {
                // A reference comparison: true only when the main row object is the very first row
                // of the current table, not when an equal ID sits there.
                bool instructionIsFirst = object.ReferenceEquals(mainInstructionRow, instructionTable.Rows[0]);
                // Checks the first row of the table, not the main row: true when that first row is
                // below StartExecution.
                bool currentStateUndone = !IsActiveState(instructionTable.Rows[0]);
                // For an active main row, co-executors are shown only if the user may see them and
                // can read every row. Example: openCoExecutors true, canSeeCoEx true,
                // hasAccessToAll false; with ignoreCoExecIfDenied the flag turns false and
                // RemoveInstructions keeps only the main row, without it an AccessDeniedFault is
                // thrown.
                if (IsActiveState(mainInstructionRow))
                {
                    bool canSeeCoEx = CanSeeCoExecutors(connection, mainInstructionRow, userId);
                    bool hasAccessToAll = HasAccesAllChain(instructionTable, userId);

                    if (openCoExecutors)
                    {
                        if (!canSeeCoEx || !hasAccessToAll)
                        {
                            if (ignoreCoExecIfDenied)
                            {
                                openCoExecutors = false;
                            }
                            else
                            {
                                throw new AccessDeniedFault("У пользователя {0} недостаточно прав, для просмотра соисполнителей к поручению с идентификатором - {1}.",
                                    userId, instructionId);
                            }
                        }
                    }

                    // Even when co-executors were allowed, a chain with any unreadable row is cut
                    // down to the main row alone.
                    if (!openCoExecutors || !hasAccessToAll)
                        RemoveInstructions(instructionId, instructionTable);
                }
                else if (!openCoExecutors)
                {
                    // Main row not yet active and co-executors not asked for: if the main row is
                    // first or the first row is also inactive, only other rows in Deleted state
                    // are dropped; otherwise everything but the main row goes.
                    if (instructionIsFirst || currentStateUndone)
                        RemoveDeletedInstructions(instructionId, instructionTable);
                    else
                        RemoveInstructions(instructionId, instructionTable);
                }
            }

            // The header comes from the main row, while Instruction holds every row left after
            // pruning, in table order.
            InstructionInfo instructionInfo = Adapters.GetInstructionInfo().CreateFromRow(mainInstructionRow);
            List<SingleInstructionData> list = Adapters.GetInstruction().GetObjectList(instructionTable);
            instructionInfo.Instruction = list.ToArray();
            foreach (SingleInstructionData singleInstructionData in list)
            {
                // A second read per instruction: the heavier All group is asked for only when
                // files, signs or the report id are needed, since those read the extra tables.
                DataSet instructionsDataSet = GetInstructionsDataSet(connection, singleInstructionData.InstructionID,
                    openFiles || openSigns || fillReportID ? GroupAttributes.All : GroupAttributes.Default,
                    disableLogging);

                // Operation signatures come from a separate OPERATION query per instruction,
                // independent of the dataset just read.
                if (openOperSigns)
                    singleInstructionData.OperationESigns = InstructionFacade.GetSignedOperationsArray(connection, singleInstructionData.InstructionID);
                if (openSigns)
                {
                    List<SignInfo> signs = Adapters.GetSign().GetObjectList(instructionsDataSet.Tables["INSTRUCTIONESIGNS"]);
                    singleInstructionData.ESigns = signs.ToArray();
                }
                if (openFiles)
                {
                    int id = singleInstructionData.InstructionID;
                    singleInstructionData.Files = InstructionFacade.BuildFileInfos(
                        connection, openSigns, instructionsDataSet, id);
                }
                // The report id is the ID of the first CHILDSHEAFS row whose SheafTypeParent
                // equals 1; later matching rows are ignored by the break, and with no such row
                // ReportIDSpecified stays unset.
                if (fillReportID && instructionsDataSet.Tables.Contains("CHILDSHEAFS"))
                {
                    foreach (DataRow dataRow in instructionsDataSet.Tables["CHILDSHEAFS"].Rows)
                    {
                        if (dataRow.AsInt("SheafTypeParent") == 1)
                        {
                            int reportID = dataRow.AsInt("ID");
                            singleInstructionData.ReportIDSpecified = true;
                            singleInstructionData.ReportID = reportID;
                            break;
                        }
                    }
                }
            }

            // The attached document id is taken from the main row only; zero or a negative value
            // means none, and -1 is passed as the card id when it is loaded.
            int documentId = mainInstructionRow.AsInt("ATTACHEDDOCUMENT");
            bool hasAttachedDocument = documentId > 0;
            if (openDocuments && hasAttachedDocument)
            {
                instructionInfo.AttachedDocument = Adapters.GetDocument(connection, documentId, -1);
            }
            return instructionInfo;
        }

        /// <summary>
        /// Decides whether a user may view an instruction or report row, trying three routes in
        /// order: read access on the row itself, read access on the parent when the row is of
        /// Sandbox workflow type, and membership in the unit or role named by ReceiverID.
        /// GetInstructionInfo passes an instruction id and GetReportInfo a report id. The user info
        /// is fetched after the first check fails, even when it is later not needed.
        /// </summary>
        private static bool CheckReportAccess(ITalbeViaConnection connection, int instructionId, DataRow mainInstructionRow, int userId)
        {
            // получатель
            if (Instruction.HasReadAccess(userId, mainInstructionRow))
                return true;

            UserInfo ui = connection.GetUserInfo(userId);

            // песочница выполнит
            if (mainInstructionRow.AsInt("InstructionTypeID") == (int) WorkFlowTypes.Sandbox &&
                HasReadAccess4ParentInstruction(connection, instructionId, mainInstructionRow.AsInt("ParentID"), ui))
                return true;

            //исполнители
            int orgId = mainInstructionRow.AsInt("ReceiverID");
            // A zero ReceiverID skips the membership route, so such a row is readable only through
            // the first two routes.
            if (orgId != 0 && IsUserInOrganizationUnit(connection, orgId, userId))
                return true;

            return false;
        }

        /// <summary>
        /// Loads the parent chain by parentID and applies the ordinary read-access rule to the
        /// parent row; a zero parent id or a parent not found in the loaded chain gives false.
        /// </summary>
        private static bool HasReadAccess4ParentInstruction(
            ITalbeViaConnection connection, long instructionId, int parentID, UserInfo ui)
        {
            DataRow originalInstRow = GetOriginalInstructionRow(connection, instructionId, parentID, true);
            if (originalInstRow == null)
                return false;
            return Instruction.HasReadAccess(ui.UserId, originalInstRow);
        }

        /// <summary>
        /// Loads the chain around originalInstId with LoadInstructions and returns the row whose ID
        /// equals it, or null; a zero id returns null before any server call.
        /// </summary>
        private static DataRow GetOriginalInstructionRow(ITalbeViaConnection connection, long instructionId, int originalInstId, bool disableLogging)
        {
            DataRow originalInstruction = null;

            if (originalInstId == 0)
                return null;

            DataSet original = LoadInstructions(connection, originalInstId, disableLogging);
            DataTable origTable = original.Tables["INSTRUCTION"];

            originalInstruction = origTable.Find("ID", originalInstId);
            return originalInstruction;
        }

        /// <summary>
        /// Tells whether a user belongs to a receiver that may be an organization unit or a role.
        /// Zero returns false before any server call; an unknown member returns false with a
        /// warning. A unit is checked against the user's ReceiverDepartments, a role through a
        /// direct role lookup, and any other member type returns false with a log entry naming the
        /// type.
        /// </summary>
        public static bool IsUserInOrganizationUnit(ITalbeViaConnection connection, int unitId, int userId)
        {
            if (unitId == 0)
                return false;

            LDMemberInfo info = connection.GetMemberInfo(unitId);
            if (info == null)
            {
                log.WarnFormat("IsUserInOrganizationUnit. Неизвестный тип участника: {0}", unitId);
                return false;
            }

            if(info.OfType(InstructionReceiverObjectType.OrganizationUnit))
            {
                log.DebugFormat("IsUserInOrganizationUnit. Проверка пользователя {0} по департаменту {1}", userId, unitId);
                UserInfo userInfo = connection.GetUserInfo(userId);
                bool contain = userInfo.ReceiverDepartments.Contains(unitId);
                if (!contain)
                {
                    // On a miss the user info is asked to reload; this call still returns false
                    // from the list read before the request.
                    userInfo.RequestReload();
                    log.InfoFormat("IsUserInOrganizationUnit. Пользователь {0} не может получать почту для департамента {1}",
                        userId, unitId);
                }
                return contain;
            }

            if (info.OfType(InstructionReceiverObjectType.Role))
            {
                log.DebugFormat("IsUserInOrganizationUnit. Проверка пользователя {0} по роли {1}", userId, unitId);
                if(connection.IsUserInRoleDirect(userId, unitId))
                    return true;
                log.InfoFormat("IsUserInOrganizationUnit. Пользователь {0} не входит в роль {1}", userId, unitId);
                return false;
            }

            log.InfoFormat("IsUserInOrganizationUnit. Пользователь {0}. Отсутвует проверка на тип {1} для {2}",
                userId, info.TypeName, unitId);
            return false;

        }
        /// <summary>
        /// Builds the view of a report. The report dataset is read with all attributes only when
        /// files or signs are wanted; it must contain an INSTRUCTION table with a first row, or a
        /// fault is thrown. After CheckReportAccess, the header and markants are always filled;
        /// documents, operation signatures, signatures and files follow their flags.
        /// </summary>
        public static ReportInfo GetReportInfo(ITalbeViaConnection connection, int reportID, bool openFiles, bool openDocuments, bool openSigns, bool openOperSigns)
        {
            GroupAttributes loadAttr = GroupAttributes.Default;
            if (openFiles || openSigns)
                loadAttr = GroupAttributes.All;

            DataSet ds = ReportHelper.GetReportDataSet(connection, reportID, loadAttr);

            if (!ds.Tables.Contains("INSTRUCTION"))
            {
                log.WarnFormat("Полученный в результате запроса DataSet, не содержит нужной таблицы {0}. Идентификатор отчета {1}",
                    "INSTRUCTION", reportID);
                throw new InvalidOperationFault("Полученный в результате запроса DataSet, не содержит нужной таблицы {0}. Идентификатор отчета {1}",
                    "INSTRUCTION", reportID);
            }

            // A null first row stands for an empty table and is reported as a missing report
            // rather than a missing table.
            DataRow mainRow = ds.Tables["INSTRUCTION"].FirstRow();
            if (mainRow == null)
                throw new ObjectNotFoundFault("Отчет не найден: ID={0}", reportID);

            int userId = connection.GetCurrentUser();

            bool hasAccess = CheckReportAccess(connection, reportID, mainRow, userId);
            if(!hasAccess)
                throw new AccessDeniedFault("У пользователя {0} недостаточно прав, для просмотра поручения с идентификатором - {1}.", userId, reportID);


            ReportInfo result = Adapters.GetReport().CreateFromRow(mainRow);

            // Markants are read from MARKANDS whatever the flags are.
            result.Markant = Adapters.GetMarkant().GetObjectArray(ds.Tables["MARKANDS"]);

            if(openDocuments)
            {
                // The attached document needs both a positive CardID and a positive DocumentID;
                // the base document is loaded separately whenever BaseERCIDSpecified is set, with
                // 0 as card id.
                int cardId = mainRow.AsInt("CardID");
                if (cardId > 0)
                {
                    int attacheId = mainRow.AsInt("DocumentID");
                    if(attacheId>0)
                        result.AttachedDocument = Adapters.GetDocument(connection, attacheId, cardId);
                }
                if (result.BaseERCIDSpecified)
                    result.BaseDocument = Adapters.GetDocument(connection, result.BaseERCID, 0);
            }

            if (openOperSigns)
                result.OperationESigns = GetSignedOperationsArray(connection, reportID);
            
            if (openSigns)
                result.ESigns = Adapters.GetSign().GetObjectArray(ds.Tables["INSTRUCTIONESIGNS"]);

            if(openFiles)
            {
                // Files are built from the report's own dataset, so markants come from the same
                // MARKANDS table read above.
                result.Files = InstructionFacade.BuildFileInfos(connection, openSigns, ds, reportID);
            }

            return result;

        }


        /// <summary>
        /// Rejects a report and re-adds its instruction with new content, returning the new mail id
        /// from the server. Only the report's receiver may do it, and that user also needs
        /// HasCreateReportAccess on the instruction behind the report. The instruction row is
        /// turned into an InstructionDataSet, its header is rebuilt with instructionData as the
        /// main instruction, and the rebuilt set is saved with the RejectReportAndReadd edit type.
        /// </summary>
        public static long RepeatInstruction(ITalbeViaConnection connection, int reportID, UpdateSingleInstructionData instructionData)
        {
            long instructionID;

            const GroupAttributes GET_INSTRUCTION_AND_FILES = GroupAttributes.ExtProperty;
            DataSet currentData = ReportHelper.GetReportDataSet(connection, reportID, GET_INSTRUCTION_AND_FILES);
            DataTable reportHeader = currentData.Tables["INSTRUCTION"];
            // An empty report header table means the report id is unknown on the server.
            if (reportHeader.IsEmpty())
            {
                throw new InvalidOperationFault("Report with ID={0} is not found", reportID);
            }

            int userId = connection.GetCurrentUser();

            // ReceiverID of the report is compared with the current user; a report sent to anyone
            // else cannot be rejected by this user.
            if (userId != CommonUtils.ConvertTo<int>(reportHeader.Rows[0]["ReceiverID"]))
            {
                throw new AccessDeniedFault(
                    "Невозможно выполнить отказ в приеме отчета reportID={0} и повторить поручение  ID={0}, т.к. отчет отправлен другому пользователю",
                    reportID);
            }

            if (!currentData.Tables.Contains("INSTRUCTION"))
            {
                log.WarnFormat("Полученный в результате запроса DataSet, не содержит нужной таблицы {0}. Идентификатор отчета {1}",
                    "INSTRUCTION", reportID);
                throw new TalbeVia.Web.BusinessLogic.Exceptions.Documents.InvalidArgumentFault(log, "Некорректный идентификатор отчета: {0}. Отсутсвует таблица с отчетом в ответе сервера",
                    reportID);
            }
            int tmpUserId = connection.GetOperTypeID("EDITMESSAGE");
            InstructionDataSet reportDS = Instruction.TransformInstruction(reportHeader, false, tmpUserId);

            // The instruction behind the report is found through the report's ParentID, and its
            // first row decides the create-report access check below.
            DataSet reducedReport = GetInstructionDataSetByChildInstruction(connection, reportID, GroupAttributes.ExtProperty);
            if (!reducedReport.Tables.Contains("INSTRUCTION"))
            {
                log.WarnFormat("Полученный в результате запроса DataSet, не содержит нужной таблицы (родительских объектов) {0}. Идентификатор отчета {1}",
                    "INSTRUCTION", reportID);
                throw new TalbeVia.Web.BusinessLogic.Exceptions.Documents.InvalidArgumentFault(log, "Некорректный идентификатор отчета: {0}. Отсутсвует таблица с поручением в ответе сервера",
                    reportID);
            }

            bool hasAccess = Instruction.HasCreateReportAccess(userId, reducedReport.Tables["INSTRUCTION"].Rows[0]);
            if (!hasAccess)
                throw new AccessDeniedFault("Отказ в приеме отчета reportID={0} и повторении поручения  ID={0}, т.к. он отправлен другому пользователю", reportID);

            tmpUserId = connection.GetOperTypeID("EDITMESSAGE");
            reportDS = Instruction.TransformInstruction(reducedReport.Tables["INSTRUCTION"], false, tmpUserId);
            InstructionDataSet.InstructionsRow row = reportDS.Instructions[0];
            // The instruction's F_ID is kept before the set is rebuilt, because the rebuilt row is
            // copied back from this value at the next step.
            long temporaryCmdID = reportDS.Instructions[0].F_ID;

            UpdateInstructionData updateRow = Instruction.BuildInstructionHeader(row);

            updateRow.MainInstruction = instructionData;

            reportDS = Instruction.TransformInstruction(updateRow);
            


            row = reportDS.Instructions[0];

            // The rebuilt row gets the original instruction's id back, so the saved set refers to
            // the existing instruction.
            row.F_ID = temporaryCmdID;

            // Files are adjusted against the attached document only when the row has one.
            if(!row.IsF_ATTACHEDDOCUMENTNull())
                Instruction.AdjustInstructionFiles(connection, CommonUtils.ConvertTo<int>(row.F_ATTACHEDDOCUMENT), instructionData, reportDS);

            // ParentID is cleared on the row before saving.
            row.SetF_ParentIDNull();

            instructionID = connection.Server.SaveInstruction(connection.SessionID, reportDS,
                InstructionEditType.RejectReportAndReadd).MailID;

            return instructionID;
       }

        /// <summary>
        /// Deletes an instruction, and with removeChildren also its linked children and their
        /// reports. The project chain (id plus direct children) is loaded, the main row must exist
        /// and the user must pass CanDeleteInstruction and StateAllowsDeletion. Without
        /// removeChildren any child gives LinkedObjectExistsFault. With it, each child's reports
        /// are deleted, then the child, and the main instruction last. Each delete is a separate
        /// server call, so a fault raised for a later child comes after earlier deletions were
        /// already sent.
        /// </summary>
        public static void DeleteInstruction(ITalbeViaConnection connection, int instructionId, bool removeChildren)
        {
            DataSet instructions = LoadProject(connection, instructionId);
            List<SingleInstructionData> list = Adapters.GetInstruction().GetObjectList(instructions.Tables["INSTRUCTION"]);
            if (list.Count == 0)
                throw new ObjectNotFoundFault("Объект не найден: ID={0}", instructionId);

            SingleInstructionData mainObject = list.Find(i => (i.InstructionID == instructionId));

            int currentUserID = connection.GetCurrentUser();
            if (!CanDeleteInstruction(connection, mainObject, currentUserID))
                throw new AccessDeniedFault("Невозможно удалить объект ID={0}, т.к. у он создан другим пользователем", instructionId);

            // The message puts the report id in slot 0 and the state value in slot 1.
            if (!StateAllowsDeletion(mainObject.InstructionStateID))
            {
                throw new InvalidOperationFault("Нельзя удалить отчет в состоянии {1}(Done,Завершен,Подготовлен): ReportId={0}",
                    mainObject.ReportID, mainObject.InstructionStateID);
            }

            // After removing the main object, the list holds only the children that the following
            // checks and deletes work on.
            list.Remove(mainObject);

            if (removeChildren == false)
            {
                if (list.Count > 0)
                    throw new LinkedObjectExistsFault("Не могу удалить объект ID={0}, т.к. он содержит дочерние объекты", instructionId);
            }
            else
            {
                const int reportType = (int)InstructionType.Report;
                const int doneOrSubmitted = (int)MailState.Done;

                foreach (SingleInstructionData singleInstructionData in list)
                {
                    // A child that is itself a report in Done state stops the whole operation with
                    // a fault.
                    if(singleInstructionData.InstructionTypeID == reportType && singleInstructionData.InstructionStateID == doneOrSubmitted)
                        throw new InvalidOperationFault("Нельзя удалить отчет в состоянии 4(Done,Завершен,Подготовлен): ReportId={0}",
                            singleInstructionData.ReportID);
                    // Reports of each child are read separately, and each one is checked for Done
                    // state just before it is deleted.
                    var childReports = Adapters.GetChildReports(connection, singleInstructionData.InstructionID);
                    foreach (var report in childReports)
                    {
                        if(report.InstructionStateID == doneOrSubmitted)
                            throw new InvalidOperationFault("Нельзя удалить отчет в состоянии 4(Done,Завершен,Подготовлен): ReportId={0}",
                            report.ReportID);
                        connection.Server.DeleteObject(connection.SessionID,
                            "DELMESSAGE", "INSTRUCTION", report.InstructionID);
                    }
  
                    connection.Server.DeleteObject(connection.SessionID, "DELMESSAGE", "INSTRUCTION", singleInstructionData.InstructionID);
                }
            }
            // The main instruction is deleted after all children, whether or not removeChildren
            // was set.
            connection.Server.DeleteObject(connection.SessionID, "DELMESSAGE", "INSTRUCTION", instructionId);
        }

        /// <summary>
        /// Loads an instruction's chain through the sheaf links of the Execute and
        /// MailSecondarySender types: the chain's root followed by its linked children. Each member
        /// is read with the extended property group and merged into one DataSet, so rows of all
        /// members end up in the same INSTRUCTION table.
        /// </summary>
        public static DataSet LoadInstructions(ITalbeViaConnection connection, int instructionId, bool disableLogging)
        {
            IList<long> linkedInstructions = GetLinkedInstructions(connection, 
                instructionId, 
                false, 
                new[] { MailSheafType.Execute, MailSheafType.MailSecondarySender });

            DataSet dataSet = new DataSet();
            foreach (long id in linkedInstructions)
            {
                DataSet instructionDs = GetInstructionsDataSet(connection, id, GroupAttributes.ExtProperty, disableLogging);
                // Merge adds each dataset's rows into the table of the same name, building one
                // table for the whole chain.
                dataSet.Merge(instructionDs);
            }
            return dataSet;
        }

        /// <summary>
        /// Loads a project: the id given plus its direct children found through
        /// INSTRUCTION.ParentID, read with logging disabled and merged into one DataSet.
        /// </summary>
        public static DataSet LoadProject(ITalbeViaConnection connection, int projectId)
        {
            int[] linkedInstructions = GetLinkedInstructions(connection, projectId, true);
            DataSet dataSet = new DataSet();
            // Ascending id order sets the row order of the merged table, which GetInstructionInfo
            // reads when it checks Rows[0].
            foreach (int id in linkedInstructions.OrderBy(i => i))
            {
                dataSet.Merge(GetInstructionsDataSet(connection, id, GroupAttributes.ExtProperty, true));
            }
            return dataSet;
        }

        

        /// <summary>
        /// Adds a report to an instruction and returns the new mail id. The instruction is read
        /// with default attributes and turned into an InstructionDataSet with the NEWMESSAGE
        /// operation type id. The current user must pass CheckReportSender and the chosen receiver
        /// must pass CheckReportReceiver before the set is turned into a report, its files are set
        /// up and it is sent with the Add edit type.
        /// </summary>
        public static long CreateReport(ITalbeViaConnection connection, int instructionID, UpdateReportData reportData)
        {
            DataSet instructionsDataSet = GetInstructionsDataSet(connection, instructionID, GroupAttributes.Default, false);
            var tmpUserId = connection.GetOperTypeID("NEWMESSAGE");
            InstructionDataSet dataSet = Instruction.TransformInstruction(
                instructionsDataSet.Tables["INSTRUCTION"],
                false, tmpUserId);
            InstructionDataSet.InstructionsRow row = dataSet.Instructions[0];

            // The creator id is read from the raw table, not the transformed row, and both checks
            // compare against it.
            var createrID = instructionsDataSet.Tables["INSTRUCTION"].Rows[0].AsLong("CreatorID");
            CheckReportSender(connection, instructionID, connection.GetCurrentUserInfo(), row, createrID);

            var receiver = connection.GetUserInfo(reportData.ReceiverID);
            CheckReportReceiver(instructionID, receiver, row, createrID);

            Instruction.TransformReport(dataSet, reportData);

            Instruction.SetupReportFiles(connection, reportData, dataSet);

            try
            {
                long mailID = connection.Server.OperInstruction(connection.SessionID,
                    dataSet,
                    InstructionEditType.Add, InstructionEditTypeOptions.None).MailID;
                return mailID;
            }
            catch(InternalServerException ex)
            {
                throw new LinkedObjectExistsFault(ex.InnerException, "Невозможно добавить отчет поручению ID = {0}", instructionID);
            }
        }

        /// <summary>
        /// Moves an instruction into a folder. The move is first validated against the
        /// instruction's flags and the target folder. The type of folderId is then looked up, every
        /// link the current user has from this instruction to a folder of that type is deleted, and
        /// a new INSTRUCTIONLINK from the instruction to folderId is created.
        /// </summary>
        public static void MoveInstructionToFolder(ITalbeViaConnection connection, long objectId, int folderId)
        {
            IInstructionFlags flags = InstructionLogic.GetInstructionLogics(connection, objectId);
            FolderHelper.ValidOperation(connection, flags, folderId);

            InstructionType sourceFolderType;
            bool isArchived;

            FolderHelper.GetFolderType(connection, folderId, out sourceFolderType, out isArchived);

            // Old links must go before the new one is made; otherwise the instruction would stay
            // linked to the other folders of the same type as well.
            RemoveFolderLinks(connection, objectId, sourceFolderType);

            Dictionary<string, object> attributesDictionary = new Dictionary<string, object>();
            attributesDictionary.Add("MailIDRef", objectId);
            attributesDictionary.Add("FolderRef", folderId);
            connection.Server.CreateObject(connection.SessionID, "NEWMESSAGE", "INSTRUCTIONLINK", objectId, attributesDictionary);
        }

        /// <summary>
        /// Returns the ID of the first OPERATION row that matches the operation type, updated
        /// object and member and has OPERATIONSTATE equal to 1, or null when none does. It sends 0
        /// and -1 as the paging arguments, asks only for the ID field and reads only the first row.
        /// </summary>
        public static int? GetPendingOperationID(ITalbeViaConnection connection, int memberID, int operTypeID, int objectID)
        {
            IEntity operationEntity = WebRepositoryManager.GetEntity("OPERATION");
            IAttribute operTypeIDAttribute = WebRepositoryManager.GetAttribute("OPERATION", "OperationTypeID");
            IAttribute updobjectAttribute = WebRepositoryManager.GetAttribute("OPERATION", "UpdObject");
            IAttribute operationMemberAttribute = WebRepositoryManager.GetAttribute("OPERATION", "Member");
            IAttribute operationStateAttribute = WebRepositoryManager.GetAttribute("OPERATION", "OPERATIONSTATE");


            var operTypeConstraint = AttributeConstraint.Equal(operTypeIDAttribute, operTypeID);
            var operObjectConstraint = AttributeConstraint.Equal(updobjectAttribute, objectID);
            var operMemberConstraint = AttributeConstraint.Equal(operationMemberAttribute, memberID);
            var operEditStateConstraint = AttributeConstraint.Equal(operationStateAttribute, 1);

            IConstraint mainConstraint = new GroupConstraint(ConstraintGroups.And,
                    new IConstraint[] { operTypeConstraint, operObjectConstraint, operMemberConstraint, operEditStateConstraint }
            );

            DataSet opsDataSet = connection.Server.GetObjectsListData(connection.SessionID, "OPERATION", 0, -1, GroupAttributes.Parents,
                new[] { "ID" }, ConstraintSaver.ConstraintSave(mainConstraint), null, GetListOptions.None);

            // Every missing piece, from a null DataSet to an empty table, gives null, so callers
            // never get an exception for no match.
            if (opsDataSet == null || opsDataSet.Tables.Count == 0 || !opsDataSet.Tables.Contains("OPERATION") || opsDataSet.Tables["OPERATION"].Rows.Count == 0)
                return null;
            int operationID = CommonUtils.ConvertTo<int>(opsDataSet.Tables["OPERATION"].Rows[0]["ID"]);
            return operationID;
        }

        /// <summary>
        /// Same lookup for DOCOPERATION: the first row with the given OperationID and State equal
        /// to 1, returning its ID or null.
        /// </summary>
        public static int? GetPendingDocOperationID(ITalbeViaConnection connection, int operationID)
        {
            IEntity operationEntity = WebRepositoryManager.GetEntity("DOCOPERATION");
            IAttribute operationIDAttribute = WebRepositoryManager.GetAttribute("DOCOPERATION", "OperationID");
            IAttribute docOpStateAttribute = WebRepositoryManager.GetAttribute("DOCOPERATION", "State");


            var docOperOperIDConstraint = AttributeConstraint.Equal(operationIDAttribute, operationID);
            var operEditStateConstraint = AttributeConstraint.Equal(docOpStateAttribute, 1);

            IConstraint mainConstraint = new GroupConstraint(ConstraintGroups.And,
                    new IConstraint[] { docOperOperIDConstraint, operEditStateConstraint }
            );

            DataSet opsDataSet = connection.Server.GetObjectsListData(connection.SessionID, "DOCOPERATION", 0, -1, GroupAttributes.Parents,
                new[] { "ID" }, ConstraintSaver.ConstraintSave(mainConstraint), null, GetListOptions.None);

            if (opsDataSet == null || opsDataSet.Tables.Count == 0 || !opsDataSet.Tables.Contains("DOCOPERATION") || opsDataSet.Tables["DOCOPERATION"].Rows.Count == 0)
                return null;
            int operationDocID = CommonUtils.ConvertTo<int>(opsDataSet.Tables["DOCOPERATION"].Rows[0]["ID"]);
            return operationDocID;
        }

        /// <summary>
        /// A row is active once its state is StartExecution or higher, and inactive before that.
        /// </summary>
        private static bool IsActiveState(DataRow mainInstructionRow)
        {
            bool isActiveState = Instruction.IsStateGreaterOrEqual(mainInstructionRow, MailState.StartExecution);
            return isActiveState;
        }

        /// <summary>
        /// Builds the file list of an instruction or report from all versions of its files read for
        /// the given id. Markants are attached only when the given dataset has a MARKANDS table,
        /// matched per file by ObjectRef equal to the file version id. Signatures, when asked for,
        /// take one server call per file.
        /// </summary>
        public static FileInfo[] BuildFileInfos(ITalbeViaConnection connection, bool openSigns, DataSet oneInstruction, int id)
        {
            DataSet allFilesVersionsDataSet = BraleMex.Utils.BMHelper.GetFileVersionDataSet(connection, id, GroupAttributes.ExtProperty);
            DataTable markantTable = oneInstruction.Tables["MARKANDS"];

            FileInfo[] files = Adapters.GetFile().GetObjectArray(allFilesVersionsDataSet.Tables["VERSION"]);

            if (markantTable != null)
            {
                foreach (FileInfo file in files)
                    file.Markant = Adapters.GetMarkant().GetObjectArray(markantTable.FindAll("ObjectRef", file.FileVersionID));
            }

            if (openSigns)
            {
                foreach (FileInfo file in files)
                    file.ESign = Adapters.GetFileSigns(connection, file.FileVersionID);
            }
            return files;
        }


        /// <summary>
        /// Any state below Done can be deleted; at Done or above only Deleted, CurrentVersion and
        /// Recalled can. Example: a row in Done state itself falls through to the default and gives
        /// false.
        /// </summary>
        internal static bool StateAllowsDeletion(int stateID)
        {
            if (stateID < (int) MailState.Done)
                return true;

            switch (stateID)
            {
                case (int)MailState.Deleted:
                    return true;
                case (int)MailState.CurrentVersion:
                    return true;
                case (int)MailState.Recalled:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Deletes the links from an instruction to folders of a given type. Links are found by
        /// MailIDRef equal to the object and OwnerID equal to the user macro. For each link the
        /// folder's type is read with one server call, and only links whose folder type equals
        /// sourceFolderType are deleted by their compound key. A null result or a missing table
        /// ends the method with nothing deleted.
        /// </summary>
        private static void RemoveFolderLinks(ITalbeViaConnection connection, long objectId, InstructionType sourceFolderType)
        {
            IEntity instructionLinkEntity = WebRepositoryManager.GetEntity("INSTRUCTIONLINK");
            IAttribute instructionLinkIDAttribute = instructionLinkEntity.GetAttribute("MailIDRef");
            IAttribute ownerIDAttribute = instructionLinkEntity.GetAttribute("OwnerID");
            GroupConstraint constraint = new GroupConstraint(ConstraintGroups.And,
                new AttributeConstraint(ConstraintOperations.Equal, instructionLinkIDAttribute, objectId, true, true),
                new AttributeConstraint(ConstraintOperations.Equal, ownerIDAttribute, MacroUserID, true, false));

            DataSet links = connection.Server.GetObjectsListData(connection.SessionID,
                "INSTRUCTIONLINK",
                -1, -1,
                GroupAttributes.Parents,
                null,
                ConstraintSaver.ConstraintSave(constraint),
                null,
                GetListOptions.None);

            if (links == null)
                return;
            DataTable instrLinks = links.Tables["INSTRUCTIONLINK"];
            if (instrLinks == null)
                return;

            const string MAIL_ID_REF = "MailIDRef";
            const string FOLDER_REF = "FolderRef";
            const string LINK_OWNER_REF = "OwnerID";
            // The key names must keep the same order as the values built below: MailIDRef,
            // FolderRef, OwnerID.
            string[] keysI = new string[] { MAIL_ID_REF, FOLDER_REF, LINK_OWNER_REF };


            long tFolderId;
            bool isArchived;
            InstructionType targetFolderType;
            CompoundKey delKeys;
            foreach (DataRow instructionLink in instrLinks.Rows)
            {
                tFolderId = instructionLink.AsLong("FolderRef");
                FolderHelper.GetFolderType(connection, (int)tFolderId, out targetFolderType, out isArchived);
                if (targetFolderType == sourceFolderType)
                {
                    delKeys = BMHelper.BuildCompoundKey("INSTRUCTIONLINK", keysI,
                        new[] { objectId, tFolderId, instructionLink.AsLong("OwnerID") });

                    connection.Server.DeleteObject(connection.SessionID, "DELMESSAGE", "INSTRUCTIONLINK", delKeys);
                }
            }
        }

#region CheckReportSender() - Проверка прав отправителя и получателя отчета

        /// <summary>
        /// Lets the current user add a report when any of three rules passes, else throws
        /// AccessDeniedFault. The first passes when the user or one of their departments is a named
        /// party of the instruction (see IsAnyUser). The second needs a Sandbox workflow type and
        /// read access on the parent instruction. The third needs membership in the unit or role of
        /// F_RECEIVER.
        /// </summary>
        private static void CheckReportSender(ITalbeViaConnection connection, long instructionId, UserInfo curentUser, InstructionDataSet.InstructionsRow instructionRow, long creator)
        {
            log.DebugFormat("Проверка прав оправителя {0} на поручение id={1}/{2}", curentUser.UserId, instructionId, instructionRow.AsInt("F_ID"));
            if (IsAnyUser(curentUser.UserId, curentUser.ReceiverDepartments, creator, instructionRow))
                return;

            if (instructionRow.AsInt("F_INSTRUCTIONTYPE") == (int) WorkFlowTypes.Sandbox &&
                HasReadAccess4ParentInstruction(connection, instructionId, instructionRow.AsInt("F_ParentID"), curentUser))
                return;

            int orgId = instructionRow.F_RECEIVER.ConvertTo<int>();
            if (orgId != 0 && IsUserInOrganizationUnit(connection, orgId, curentUser.UserId))
                return;

            throw new AccessDeniedFault("Невозможно добавить отчет поручению ID = {0}, т.к. у него другой получатель", instructionId);            
        }

        /// <summary>
        /// The report receiver must be the creator or one of the instruction's report receiver,
        /// initiator or execution auditor, directly or through a department; otherwise
        /// InvalidOperationFault is thrown.
        /// </summary>
        private static void CheckReportReceiver(int instructionID, UserInfo receiverInfo, InstructionDataSet.InstructionsRow instructionRow, long creator)
        {
            log.DebugFormat("Проверка допустимости получателя отчета {0} по поручению id={1}/{2}", receiverInfo.UserId, instructionID, instructionRow.AsInt("F_ID"));
            int receiverId = receiverInfo.UserId;
            if (IsMajor4User(receiverId, receiverInfo.ReceiverDepartments, creator, instructionRow))
                return;
            throw new InvalidOperationFault("Невозможно добавить отчет поручению ID = {0}, т.к. недопустимый получатель отчета: {1}", instructionID, receiverId);
        }

        /// <summary>
        /// True when the user id, or any department in the user's list, equals the creator, report
        /// receiver, initiator or execution auditor; null columns are skipped and checks run in
        /// that order, stopping at the first match.
        /// </summary>
        private static bool IsMajor4User(long userID, ICollection<long> userDepartments, long creatorID, InstructionDataSet.InstructionsRow instructionRow)
        {
            long user = userID;
            //получатель отчета - постановщик/заказчик
            if (user == creatorID || userDepartments.Contains(creatorID.ConvertToLong()))
                return true;

            if (!instructionRow.IsF_REPORTRECEIVERNull())
            {
                if (instructionRow.F_REPORTRECEIVER == user
                    || userDepartments.Contains(instructionRow.F_REPORTRECEIVER.ConvertToLong()))
                    return true;
            }

            if (!instructionRow.IsF_INITIATORNull())
            {
                if (instructionRow.F_INITIATOR == user
                    || userDepartments.Contains(instructionRow.F_INITIATOR.ConvertToLong()))
                    return true;
            }
            
            if (!instructionRow.IsF_EXECAUDITORNull())
            {
                if (instructionRow.F_EXECAUDITOR == user
                    || userDepartments.Contains(instructionRow.F_EXECAUDITOR.ConvertToLong()))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Widens IsMajor4User with the instruction's receiver and, when set, its worker; a match
        /// on any of them returns true.
        /// </summary>
        private static bool IsAnyUser(long userID, ICollection<long> userDepartments, long creatorID, InstructionDataSet.InstructionsRow instructionRow)
        {
            long user = userID;
            if (instructionRow.F_RECEIVER == user
                || userDepartments.Contains(instructionRow.F_RECEIVER.ConvertToLong()))
                return true;

            if (!instructionRow.IsF_WORKERNull())
            {
                if (instructionRow.F_WORKER == user
                    || userDepartments.Contains(instructionRow.F_WORKER.ConvertToLong()))
                    return true;
            }
            
            return IsMajor4User(userID, userDepartments, creatorID, instructionRow);
        }


#endregion CheckReportSender() - Проверка прав отправителя и получателя отчета


#region CanSeeCoExecutors()
        /// <summary>
        /// Co-executors are visible to the instruction's creator, or to a user for whom RightsExist
        /// finds a MEMBERRIGHTS row.
        /// </summary>
        private static bool CanSeeCoExecutors(ITalbeViaConnection connection, DataRow instrutionRow, int userId)
        {
            if (Instruction.IsCreatorEx(userId, instrutionRow))
                return true;

            if (RightsExist(connection))
                return true;

            return false;
        }

#endregion CanSeeCoExecutors()

        /// <summary>
        /// True only when the user has read access to every row; an empty table gives true.
        /// </summary>
        private static bool HasAccesAllChain(DataTable instructions, int userId)
        {
            foreach (DataRow mainInstructionRow in instructions.Rows)
            {
                if(!Instruction.HasReadAccess(userId, mainInstructionRow))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Keeps only the row whose ID equals instructionId and drops the rest. Rows are gathered
        /// first and removed afterwards, because removing inside the index loop would shift later
        /// rows and skip some. AcceptChanges then commits the table's pending changes.
        /// </summary>
        private static void RemoveInstructions(int instructionId, DataTable instructionTable)
        {
            List<DataRow> toRemove = new List<DataRow>();

            for (int i = 0; i < instructionTable.Rows.Count; i++)
            {
                if (Convert.ToInt32(instructionTable.Rows[i]["ID"]) == instructionId)
                    continue;
                
                toRemove.Add(instructionTable.Rows[i]);
            }
            foreach (DataRow row in toRemove)
            {
                instructionTable.Rows.Remove(row);
            }
            instructionTable.AcceptChanges();
        }

        /// <summary>
        /// Drops rows in Deleted state other than the main one; rows in any other state stay.
        /// </summary>
        private static void RemoveDeletedInstructions(int instructionId, DataTable instructionTable)
        {
            List<DataRow> toRemove = new List<DataRow>();

            for (int i = 0; i < instructionTable.Rows.Count; i++)
            {
                if (instructionTable.Rows[i].AsInt("ID") != instructionId
                    && instructionTable.Rows[i].AsInt("State") == (int)MailState.Deleted)
                    toRemove.Add(instructionTable.Rows[i]);
            }
            foreach (DataRow row in toRemove)
            {
                instructionTable.Rows.Remove(row);
            }
            instructionTable.AcceptChanges();
        }

        /// <summary>
        /// The creator may always delete. Otherwise the instruction's type is read: a missing type
        /// or a ReportFlag of "+" denies deletion, and only the initiator, when set, may then
        /// delete.
        /// </summary>
        private static bool CanDeleteInstruction(ITalbeViaConnection connection, SingleInstructionData mainObject, int currentUserID)
        {
            if (mainObject.CreatorID == currentUserID)
                return true;

            System.Data.DataTable instrTypes = BMHelper.GetInstructionType(connection, mainObject.InstructionTypeID);
            if (instrTypes == null || instrTypes.Rows.Count == 0)
                return false;
            string strVal = instrTypes.Rows[0].AsString("ReportFlag");
            if (strVal == "+")
                return false;
            if(mainObject.InitiatorIDSpecified && mainObject.InitiatorID == currentUserID)
                return true;
            return false;
        }

        /// <summary>
        /// A user can take a row into work with create-report access on it; otherwise only through
        /// the parent: the parent row is loaded by ParentID and the user must belong to its
        /// ReceiverID unit or role. No parent, a missing parent or a zero receiver gives false.
        /// </summary>
        public static bool CanTakeInWork(ITalbeViaConnection connection, int userId, DataRow dr)
        {
            if (Instruction.HasCreateReportAccess(userId, dr))
                return true;

            var parentID = dr.AsInt("ParentID");
            if(parentID != 0)
            {
                int documentID = dr.AsInt("ID");
                DataRow origInstr = GetOriginalInstructionRow(connection, documentID, parentID, true);
                if (origInstr == null)
                    return false;

                int orgId = origInstr.AsInt("ReceiverID");
                if (orgId != 0)
                    return IsUserInOrganizationUnit(connection, orgId, userId);
            }
            return false;
        }

        /// <summary>
        /// When the caller gives no instruction row, it is loaded from the report's ParentID, and
        /// false is returned if that fails. Sending is then allowed with create-report access on
        /// that row or membership in its ReceiverID unit or role.
        /// </summary>
        public static bool CanSendReport(ITalbeViaConnection connection, int userId, DataRow reportRow, DataRow originInstrRow)
        {
            if (originInstrRow == null)
            {
                var parentID = reportRow.AsInt("ParentID");
                if (parentID == 0)
                    return false;
                int documentID = reportRow.AsInt("ID");
                originInstrRow = GetOriginalInstructionRow(connection, documentID, parentID, true);
                if (originInstrRow == null)
                    return false;
            }

            if (Instruction.HasCreateReportAccess(userId, originInstrRow))
                return true;

            int orgId = originInstrRow.AsInt("ReceiverID");
            if (orgId != 0 && IsUserInOrganizationUnit(connection, orgId, userId))
                return true;

            return false;
        }

#region GetLinkedInstructions() - Коллекции

        /// <summary>
        /// Lists an instruction chain through INSTRUCTIONSHEAF links of the given types. With
        /// isFirst true it returns the id followed by the ChildID of each matching link whose
        /// ParentID is the id. With isFirst false it first collects the parents of links whose
        /// ChildID is the id, then runs the isFirst form on the first parent, or on the id itself
        /// when none is found. Example: 7 linked as child of 3, and 3 with children 7 and 9, gives
        /// [3, 7, 9]. It goes up only one level.
        /// </summary>
        internal static IList<long> GetLinkedInstructions(ITalbeViaConnection connection, long oneOfInstruction, bool isFirst, MailSheafType[] sheafTypes)
        {
            var entityName = "INSTRUCTIONSHEAF";
            const string INSTRUCTION_TYPE = "INSTRUCTIONSHEAFTYPE";


            string parentFieldName;
            string childFieldName;
            // The field names are swapped for the upward search, so the same filter and read code
            // finds parents instead of children.
            if (isFirst)
            {
                childFieldName = "ChildID";
                parentFieldName = "ParentID";
            }
            else
            {
                parentFieldName = "ChildID";
                childFieldName = "ParentID";
            }

            IAttribute parentAttribute = WebRepositoryManager.GetAttribute(entityName, parentFieldName);
            var withParentIDFilter = new AttributeConstraint(ConstraintOperations.Equal, parentAttribute, oneOfInstruction, false, false);

            var ds = connection.Server.GetObjectsListData(connection.SessionID, entityName, -1, -1, GroupAttributes.Default,
                null, ConstraintSaver.ConstraintSave(withParentIDFilter), null, GetListOptions.None);
            List<long> result = new List<long>();
            if (isFirst)
            {
                result.Add(oneOfInstruction);
            }
            else
            {
                // Only links whose sheaf type is in sheafTypes count; a link of another type does
                // not make the instruction a child.
                foreach (DataRow row in ds.Tables[entityName].Rows)
                {
                    var type = row[INSTRUCTION_TYPE].ConvertTo<int>(false);
                    if (sheafTypes.Any(x => (int) x == type))
                    {
                        result.Add(row[childFieldName].ConvertTo<int>(false));
                    }
                }
                if (result.Count == 0)
                {
                    return GetLinkedInstructions(connection, oneOfInstruction, true, sheafTypes);
                }
                // Recursion always passes true, so it stops after one more call.
                return GetLinkedInstructions(connection, result[0], true, sheafTypes);
            }
            foreach (DataRow row in ds.Tables[entityName].Rows)
            {
                var type = row[INSTRUCTION_TYPE].ConvertTo<int>(false);
                if (sheafTypes.Any(x => (int) x == type))
                {
                    result.Add(row[childFieldName].ConvertTo<int>(false));
                }
            }
            return result;
        }

        /// <summary>
        /// Reads MEMBERRIGHTS rows whose RightID refers to a RIGHTLIST row with the given
        /// OperTypeID and whose MemberID equals the user macro text, using the Parents attribute
        /// group and -1 paging.
        /// </summary>
        public static DataSet GetRights(ITalbeViaConnection connection, int operTypeId)
        {
            TalbeVia.Web.BusinessLogic.Utils.GroupConstraintBuilder gcb = TalbeVia.Web.BusinessLogic.Utils.GroupConstraintBuilder.CreateGroupAND("MEMBERRIGHTS");
            TalbeVia.Web.BusinessLogic.Utils.GroupConstraintBuilder rightListGCB = TalbeVia.Web.BusinessLogic.Utils.GroupConstraintBuilder.CreateGroupAND("RIGHTLIST");
            rightListGCB.AddEqualConstraint("OperTypeID", operTypeId);
            gcb.AddRelationConstraint("RightID", "RIGHTLIST", "ID", rightListGCB.Constraint);
            gcb.AddEqualConstraint("MemberID", string.Format("%{0}%", "UserID"));
            string constraint = gcb.ConstraintXML;
            return connection.Server.GetObjectsListData(connection.SessionID, "MEMBERRIGHTS", -1, -1, GroupAttributes.Parents, null, constraint, null, GetListOptions.None);
        }

        public static bool RightsExist(ITalbeViaConnection connection)
        {
            // Passes the fixed operation type id 2114 to GetRights; any returned MEMBERRIGHTS row
            // counts as having the right.
            DataSet rights = InstructionFacade.GetRights(connection, 2114);
            return !rights.Tables["MEMBERRIGHTS"].IsEmpty();
        }

        /// <summary>
        /// Lists a project: the root id followed by up to one page of its direct children by
        /// INSTRUCTION.ParentID. With isFirst false the instruction's ParentID is read first; when
        /// it is set, the parent becomes the root. Example: 12 with ParentID 4, where 4 has
        /// children 12 and 15, gives [4, 12, 15]. With isFirst true the lookup is skipped and the
        /// id is the root.
        /// </summary>
        internal static int[] GetLinkedInstructions(ITalbeViaConnection connection, int oneOfInstruction, bool isFirst)
        {
            var entityName = "INSTRUCTION";
            const string sheafRefFieldName = "ParentID";


            object parentID = null;
            if (!isFirst)
            {
                var ds = connection.Server.GetInstructionData(connection.SessionID, oneOfInstruction, GroupAttributes.Children,
                    new[] { sheafRefFieldName }, true);
                var table = ds.Tables["INSTRUCTION"];
                if (table.Rows.Count > 0)
                {
                    parentID = table.Rows[0][sheafRefFieldName];
                    // A DBNull ParentID is treated as no parent, so the instruction itself is the
                    // root.
                    if (Convert.IsDBNull(parentID))
                        parentID = null;
                }
            }


            IAttribute parentIdAttribute = WebRepositoryManager.GetAttribute(entityName, sheafRefFieldName);
            // The filter uses the parent when one was found and the instruction's own id
            // otherwise, so both cases list the children of the root.
            var withParentIDFilter = new AttributeConstraint(ConstraintOperations.Equal, parentIdAttribute, parentID ?? oneOfInstruction, false, false);

            // Children are requested with 0 and 100 as the paging arguments, not the -1, -1 used
            // elsewhere, and only their ID field is read.
            var childrenData = connection.Server.GetObjectsListData(connection.SessionID, entityName, 0, 100, GroupAttributes.Children,
                new string[] { "ID" }, ConstraintSaver.ConstraintSave(withParentIDFilter), null, GetListOptions.None);
            List<int> result = new List<int>();
            if (parentID == null)
            {
                result.Add(oneOfInstruction);
            }
            else
            {
                result.Add((int)CommonUtils.ConvertTo(parentID, typeof(int)));
            }
            foreach (DataRow row in childrenData.Tables["INSTRUCTION"].Rows)
            {
                result.Add((int)CommonUtils.ConvertTo(row["ID"], typeof(int)));
            }
            return result.ToArray();
        }

#endregion GetLinkedInstructions()
    }
}
