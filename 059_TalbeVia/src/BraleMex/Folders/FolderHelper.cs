/*
 * Static helpers for instruction folders on the server: deleting a folder, querying folder rows by
 * ID, by parent or by name, listing a subtree, and working out a folder's instruction type. A
 * folder's type comes from the nearest ancestor whose ID InstructionUtils recognises as
 * predefined, found by walking up ParentID links and cached in CachedFolderInfo. DeleteFolder,
 * ValidOperation and IsArchive all depend on that lookup, and DeleteFolder also uses the subtree
 * listing. Every query builds attribute constraints, serialises them with ConstraintSaver and
 * sends them through connection.Server with the caller's SessionID.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.Common.Interfaces;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Repository;
using Talbevia.Client.CommonTypes;
using TalbeVia.Web.BusinessLogic;
using TalbeVia.Web.BusinessLogic.Exceptions.Instructions;
using TalbeVia.Web.BusinessLogic.Folders;
using TalbeVia.Web.BusinessLogic.Instructions;
using TalbeVia.WebServices.Server.Interfaces;
using BraleMex.DataAdapter;
using BraleMex.Instructions;
using BraleMex.Utils;
using GroupAttributes = TalbeVia.CommonTypes.ServerTypes.GroupAttributes;
using InstructionType = TalbeVia.CommonTypes.ServerTypes.InstructionType;

namespace BraleMex.Folders
{
    public static class FolderHelper
    {
        private static readonly log4net.ILog log =
            log4net.LogManager.GetLogger(
            System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
   
        /// <summary>
        /// The four predicates match fixed folder IDs. PopulateSubFolderList uses them to drop
        /// those entries when listing the children of parent 2100 or 2106.
        /// </summary>
        private static Predicate<FolderInfo> toExclude1 =
            x => x.ID == 2100 + 5;
        private static Predicate<FolderInfo> toExclude2 =
            x => x.ID == 2100 + 5 + 68;
        private static Predicate<FolderInfo> toExclude3 =
            x => x.ID == 2100 + 11;
        private static Predicate<FolderInfo> toExclude4 =
            x => x.ID == 2100 + 6 + 68;

        /// <summary>
        /// Deletes a folder after checking it. It throws ObjectNotFoundFault when the type lookup
        /// fails and AccessDeniedFault for a root folder.
        /// </summary>
        public static void DeleteFolder(ITalbeViaConnection connection, int folderID, bool removeChildren)
        {
            bool isRootFolder;
            InstructionType folderType;
            bool found = GetFolderType(connection, folderID, out folderType, out isRootFolder);
            if (!found)
                throw new ObjectNotFoundFault("Папка ID={0} не найдена", folderID);
            if (isRootFolder)
                throw new AccessDeniedFault("Не могу удалить корневую папку {0}",
                    WebEnumHelper.InstructionType2String(folderType));
            // Only ProjectItem folders may be deleted together with their contents. For any other
            // type the flag is cleared and a warning is logged, so the folder must already be
            // empty.
            if (folderType != InstructionType.ProjectItem)
            {
                if (removeChildren)
                {
                    log.WarnFormat("DeleteFolder. Flag removeChilden сброшен для папки={0}, type={1}", folderID, folderType);
                    removeChildren = false;
                }
            }
            // Depth 1 lists only direct children. Grandchildren are reached through the recursive
            // DeleteFolder calls below.
            var children = GetSubFolderList(connection, folderID, 1, false);

            // Without cascading, the folder is refused if it has a subfolder or if the server
            // reports any instruction in it.
            if (!removeChildren)
            {
                if (children.Count > 0)
                {
                    throw new LinkedObjectExistsFault("Не могу удалить папку ID={0}, т.к. она содержит подпапки", folderID);
                }
                if (connection.Server.GetFolderInstructionsCount(connection.SessionID, folderID, null) > 0)
                {
                    throw new LinkedObjectExistsFault("Не могу удалить папку ID={0}, т.к. она содержит поручения", folderID);
                }
            }
            else
            {
                // Children and their instructions are removed before the folder itself. That way
                // DeleteObject runs on an empty folder.
                foreach (var item in children)
                {
                    DeleteFolder(connection, item.ID, true);
                }
                // The instruction list is read as XML under the INSTRUCTION element. The Incoming
                // type is passed for the folder's listing, and each item is deleted through
                // InstructionFacade.
                var instructions = Adapters.GetInstruction().GetObjectListFromXml(connection.Server.GetInstructionsListData(connection.SessionID, InstructionType.Incoming, folderID, -1, -1, GroupAttributes.FolderControl, null, null, GetListOptions.None, false), "INSTRUCTION");
                foreach (var item in instructions)
                {
                    InstructionFacade.DeleteInstruction(connection, item.InstructionID, true);
                }
            }

            connection.Server.DeleteObject(connection.SessionID, "DELMAILFOLDER", "INSTRUCTIONFOLDER", folderID);
        }

        /// <summary>
        /// Fetches one folder row by ID with the FolderControl attribute group. A call with an int
        /// ID resolves here rather than to the long overload.
        /// </summary>
        public static DataSet GetFoldersDataSet(ITalbeViaConnection connection, int folderId)
        {
            return GetFoldersDataSet(connection, folderId, GroupAttributes.FolderControl);
        }

        /// <summary>
        /// Filters INSTRUCTIONFOLDER on ID equality and returns the server DataSet. The extra
        /// members are passed through to the server as given.
        /// </summary>
        public static DataSet GetFoldersDataSet(ITalbeViaConnection connection, long folderId, GroupAttributes groupAttr, params string[] members)
        {
            var idAttribute = WebRepositoryManager.GetAttribute("INSTRUCTIONFOLDER", "ID");
            var idCondition = new AttributeConstraint(ConstraintOperations.Equal, idAttribute, folderId, false, true);

            var constraints = ConstraintSaver.ConstraintSave(idCondition);
            return connection.Server.GetObjectsListData(connection.SessionID, "INSTRUCTIONFOLDER", -1, -1, groupAttr, members, constraints, null, GetListOptions.None);
        }

        /// <summary>
        /// All three conditions must match together: the name, the parent ID, and an OwnerID
        /// equality against the literal token "%UserID%".
        /// </summary>
        public static DataSet GetFoldersDataSet(ITalbeViaConnection connection, int parentID, string folderName)
        {
            var nameAttribute = WebRepositoryManager.GetAttribute("INSTRUCTIONFOLDER", "Name");
            var nameCondition = new AttributeConstraint(ConstraintOperations.Equal, nameAttribute, folderName, false, true);
            var parentIDAttribute = WebRepositoryManager.GetAttribute("INSTRUCTIONFOLDER", "ParentID");
            var parentIDCondition = new AttributeConstraint(ConstraintOperations.Equal, parentIDAttribute, parentID, false, true);
            var ownerIDAttribute = WebRepositoryManager.GetAttribute("INSTRUCTIONFOLDER", "OwnerID");
            var ownerIDCondition = new AttributeConstraint(ConstraintOperations.Equal, ownerIDAttribute,
                string.Format("%{0}%", "UserID"), false, true);
            var group = GroupConstraint.Combine(nameCondition, ownerIDCondition, parentIDCondition);

            var constraints = ConstraintSaver.ConstraintSave(group);

            return connection.Server.GetObjectsListData(connection.SessionID, "INSTRUCTIONFOLDER", -1, -1, GroupAttributes.CommonDataWithAttachments, null, constraints, null, GetListOptions.None);
        }

        /// <summary>
        /// Returns true when the INSTRUCTIONFOLDER table of the name query has at least one row.
        /// </summary>
        public static bool Exists(ITalbeViaConnection connection, int rootID, string folderName)
        {
            var folderSet = GetFoldersDataSet(connection, rootID, folderName);
            return !folderSet.Tables["INSTRUCTIONFOLDER"].IsEmpty();
        }

        /// <summary>
        /// Returns the folders whose ParentID equals folderId. These are direct children only;
        /// deeper levels are not included.
        /// </summary>
        public static DataSet GetSubFoldersDataSet(ITalbeViaConnection connection, int folderId, GroupAttributes groupAttr, params string[] members)
        {
            var parentID = WebRepositoryManager.GetAttribute("INSTRUCTIONFOLDER", "ParentID");
            var parentIDCondition = new AttributeConstraint(ConstraintOperations.Equal, parentID, folderId, false, true);

            var constraints = ConstraintSaver.ConstraintSave(parentIDCondition);
            return connection.Server.GetObjectsListData(connection.SessionID, "INSTRUCTIONFOLDER", -1, -1, groupAttr, members, constraints, null, GetListOptions.None);
        }

        /// <summary>
        /// Collects a subtree into a flat list in depth-first pre-order: each folder is followed by
        /// its own descendants.
        /// </summary>
        public static List<FolderInfo> GetSubFolderList(ITalbeViaConnection connection, int parentFolderID, int depth, bool includeRoot)
        {
            var result = new List<FolderInfo>();
            PopulateSubFolderList(connection, parentFolderID, depth, includeRoot, result);
            return result;
        }

        /// <summary>
        /// The recursion starts at level 0. isRoot reports whether the ID itself is predefined.
        /// </summary>
        public static bool GetFolderType(ITalbeViaConnection connection,
            int folderId, out InstructionType folderType, out bool isRoot)
        {
            return GetFolderTypeRecursive(connection, folderId, 0, out folderType, out isRoot);
        }

        /// <summary>
        /// Returns normally when the instruction's flags allow it into the target folder's type,
        /// and throws InvalidOperationFault otherwise. It also throws when the folder type cannot
        /// be determined.
        /// </summary>
        public static void ValidOperation(ITalbeViaConnection connection, IInstructionFlags instructionLogic, int folderId)
        {
            InstructionType folderType;
            bool isRootFolder = false;
            if (GetFolderType(connection, folderId, out folderType, out isRootFolder))
            {
                switch (folderType)
                {
                    case InstructionType.Incoming:
                    case InstructionType.IncomingArchive:
                        if (instructionLogic.Input) return;
                        throw new InvalidOperationFault("Поручение нельзя переместить во входящую папку");
                    case InstructionType.Outgoing:
                    case InstructionType.OutgoingArchive:
                        if (instructionLogic.Output) return;
                        throw new InvalidOperationFault("Поручение нельзя переместить во исходящую папку папку");
                    case InstructionType.ProjectItem:
                        if (instructionLogic.Project) return;
                        throw new InvalidOperationFault("Поручение нельзя переместить в папки проектов");
                    // Both control-exec folder types are checked against the same
                    // ControlExecAuditor flag.
                    case InstructionType.ControlExecAuditor:
                    case InstructionType.ControlExec:
                        if (instructionLogic.ControlExecAuditor) return;
                        throw new InvalidOperationFault("Поручение нельзя переместить в папки контроль поручения");
                    case InstructionType.ControlReportReceiver:
                        if (instructionLogic.ControlReportReceiver) return;
                        throw new InvalidOperationFault("Поручение нельзя переместить в папки контроль отчетов");
                    // Types not listed here accept any instruction.
                    default:
                        return;
                }
            }
            throw new InvalidOperationFault("Невозможно определить папку {0} в которую хотят переместить поруче", folderId);
        }

        /// <summary>
        /// Classifies folder types. ControlExec and ControlReport count as archive, while
        /// ControlExecAuditor and ControlReportReceiver do not, and any unlisted type gives false.
        /// </summary>
        public static bool IsArchive(InstructionType folderType)
        {
            switch (folderType)
            {
                case InstructionType.Copy:
                case InstructionType.ProjectItem:
                case InstructionType.Incoming:
                case InstructionType.ControlReportReceiver:
                case InstructionType.ControlExecAuditor:
                case InstructionType.Outgoing:
                case InstructionType.Draft:
                case InstructionType.MeetingIssues:
                case InstructionType.Waste:
                    return false;
                case InstructionType.IncomingArchive:
                case InstructionType.OutgoingArchive:
                case InstructionType.DraftArchive:
                case InstructionType.ControlExec:
                case InstructionType.ControlReport:
                case InstructionType.ResponceTracking:
                case InstructionType.MeetingIssuesArchive:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// The result of the lookup is ignored here, so the answer rests on whatever folderType the
        /// lookup left behind.
        /// </summary>
        public static bool IsArchive(ITalbeViaConnection connection, int folderID)
        {
            bool isRoot;
            InstructionType folderType;
            GetFolderType(connection, folderID, out folderType, out isRoot);
            return IsArchive(folderType);
        }

        private static void PopulateSubFolderList(ITalbeViaConnection connection, int parentFolderID, int depth, bool includeRoot, List<FolderInfo> folderInfoList)
        {
            // depth is decremented before recursing, and a level stops only when the counter
            // reaches exactly 0. Example: depth 1 becomes 0, so only the children are added; depth
            // 2 adds children and grandchildren. A starting depth of 0 or less never reaches 0, so
            // the whole subtree is walked.
            depth--;
            // The listing asks for the Creator and CreateDateTime members in addition to the
            // attribute group.
            var folderSet = GetSubFoldersDataSet(connection, parentFolderID, GroupAttributes.CommonDataWithAttachments, new string[] { "Creator", "CreateDateTime" });

            List<FolderInfo> items = Adapters.GetFolder().GetObjectList(folderSet.Tables["INSTRUCTIONFOLDER"]);

            // Folders from Folder.GetSubSystemFolder are appended to the stored children. Because
            // this happens before the exclusions, the exclusions can remove entries from either
            // source.
            items.AddRange(Folder.GetSubSystemFolder(parentFolderID, includeRoot));

            if (parentFolderID == 2100)
            {
                items.RemoveAll(toExclude1);
                items.RemoveAll(toExclude2);
            }

            if (parentFolderID == 2106)
            {
                items.RemoveAll(toExclude3);
                items.RemoveAll(toExclude4);
            }

            foreach (var folder in items)
            {
                folderInfoList.Add(folder);
                // The folder is added before the depth check, so the last level is still listed
                // even though its children are not fetched.
                if (depth == 0) continue;
                PopulateSubFolderList(connection, folder.ID, depth, includeRoot, folderInfoList);
            }
        }


        /// <summary>
        /// The cache is checked first. If the ID is not predefined, the folder row is read and the
        /// function recurses on ParentID until a predefined ID is found. level counts the steps
        /// upward, and the walk stops with false after more than 1000 levels.
        /// </summary>
        private static bool GetFolderTypeRecursive(ITalbeViaConnection connection, int folderId, int level, out InstructionType folderType, out bool isRoot)
        {
            var id = folderId;
            var found = false;
            isRoot = false;

            // The repository is ensured before the cache lookup and before the predefined-type
            // detection, both of which run here.
            connection.EnsureRepository();
            var info = CachedFolderInfo.Get(folderId);
            if (info != null)
            {
                log.DebugFormat("Найдена кэшированная информация о папке {0}", folderId);
                folderType = info.FolderType;
                isRoot = info.IsRoot;
                return true;
            }

            // id is a copy of folderId, so isRoot is set exactly when this ID is itself
            // predefined. An inherited type keeps isRoot false.
            found = InstructionUtils.DetectPredefinedFolderType(id, out folderType);
            if (found)
            {
                if (folderId == id)
                    isRoot = true;
            }
            else
            {
                if (level > 1000)
                {
                    log.WarnFormat("Превышен уровень вложенности в папке {0}", folderId);
                    return false;
                }
                var folderSet = GetFoldersDataSet(connection, id);

                // An empty result, or a row with a null ParentID, leaves found false, so the
                // caller gets false and nothing is cached.
                if (!folderSet.Tables["INSTRUCTIONFOLDER"].IsEmpty())
                {
                    if (folderSet.Tables["INSTRUCTIONFOLDER"].Rows[0]["ParentID"] != DBNull.Value)
                    {
                        var parentID = Convert.ToInt32(folderSet.Tables["INSTRUCTIONFOLDER"].Rows[0]["ParentID"]);
                        bool fIsRoot;
                        // The parent's root flag is discarded. A descendant takes only the
                        // parent's type.
                        found = GetFolderTypeRecursive(connection, parentID, level + 1, out folderType, out fIsRoot);
                    }
                    else
                    {
                        log.WarnFormat("Не определена родительская папка для {0}", folderId);
                    }
                }
            }

            // Each level of a successful walk caches its own entry. Example: looking up folder C
            // under B under predefined A caches A as root and caches B and C with A's type and
            // IsRoot false, so later lookups stop at the cache.
            if (found)
            {
                info = new CachedFolderInfo { FolderID = folderId, FolderType= folderType, IsRoot = isRoot };
                CachedFolderInfo.Add(info);
                log.DebugFormat("Сохранена в кэше информация о папке {0}", folderId);
            }
            else
            {
                log.WarnFormat("Не найдена информация о папке {0}", folderId);
            }

            return found;
        }
    }
}
