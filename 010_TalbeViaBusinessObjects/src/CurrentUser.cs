/*
 * Holds the signed-in user's session object: identity attributes, access-right checks, substitute
 * (replacement) checks and the instruction folder lists the client shows. Identity values come
 * from an attribute row that InitialLoad fills from the server. ReceiveData first copies the
 * server's key into that row, then hands the rest to the base class. Right checks have two layers:
 * per-object rights are looked up in an object's rights table, first for the user and then for
 * each of the user's roles, with the global main right as the last step. FillSchemas, FillLists
 * and InitLoadListAsync all use the same set of list names, which must stay in step across the
 * three.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using log4net;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Exceptions;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using GroupAttributes = TalbeVia.CommonTypes.ServerTypes.GroupAttributes;
using TalbeVia.Repository;
using TalbeVia.CommonConstants;

namespace TalbeVia.BusinessObjects
{
    /// <summary>
    /// The entity name given here is also the name of the table that ReceiveID reads from the
    /// server DataSet, and the entity that InitialLoad requests.
    /// </summary>
    [EntityName("CURRENTUSER")]
    public class CurrentUser : ObjectListSupplier, ICurrentUser
    {
        /// <summary>
        /// Cache of member-right results keyed by right ID. Both true and false results are stored,
        /// so each right goes to the data source once until ClearMemberRightsCache runs.
        /// </summary>
        readonly Dictionary<long, bool> _memberRights = new Dictionary<long, bool>();
        /// <summary>
        /// Starts with a locally generated ID. InitialLoad replaces it with the server's key
        /// through ReceiveID.
        /// </summary>
        public CurrentUser()
            : base(BusinessObject.GenerateNewID())
        {
        }
        /// <summary>
        /// Read from the attribute row, so it is only meaningful after InitialLoad has received
        /// data.
        /// </summary>
        public string SID { get { return Attributes.GetString("SID"); } }

        /// <summary>Идентификатор пользователя.</summary>
        public long UserID { get { var guid = Attributes.GetGuid("UserID"); return guid.ConvertToLong(); } }

        /// <summary>Идентификатор пользователя.</summary>
        [Obsolete("use property UserID")]
        public long UserId { get { return UserID; } }

        /// <summary>Идентификатор группы прав доступа.</summary>
        public long AccessID { get { return Attributes.GetLong("AccessID"); } }

        /// <summary>Список ролей пользователя.</summary>
        public IList<long> Roles { get { return Attributes.GetManyChild("Roles"); } }

        /// <summary>Фамилия, имя, отчество пользователя.</summary>
        public string Name { get { return Attributes.GetString("Name"); } }

        /// <summary>Подразделение.</summary>
        public long Department { get { var guid = Attributes.GetGuid("DepartmentID"); return guid.ConvertToLong(); } }

        /// <summary>Проверяет, замещает ли текущий пользователь указанного пользователя на сегодняшний день.</summary>
        /// <param name="userID">Идентификатор замещаемого пользователя.</param>
        /// <returns>true - замещение действует, false - нет.</returns>
        public bool IsAssistantFor(long userID)
        {
            // The replacers map is keyed by the ID of the user being replaced. A missing key
            // leaves replacement null, which is treated as no substitution.
            var replacers = ObjectManager.Instance.Replacers;
            ReplacementData replacement;
            replacers.TryGetValue(userID, out replacement);
            if (replacement == null) return false;

            var beginDate = replacement.BeginDate;
            var endDate = replacement.EndDate;
            // The replacement is active when today falls within BeginDate..EndDate, comparing only
            // the date part, so times of day are ignored. An EndDate left at DateTime.MinValue
            // means open-ended: a replacement that began yesterday with no end date is active
            // today, and one that begins tomorrow is not.
            if (beginDate.Date > DateTime.Now.Date || (endDate != DateTime.MinValue && endDate.Date < DateTime.Now.Date)) return false;

            return true;
        }

        /// <summary>Есть ли у пользователя кого замещать.</summary>
        public bool CanAssistance { get { return VocabulariesLists.Instance["REPLACERS"].Count > 0; } }

        /// <summary>Идентификатор представителя</summary>
        public long PhysicalUserID { get { return Attributes.GetLong("PhysicalUserID"); } }

        #region Проверка прав пользователя с точки зрения Арма Администратора (обыкновенного Арма надо для возвращаемого значения Document.CheckOperRight())
        /// <summary>Проверка глобального права на действия, выполняемые с помощью текущего Арма.</summary>
        /// <param name="rightID">Идентификатор проверяемого права.</param>
        /// <returns>true - право разрешено, false - нет.</returns>
        /// <remarks>Используется при выводе пользователем доступного списка действий.
        ///          При реальном выполнении действий выполняется проверка всех связанных с ним прав.</remarks>
        public bool HasMemberRight(long rightID)
        {
            // A cached answer is returned first. Otherwise the data source is asked once and the
            // answer is stored, so repeated menu builds do not hit the server again.
            if (_memberRights.ContainsKey(rightID)) return _memberRights[rightID];
            var result = SessionContext.CurrentContext.DataSource.CheckUserMemberRight(rightID);
            _memberRights.Add(rightID, result);

            return result;
        }

        /// <summary>
        /// Проверка основного глобального права на действие.
        /// </summary>
        /// <param name="rightID">Идентификатор проверяемого права.</param>
        /// <returns>true - право разрешено, false - нет.</returns>
        public bool HasMainRight(long rightID)
        {
            // Not cached, unlike HasMemberRight. Every call goes to the data source.
            var result = SessionContext.CurrentContext.DataSource.CheckMainRight(rightID);
            return result;
        }
        /// <summary>Очистка кеша прав на действие.</summary>
        /// <remarks>Вызывается, если получено сообщение о изменении прав доступа.</remarks>
        public void ClearMemberRightsCache()
        {
            // Clearing forces the next HasMemberRight call for each right to query the data source
            // again.
            _memberRights.Clear();
        }

        /// <summary>
        /// Checks the right on behalf of the current user by passing UserID to the full overload.
        /// </summary>
        public bool CheckOperRightClient(CompoundKey checkingObjectKey, string checkingObjectType, long rightID, string rightsListName)
        {
            return CheckOperRightClient(checkingObjectKey, checkingObjectType, rightID, UserID, rightsListName);
        }

        /// <summary>
        /// The order of checks is: a direct entry for userID in the object's rights list, then an
        /// entry for any of that user's roles, then the global main right. The first two return
        /// true on a match. If neither matches, the result is the negation of HasMainRight: false
        /// when the main right is on, true when it is off.
        /// </summary>
        public bool CheckOperRightClient(CompoundKey checkingObjectKey, string checkingObjectType, long rightID, long userID, string rightsListName)
        {
            // The found object is cast to SecuredObjectList. An object of any other type makes the
            // cast throw InvalidCastException rather than return false.
            var obj = ((IBusinessObjectFactory)ObjectManager.Instance).FindBusinessObject(checkingObjectKey, checkingObjectType);
            var objView = ((SecuredObjectList)obj);
            // The rights table stores RightID as a Guid, so the long ID is converted before
            // matching.
            var rightIDGuid = rightID.GetGuid();

            if (CheckOperRight(objView, rightIDGuid, userID, rightsListName))
            {
                return true;
            }

            var usersList = VocabulariesLists.Instance["USERS"];

            // Role lookup happens only when the user is present in the USERS vocabulary. An
            // unknown user skips straight to the main-right step.
            if (usersList.Contains((CompoundKey)userID))
            {
                var curUser = usersList[(CompoundKey)userID].Cast<VocabularyEntry>();
                var rolesList = curUser["ROLES"];

                // A ROLES list that is not yet present is loaded on demand and then fetched again
                // from the entry.
                if ((rolesList == null) || (rolesList.Count < 0))
                {
                    curUser.LoadListGeneric("ROLES");
                    rolesList = curUser["ROLES"];
                }

                foreach (var item in rolesList)
                {
                    // Each role's ID is passed as the member ID, because roles hold rights in the
                    // same MemberID column as users.
                    var roleID = item.Attributes.GetLong("ID");
                    if (CheckOperRight(objView, rightIDGuid, roleID, rightsListName))
                    {
                        return true;
                    }
                }
            }

            //Проверяем глобальное право
            var result = HasMainRight(rightID);

            // A true main right means the check is refused. Only this case is logged at Info
            // level.
            if (result)
            {
                log.InfoFormat("CheckOperRightClient: права {0} нет: {1} {2}", rightID, checkingObjectType, checkingObjectKey);
            }
            else
            {
                log.DebugFormat("CheckOperRightClient: права {0} нет, но само право отключено", rightID);
            }
            // The negation is the reason a disabled global right lets the action through.
            return !result;
        }

        /// <summary>Расчет прав доступа</summary>
        /// <remarks>
        /// Возникли трудности с расчетом прав для папок. Право в системе описывается RightID - идентификатор, но у некоторых
        /// прав есть уровни вида "Просмотр", "Полный доступ", и т.д. Голова кругом, поэтому весь расчет перенесен в эту функцию,
        /// взамен избыточной утилитной BusinessObject.CheckOperRight.
        /// В функции нет зависимостей от глобального приложения - намеренно.
        /// </remarks>
        static bool CheckOperRight(SecuredObjectList checkingObject, Guid rightID, long memberID, string rightsListName)
        {
            // The rights list named by rightsListName supplies a table whose rows pair a member, a
            // right and an object ID.
            var table = checkingObject[rightsListName].GetContent();

            if (table != null)
            {
                var matchMemberIdConstraint = AttributeConstraint.Equal("MemberID", memberID);
                var matchRightIdConstraint = AttributeConstraint.Equal("RightID", rightID);
                var matchObjectIdConstraint = AttributeConstraint.Equal("ID", checkingObject.ID);

                // A row counts only when all three columns match: this member, this right and this
                // object's own ID. Rows for other objects in the same table are ignored.
                var rows = table.SelectWhere(GroupConstraint.Combine(matchMemberIdConstraint, matchRightIdConstraint, matchObjectIdConstraint));

                return rows.Length > 0;
            }
            else
            {
                // A missing table is logged with the object's model key and treated as no right.
                log.Error("CheckOperRight: RightTable==null, id=" + checkingObject.ModelKey);
                return false;
            }
        }

        #endregion

        /// <summary>
        /// Возвращает строку пользователя по ID
        /// </summary>
        /// <param name="userId">Id пользователя, данные которого нужно получить</param>
        /// <returns>Строка таблицы пользователей</returns>
        public static DataRow GetUserById(int userId)
        {
            // The search runs over the whole USERS vocabulary table by its ID column. When several
            // rows match, the first one wins.
            var users = VocabulariesLists.Instance["USERS"].GetContent();
            var userRow = users.SelectEqual("ID", userId);

            // An unknown ID yields null, which the name and SID helpers below check for.
            return userRow.Length > 0 ? userRow[0] : null;
        }

        /// <summary>
        /// Возвращает имя пользователя по ID
        /// </summary>
        /// <param name="userId">Id пользователя</param>
        /// <returns>ФИО пользователя, если не найден - null</returns>
        public static string GetUserNameById(int userId)
        {
            var userRecord = GetUserById(userId);

            // Returns null for an unknown user, unlike GetUserSIDById, which returns an empty
            // string.
            return userRecord == null ? null : userRecord["FullName"].ConvertTo<string>();
        }

        /// <summary>
        /// Возвращает SID пользователя по ID
        /// </summary>
        /// <param name="userId">Id пользователя</param>
        /// <returns>SID пользователя</returns>
        public static string GetUserSIDById(int userId)
        {
            var userRecord = GetUserById(userId);
            // An unknown user gives string.Empty rather than null, so callers cannot tell a
            // missing user from an empty SID.
            if (userRecord == null) return string.Empty;

            var result = userRecord["SID"].ConvertTo<string>();
            return result;
        }

        /// <summary>
        /// Возвращает значение в поле Имя пользователя, содержащее ФИО пользователя, по SID
        /// </summary>
        /// <param name="userSID">Идентификатор пользователя</param>
        /// <returns>ФИО пользоватея либо, если не найден, userSID </returns>
        public static string GetUserNameBySID(string userSID)
        {
            var users = VocabulariesLists.Instance["USERS"].GetContent();
            var userRow = users.SelectEqual("SID", userSID);

            // For an unknown SID the SID itself is returned, so the caller always gets something
            // to display.
            return userRow.Length > 0 ? userRow[0].AsString("FullName") : userSID;
        }

        /// <summary>
        /// The base class creates the lists first. Each folder list is then given its fixed
        /// root-folder ID. Every name used here must exist in listCollection and implement
        /// IModifiableRuntimeObjectList, otherwise the lookup or the cast throws.
        /// </summary>
        protected override void FillLists(IDictionary<string, IRuntimeObjectList> listCollection)
        {
            log.Debug("Метод FillLists, вход");
            // Base setup must run before the setID calls, because those calls index into the
            // collection it fills.
            base.FillLists(listCollection);

            ((IModifiableRuntimeObjectList)listCollection["INBOX"]).setID(InstructionConstants.RootFolders.Inbox);
            ((IModifiableRuntimeObjectList)listCollection["DRAFTS"]).setID(InstructionConstants.RootFolders.Drafts);
            ((IModifiableRuntimeObjectList)listCollection["SENTITEMS"]).setID(InstructionConstants.RootFolders.SentItems);
            ((IModifiableRuntimeObjectList)listCollection["UNDERCONTROL"]).setID(InstructionConstants.RootFolders.UnderControl);
            ((IModifiableRuntimeObjectList)listCollection["EXECUTIONCONTROL"]).setID(InstructionConstants.RootFolders.ExecutionControl);
            ((IModifiableRuntimeObjectList)listCollection["INITIATED"]).setID(InstructionConstants.RootFolders.Initiated);
            ((IModifiableRuntimeObjectList)listCollection["INBOXARCHIVE"]).setID(InstructionConstants.RootFolders.InboxArchive);
            ((IModifiableRuntimeObjectList)listCollection["SENTITEMSARCHIVE"]).setID(InstructionConstants.RootFolders.SentItemsArchive);
            ((IModifiableRuntimeObjectList)listCollection["CONTROLDISABLED"]).setID(InstructionConstants.RootFolders.UnderControlArchive);
            ((IModifiableRuntimeObjectList)listCollection["EXECUTIONCONTROLARCHIVE"]).setID(InstructionConstants.RootFolders.ExecutionControlArchive);
            ((IModifiableRuntimeObjectList)listCollection["INITIATEDARCHIVE"]).setID(InstructionConstants.RootFolders.InitiatedArchive);
            
            log.Debug("Метод FillLists, выход");
        }

        /// <summary>
        /// Registers one schema per list name. Dictionary Add throws on a duplicate key, so each
        /// name may appear only once. Archive lists reuse the builder of their active counterpart,
        /// for example INBOXARCHIVE uses the inbox schema. Every registration builds a fresh schema
        /// instance.
        /// </summary>
        protected override void FillSchemas(IDictionary<string, ISchemaProvider> schemasColl)
        {
            log.Debug("Метод FillSchemas, вход");
            // The list names registered here have to match the ones used in FillLists and
            // InitLoadListAsync.
            schemasColl.Add("INBOX", new PlainSchemaProvider(CreateInboxSchema()));
            schemasColl.Add("OUTBOX", new PlainSchemaProvider(CreateOutboxSchema()));
            schemasColl.Add("SENTITEMS", new PlainSchemaProvider(CreateOutboxSchema()));
            schemasColl.Add("DRAFTS", new PlainSchemaProvider(CreateDraftsSchema()));
            schemasColl.Add("UNDERCONTROL", new PlainSchemaProvider(CreateUnderControlSchema()));
            schemasColl.Add("EXECUTIONCONTROL", new PlainSchemaProvider(CreateExecutionControlSchema()));
            schemasColl.Add("INITIATED", new PlainSchemaProvider(CreateInitiatedSchema()));
            schemasColl.Add("INBOXARCHIVE", new PlainSchemaProvider(CreateInboxSchema()));
            schemasColl.Add("SENTITEMSARCHIVE", new PlainSchemaProvider(CreateOutboxSchema()));
            schemasColl.Add("CONTROLDISABLED", new PlainSchemaProvider(CreateUnderControlSchema()));
            schemasColl.Add("EXECUTIONCONTROLARCHIVE", new PlainSchemaProvider(CreateExecutionControlSchema()));
            schemasColl.Add("INITIATEDARCHIVE", new PlainSchemaProvider(CreateInitiatedArchiveSchema()));
            log.Debug("Метод FillSchemas, выход");
        }

        /// <summary>
        /// Each schema builder below asks SchemaBuilder for the INSTRUCTION entity with the
        /// ListItemClient set and a third argument. The builders differ only in that argument.
        /// </summary>
        IDictionary<string, AttributeInfo> CreateInboxSchema()
        {
            log.Debug("Метод CreateInboxSchema");
            return SchemaBuilder.CreateSchema("INSTRUCTION", "ListItemClient", "Inbox", SessionContext.CurrentContext.RepositoryManager);
        }

        IDictionary<string, AttributeInfo> CreateOutboxSchema()
        {
            log.Debug("Метод CreateOutboxSchema");
            return SchemaBuilder.CreateSchema("INSTRUCTION", "ListItemClient", "Outbox", SessionContext.CurrentContext.RepositoryManager);
        }

        IDictionary<string, AttributeInfo> CreateDraftsSchema()
        {
            log.Debug("Метод CreateDraftsSchema");
            // Drafts are built from the same "Outbox" attribute set as outgoing items.
            return SchemaBuilder.CreateSchema("INSTRUCTION", "ListItemClient", "Outbox", SessionContext.CurrentContext.RepositoryManager);
        }

        IDictionary<string, AttributeInfo> CreateUnderControlSchema()
        {
            log.Debug("Метод CreateUnderControlSchema");
            // The control and initiated builders all share the DefaultAttributesClient set.
            return SchemaBuilder.CreateSchema("INSTRUCTION", "ListItemClient", "DefaultAttributesClient", SessionContext.CurrentContext.RepositoryManager);
        }

        IDictionary<string, AttributeInfo> CreateExecutionControlSchema()
        {
            log.Debug("Метод CreateExecutionControlSchema");
            return SchemaBuilder.CreateSchema("INSTRUCTION", "ListItemClient", "DefaultAttributesClient", SessionContext.CurrentContext.RepositoryManager);
        }

        IDictionary<string, AttributeInfo> CreateInitiatedSchema()
        {
            log.Debug("Метод CreateInitiatedSchema");
            return SchemaBuilder.CreateSchema("INSTRUCTION", "ListItemClient", "DefaultAttributesClient", SessionContext.CurrentContext.RepositoryManager);
        }

        IDictionary<string, AttributeInfo> CreateInitiatedArchiveSchema()
        {
            log.Debug("Метод CreateInitiatedArchiveSchema");
            return SchemaBuilder.CreateSchema("INSTRUCTION", "ListItemClient", "DefaultAttributesClient", SessionContext.CurrentContext.RepositoryManager);
        }

        /// <summary>
        /// Maps a folder list name to the InstructionType the data source understands. Any name
        /// without a case here throws BusinessLayerException, so a new folder needs an entry in
        /// this switch as well as in FillLists and FillSchemas.
        /// </summary>
        protected sealed override void InitLoadListAsync(string listName, 
            GroupAttributes loadMode, 
            ILoadOptions options,
            DataSetCallback dsc)
        {
            InstructionType instructionType;

            switch (listName)
            {
                case "INBOX":
                    instructionType = InstructionType.Inbox;
                    break;
                case "DRAFTS":
                    instructionType = InstructionType.Drafts;
                    break;
                case "SENTITEMS":
                    instructionType = InstructionType.Sentitems;
                    break;
                case "UNDERCONTROL":
                    instructionType = InstructionType.UnderControl;
                    break;
                case "EXECUTIONCONTROL":
                    instructionType = InstructionType.ExecutionControl;
                    break;
                case "INBOXARCHIVE":
                    instructionType = InstructionType.InboxArchive;
                    break;
                case "SENTITEMSARCHIVE":
                    instructionType = InstructionType.SentitemsArchive;
                    break;
                case "CONTROLDISABLED":
                    instructionType = InstructionType.ControlDisabled;
                    break;
                case "EXECUTIONCONTROLARCHIVE":
                    instructionType = InstructionType.ExecutionControlArchive;
                    break;
                case "INITIATED":
                    instructionType = InstructionType.Initiated;
                    break;
                case "INITIATEDARCHIVE":
                    instructionType = InstructionType.InitiatedArchive;
                    break;
                default: throw new BusinessLayerException(log, "Бизнес-объекту CurrentUser не известен список объектов [{0}]", listName);
            }

            // Extra members are copied to an array and the constraint is serialized with
            // ConstraintSave before the call. The callback and the options' IsSync flag are passed
            // through unchanged.
            DataSource.GetInstructionsList(instructionType, -1, -1, loadMode, options.AdditionalMembers.ToArray(), options.Constraint.ConstraintSave(), dsc, options.IsSync);
        }

        /// <summary>
        /// A single static logger named after the declaring type, shared by the instance methods
        /// and the static CheckOperRight.
        /// </summary>
        private readonly static ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Первичная загрузка пользователя с сервера, грузит самого себя
        /// </summary>
        /// <param name="loadMode"></param>
        public void InitialLoad(GroupAttributes loadMode)
        {
            log.InfoFormat("InitialLoad: первичная загрузка, loadMode {0}", loadMode);

            // The state is set to Synchronization before the load request is issued.
            State = ObjectState.Synchronization;
            // The request fetches this entity's own record from the data source, and the result is
            // routed through ReceiveData so the server ID is applied first.
            LoadAsync(true, 
                dscb => DataSource.GetObjectsList(EntityName, 0, 1, loadMode, null, null, null, dscb, true),
                ReceiveData);

            log.InfoFormat("InitialLoad: this.UserID {0}, this.ID {1}", UserID, ID);
            // After loading, the converted UserID attribute is expected to equal the object ID
            // that ReceiveID set. A mismatch is only logged, and the method carries on without
            // throwing.
            if (UserID != ID)
            {
                log.ErrorFormat("InitialLoad: Не получили с сервера нормальный идентификатор пользователя: this.UserID {0}, this.ID {1}", UserID, ID);
            }
        }

        private void ReceiveID(DataSet ds)
        {
            // A null DataSet, a missing entity table or an empty table leaves the locally
            // generated ID in place.
            if (ds == null) return;
            var serverTable = ds.Tables[EntityName];
            if (serverTable == null || serverTable.Rows.Count == 0) return;

            var idAttribute = Entity.SingleModelKey;
            var attributeRow = AttributeRow;
            var serverRow = serverTable.Rows[0];
            log.DebugFormat("ReceiveID: previd {0}, newid {1}", attributeRow[idAttribute.Name], serverRow[idAttribute.Name]);

            // Only the single model-key column is copied, and only from the first server row.
            attributeRow.SetRowValue(idAttribute.Name, serverRow[idAttribute.Name]);
            // Accepting changes marks the copied key as the row's original value, so it is not
            // treated as a pending local edit.
            attributeRow.AcceptChanges();
        }

        private void ReceiveData(DataSet ds, Exception err, ParseDataOptions opt)
        {
            // The ID is applied before base processing so that the base class sees the server's
            // key rather than the generated one.
            ReceiveID(ds);
            base.ReceiveData(ds, err, opt);
        }

    }
}
