/*
 * Decides whether a user may perform an action on a repository object by mapping the action's main
 * name to a check. READ, COUNT and UNLOCK always pass, and unknown names are logged and refused.
 * Inside a check, entity kinds it does not match also pass. Most checks use QueryDatabase to turn
 * a container, parent or referenced object into its database ID. They then ask the data manager's
 * CheckOper or CheckFileRight with that ID and the user's session ID. CheckOper and CheckFileRight
 * read a reference attribute of the object first, then look up the object it points to.
 * CheckVersionStatus also requires the version's file status to carry the EditFlag "+".
 */
#region

using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Reflection;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Repository;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.Processing;
using TalbeVia.Server.Repository;
using TalbeVia.Server.Repository.Constraints;
using TalbeVia.Server.Repository.Interfaces;
using TalbeVia.Server.Repository.Modifications;
using log4net;
using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;

#endregion

namespace TalbeVia.Server.Security
{
    // IsSuccessorOf stands in TalbeVia.Repository too: the server form is found first from here.
    using TalbeVia.Server.Repository;

    /// <summary>
    /// Holds no state besides the data manager, which every query and right check goes through.
    /// </summary>
    public sealed class RightChecker : IRightChecker
    {
        #region Static Fields

        private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        #endregion

        #region Fields

        private readonly IDataManagerEx _dataManager;

        #endregion

        #region Constructors and Destructors

        public RightChecker(IDataManagerEx dataManager)
        {
            this._dataManager = dataManager;
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Dispatches on MainActionName by exact, case-sensitive match. For example, "update" in
        /// lower case falls to the default branch and returns false.
        /// </summary>
        public bool HasRights(ActionInfo action, IUserData user, ITransactionEntry transaction)
        {
            switch (action.MainActionName)
            {
                case "READ":
                case "COUNT":
                    return true;
                case "UPDATE":
                    return this.HasUpdateRight(action, user, transaction);
                case "LOCK":
                    return this.HasLockRight(action, user, transaction);
                case "UNLOCK":
                    return true;
                case "SIGN":
                    return this.HasSignRight(action, user, transaction);
                case "CREATE":
                    return this.HasCreateRight(action, user, transaction);
                case "DELETE":
                    return this.HasDeleteRight(action, user, transaction);
                case "REREGISTRATION":
                    return this.HasReregistrationRight(action, user, transaction);
                case "ARCHIVE":
                    return this.HasMoveToArchiveRight(action, user, transaction);
                case "DEARCHIVE":
                    return this.HasRestoreFromArchiveRight(action, user, transaction);
                case "DISPLAY_ALL_DOCUMENT_INSTRUCTIONS":
                    return this.HasDisplayAllDocumentInstructionsRight(action, user, transaction);
                case "DISPLAY_PROJECT_DOCUMENT_INSTRUCTIONS":
                    return this.HasDisplayProjectDocumentInstructionsRight(action, user, transaction);
                case "CLOSEPARTNER":
                    return this.HasCloseVocObject(action, user, transaction);
                case "FIXPARTNERVOC":
                    return this.HasFixVocObject(action, user, transaction);
                case "NEWPARTNERVOC":
                    return this.HasCreatePartnerRight(action, user, transaction);
                // An unrecognised action name is refused rather than allowed.
                default:
                    log.WarnFormat("HasRights, Некорректное имя операции: '{0}'", action.MainActionName);
                    return false;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Signing is allowed when the object can be found with the right-constraint hints left in
        /// force. QueryDatabase returns 0 for no data or no row, and 0 refuses the action.
        /// </summary>
        private bool HasSignRight(ActionInfo action, IUserData user, ITransactionEntry transaction)
        {
            long oldObjID = QueryDatabase(action.Entity, user, action.ObjectID, null, transaction, this._dataManager, false);
            return oldObjID != 0;
        }

        private bool HasUpdateRight(ActionInfo action, IUserData user, ITransactionEntry transaction)
        {
            // An UPDATE whose sub-action is CREATE is judged as a creation.
            if (action.SubActionName == "CREATE")
            {
                return this.HasCreateRight(action, user, transaction);
            }

            // This branch must precede the next one, which also matches documents. A document
            // nested under a parent action is checked for EDITDOCUMENT on the parent object's
            // database ID, not on the document's own container reference.
            if (action.Entity.IsSuccessorOf("REGISTEREDDOCUMENT") && action.ParentAction != null)
            {
                long oldObjID = QueryDatabase(
                    action.ParentAction.Entity, user, action.ParentAction.ObjectID, null, transaction, this._dataManager, true);
                return this._dataManager.CheckOper("EDITDOCUMENT", user.SessionID, oldObjID, transaction);
            }

            // Reached only for a document without a parent action; EDITDOCUMENT is checked on its
            // ContainerID reference.
            if (action.Entity.IsSuccessorOf("REGISTEREDDOCUMENT"))
            {
                return this.CheckOper(action, "ContainerID", user, "EDITDOCUMENT", transaction);
            }

            // A version needs the GETVERSIONTOEDIT file right on its own database ID.
            if (action.Entity.IsSuccessorOf("VERSION"))
            {
                long oldObjID = QueryDatabase(
                    action.Entity, user, action.ObjectID, null, transaction, this._dataManager, true);
                return this._dataManager.CheckFileRight("GETVERSIONTOEDIT", user.SessionID, oldObjID, transaction);
            }

            // Other entities are updatable without any check.
            return true;
        }

        private bool HasCreateRight(ActionInfo action, IUserData user, ITransactionEntry transaction)
        {
            // Creating a document needs NEWDOCUMENT on the parent's database ID. ParentAction must
            // be set here, or a NullReferenceException is thrown.
            if (action.Entity.IsSuccessorOf("REGISTEREDDOCUMENT"))
            {
                long oldObjID = QueryDatabase(
                    action.ParentAction.Entity, user, action.ParentAction.ObjectID, null, transaction, this._dataManager, true);
                return this._dataManager.CheckOper("NEWDOCUMENT", user.SessionID, oldObjID, transaction);
            }

            // A file added under a document card needs NEWFILE. If the card has its own parent
            // action, the right is checked on that parent's database ID; otherwise it is checked
            // through the card's ContainerID reference. ParentAction must be set for the condition
            // to be evaluated.
            if (action.Entity.IsSuccessorOf("DOCUMENTFILE") && action.ParentAction.Entity.IsSuccessorOf("REGISTEREDDOCUMENT"))
            {
                ActionInfo docCard = action.ParentAction;
                if (docCard.ParentAction == null)
                {
                    return this.CheckOper(docCard, "ContainerID", user, "NEWFILE", transaction);
                }

                long docCardContainerId = QueryDatabase(
                    docCard.ParentAction.Entity, user, docCard.ParentAction.ObjectID, null, transaction, this._dataManager, true);
                return this._dataManager.CheckOper("NEWFILE", user.SessionID, docCardContainerId, transaction);
            }

            return true;
        }

        private bool HasLockRight(ActionInfo action, IUserData user, ITransactionEntry transaction)
        {
            // Documents, archived ones included, need EDITDOCUMENT on their container to be
            // locked.
            if (action.Entity.IsSuccessorOf("REGISTEREDDOCUMENT") || action.Entity.IsSuccessorOf("REGISTEREDARCHIVEDOCUMENT"))
            {
                return this.CheckOper(action, "ContainerID", user, "EDITDOCUMENT", transaction);
            }

            // Other entities lock freely unless they are files or versions. Those need the
            // GETVERSIONTOEDIT file right and an editable status. The && short-circuits, so the
            // status queries run only when the file right holds.
            return (!action.Entity.IsSuccessorOf("DOCUMENTFILE") && !action.Entity.IsSuccessorOf("VERSION"))
                   ||
                   (this.CheckFileRight(action, "DocumentID", user, "GETVERSIONTOEDIT", transaction) && this.CheckVersionStatus(action, transaction));
        }

        /// <summary>
        /// Returns true only when the version's StatusFile points to a FILESTATUS row whose
        /// EditFlag is exactly "+". A missing version row, a zero status ID, a failed query or any
        /// other flag value gives false. action.ObjectID is taken as the version ID.
        /// </summary>
        public bool CheckVersionStatus(ActionInfo action, ITransactionEntry transaction)
        {
            log.Debug("Метод CheckVersionStatus, вход");
            // Zero doubles as "not found": it stays 0 when the version query fails or returns no
            // rows, and the method then returns false.
            int statusFileID = 0;

            string statusFileMember = "EditFlag";
            string versionEntity = "VERSION";
            IServerEntity entityToRead = this._dataManager.RepositoryManager.CurrentRepository.GetEntity(versionEntity);
            ReadQuery getFileFromVersion = new ReadQuery(entityToRead);
            IServerAttribute fileAttribute = entityToRead.GetAttribute("FILE");
            getFileFromVersion.AddAttribute(fileAttribute, SortModes.None, true);
            IServerAttribute fStatusAttribute = entityToRead.GetAttribute("StatusFile");
            getFileFromVersion.AddAttribute(fStatusAttribute, SortModes.None, true);
            IServerAttribute verIdAttribute = entityToRead.GetAttribute("ID");
            AttributeConstraint constraint = new AttributeConstraint(ConstraintOperations.Equal, verIdAttribute, CommonUtils.ConvertToLong(action.ObjectID));
            getFileFromVersion.AddConstraint(constraint);
            DataTable data;
            try
            {
                if (transaction != null)
                {
                    data = SimpleDataLoader.GetData(this._dataManager, getFileFromVersion, transaction).DataTable;
                }
                else
                {
                    data = SimpleDataLoader.GetData(this._dataManager, getFileFromVersion).DataTable;
                }
            }
            catch (Exception ex)
            {
                log.Error("Метод CheckVersionStatus, При попытке поиска заданного файла у документа произошло исключение. Исключение:", ex);
                data = null;
            }

            if (data != null && data.Rows.Count != 0)
            {
                DataRow row = data.Rows[0];
                statusFileID = DataSetTools.AsInt(row, "StatusFile");
            }

            if (statusFileID == 0)
            {
                log.Debug("Метод CheckVersionStatus, выход Результат false");
                return false;
            }

            string fileStatusEntity = "FILESTATUS";
            entityToRead = this._dataManager.RepositoryManager.CurrentRepository.GetEntity(fileStatusEntity);
            ReadQuery getFileStatus = new ReadQuery(entityToRead);
            getFileStatus.AddAttribute("ID");
            getFileStatus.AddAttribute(statusFileMember);
            IAttribute attribute = entityToRead.GetAttribute("ID");
            AttributeConstraint cons = new AttributeConstraint(ConstraintOperations.Equal, attribute, statusFileID);
            getFileStatus.AddConstraint(cons);
            data = null;
            try
            {
                // This read is made without the transaction, even when one was supplied.
                data = SimpleDataLoader.GetData(this._dataManager, getFileStatus).DataTable;
            }
            catch (Exception ex)
            {
                log.Debug("Метод CheckVersionStatus, При попытке поиска версии произошло исключение - .Исключение:", ex);
                data = null;
                log.Debug("Метод CheckVersionStatus, выход Результат false");
                return false;
            }

            if (data != null && data.Rows.Count != 0)
            {
                DataRow row = data.Rows[0];
                string statusFile = DataSetTools.AsString(row, statusFileMember);
                // Exact match, so "+" passes while "-" or " +" does not.
                if (statusFile.Equals("+"))
                {
                    log.Debug("Метод CheckVersionStatus, выход Результат true");
                    return true;
                }
            }

            log.Debug("Метод CheckVersionStatus, выход Результат false");
            return false;
        }

        /// <summary>
        /// DELDOCUMENT is checked on a document's container. Files need DELFILE and versions need
        /// DELVERSION, both through their DocumentID reference. Every other entity is deleted
        /// without a check.
        /// </summary>
        private bool HasDeleteRight(ActionInfo action, IUserData user, ITransactionEntry transaction)
        {
            if (action.Entity.IsSuccessorOf("REGISTEREDDOCUMENT"))
            {
                return this.CheckOper(action, "ContainerID", user, "DELDOCUMENT", transaction);
            }

            if (action.Entity.IsSuccessorOf("DOCUMENTFILE"))
            {
                return this.CheckFileRight(action, "DocumentID", user, "DELFILE", transaction);
            }

            return !action.Entity.IsSuccessorOf("VERSION")
                   || this.CheckFileRight(action, "DocumentID", user, "DELVERSION", transaction);
        }

        /// <summary>
        /// Re-registering a document needs the same NEWDOCUMENT right on the parent's database ID
        /// as creating one, so ParentAction must be set.
        /// </summary>
        private bool HasReregistrationRight(ActionInfo action, IUserData user, ITransactionEntry transaction)
        {
            if (action.Entity.IsSuccessorOf("REGISTEREDDOCUMENT"))
            {
                long oldObjID = QueryDatabase(
                    action.ParentAction.Entity, user, action.ParentAction.ObjectID, null, transaction, this._dataManager, true);
                return this._dataManager.CheckOper("NEWDOCUMENT", user.SessionID, oldObjID, transaction);
            }

            return true;
        }

        /// <summary>
        /// Archiving a document needs ARCHIVEDOCUMENT on the parent's database ID; other entities
        /// pass.
        /// </summary>
        private bool HasMoveToArchiveRight(ActionInfo action, IUserData user, ITransactionEntry transaction)
        {
            if (action.Entity.IsSuccessorOf("REGISTEREDDOCUMENT"))
            {
                long oldObjID = QueryDatabase(
                    action.ParentAction.Entity, user, action.ParentAction.ObjectID, null, transaction, this._dataManager, true);
                return this._dataManager.CheckOper("ARCHIVEDOCUMENT", user.SessionID, oldObjID, transaction);
            }

            return true;
        }

        /// <summary>
        /// Only archived documents are checked; restoring one needs DEARCHIVEDOCUMENT on the
        /// parent's database ID.
        /// </summary>
        private bool HasRestoreFromArchiveRight(ActionInfo action, IUserData user, ITransactionEntry transaction)
        {
            if (action.Entity.IsSuccessorOf("REGISTEREDARCHIVEDOCUMENT"))
            {
                long oldObjID = QueryDatabase(
                    action.ParentAction.Entity, user, action.ParentAction.ObjectID, null, transaction, this._dataManager, true);
                return this._dataManager.CheckOper("DEARCHIVEDOCUMENT", user.SessionID, oldObjID, transaction);
            }

            return true;
        }

        /// <summary>
        /// Both instruction-display rights are checked on the object's ContainerID reference.
        /// </summary>
        private bool HasDisplayAllDocumentInstructionsRight(ActionInfo action, IUserData user, ITransactionEntry transaction)
        {
            return this.CheckOper(action, "ContainerID", user, "VIEWALLERCMSG", transaction);
        }

        private bool HasDisplayProjectDocumentInstructionsRight(ActionInfo action, IUserData user, ITransactionEntry transaction)
        {
            return this.CheckOper(action, "ContainerID", user, "VIEWALLERCPROJECTMSG", transaction);
        }

        /// <summary>
        /// The partner-dictionary actions resolve the VocObjID reference instead of ContainerID,
        /// and each uses an operation type named like its action.
        /// </summary>
        private bool HasCloseVocObject(ActionInfo action, IUserData user, ITransactionEntry transaction)
        {
            return this.CheckOper(action, "VocObjID", user, "CLOSEPARTNER", transaction);
        }

        private bool HasFixVocObject(ActionInfo action, IUserData user, ITransactionEntry transaction)
        {
            return this.CheckOper(action, "VocObjID", user, "FIXPARTNERVOC", transaction);
        }

        private bool HasCreatePartnerRight(ActionInfo action, IUserData user, ITransactionEntry transaction)
        {
            bool rightGranted = this.CheckOper(action, "VocObjID", user, "NEWPARTNERVOC", transaction);

            return rightGranted;
        }

        /// <summary>
        /// Returns the database key of the single object whose model key equals objectID, or 0 when
        /// loading yields no data or no row. When attributes is non-null, its keys are added to the
        /// query and their values from the found row are written back into the dictionary. That
        /// write-back is how callers read reference values. For DOCUMENTFILE the ID is first mapped
        /// through GetNewFileID and replaced only by a positive result, so 0 or a negative value
        /// keeps the original.
        /// </summary>
        private static long QueryDatabase(
          IServerEntity objectEntity, IUserData user, CompoundKey objectID, IDictionary<IServerAttribute, object> attributes, ITransactionEntry transaction, IDataManagerEx dataManager, bool skipRightConstraint)
        {
            long oldObjID = (long)objectID;

            if (objectEntity.Name == "DOCUMENTFILE")
            {
                var friendlyDbId = dataManager.GetNewFileID((long)objectID, null, objectEntity.Repository);
                if (friendlyDbId > 0)
                {
                    oldObjID = friendlyDbId;
                }
            }

            IReadQuery query = new ReadQuery(objectEntity);
            // True skips both checking and applying right constraints, so the row is read whatever
            // the user's visibility. False leaves those constraints in force.
            query.Hints.SkipRightConstraintsCheck = skipRightConstraint;
            query.Hints.SkipRightConstraintsApply = skipRightConstraint;
            query.AddAttribute(objectEntity.SingleDatabaseKey);

            if (attributes != null)
            {
                foreach (var attr in attributes)
                {
                    query.AddAttribute(attr.Key);
                }
            }

            AttributeConstraint constraint = new AttributeConstraint(ConstraintOperations.Equal, objectEntity.SingleModelKey, oldObjID);
            query.AddConstraint(constraint);

            SyncDataCollector syncData;
            if (transaction == null)
            {
                syncData = SimpleDataLoader.GetData(dataManager, query, user);
            }
            else
            {
                syncData = SimpleDataLoader.GetData(dataManager, query, user, transaction);
            }

            // Failures are logged and reported as 0 rather than thrown, and callers treat 0 as not
            // found.
            if (syncData == null || syncData.DataTable == null)
            {
                log.Error("Метод RestoreDatabaseID, возвращены пустые данные");
                return 0;
            }

            DataRowCollection rows = syncData.DataTable.Rows;
            if (rows.Count == 0)
            {
                log.ErrorFormat("Метод RestoreDatabaseID, таблица пуста. entity `{0}`, id={1}, newID={2}", objectEntity, objectID, oldObjID);
                return 0;
            }

            DataRow row = rows[0];
            // If several rows match, only the first is used.
            long newObjID = DataSetTools.AsLong(row, objectEntity.SingleDatabaseKey.Name);

            if (attributes != null)
            {
                // ToList snapshots the keys, because assigning through the dictionary while
                // enumerating its Keys collection would throw InvalidOperationException.
                foreach (IServerAttribute attr in attributes.Keys.ToList())
                {
                    attributes[attr] = row[attr.Name];
                }
            }

            return newObjID;
        }

        /// <summary>
        /// Reads the object's containerRef reference value, converts it to the referenced object's
        /// database ID where needed, then asks the data manager's CheckOper for operTypeName with
        /// that ID. Example: with a value of 42 and matching keys, 42 is used directly. With 0, or
        /// keys that differ, the referenced entity is queried with right constraints in force, and
        /// the ID may come back as 0.
        /// </summary>
        private bool CheckOper(
            ActionInfo action, string containerRef, IUserData user, string operTypeName, ITransactionEntry transaction)
        {
            IServerReferenceAttribute containerIDAttr = action.Entity.GetReference(containerRef);

            // Using dictionary wrapper to pass non-const object `binderID` by reference
            var tmpR = new Dictionary<IServerAttribute, object> {{containerIDAttr, null}};

            // The returned key is not needed here; only the reference value written into tmpR is.
            QueryDatabase(action.Entity, user, action.ObjectID, tmpR, transaction, this._dataManager, true);

            long binderID = CommonUtils.ConvertToLong(tmpR[containerIDAttr]);
            long objID = binderID;

            // Some attrs have db-keys.
            // Looking up the database ID only wastes time in that case
            if (objID <= 0 || !ModelAreDatabaseKeys(containerIDAttr))
            {
                objID = QueryDatabase(containerIDAttr.ServerEntity, user, (CompoundKey)binderID, null, transaction, this._dataManager, false);
            }
            else
            {
                log.DebugFormat("CheckOper. Simplified path for attr=[{0}], entity=[{1}]", containerIDAttr, action.Entity);
            }

            return this._dataManager.CheckOper(operTypeName, user.SessionID, objID, transaction);
        }

        /// <summary>
        /// True when the attribute's entity has as many database keys as model keys and each pair,
        /// by position, names the same column ignoring case. For example, ID and id match. A null
        /// attribute gives false.
        /// </summary>
        private static bool ModelAreDatabaseKeys(IReferenceAttribute containerIDAttr)
        {
            if (containerIDAttr == null)
            {
                return false;
            }

            IEntity entity = containerIDAttr.Entity;
            if (entity.DatabaseKeys.Count != entity.ModelKeys.Count)
            {
                return false;
            }

            for (int i = 0; i < entity.DatabaseKeys.Count; i++)
            {
                if (string.Compare(entity.DatabaseKeys[i].Column, entity.ModelKeys[i].Column, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Resolves the object's reference, read as a Guid, to an object visible with right
        /// constraints in force, and refuses the action when none is found. Otherwise it checks
        /// operTypeName against the action object's own database ID, not the referenced one.
        /// </summary>
        private bool CheckFileRight(ActionInfo action, string containerRef, IUserData user, string operTypeName, ITransactionEntry transaction)
        {
            IServerReferenceAttribute containerIDAttr = action.Entity.GetReference(containerRef);

            // Using dictionary wrapper to pass non-const object `versionID` by reference
            var tmpR = new Dictionary<IServerAttribute, object> {{containerIDAttr, null}};
            // The returned key is the object's own database ID, which is later passed to the
            // file-right check.
            long oldObjID = QueryDatabase(action.Entity, user, action.ObjectID, tmpR, transaction, this._dataManager, true);

            var versionID = GuidHelper.GetGuid(tmpR[containerIDAttr]);
            long objID = QueryDatabase(containerIDAttr.ServerEntity, user, (CompoundKey)versionID, null, transaction, this._dataManager, false);

            if (objID == 0)
            {
                return false;
            }

            return this._dataManager.CheckFileRight(operTypeName, user.SessionID, oldObjID, transaction);
        }

        #endregion
    }
}
