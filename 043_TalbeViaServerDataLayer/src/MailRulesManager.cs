/*
 * Loads, caches and evaluates per-user mail routing rules stored in the MAILRULE repository
 * entity. Init must run first: it stores the data manager and registers LoadMailRule as the cache
 * loader for rules, and every instance method depends on both. GetMailRules queries the IDs of a
 * user's enabled rules and resolves each ID through the cache, where LoadMailRule reads the rule's
 * full row and ParseData turns it, including its XML condition text, into a MailRuleData. The
 * static GetTargetFolder overloads then test a message's DataRow against rules in ascending Order
 * and return the folder of the first rule whose conditions all match. SerializeConditions and
 * DeserializeConditions convert conditions to and from that XML text.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.Server.Repository.Interfaces;

using TalbeVia.Repository;

using log4net;
using System.Reflection;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Exceptions;
using TalbeVia.DataProvider.Interface;
using TalbeVia.Server.Repository.Constraints;
using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;
using GroupConstraint = TalbeVia.Server.Repository.Constraints.GroupConstraint;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Server.DataLayer.Interfaces;
using System.Runtime.Serialization;
using System.Text;

namespace TalbeVia.Server.DataLayer 
{
    public class MailRulesManager : IMailRulesManager, IDisposable, IInitializableDataService
    {
        /// <summary>
        /// One logger shared by the static and instance members; it is also passed into the
        /// exceptions thrown here.
        /// </summary>
        private readonly static ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        
        /// <summary>
        /// Set only by Init; instance methods dereference it, so calling them before Init throws
        /// NullReferenceException.
        /// </summary>
        private IDataManagerEx _dataManager;

        #region IInitializableDataService Members

        public void Init(IDataManagerEx dataManager)
        {
            _dataManager = dataManager;
            // Registers LoadMailRule for MailRuleData entries keyed by rule ID under the name
            // "MAILRULE"; the meaning of the false flag is defined by the cache.
            _dataManager.Cache.RegisterCacheService<MailRuleData, long>(LoadMailRule, false, "MAILRULE");
        }

        #endregion

        /// <summary>
        /// Drops a cached rule so that a later lookup has to fetch it again; an ID that is not
        /// cached is ignored.
        /// </summary>
        public void RemoveMailRuleFromCache(long mailRuleID) {
            MailRuleData data;
            if (!_dataManager.Cache.FindCachedItem(mailRuleID, out data)) return;
            _dataManager.Cache.RemoveItem<MailRuleData, long>(mailRuleID);
        }

        #region get disign

        /// <summary>
        /// Returns the rules owned by userID whose Enabled column equals "+", ordered by their
        /// Order value.
        /// </summary>
        public IEnumerable<MailRuleData> GetMailRules(long userID)
        {
            var repository = _dataManager.RepositoryManager.CurrentRepository;
            var tableEntity = repository.GetEntity("MAILRULE");
            
            var ownerAttribute = tableEntity.GetAttribute("Owner");
            var enabledAttribye = tableEntity.GetAttribute("Enabled");

            var constraint = new GroupConstraint(ConstraintGroups.And, 
                new AttributeConstraint(ConstraintOperations.Equal, ownerAttribute, userID),
                new AttributeConstraint(ConstraintOperations.Equal, enabledAttribye, "+")
                );
            var query = new ReadQuery(tableEntity, constraint);
            // Only the key attribute is requested, so the first column of each row is the rule ID
            // that row[0] reads below.
            var objectIDAttribute = tableEntity.SingleModelKey;
            query.AddAttribute(objectIDAttribute, SortModes.Ascending);

            log.DebugFormat("Запрос для entity: {0}", tableEntity.Name);
            DataTable table;
            try
            {
                table = SimpleDataLoader.GetData(_dataManager, query).DataTable;
                log.DebugFormat("Получено записей: {0}", table.Rows.Count);
            }
            catch (Exception e)
            {
                // Any loading failure is rethrown as RepositoryException with the original
                // exception as its inner exception.
                throw new RepositoryException("Не построена таблица для поддержки правил", e, log);
            }
            // Rule contents come from the cache by ID, not from this query's rows.
            var result = table.Rows.Cast<DataRow>()
                .Select(row => FindMailRule(row[0].ConvertToLong()))
                .ToList();
            // The query sorts by key and this re-sorts by Order: IDs 5 and 7 with Orders 2 and 1
            // come back as 7, 5. List.Sort is not stable, so rules with equal Order can come back
            // in any order.
            result.Sort((a, b) => a.Order.CompareTo(b.Order));
            return result;
        }

        /// <summary>
        /// Copies the rules before sorting, so the caller's sequence is left unchanged. Returns the
        /// folder of the first rule in ascending Order that matches, or -1 when none matches or the
        /// sequence is empty.
        /// </summary>
        public static long GetTargetFolder(DataRow instruction, IEnumerable<MailRuleData> rules) {
            var list = rules.ToList();
            list.Sort((a, b) => a.Order.CompareTo(b.Order));
            foreach (var rule in list) {
                long folderID = GetTargetFolder(instruction, rule);
                if (folderID >= 0) return folderID;
            }
            return -1;
        }

        /// <summary>
        /// Conditions are ANDed: returns rule.FolderID only if every condition passes, and -1 at
        /// the first one that fails. A rule with no conditions always yields its folder.
        /// </summary>
        public static long GetTargetFolder(DataRow instruction, MailRuleData rule) {
            long result = rule.FolderID;
            foreach (var expression in rule.Conditions) {
                // The Columns indexer returns null for an unknown name; the Contains check below
                // ends that case before column is used.
                var column = instruction.Table.Columns[expression.ColumnName];
                // A missing column or a DBNull cell satisfies only Blank; any other operation
                // fails the whole rule.
                if (!instruction.Table.Columns.Contains(expression.ColumnName) || instruction[expression.ColumnName] == DBNull.Value) {
                    if (expression.Operation == RelativeOperation.Blank) continue;
                    return -1;
                }
                // From here the cell holds a value, so NotBlank passes at once and Blank ends with
                // -1.
                if (expression.Operation == RelativeOperation.NotBlank) continue;
                if (expression.Operation == RelativeOperation.Blank) {
                    if (instruction[expression.ColumnName] == DBNull.Value) continue;
                    return -1;
                }
                // The condition's values are alternatives: it passes as soon as any one of
                // ValueData matches, and an empty ValueData fails it.
                bool found = false;
                for (int i = 0; i < expression.ValueData.Length && !found; i++) { 
                    // Each value is converted to the column's type. If the result is not
                    // IComparable, the remaining values are skipped and the condition fails unless
                    // an earlier value already matched.
                    var obj = expression.ValueData[i].ConvertTo(column.DataType) as IComparable;
                    if (obj == null) break;
                    // The condition value is the left operand of CompareTo, so Greater matches
                    // when the cell is smaller: value 10 and cell 5 give 10.CompareTo(5) > 0,
                    // which matches.
                    switch (expression.Operation) {
                        case RelativeOperation.Equal:
                            if (obj.CompareTo(instruction[expression.ColumnName]) == 0) found = true;
                            break;
                        case RelativeOperation.Greater:
                            if (obj.CompareTo(instruction[expression.ColumnName]) > 0) found = true;
                            break;
                        case RelativeOperation.Less:
                            if (obj.CompareTo(instruction[expression.ColumnName]) < 0) found = true;
                            break;
                        case RelativeOperation.GreaterOrEqual:
                            if (obj.CompareTo(instruction[expression.ColumnName]) >= 0) found = true;
                            break;
                        case RelativeOperation.LessOrEqual:
                            if (obj.CompareTo(instruction[expression.ColumnName]) <= 0) found = true;
                            break;
                        case RelativeOperation.NotEqual:
                            if (obj.CompareTo(instruction[expression.ColumnName]) != 0) found = true;
                            break;
                        default:
                            // Text operations apply only to string columns; for any other type,
                            // continue moves on to the next value, so the condition can never
                            // match.
                            if (column.DataType != typeof(string)) continue;
                            var valueData = obj.ToString();
                            switch (expression.Operation) {
                                // These text tests are case-sensitive: BeginsWith with value "abc"
                                // matches "abcd" but not "ABCD".
                                case RelativeOperation.Contains:
                                    if (((string)instruction[expression.ColumnName]).Contains(valueData)) found = true;
                                    break;
                                case RelativeOperation.BeginsWith:
                                    if (((string)instruction[expression.ColumnName]).StartsWith(valueData)) found = true;
                                    break;
                                case RelativeOperation.EndsWith:
                                    if (((string)instruction[expression.ColumnName]).EndsWith(valueData)) found = true;
                                    break;
                                case RelativeOperation.NotContains:
                                    if (!((string)instruction[expression.ColumnName]).Contains(valueData)) found = true;
                                    break;
                                case RelativeOperation.NotBeginsWith:
                                    if (!((string)instruction[expression.ColumnName]).StartsWith(valueData)) found = true;
                                    break;
                                case RelativeOperation.NotEndsWith:
                                    if (!((string)instruction[expression.ColumnName]).EndsWith(valueData)) found = true;
                                    break;
                            }
                            break;
                    }
                }
                if (!found) return -1;
            }
            return result;
        }

        /// <summary>
        /// Returns the cached rule, or null with a debug log entry when the cache yields none;
        /// callers must handle null.
        /// </summary>
        public MailRuleData FindMailRule(long mailRuleId)
        {
            MailRuleData data;
            _dataManager.Cache.GetItem(mailRuleId, out data);
            if (data == null) {
                log.DebugFormat("Правило с идентификатором {0} не найдено", mailRuleId);
            }
            return data;
        }
        
        /// <summary>
        /// Builds the rule and stores it with SetItem itself. A missing or unparsable rule is
        /// returned as a null value, and the flag is true on both paths.
        /// </summary>
        private KeyValuePair<MailRuleData, bool> LoadMailRule(long mailRuleID) 
        {
            MailRuleData data = BuildMailRule(mailRuleID);
            if (data == null) return new KeyValuePair<MailRuleData, bool>(null, true);
            _dataManager.Cache.SetItem(mailRuleID, false, data);
            return new KeyValuePair<MailRuleData, bool>(data, true);
        }

        /// <summary>
        /// Reads the row whose key equals mailRuleID with all of its attributes. Returns null when
        /// there is no such row or when ParseData rejects it.
        /// </summary>
        private MailRuleData BuildMailRule(long mailRuleID) 
        {
            var repository = _dataManager.RepositoryManager.CurrentRepository;
            var tableEntity = repository.GetEntity("MAILRULE");
            var singleModelAttribute = tableEntity.SingleModelKey;
            var constraint = new AttributeConstraint(ConstraintOperations.Equal, singleModelAttribute, mailRuleID);
            var table = BuildTable(tableEntity, constraint);
            var rows = table.Rows;
            if (table.Rows.Count == 0) return null;
            return ParseData(rows[0]);
        }

        /// <summary>
        /// Requests every server attribute, each sorted ascending, so ParseData can read any column
        /// by name. Load failures become RepositoryException, as in GetMailRules.
        /// </summary>
        private DataTable BuildTable(IServerEntity entity, IConstraint constraint)
        {
            log.Debug("Метод BuildTable");
            var query = new ReadQuery(entity, constraint);
            foreach (var attribute in entity.AllServerAttributes)
            {
                query.AddAttribute(attribute, SortModes.Ascending);
            }
            log.DebugFormat("Запрос для entity: {0}", entity.Name);
            DataTable table;
            try
            {
                table = SimpleDataLoader.GetData(_dataManager, query).DataTable;
                log.DebugFormat("Получено записей: {0}", table.Rows.Count);
            }
            catch (Exception e)
            {
                throw new RepositoryException("Не построена таблица для поддержки правил", e, log);
            }
            return table;
        }

        /// <summary>
        /// Converts a full MAILRULE row into a MailRuleData. It returns null instead of throwing
        /// when required data is absent or a conversion fails.
        /// </summary>
        public static MailRuleData ParseData(DataRow ruleRow)
        {
            MailRuleData mailRuleData = new MailRuleData();

            // ID and Name must be present before anything is read; either one being DBNull rejects
            // the row.
            if (ruleRow["ID"] == DBNull.Value || ruleRow["Name"] == DBNull.Value)
            {
                log.Error("Невозможно произвести парсинг данных правила: полученных данных недостаточно. Не удалось определить объектный или базаданческий идентификатор, либо обнаружено пустое наименование правила!");
                return null;
            }

            try
            {
                mailRuleData.ID = ruleRow.AsLong("ID");
                mailRuleData.Name = ruleRow.AsString("Name");
                mailRuleData.OwnerID = ruleRow.AsLong("Owner");
                mailRuleData.FolderID = ruleRow.AsLong("Folder");
                mailRuleData.IsEnabled = ruleRow["Enabled"].ConvertTo<bool>();
                mailRuleData.Order = ruleRow.AsInt("Order");
                mailRuleData.IsExecuteNewAndInbox = ruleRow["IsExecuteNewAndInbox"].ConvertTo<bool>();

                // ConditionText is required as well; a rule without it is rejected instead of
                // being given an empty condition list.
                if (ruleRow["ConditionText"] != DBNull.Value)
                {
                    string conditionText = ruleRow.AsString("ConditionText");
                    mailRuleData.Conditions = DeserializeConditions(conditionText);
                }
                else
                {
                    log.Error("Невозможно произвести парсинг данных правила: не удаётся определить текст условия правила. Проверьте заполнение поля ConditionText в таблице базы данных LD30MAILRULE!");
                    return null;
                }

                return mailRuleData;
            }
            catch (Exception e)
            {
                // This catch also receives the SerializerException from DeserializeConditions, so
                // malformed condition XML yields a logged null rule.
                log.Error("Возникли ошибки при парсинге параметров: ", e);
                return null;
            }
        }

        /// <summary>
        /// The inverse of SerializeConditions: the text is encoded as UTF-8 and read back by
        /// DataContractSerializer as a MailRuleConditionInfo array. Any failure is rethrown as
        /// SerializerException carrying the original message.
        /// </summary>
        public static MailRuleConditionInfo[] DeserializeConditions(string xml)
        {
            try
            {
                var serializer = new DataContractSerializer(typeof(MailRuleConditionInfo[]));
                var bytes = Encoding.UTF8.GetBytes(xml);
                using (var stream = new MemoryStream(bytes))
                {
                    return (MailRuleConditionInfo[])serializer.ReadObject(stream);
                }
            }
            catch (Exception e)
            {
                throw new SerializerException(log, e, "Ошибка при десериализации объекта: {0}", e.Message);
            }
        }

        /// <summary>
        /// The conditions are materialized into an array because the serializer is built for the
        /// array type. The XML written to memory is decoded as UTF-8, and DeserializeConditions
        /// reads that text back.
        /// </summary>
        public static string SerializeConditions(IEnumerable<MailRuleConditionInfo> conditions)
        {
            try
            {
                var serializer = new DataContractSerializer(typeof(MailRuleConditionInfo[]));
                using (var stream = new MemoryStream())
                {
                    serializer.WriteObject(stream, conditions.ToArray());
                    return Encoding.UTF8.GetString(stream.ToArray());
                }
            }
            catch (Exception e)
            {
                throw new SerializerException(log, e, "Ошибка при сериализации объекта: {0}", e.Message);
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Nothing is released here; the data manager is not disposed.
        /// </summary>
        public void Dispose()
        {
        }

        #endregion
    }

}
