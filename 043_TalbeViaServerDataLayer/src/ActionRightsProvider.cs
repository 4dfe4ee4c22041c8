/*
 * Decides whether a user may run an action on an entity, using in-memory caches built at
 * construction and a repository method called CheckActionRight. The constructor reads
 * ACTIONOPERTYPE into a map from object type to action name to cache item, and reads ACTION into a
 * map from action ID to name. Request-level calls first turn a request verb and target state into
 * an action name with GetActionName, which may read the object's current StateID. They then fall
 * through to the entity-based HasActionRights. Entity types and actions missing from the cache
 * count as allowed, so only cached pairs reach the database method.
 */
using System;
using System.Collections.Generic;
using System.Data;
using log4net;
using System.Reflection;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Repository;
using TalbeVia.Repository.Interfaces;
using TalbeVia.Server.DataLayer.Interfaces;
using TalbeVia.Server.Repository.Constraints;
using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;

namespace TalbeVia.Server.DataLayer
{
    public class ActionRightsProvider : IActionRightsProvider
    {
        /// <summary>
        /// The outer key is ObjectTypeName from ACTIONOPERTYPE and is matched against IEntity.Type.
        /// The inner key is ActionName. The null checks in the public methods rebuild this map when
        /// it is null.
        /// </summary>
        private Dictionary<string,Dictionary<string,ActionOperTypeCacheItem>> _rightsObjectTypes;
        /// <summary>
        /// Maps action IDs from the ACTION entity to their names. When an ID repeats, the first
        /// name read is kept.
        /// </summary>
        private Dictionary<int, string> _actions;

        private IDataManagerEx _dataManager;

        /// <summary>
        /// Both caches load here, so the data manager's current repository must already be usable.
        /// Later changes to ACTIONOPERTYPE or ACTION rows are not seen by this instance.
        /// </summary>
        public ActionRightsProvider(IDataManagerEx dataManager)
        {
            _dataManager = dataManager;
            InitializeRightObjectList();
            InitializeActionList();
        }

        private void InitializeRightObjectList()
        {
            _rightsObjectTypes = new Dictionary<string, Dictionary<string, ActionOperTypeCacheItem>>();
            IRepository rep = _dataManager.RepositoryManager.CurrentRepository;
            IEntity entity = rep.GetEntity("ACTIONOPERTYPE");
            IEntity entityOperTypeRight = rep.GetEntity("OPERTYPERIGHT");
            IReadQuery query = new ReadQuery(entity);
            query.AddAttribute("ObjectTypeID");
            query.AddAttribute("ObjectTypeName");
            query.AddAttribute("ActionID");
            query.AddAttribute("ActionName");
            query.AddAttribute("OperTypeID");
            query.AddAttribute("OperTypeName");
            query.AddAttribute("SaveToLog");
            // The load starts at the first row with Count -1, while the single-row lookups below
            // use Count 1.
            query.StartFrom = 0;
            query.Count = -1;
            SyncDataCollector sdc= SimpleDataLoader.GetData(_dataManager, query);
            foreach (DataRow row in sdc.DataTable.Rows)
            {
                ActionOperTypeCacheItem item = new ActionOperTypeCacheItem();
                item.ObjectTypeID = row["ObjectTypeID"].ConvertTo<long>();
                item.ActionID = row["ActionID"].ConvertTo<long>();
                item.ActionName = row["ActionName"].ToString();
                if (!row["ActionID"].IsNullValue())
                {
                    item.OperTypeName = row["OperTypeName"].ConvertTo<string>();
                }
                else
                {
                    item.OperTypeName = null;
                }
                // SaveToLog is read through its string form and then parsed to a boolean.
                item.SaveToLog = row["SaveToLog"].ToString().ParseBoolean();
                string objType = row["ObjectTypeName"].ConvertTo<string>();
                // Rows with the same ObjectTypeName share one inner map. For example, rows
                // ("DOC","EDIT") and ("DOC","DELETE") give one "DOC" entry holding both actions.
                if (!_rightsObjectTypes.ContainsKey(objType))
                {
                    _rightsObjectTypes.Add(row["ObjectTypeName"].ConvertTo<string>(), new Dictionary<string,ActionOperTypeCacheItem>(){{item.ActionName,item}});
                }
                else
                {
                    // Dictionary.Add throws ArgumentException when a second row has the same
                    // object type and action name, and that exception leaves the constructor.
                    _rightsObjectTypes[objType].Add(item.ActionName, item);
                }
            }
            
        }

        private void InitializeActionList()
        {
            _actions = new Dictionary<int, string>();
            IRepository rep = _dataManager.RepositoryManager.CurrentRepository;
            IEntity entity = rep.GetEntity("ACTION");
            IReadQuery query = new ReadQuery(entity);
            query.AddAttribute("ID");
            query.AddAttribute("Name");
            query.StartFrom = 0;
            query.Count = -1;
            SyncDataCollector sdc = SimpleDataLoader.GetData(_dataManager, query);
            foreach (DataRow row in sdc.DataTable.Rows)
            {
                // IDs are converted to int, and an ID seen before is skipped rather than
                // overwritten.
                int id = row["ID"].ConvertTo<int>();
                if (!_actions.ContainsKey(id))
                {
                    _actions.Add(id, row["Name"].ConvertTo<string>());
                }    
            }
            
        }

        /// <summary>
        /// Indexes both levels directly, so an uncached entity type or action name throws
        /// KeyNotFoundException.
        /// </summary>
        private long GetActionOperType(IEntity entity, string actionName)
        {
             return _rightsObjectTypes[entity.Type][actionName].ObjectTypeID;
        }

        /// <summary>
        /// Returns RightID and Enabled for at most one row whose OperTypeID equals the argument. An
        /// empty table means that no row matched.
        /// </summary>
        private DataTable GetRightByOperType(decimal operTypeID)
        {
            IRepository rep = _dataManager.RepositoryManager.CurrentRepository;
            IEntity entity = rep.GetEntity("OPERTYPERIGHT");
            IConstraint c = new AttributeConstraint(ConstraintOperations.Equal, entity.GetAttribute("OperTypeID"), operTypeID);
            IReadQuery query = new ReadQuery(entity);
            query.AddConstraint(c);
            query.AddAttribute("RightID");
            query.AddAttribute("Enabled");
            query.StartFrom = 0;
            query.Count = 1;
            SyncDataCollector sdc = SimpleDataLoader.GetData(_dataManager, query);
            return sdc.DataTable;
        }

        /// <summary>
        /// Same shape as GetRightByOperType, but it filters RIGHTLIST by its ID column.
        /// </summary>
        private DataTable GetRightByID(decimal rightID)
        {
            IRepository rep = _dataManager.RepositoryManager.CurrentRepository;
            IEntity entity = rep.GetEntity("RIGHTLIST");
            IConstraint c = new AttributeConstraint(ConstraintOperations.Equal, entity.GetAttribute("ID"), rightID);
            IReadQuery query = new ReadQuery(entity);
            query.AddConstraint(c);
            query.AddAttribute("RightID");
            query.AddAttribute("Enabled");
            query.StartFrom = 0;
            query.Count = 1;
            SyncDataCollector sdc = SimpleDataLoader.GetData(_dataManager, query);
            return sdc.DataTable;
        }

        /// <summary>
        /// Matches the right against the user's ID and role IDs through an In constraint. The
        /// result is true when at least one membership row exists.
        /// </summary>
        private bool HasMemberRight(IUserData userData, decimal rightID)
        {
            IRepository rep = _dataManager.RepositoryManager.CurrentRepository;
            IEntity entity = rep.GetEntity("MEMBERRIGHTS");
            IConstraint c = new AttributeConstraint(ConstraintOperations.Equal, entity.GetAttribute("RightID"), rightID);
            IConstraint m = new AttributeConstraint(ConstraintOperations.In, entity.GetAttribute("MemberID"), userData.UserIDWithRolesArray);
            IReadQuery query = new ReadQuery(entity);
            query.AddConstraint(c);
            query.AddConstraint(m);
            query.AddAttribute("RightID");
            query.StartFrom = 0;
            query.Count = 1;
            SyncDataCollector sdc = SimpleDataLoader.GetData(_dataManager, query);
            
            return sdc.DataTable.Rows.Count > 0;
        }
        
        /// <summary>
        /// Only UPDATE depends on state. For example, UPDATE with stateID 3 gives FIX without a
        /// database read. UPDATE with stateID 1 reads the current state: 3 gives UNFIX and 5 gives
        /// OPEN. A stateID of 0 or less gives EDIT. An unknown verb gives an empty string, which
        /// callers treat as allowed or as null.
        /// </summary>
        protected string GetActionName(IEntity entity, string requestAction, long objectID, long stateID)
        {
            if (requestAction == "UPDATE")
            {
                if (stateID > 0)
                {
                    // The long stateID is promoted to decimal for these comparisons against
                    // decimal literals.
                    if (stateID == 3m)
                    {
                        return "FIX";
                    }
                    else if (stateID == 1m && GetCurrentState(entity, objectID) == 3m)
                    {
                        return "UNFIX";
                    }

                    if (stateID == 5m)
                    {
                        return "CLOSE";
                    }
                    else if (stateID == 1m && GetCurrentState(entity, objectID) == 5m)
                    {
                        return "OPEN";
                    }
                }
                return "EDIT";
            }
            if (requestAction == "CREATE")
            {
                return "CREATE";
            }
            if (requestAction == "DELETE")
            {
                return "DELETE";
            }
            if (requestAction == "NEWVERSION")
            {
                return "EDIT";
            }
            
            return string.Empty;
        }

        /// <summary>
        /// Reads StateID for the row with this ID. When no row exists it returns -1, which matches
        /// neither 3 nor 5, so GetActionName falls back to EDIT.
        /// </summary>
        private long GetCurrentState(IEntity entity, long objectID)
        {
            IReadQuery query = new ReadQuery(entity, new AttributeConstraint(ConstraintOperations.Equal, entity.GetAttribute("ID"), objectID, false, true));
            query.AddAttribute("StateID");
            query.StartFrom = 0;
            query.Count = 1;
            SyncDataCollector sdc = SimpleDataLoader.GetData(_dataManager, query);
            if (sdc.DataTable.Rows.Count > 0)
            {
                return sdc.DataTable.Rows[0]["StateID"].ConvertTo<int>();
            }
            return -1;
        }


        /// <summary>
        /// A null or empty name returns false, so no check is needed. A name is resolved to its
        /// entity, and the entity's Type is looked up in the cache.
        /// </summary>
        public bool IsNeedToCheck(string entityName)
        {
            if (string.IsNullOrEmpty(entityName))
            {
                return false;
            }
            IRepository rep = _dataManager.RepositoryManager.CurrentRepository;
            IEntity entity = rep.GetEntity(entityName);
            if (_rightsObjectTypes == null)
            {
                InitializeRightObjectList();
            }
            return _rightsObjectTypes.ContainsKey(entity.Type);
        }

        public bool IsNeedToCheck(IEntity entity)
        {
            if (_rightsObjectTypes == null)
            {
                InitializeRightObjectList();
            }
            return _rightsObjectTypes.ContainsKey(entity.Type);
        }

        /// <summary>
        /// A null entity, an uncached entity type or an uncached action returns true before any
        /// database call is made.
        /// </summary>
        public bool HasActionRights(IEntity entity, string actionName, IUserData userData)
        {
            if (entity == null)
            {
                return true;
            }
            if (!IsNeedToCheck(entity))
            {
                return true;
            }
            // The stored value is ObjectTypeID, and it is passed to the stored method under that
            // name. An action that is not cached for this object type needs no check and is
            // allowed.
            ActionOperTypeCacheItem cachedItem;
            if (!_rightsObjectTypes[entity.Type].TryGetValue(actionName, out cachedItem))
            {
                return true;
            }
            long operTypeID = cachedItem.ObjectTypeID;
       
            IRepository rep = _dataManager.RepositoryManager.CurrentRepository;
            IEntity actionOperType = rep.GetEntity("ACTIONOPERTYPE");
 
            if (!IsNeedToCheck(entity))
            {
                return true;
            }
            // These keys are the parameter names that CheckActionRight is called with. SessionID
            // lets the method find the caller.
            IDictionary<string, object> pars = new Dictionary<string, object>();
            pars.Add("ObjectTypeID", operTypeID);
            pars.Add("ActionName", actionName);
            pars.Add("SessionID", userData.SessionID);
            CallQuery query = new CallQuery(actionOperType.GetMethod("CheckActionRight"), pars);
            // The call runs with userData, so it executes in the caller's context rather than a
            // shared one.
            CallResult result = SimpleDataLoader.CallMethod(_dataManager, query, userData);
            // Only a return value of zero grants the right. Any other number denies it.
            return result.ReturnValue.ConvertTo<long>() == 0;
        }

        /// <summary>
        /// An unknown ID returns an empty string rather than throwing.
        /// </summary>
        public string GetActionByID(int id)
        {
            if (_actions.ContainsKey(id))
            {
                return _actions[id];
            }
            return String.Empty;
        }
        /// <summary>
        /// A null or empty entity name returns true. Otherwise the name is resolved through the
        /// current repository before the entity overload runs.
        /// </summary>
        public bool HasActionRights(string entityName, string actionName, IUserData userData)
        {
            if (string.IsNullOrEmpty(entityName))
            {
                return true;
            }
            IRepository rep = _dataManager.RepositoryManager.CurrentRepository;
            IEntity entity = rep.GetEntity(entityName);
            
            return HasActionRights(entity, actionName, userData);
        }

        public bool HasActionRights(IEntity entity, long objectID, string requestAction, long stateID, IUserData userData)
        {
            if (entity == null)
            {
                return true;
            }
            // The request verb and state become an action name here. An empty name means the verb
            // is not one that is checked.
            string  actionName = GetActionName(entity, requestAction, objectID, stateID);
            if (string.IsNullOrEmpty(actionName))
            {
                return true;
            }
            if (actionName == "VIEWNODE")
            {
                return true;
            }
            
            return HasActionRights(entity, actionName, userData);
        }

        /// <summary>
        /// Returns null when the entity is null or the verb gives no action name. Otherwise it
        /// defers to the name-based overload.
        /// </summary>
        public ActionOperTypeCacheItem GetActionOperTypeItem(IEntity entity, long objectID, string requestAction, long stateID)
        {
            if (entity == null)
            {
                return null;
            }
            string actionName = GetActionName(entity, requestAction, objectID, stateID);
            if (string.IsNullOrEmpty(actionName))
            {
                return null;
            }
            return GetActionOperTypeItem(entity, actionName);
        }

        /// <summary>
        /// The entity must not be null, because its Type is read without a check. The map is
        /// rebuilt first if it is null.
        /// </summary>
        public ActionOperTypeCacheItem GetActionOperTypeItem(IEntity entity, string actionName)
        {
            if (_rightsObjectTypes == null)
            {
                InitializeRightObjectList();
            }
            if (!_rightsObjectTypes.ContainsKey(entity.Type))
            { //отсутствует в списке
                return null;
            }
            // A missing action returns null here. HasActionRights allows the same case.
            if (!_rightsObjectTypes[entity.Type].ContainsKey(actionName))
            {   //отсутствует операция
                return null;
            }
            return _rightsObjectTypes[entity.Type][actionName];
        }

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
    }
}
