/*
 * Client-side business object for one user's mail rule, which moves matching messages into an
 * execution folder. Rule values live in a MailRuleData instance that is built from the row
 * attributes at construction and replaced from the server by Load. Setters write both that data
 * and the matching Attributes entry, and several of them move the state from Unchanged to Changed.
 * SaveObject creates or updates the rule through DataSource and then, if the rule is enabled and
 * set to run on existing messages, asks the server to apply it. Static helpers read the current
 * user's rules from the MAILRULES vocabulary and the unsaved new objects, choose unique default
 * and copy names, turn condition values into display names, and check conditions against the
 * reference vocabularies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using log4net;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.ServerTypes;
using System.Reflection;
using System.Collections;
using TalbeVia.BusinessObjects.Interfaces.Queries;
using System.Data;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Interfaces;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.GuiBase;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces.Queries;
using System.Globalization;

namespace TalbeVia.BusinessObjects
{
    /// <summary>
    /// Бизнес-объект ПРАВИЛО ДЛЯ ЭЛЕКТРОННОЙ ПОЧТЫ.
    /// </summary>
    [EntityName("MAILRULE")]
    public class MailRule : ViewableObject, INewArchitecture, ICloneable
    {
        /// <summary>
        /// Типы условий правила и их отображаемые названия
        /// </summary>
        public static Dictionary<string, string> MailRuleConditionTypes = new Dictionary<string, string>() 
        {
            {"CreateDateTime", "Дата создания сообщения"},
            {"CreatorID", "Отправитель"},
            {"InitiatorID", "Задание выдал"},
            {"ReceiverID", "Получатель отчета"},
            {"InstructionTypeID", "Тип сообщения"},
            {"CreatorDepartmentID", "Подразделение отправителя"},
            {"ATTACHEDDOCUMENTCreatorID", "Создатель документа"},
            {"CardID", "Вид документа"},
            {"DocumentContainer", "Журнал регистрации документа"},
            {"DocumentRegistrationNumber", "Рег. Номер документа"}
        };

        #region Логгер
        /// <summary>
        /// Logger named after the declaring type, obtained through reflection on the current
        /// method.
        /// </summary>
        private static readonly ILog Log =
            LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #endregion

        /// <summary>
        /// Working copy of the rule values. Both constructors fill it through InitializeMailRule,
        /// so the setters, which do not null-check it, can run before Load. Load and LoadGeneric
        /// replace it with the server copy.
        /// </summary>
        private MailRuleData _mailRuleData;

        /// <summary>
        /// Конструктор, принимающий строку данных
        /// </summary>
        public MailRule(DataRow objectData)
            : base(objectData)
        {
            Log.Debug("Конструктор, принимающий строку данных");
            // Builds _mailRuleData from the row attributes. An empty name is replaced by a
            // generated default name.
            InitializeMailRule();
        }

        /// <summary>
        /// Конструктор, принимающий идентификатор объекта
        /// </summary>
        public MailRule(long objectID)
            : base(objectID)
        {
            Log.Debug("Конструктор, принимающий идентификатор GUID");
            // Same initialisation as the row constructor, so both paths start with a usable
            // _mailRuleData.
            InitializeMailRule();
        }

        /// <summary>
        /// Метод для обработки случаев подгрузки информации с сервера
        /// </summary>
        /// <param name="childName"></param>
        /// <param name="entityName"></param>
        /// <returns></returns>
        protected override IModifiableRuntimeObjectList GetContainerList(string childName, string entityName)
        {
            Log.Debug(" GetContainerList");
            // Serves only requests for this object's own entity type. Any other entity gets null.
            if (entityName != ObjectType) return null;
            // The child list is taken from the shared VocabulariesLists registry by child name,
            // not loaded separately.
            return CommonUtils.Cast<IModifiableRuntimeObjectList>(VocabulariesLists.Instance[childName], true);
        }


        /// <summary>
        /// Признак выполнения правила для входящих и исходящих
        /// </summary>
        public bool IsExecuteNewAndInbox
        {
            get
            {
                // Returns false when no data is present, so the getter stays usable even on an
                // uninitialised object.
                return (_mailRuleData != null) && _mailRuleData.IsExecuteNewAndInbox;
            }
            set
            {
                // Returns early when the value is unchanged, so an unchanged rule is not marked
                // Changed.
                if (_mailRuleData.IsExecuteNewAndInbox == value) return;
                _mailRuleData.IsExecuteNewAndInbox = value;
                Attributes["IsExecuteNewAndInbox"] = value;
                // A New object keeps its state, because SaveObject decides between create and
                // update by checking for New.
                if (State != ObjectState.New) State = ObjectState.Changed;
            }
        }

        /// <summary>
        /// Идентификатор объекта
        /// </summary>
        public int MailRuleID
        {
            get
            {
                // The stored long ID is narrowed to int. Without data the ID is 0.
                return _mailRuleData != null ? (int)_mailRuleData.ID : 0;
            }
        }
        /// <summary>
        /// Название правила
        /// </summary>
        public string RuleName
        {
            get
            {
                return _mailRuleData != null ? _mailRuleData.Name : null;
            }
            set
            {
                // Writes the name to both the data and the "Name" attribute. State is left as it
                // is here.
                _mailRuleData.Name = value;
                Attributes["Name"] = value;
            }
        }
        /// <summary>
        /// Идентификатор папки исполнения, в которую следует переносить сообщение при применении правила
        /// </summary>
        public int FolderID
        {
            get
            {
                return _mailRuleData != null ? (int)_mailRuleData.FolderID : 0;
            }
            set
            {
                _mailRuleData.FolderID = value;
                // Zero means no folder and is stored as a null FOLDER attribute. Any other value
                // is stored in its Guid-converted form.
                Attributes["FOLDER"] = value == 0 ? null : (object)value.ConvertTo<Guid>();
            }
        }

        /// <summary>
        /// Ссылка на папку исполнения, в которую следует переносить сообщение при применении правила
        /// </summary>
        public InstructionFolder Folder
        {
            get
            {
                // A folder ID of 0 or less means no folder, so no lookup is made and null is
                // returned.
                return _mailRuleData != null && _mailRuleData.FolderID > 0
                          ? InstructionFolder.GetByID(_mailRuleData.FolderID.ConvertTo<Guid>())
                          : null;
            }
            set
            {
                // A null folder is rejected. To clear the folder, set FolderID to 0 instead.
                if (value == null) throw new ArgumentNullException();
                var id = value.ID.ConvertTo<int>();
                // Goes through FolderID so the data and the FOLDER attribute are updated together.
                FolderID = id;
            }
        }

        /// <summary>
        /// Признак, находится ли данное правило в состоянии ВКЛЮЧЕНО
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return _mailRuleData != null && _mailRuleData.IsEnabled;
            }
            set
            {
                if (_mailRuleData.IsEnabled == value) return;
                _mailRuleData.IsEnabled = value;
                Attributes["Enabled"] = value;
                if (State != ObjectState.New) State = ObjectState.Changed;
            }
        }

        /// <summary>
        /// Признак, был ли изменен порядок очереди правил
        /// </summary>
        public bool IsOrderChanged { get; private set; }

        /// <summary>
        /// Порядок очереди, в которой данное правило будет применяться к почтовому сообщению
        /// </summary>
        public int Order
        {
            get
            {
                return _mailRuleData != null ? _mailRuleData.Order : 0;
            }
            set
            {
                if (_mailRuleData.Order == value) return;
                _mailRuleData.Order = value;
                // Records that the position changed. Only a real change of value sets this flag.
                IsOrderChanged = true;
                Attributes["Order"] = value;
                if (State != ObjectState.New) State = ObjectState.Changed;
            }
        }

        /// <summary>
        /// Идентификатор владельца правила
        /// </summary>
        public int OwnerID
        {
            get
            {
                return _mailRuleData != null ? (int)_mailRuleData.OwnerID : 0;
            }
            set
            {
                _mailRuleData.OwnerID = value;
                // The OWNER attribute holds the owner ID in its Guid-converted form, while the
                // data keeps the int.
                Attributes["OWNER"] = value.ConvertTo<Guid>();
            }
        }

        /// <summary>
        /// Коллекция условий для данного правила
        /// </summary>
        public ICollection<MailRuleConditionInfo> Conditions
        {
            get
            {
                // Without data, a new empty list is returned each time, so nothing added to it is
                // kept.
                return _mailRuleData != null ? _mailRuleData.Conditions : new List<MailRuleConditionInfo>();
            }
            set
            {
                // Replaces the collection reference only. No attribute or state is updated.
                _mailRuleData.Conditions = value;
            }
        }

        #region Статические методы для получения и загрузки правила по ID
        /// <summary>
        /// Возвращает объект "правило" с заданными GUID и типом загрузки
        /// </summary>
        /// <returns></returns>
        public static new MailRule GetInstance(CompoundKey id, GroupAttributes loadMode)
        {
            // Looks in the cached MAILRULES vocabulary first. The cached object is reused only if
            // it is already loaded in the requested mode.
            var mailRule = (MailRule)VocabulariesList["MAILRULES"][id];
            if (mailRule != null && mailRule.IsInMode(loadMode.ToString()))
            {
                return mailRule;
            }
            // Otherwise the generic loader fetches the object as entity MAILRULE in the requested
            // mode.
            return (MailRule)GetInstance(id, "MAILRULE", loadMode);
        }

        /// <summary>
        /// Загружает данные о правиле для электронной почты по определенному правилу
        /// </summary>
        /// <param name="loadSchema">схема загрузки данных, в которой то, какие атрибуты нужно загружать</param>
        /// <param name="constraint">условия отбора данных</param>
        /// <param name="sync">признак синхронной или асинхронной загрузки</param>
        /// <param name="asyncCallback">обработчик события окончания загрузки</param>
        /// <param name="asyncState">состояние</param>
        public override void Load(ILoadSchema loadSchema, Repository.IConstraint constraint, bool sync, EventHandler<AsyncLoadEventArgs> asyncCallback, object asyncState)
        {
            // A New object has no server record yet, so loading is skipped with a warning and
            // local values are kept.
            if (State == ObjectState.New)
            {
                Log.WarnFormat(" Load(ILoadSchema loadSchema, IConstraint constraint, bool sync): вызвана загрузка для нового объекта. id={0}, entity {1}",
                    ModelKey, EntityName);
                return;
            }
            base.Load(loadSchema, constraint, sync, asyncCallback, asyncState);

            // After the base load, the rule data is re-read from the server by ID, which replaces
            // what InitializeMailRule built from the attributes.
            _mailRuleData = DataSource.GetMailRule(ID);
            // The freshly read values count as saved, so later setter calls can mark the object
            // Changed.
            State = ObjectState.Unchanged;

        }

        /// <summary>
        /// Метод для подгрузки данных о объекте при редактировании его свойств
        /// </summary>
        /// <param name="loadMode"></param>
        /// <param name="additionalMembers"></param>
        public override void LoadGeneric(GroupAttributes loadMode, params string[] additionalMembers)
        {
            base.LoadGeneric(loadMode, additionalMembers);
            // Re-reads the rule data like Load does, but leaves State as it is.
            _mailRuleData = DataSource.GetMailRule(ID);
        }
        /// <summary>
        /// Загружает данные об объекте
        /// </summary>
        public void Load()
        {
            // Full synchronous load with every attribute group, no constraint and no callback.
            var loadSchema = new LoadSchema(GroupAttributes.All);
            Load(loadSchema, null, true, null, null);
        }

        #endregion

        #region Методы работы с правилами

        /// <summary>
        /// Метод для сохранения объекта
        /// </summary>
        public override void SaveObject()
        {
            // New objects are created on the server. All others are updated by ID with the current
            // _mailRuleData.
            try
            {
                if (State == ObjectState.New)
                {
                    long newID;
                    // The returned ID is used only when it is positive.
                    newID = DataSource.CreateMailRule(_mailRuleData);
                    ((ObjectListSupplierEx)VocabulariesLists.Instance).RemoveSavedObject(ModelKey);
                    if (newID > 0)
                    {
                        // The server-assigned ID is stored as a temporary ID attribute on this
                        // object.
                        SetTempAttribute("ID", newID);
                    }
                }
                else
                    DataSource.UpdateMailRule(ID, _mailRuleData);
                // Reached only when the create or update did not throw, so a failed save keeps the
                // object New or Changed.
                State = ObjectState.Unchanged;
            }
            catch (Exception ex)
            {
                Log.Error("Ошибка при сохранении правила: ", ex);
                // The error is logged and rethrown, so callers still see the failure.
                throw;
            }

            // Runs after a successful save, and only when the rule is both enabled and set to run
            // on existing messages. Disabling a rule therefore never triggers execution.
            if (!IsExecuteNewAndInbox || !IsEnabled) return;
            ExecuteMailRule();
        }

        /// <summary>
        /// Деактивирует бизнес-объект        
        /// </summary>
        public override void DeleteObject()
        {
            try
            {
                // Calls the same server deletion as DeleteMailRule. Errors are logged and
                // rethrown.
                DataSource.DeleteMailRule(ID);
            }
            catch (Exception ex)
            {
                Log.Error("Ошибка при удалении правила: ", ex);
                throw;
            }
        }

        /// <summary>
        /// Метод для удаления электронного правила
        /// </summary>
        public void DeleteMailRule()
        {
            try
            {
                DataSource.DeleteMailRule(ID);
            }
            catch (Exception ex)
            {
                Log.Error("Ошибка при удалении правила: ", ex);
                throw;
            }
        }

        /// <summary>
        /// Вызывает серверный метод, выполняющий применение данного правила к почтовым сообщениям всех пользователей
        /// </summary>
        public void ExecuteMailRule()
        {
            try
            {
                // Applies the rule on the server by this object's ID. Errors are logged and
                // rethrown.
                DataSource.ExecuteMailRule(ID);
            }
            catch (Exception ex)
            {
                Log.Error("Ошибка при применении правила: ", ex);
                throw;
            }
        }

        /// <summary>
        /// Возвращает отсортированный список правил
        /// </summary>
        /// <returns></returns>
        public static List<MailRule> GetList()
        {
            // Reads only objects already in the MAILRULES vocabulary, so unsaved new rules are not
            // included, unlike GetAllRules.
            var vocabularies = VocabulariesLists.Instance["MAILRULES"];
            // Keeps the current user's rules and sorts them by ascending Order. For example,
            // orders 3, 1, 2 come back as 1, 2, 3.
            return vocabularies.ToList().ConvertAll(rule => (MailRule)rule).Where(
                p => p.OwnerID == ObjectManager.Instance.CurrentUser.UserID)
                    .OrderBy(rule => rule.Order).ToList();
        }

        /// <summary>
        /// Включает или выключает правило с заданным идентификатором и сохраняет его
        /// </summary>
        public static void SetMailRuleIsEnabledFlag(Guid mailRuleObjectID, bool isEnabled)
        {
            // The Guid is converted to a CompoundKey and loaded in the default load mode.
            var mailRule = GetInstance(mailRuleObjectID.ConvertTo<CompoundKey>(), default(GroupAttributes));
            // If the flag already has this value, the setter does nothing.
            mailRule.IsEnabled = isEnabled;
            // SaveObject still runs, so an enabled rule with IsExecuteNewAndInbox set is also
            // applied again on the server.
            mailRule.SaveObject();
        }

        /// <summary>
        /// Вспомогательный метод, собирающий первоначальную информацию для правила:
        /// </summary>
        private void InitializeMailRule()
        {
            //Если в атрибутах лежит пустое название, то используем временное правило {n}, где n - номер
            string name = (string)Attributes["Name"];
            // Numbers go through the Attributes typed getters. The two flags are read as raw
            // dictionary values and converted to bool.
            _mailRuleData = new MailRuleData
            {
                ID = Attributes.GetLong("ID"),
                Name = String.IsNullOrEmpty(name) ? GetDefaultName() : name,
                FolderID = Attributes.GetLong("FOLDER"),
                OwnerID = Attributes.GetLong("OWNER"),
                Order = Attributes.GetInt("Order"),
                IsEnabled = ((IDictionary<string, object>)Attributes)["Enabled"].ConvertTo<bool>(),
                IsExecuteNewAndInbox = ((IDictionary<string, object>)Attributes)["IsExecuteNewAndInbox"].ConvertTo<bool>()
            };
        }

        /// <summary>
        /// Возвращает имена всех правил текущего пользователя, включая несохраненные
        /// </summary>
        /// <returns></returns>
        public static List<string> GetRuleNames()
        {
            // Includes unsaved new rules, so a generated name does not clash with a rule that has
            // not been stored yet.
            return GetAllRules()
                .Select(p => p.RuleName).ToList();
        }

        /// <summary>
        /// Формирует имя правила по умолчанию
        /// </summary>
        /// <returns></returns>
        private static string GetDefaultName()
        {
            int i = 1;
            // The format string comes from resources and is filled with the counter i.
            var formatString = TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup", "DefaultMailRuleFormat");

            // The name list is taken once, and each candidate is checked against it by
            // case-sensitive Contains.
            var names = GetRuleNames();
            while (i < int.MaxValue)
            {
                var newName = string.Format(formatString, i);
                // Returns the first unused number. For example, if the names for 1 and 2 already
                // exist, the name for 3 is returned.
                if (!names.Contains(newName)) return newName;
                i++;
            }
            // Reached only if every counter below int.MaxValue is taken. In that case an empty
            // name is returned.
            return string.Empty;
        }

        /// <summary>
        /// Создает новый объект Правило для ЭП с заполненным идентификатором Владельца и включеным режимом применения для входящих и исходящих
        /// </summary>
        public static MailRule Create()
        {
            // New rules can only be created through the modifiable MAILRULES list. Any other list
            // type raises a logged exception.
            var vocabularies = VocabulariesLists.Instance["MAILRULES"] as IModifiableList;
            if (vocabularies == null)
                throw new LoggedException(
                    "Метод MailRule.Clone, VocabulariesLists.Instance[Constants.MailRules] as IModifiableList == null", Log);

            // The result is null if the list does not produce a MailRule, and the caller then
            // receives null.
            var newRule = vocabularies.CreateNewObject() as MailRule;

            if (newRule != null)
            {
                // The setters apply to a New object, so its state stays New and the first
                // SaveObject creates it.
                newRule.OwnerID = (int)ObjectManager.Instance.CurrentUser.UserID;
                newRule.IsExecuteNewAndInbox = true;
                newRule.IsEnabled = true;
            }
            return newRule;
        }

        /// <summary>
        /// Возвращает копию правила
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // Loads the full server data first, so the copied conditions and fields reflect the
            // stored rule.
            Load();
            var i = 1;
            var formatString = TalbeViaResourceManager.Instance.GetString("BusinessObjectsGroup", "CopyMailRuleFormat");
            // The copy name is built from the original name and a counter.
            var ruleName = string.Format(formatString, RuleName, i);
            var names = GetRuleNames();
            // The counter is increased until the name is unused. For example, if the name for
            // counter 1 exists but the name for 2 does not, counter 2 is used. Comparison is exact
            // and case-sensitive.
            while (names.Any(p => p.Equals(ruleName)) && i < int.MaxValue)
            {
                ruleName = string.Format(formatString, RuleName, ++i);
            }

            // Create gives the copy the current user as owner and turns both flags on. The
            // assignments below then overwrite them with the source values.
            var copy = Create();

            copy.RuleName = ruleName;
            copy.FolderID = FolderID;
            copy.IsEnabled = IsEnabled;
            // A new list holding the same condition objects, so adding or removing conditions on
            // the copy leaves the source list intact.
            copy.Conditions = new List<MailRuleConditionInfo>(Conditions);
            copy.IsExecuteNewAndInbox = IsExecuteNewAndInbox;
            copy.OwnerID = OwnerID;
            // The Folder setter rejects null, so it is called only when a folder is set. It sets
            // FolderID again from the folder's ID.
            if (FolderID > 0) copy.Folder = Folder;

            return copy;
        }
        /// <summary>
        /// Возвращает следующий номер порядка для создаваемого правила
        /// </summary>
        public static int GetNextOrder()
        {
            var rules = GetList();
            // With no rules, the next order is 1. Otherwise it is the highest order plus one, so
            // orders 1, 4, 2 give 5.
            return rules.Count == 0 ? 1 : rules.Max(p => p.Order) + 1;
        }

        /// <summary>
        /// Все правила, а также модифицированные
        /// </summary>
        /// <returns></returns>
        public static List<MailRule> GetAllRules()
        {
            IObjectList vocabularies = VocabulariesLists.Instance["MAILRULES"];

            // Saved rules from the vocabulary, limited to the current user.
            var currentRules = vocabularies.ToList().ConvertAll(rule => (MailRule)rule)
                .Where(p => p.OwnerID == ObjectManager.Instance.CurrentUser.UserID).ToList();

            // New objects that the list supplier still holds for MAILRULES, which are not yet in
            // the vocabulary.
            var newRules = ((ObjectListSupplierEx)VocabulariesLists.Instance).GetNewObjects("MAILRULES");

            var newFilledMailRules = newRules.Select(r => (MailRule)r)
                .Where(p => p.OwnerID == ObjectManager.Instance.CurrentUser.UserID).ToList();

            // Union drops repeated items, so an object that appears in both lists is returned
            // once.
            return currentRules.Union(newFilledMailRules).ToList();
        }

        /// <summary>
        /// Возвращает признак существования хотя бы одной записи с указанным именем правила, 
        /// но с другим ID (т.е. для поддержки проверки на уникальность при переименовании)
        /// </summary>
        /// <param name="rule"></param>
        /// <returns></returns>
        public static bool IsMailRuleNameExists(MailRule rule)
        {
            // The rule itself is skipped by MailRuleID, and names are compared case-insensitively
            // through ToUpper. For example, "Inbox" clashes with another rule named "INBOX".
            return
                GetAllRules().Where(p => p.MailRuleID != rule.MailRuleID).Any(
                    p => p.RuleName.ToUpper().Equals(rule.RuleName.ToUpper()));
        }

        /// <summary>
        /// Возвращает имя папки исполнения
        /// </summary>
        /// <param name="folder">Папка исполнения</param>
        public static string GetFolderName(InstructionFolder folder)
        {
            try
            {
                // A null Name attribute gives an empty string, and so does any exception while
                // reading the folder.
                return folder.Attributes["Name"] == null ? string.Empty : folder.FolderName;
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Возвращает имя справочника
        /// </summary>
        public static string GetNameForVocabularyValue(string column, string value)
        {
            // An empty column or an empty value always gives an empty string, before any lookup.
            if (string.IsNullOrEmpty(column) || string.IsNullOrEmpty(value)) return string.Empty;

            switch (column)
            {
                case "CreatorID":
                case "InitiatorID":
                case "ReceiverID":
                case "ATTACHEDDOCUMENTCreatorID":
                    {
                        // Columns that hold user IDs are looked up in USERS. The stored value is
                        // compared with each ID as a string, and the first matching Name is
                        // returned, or an empty string if none matches.
                        var vocabulary = (IRuntimeObjectList)VocabulariesLists.Instance["USERS"];
                        var attrs = vocabulary.Where().Members("ID", "Name");
                        var result = attrs.Where(x => x.GetString("ID") == value)
                            .Select(x => x.GetString("Name")).FirstOrDefault();
                        return result ?? string.Empty;
                    }
                case "InstructionTypeID":
                    {
                        // Message-type values are looked up in INSTRUCTIONTYPES in the same way.
                        var vocabulary = (IRuntimeObjectList)VocabulariesLists.Instance["INSTRUCTIONTYPES"];
                        var attrs = vocabulary.Where().Members("ID", "Name");
                        var result = attrs.Where(x => x.GetString("ID") == value)
                            .Select(x => x.GetString("Name")).FirstOrDefault();
                        return result ?? string.Empty;
                    }
                case "CardID":
                    {
                        // Document-kind values are looked up in DOCUMENTTYPES.
                        var vocabulary = (IRuntimeObjectList)VocabulariesLists.Instance["DOCUMENTTYPES"];
                        var attrs = vocabulary.Where().Members("ID", "Name");
                        var result = attrs.Where(x => x.GetString("ID") == value)
                            .Select(x => x.GetString("Name")).FirstOrDefault();
                        return result ?? string.Empty;
                    }
                case "DocumentContainer":
                    {
                        // Journal values are looked up in JOURNALS.
                        var vocabulary = (IRuntimeObjectList)VocabulariesLists.Instance["JOURNALS"];
                        var attrs = vocabulary.Where().Members("ID", "Name");
                        var result = attrs.Where(x => x.GetString("ID") == value)
                            .Select(x => x.GetString("Name")).FirstOrDefault();
                        return result ?? string.Empty;
                    }
                case "CreatorDepartmentID":
                    {
                        // Department values are looked up in DEPARTMENTS.
                        var vocabulary = (IRuntimeObjectList)VocabulariesLists.Instance["DEPARTMENTS"];
                        var attrs = vocabulary.Where().Members("ID", "Name");
                        var result = attrs.Where(x => x.GetString("ID") == value)
                            .Select(x => x.GetString("Name")).FirstOrDefault();
                        return result ?? string.Empty;
                    }
                case "CreateDateTime":
                    // Keeps only the first 10 characters, the length of a dd.MM.yyyy date, so any
                    // time part after it is dropped. Shorter values are returned as they are.
                    return value.Length > 10 ? value.Substring(0, 10) : value;
                default:
                    // Columns without a vocabulary, such as DocumentRegistrationNumber, are shown
                    // as their raw value.
                    return value;
            }
        }

        /// <summary>
        /// Проверяет набор условий, определяющих данное правило, на правильность задания значений.
        /// </summary>
        /// <param name="conditions"></param>
        /// <returns></returns>
        public static MailRuleConditionCheckResult ValidateMailRuleConditions(List<MailRuleConditionInfo> conditions)
        {
            //помечаем справочники для перезагрузки, чтобы проверка выполнялась по актуальным данным
            VocabulariesLists.Instance["USERS"].NeedsReload = true;
            // Reload flags are set on every vocabulary the checks use, so IDs removed on the
            // server fail validation.
            VocabulariesLists.Instance["INSTRUCTIONTYPES"].NeedsReload = true;
            VocabulariesLists.Instance["DOCUMENTTYPES"].NeedsReload = true;
            VocabulariesLists.Instance["JOURNALS"].NeedsReload = true;
            VocabulariesLists.Instance["DEPARTMENTS"].NeedsReload = true;

            // Conditions are checked lazily in order and stop at the first failure, which is
            // returned. If nothing fails, or the list is empty, FirstOrDefault returns the enum
            // default, which is Valid.
            MailRuleConditionCheckResult result =
                conditions.Select(ValidateMailRuleCondition).FirstOrDefault(
                    res => res != MailRuleConditionCheckResult.Valid);

            return result;
        }

        /// <summary>
        /// Проверяет значения, передаваемые в условии
        /// </summary>
        /// <param name="condition"></param>
        /// <returns></returns>
        private static MailRuleConditionCheckResult ValidateMailRuleCondition(MailRuleConditionInfo condition)
        {
            var attrName = condition.ColumnName;
            // The column must be one of the MailRuleConditionTypes keys. Any other column gives
            // InvalidAttribute before any value is looked at.
            if (!(MailRuleConditionTypes.Keys.ToList()).Contains(attrName))
                return MailRuleConditionCheckResult.InvalidAttribute;

            // A condition needs at least one value. A null or empty array gives InvalidValue.
            if (condition.ValueData == null || condition.ValueData.Length == 0)
                return MailRuleConditionCheckResult.InvalidValue;

            // Values are cast with "as", so any value that is not a string becomes null and then
            // fails the empty check below.
            var conditionValues = condition.ValueData.Select(obj => obj as string);

            // Every value must pass. The first failing value decides the result.
            foreach (var value in conditionValues)
            {
                if (string.IsNullOrEmpty(value)) return MailRuleConditionCheckResult.InvalidValue;

                switch (attrName)
                {
                    case "CreatorID":
                    case "InitiatorID":
                    case "ReceiverID":
                    case "ATTACHEDDOCUMENTCreatorID":
                        var vocabulary = (IRuntimeObjectList)VocabulariesLists.Instance["USERS"];
                        var attrs = vocabulary.Where().Members("ID");
                        // The value must match some user ID as a string. Otherwise the result is
                        // Users. An empty USERS list rejects every value.
                        if (attrs.All(x => x.GetString("ID") != value)) return MailRuleConditionCheckResult.Users;
                        break;
                    case "InstructionTypeID":
                        vocabulary = (IRuntimeObjectList)VocabulariesLists.Instance["INSTRUCTIONTYPES"];
                        attrs = vocabulary.Where().Members("ID");
                        // The value must be an existing message-type ID. Otherwise the result is
                        // InstructionTypes.
                        if (attrs.All(x => x.GetString("ID") != value)) return MailRuleConditionCheckResult.InstructionTypes;
                        break;
                    case "CardID":
                        vocabulary = (IRuntimeObjectList)VocabulariesLists.Instance["DOCUMENTTYPES"];
                        attrs = vocabulary.Where().Members("ID");
                        // The value must be an existing document-kind ID. Otherwise the result is
                        // CardIDAttr.
                        if (attrs.All(x => x.GetString("ID") != value)) return MailRuleConditionCheckResult.CardIDAttr;
                        break;
                    case "DocumentContainer":
                        vocabulary = (IRuntimeObjectList)VocabulariesLists.Instance["JOURNALS"];
                        attrs = vocabulary.Where().Members("ID");
                        // The value must be an existing journal ID. Otherwise the result is
                        // Journals.
                        if (attrs.All(x => x.GetString("ID") != value)) return MailRuleConditionCheckResult.Journals;
                        break;
                    case "CreatorDepartmentID":
                        vocabulary = (IRuntimeObjectList)VocabulariesLists.Instance["DEPARTMENTS"];
                        attrs = vocabulary.Where().Members("ID");
                        // The value must be an existing department ID. Otherwise the result is
                        // Departments.
                        if (attrs.All(x => x.GetString("ID") != value)) return MailRuleConditionCheckResult.Departments;
                        break;
                    case "CreateDateTime":
                        try
                        {
                            // Only the exact dd.MM.yyyy pattern is accepted. A time part or a
                            // different separator makes ParseExact throw, and the catch turns that
                            // into InvalidDateFormat.
                            var dt = DateTime.ParseExact(value, "dd.MM.yyyy", CultureInfo.InvariantCulture);
                            // A value that parses to the earliest possible date, 01.01.0001, is
                            // also rejected.
                            if (dt == DateTime.MinValue)
                                return MailRuleConditionCheckResult.InvalidDateFormat;
                        }
                        catch
                        {
                            return MailRuleConditionCheckResult.InvalidDateFormat;
                        }
                        // DocumentRegistrationNumber has no case here, so any non-empty string
                        // passes for it.
                        break;
                }
            }

            // Reached only when every value passed its check.
            return MailRuleConditionCheckResult.Valid;
        }

        /// <summary>
        /// Перед удалением папки исполнения сбрасывает папку у всех правил, переносящих сообщения в неё,
        /// выключает эти правила и сохраняет их.
        /// </summary>
        public static void UpdateMailRulesOnDeletingFolder(InstructionFolder selectedFolder)
        {
            // Both saved and unsaved rules of the current user are checked, matched by their
            // folder ID.
            List<MailRule> mailRules = GetAllRules()
                              .Where(p => p.FolderID == selectedFolder.ID).ToList();

            if (mailRules.Count == 0) return;

            foreach (var mailRule in mailRules)
            {
                // Loads the server copy first. For an unsaved rule, Load only logs a warning and
                // its local values are kept.
                mailRule.Load();
                mailRule.FolderID = 0; //Папка не выбрана
                // The rule is disabled before the save, so SaveObject does not apply it on the
                // server afterwards.
                mailRule.IsEnabled = false; //Правило выключается
                // A loaded rule is now Changed and gets updated, while a rule that is still New is
                // created.
                mailRule.SaveObject();
            }
            // The MAILRULES vocabulary is marked for reload so lists show the cleared folders and
            // disabled rules.
            VocabulariesLists.Instance["MAILRULES"].NeedsReload = true;
        }

        #endregion

        /// <summary>
        /// Результат успешной или неуспешной проверки корректности правила
        /// </summary>
        public enum MailRuleConditionCheckResult
        {
            /// <summary>
            /// Valid must stay the first member, because ValidateMailRuleConditions relies on the
            /// enum default being Valid when no condition fails.
            /// </summary>
            Valid,
            /// <summary>
            /// The condition column is not a known condition type.
            /// </summary>
            InvalidAttribute,
            /// <summary>
            /// The value array is missing or empty, or it holds a missing, empty or non-string
            /// value.
            /// </summary>
            InvalidValue,
            InvalidDateFormat,
            /// <summary>
            /// The remaining members name the vocabulary in which a value was not found.
            /// </summary>
            Users,
            InstructionTypes,
            CardIDAttr,
            Journals,
            Departments
        }
    }
}
