/*
 * Resolves operation types and operation states to their names, log modes and IDs by reading the
 * OPERTYPE and OPERSTATETYPE entities through the data manager's cache. Init registers three
 * loaders with the cache, one per value type and key type pair, after which each public getter
 * asks the cache and the cache calls the matching loader on a miss. Each loader reads the first
 * matching row only and hands back a null value when nothing matches, and every getter turns that
 * null into a fallback result instead of throwing. Init must run before any getter, since the
 * loaders and getters use the stored data manager.
 */
using System.Collections.Generic;
using System.Data;
using System.Reflection;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using log4net;
using TalbeVia.Server.Repository;
using TalbeVia.Repository;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.Server.Repository.Constraints;
using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;
using TalbeVia.Server.Repository.Interfaces;

namespace TalbeVia.Server.DataLayer
{
    public sealed class OperationTypeList : IOperationTypeList, IInitializableDataService
    {
        private class OperTypeInfo
        {
            public string Name { get; set; }
            public int LogMode { get; set; }
            public long OperTypeID { get; set; }
        }

        /// <summary>
        /// Adds no members; the separate type lets the cache keep a second OPERTYPE registration
        /// keyed by numeric ID next to the one keyed by name, which uses OperTypeInfo.
        /// </summary>
        private sealed class OperTypeInfo2 : OperTypeInfo
        {
        }

        private class OperStateInfo
        {
            public string Name { get; set; }
        }

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private IDataManagerEx _dataManager;

        /// <summary>
        /// Stores the data manager and registers the loaders; the string keyed and long keyed
        /// OPERTYPE loaders resolve the same rows from opposite directions, by name or by ID.
        /// </summary>
        public void Init(IDataManagerEx dataManager)
        {
            _dataManager = dataManager;
            _dataManager.Cache.RegisterCacheService<OperTypeInfo, string>(LoadOperType, true, "OPERTYPE");
            _dataManager.Cache.RegisterCacheService<OperTypeInfo2, long>(LoadOperType, true, "OPERTYPE");
            _dataManager.Cache.RegisterCacheService<OperStateInfo, int>(LoadOperState, true, "OPERSTATETYPE");
        }

        private KeyValuePair<OperStateInfo, bool> LoadOperState(int id)
        {
            const string entityName = "OPERSTATETYPE";
            IServerEntity entity = _dataManager.RepositoryManager.CurrentRepository.GetEntity(entityName);
            IAttribute attr = entity.GetAttribute("ID");
            ReadQuery query = new ReadQuery(entity, AttributeConstraint.Equal(attr, id));
            query.AddAttribute(entity.SingleModelKey);
            query.AddAttribute(entity.SingleDatabaseKey);
            query.AddAttribute("Name");
            DataTable table = SimpleDataLoader.GetData(_dataManager, query).DataTable;
            // An empty result is still returned as a pair with a null value, so
            // GetOperationStateText falls back to the enum name.
            if (table == null || table.Rows.Count == 0)
            {
                return new KeyValuePair<OperStateInfo, bool>(null, true);
            }

            DataRow row = table.Rows[0];
            var info = new OperStateInfo
            {
                Name = row.AsString("Name")
            };

            return new KeyValuePair<OperStateInfo, bool>(info, true);
        }

        private KeyValuePair<OperTypeInfo, bool> LoadOperType(string operTypeName)
        {
            const string entityName = "OPERTYPE";
            IServerEntity entity = _dataManager.RepositoryManager.CurrentRepository.GetEntity(entityName);
            IAttribute attr = entity.GetAttribute("Name");
            ReadQuery query = new ReadQuery(entity, AttributeConstraint.Equal(attr, operTypeName));
            query.AddAttribute(entity.SingleModelKey);
            query.AddAttribute(entity.SingleDatabaseKey);
            query.AddAttribute("LogMode");
            DataTable table = SimpleDataLoader.GetData(_dataManager, query).DataTable;
            if (table == null || table.Rows.Count == 0)
            {
                return new KeyValuePair<OperTypeInfo, bool>(null, true);
            }

            DataRow row = table.Rows[0];
            // Only LogMode and the ID column are read here, so Name stays null on info loaded by
            // name; GetOperTypeName uses the ID keyed loader, which does read it.
            var info = new OperTypeInfo { LogMode = row.AsInt("LogMode"), OperTypeID = row.AsLong("ID") };

            return new KeyValuePair<OperTypeInfo, bool>(info, true);
        }

        /// <summary>
        /// Reads Name and LogMode together with the keys, so a single lookup by ID fills every
        /// field of OperTypeInfo2.
        /// </summary>
        private KeyValuePair<OperTypeInfo2, bool> LoadOperType(long operTypeID)
        {
            const string entityName = "OPERTYPE";
            IServerEntity entity = _dataManager.RepositoryManager.CurrentRepository.GetEntity(entityName);
            IAttribute attr = entity.GetAttribute("ID");
            ReadQuery query = new ReadQuery(entity, AttributeConstraint.Equal(attr, operTypeID));
            query.AddAttribute(entity.SingleModelKey);
            query.AddAttribute(entity.SingleDatabaseKey);
            query.AddAttribute("Name");
            query.AddAttribute("LogMode");
            DataTable table = SimpleDataLoader.GetData(_dataManager, query).DataTable;
            if (table == null || table.Rows.Count == 0)
            {
                return new KeyValuePair<OperTypeInfo2, bool>(null, true);
            }

            DataRow row = table.Rows[0];
            var info = new OperTypeInfo2
            {
                Name = row.AsString("Name"),
                LogMode = row.AsInt("LogMode"), 
                OperTypeID = row.AsLong("ID")
            };

            return new KeyValuePair<OperTypeInfo2, bool>(info, true);
        }

        public int GetLogMode(string operTypeName)
        {
            OperTypeInfo operTypeInfo;
            _dataManager.Cache.GetItem(operTypeName, out operTypeInfo);

            // An unknown operation type name yields log mode 0.
            if (operTypeInfo == null)
            {
                return 0;
            }
            
            return (operTypeInfo).LogMode;
        }

        public string GetOperationStateText(OperationStateTypes operStateType)
        {
            OperStateInfo operStateInfo;
            // The enum is cast to int to match the int key type that Init registered for
            // OperStateInfo.
            _dataManager.Cache.GetItem((int)operStateType, out operStateInfo);
            if (operStateInfo == null)
            {
                return operStateType.ToString();
            }
            return operStateInfo.Name;
        }

        public long GetOperTypeID(string operTypeName)
        {
            OperTypeInfo operTypeInfo;
            _dataManager.Cache.GetItem(operTypeName, out operTypeInfo);

            if (operTypeInfo == null)
            {
                // 0 also stands for a name with no matching row.
                return 0;
            }

            return operTypeInfo.OperTypeID;
        }

        public string GetOperTypeName(long operTypeID)
        {
            OperTypeInfo2 operTypeInfo;
            _dataManager.Cache.GetItem(operTypeID, out operTypeInfo);

            if (operTypeInfo == null)
            {
                // Unlike GetOperationStateText, an unknown ID gives null rather than a fallback
                // text.
                return null;
            }

            return operTypeInfo.Name;
        }
    }
}
