/*
 * Periodically gathers the IDs of changed objects with the latest change time for each. Start
 * reads the period and runs Execute on a timer; each Execute takes its window from the stored last
 * run, merges times from the change log, object edit times, modifying operations and, through
 * child lists, the owning objects, writes them through the data manager when any were found, then
 * adds deleted objects and informs the change tracking service. The end of each run is cached in
 * _lastRun and stored in the LD30SCHEDULE row keyed by ServiceName, so the next run continues from
 * it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonTypes.Exceptions;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Server.DataLayer;
using TalbeVia.Server.Repository.Interfaces;
using TalbeVia.Server.DataLayer.Interfaces.ChangeTracking;
using TalbeVia.Repository;
using TalbeVia.Server.Repository.Constraints;
using log4net;
using ConstraintGroups = TalbeVia.Repository.ConstraintGroups;
using ConstraintOperations = TalbeVia.Repository.ConstraintOperations;
using GroupConstraint = TalbeVia.Server.Repository.Constraints.GroupConstraint;
using AttributeConstraint = TalbeVia.Server.Repository.Constraints.AttributeConstraint;

namespace TalbeVia.Server.Processing.Tasks
{
    public sealed class UpdateObjectChangeTask
    {
        static private readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Timer period used when UpdateObjectChangePeriod is not set; Start raises any positive
        /// setting below MinimalPeriod to it.
        /// </summary>
        static private readonly TimeSpan DefaultPeriod = TimeSpan.FromSeconds(15);
        static private readonly TimeSpan MinimalPeriod = TimeSpan.FromSeconds(10);
        /// <summary>
        /// Default for _overlap, the amount subtracted from the previous run time so each window
        /// starts a little before the last one ended.
        /// </summary>
        static private readonly TimeSpan DefaultOverlap = TimeSpan.FromSeconds(10);
        /// <summary>
        /// Key of the LD30SCHEDULE row holding this task's last run time; GetLastRun and SaveRun
        /// both look the row up by it.
        /// </summary>
        const string ServiceName = "UpdateObjectChangeTime";
        private readonly TimeSpan _overlap = AppSettingsHelper.GetAppSettingsTimeSpan("UpdateObjectChangeOverlap", DefaultOverlap);
        /// <summary>
        /// Entity.Child names read once in the constructor from UpdateObjectExcludedChildren;
        /// AddByChildren skips these lists.
        /// </summary>
        private readonly HashSet<string> _excludedLists;
        private readonly IDataManagerEx _dataManager;
        private IChangeTrackingService _trackingService;
        /// <summary>
        /// In-memory copy of the last run end; null until SaveRun first sets it, so only the first
        /// Execute of an instance reads LD30SCHEDULE.
        /// </summary>
        private DateTime? _lastRun;
        private IDataManagerEx DataManager { get { return _dataManager; } }

        /// <summary>
        /// Returns null and starts nothing when the period setting is zero or negative; otherwise
        /// returns the periodic task from TimerUtils. Example: a setting of 5 seconds becomes 10, a
        /// setting of 30 stays 30.
        /// </summary>
        public static IPeriodicTimerTask Start(IObjectContainer container)
        {
            var period = AppSettingsHelper.GetAppSettingsTimeSpan("UpdateObjectChangePeriod", DefaultPeriod);
            if (period <= TimeSpan.Zero)
                return null;
            if (period < MinimalPeriod)
                period = MinimalPeriod;
            log.InfoFormat("Период задания: {0}", period);
            var obj = new UpdateObjectChangeTask(container);
            var task = TimerUtils.StartPeriodicTask(period, obj.Execute);
            return task;
        }

        public UpdateObjectChangeTask(IObjectContainer container)
            : this(container.DataManager, container.ChangeTrackingService)
        {
        }

        public UpdateObjectChangeTask(IDataManagerEx dataManager, IChangeTrackingService tracking)
        {
            _dataManager = dataManager;
            _trackingService = tracking;
            log.InfoFormat("ctor. Overlap: {0}", _overlap);
            // The exclusion list is read here, so a change to the setting takes effect only for a
            // new instance.
            _excludedLists = ReadExcludedChild();
        }
        /// <summary>
        /// Splits the comma-separated setting, trims each entry and drops empty ones; matching
        /// ignores case, and a repeated entry is added and logged only once. Example: " Doc.Files,
        /// doc.files,,Task.Links" yields Doc.Files and Task.Links.
        /// </summary>
        private HashSet<string> ReadExcludedChild()
        {
            const string Setting = "UpdateObjectExcludedChildren";
            var config = AppSettingsHelper.GetAppSettingsString(Setting, null);
            // An unset or empty setting gives an empty set, so no list is excluded.
            if (string.IsNullOrEmpty(config))
                return new HashSet<string>();
            var result = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var entry in config.Split(','))
            {
                var key = entry.Trim();
                // ReSharper disable once AssignNullToNotNullAttribute
                if (!string.IsNullOrEmpty(key) && result.Add(key))
                {
                    log.InfoFormat("ReadExcludedChild: [{0}]", key);
                }
            }
            return result;
        }
        /// <summary>
        /// Runs one pass over the half-open window [last run minus overlap, now plus 10 minutes).
        /// Example: last run 12:00:00, the default 10 s overlap and now 12:00:15 give 11:59:50 to
        /// 12:10:15; the next pass starts at 12:00:05, so rows near the boundary are read twice,
        /// which AddWithCheck absorbs by keeping the latest time per ID.
        /// </summary>
        public void Execute()
        {
            var beginTime = GetLastRun();
            // endTime is taken before any query, and it is this value, not the extended end, that
            // SaveRun stores.
            var endTime = DateTime.Now;
            var begin = beginTime - _overlap;
            // Rows stamped up to ten minutes past the current clock still fall inside this window.
            var end = endTime.AddMinutes(10); // строим прогноз - должно хватить
            log.DebugFormat("Execute. Select from {0:o} to {1:o}.", begin, end);
            var list = new Dictionary<long, DateTime>();
            // The three direct sources merge into one map; their order does not matter because
            // each keeps the later time per ID.
            AddByChangeLog(list, begin, end);
            AddByEditTime(list, begin, end);
            AddByOperation(list, begin, end);
            // Must follow the direct sources, since it carries their times up to owning objects;
            // it does nothing on an empty map.
            AddByChildren(list);
            if (list.Count > 0)
            {
                log.DebugFormat("Execute: Selected {0} objects: {1}", list.Count, DumpList(list));
                _dataManager.UpdateObjectChangeTime(list);
            }
            else
            {
                log.DebugFormat("Execute: No objects selected");
            }
            // Deleted objects are added only after the write above, so they are not passed to
            // UpdateObjectChangeTime but are still reported to the tracking service.
            AddDeletedObjects(list, begin, end);
            // The tracking service is informed even when the map is empty.
            _trackingService.InformAboutChange(list);
            // Reached only if every step succeeded; an exception from any query leaves _lastRun
            // unchanged, so the next pass covers the same window again.
            SaveRun(endTime);
            log.DebugFormat("Execute. Exit.");
        }

        /// <summary>
        /// Merges OBJECTCHANGERAW rows flagged Deleted = "+" whose ServerLastUpdateTime lies in the
        /// window; throws ProcessingException if the entity is missing.
        /// </summary>
        private void AddDeletedObjects(Dictionary<long, DateTime> list, DateTime begin, DateTime end)
        {
            var rep = DataManager.RepositoryManager.CurrentRepository;
            string EntityName = "OBJECTCHANGERAW";
            var entity = rep.GetEntity(EntityName);
            if (entity == null)
                throw new ProcessingException(log, "Не найдена сущность `{0}`", "OBJECTCHANGERAW");
            var lastTime = entity.GetAttribute("ServerLastUpdateTime");
            var delFlag = entity.GetAttribute("Deleted");
            var cmd = new ReadQuery(entity, GroupConstraint.Combine(
                new AttributeConstraint(ConstraintOperations.NotLess, lastTime, begin, true),
                new AttributeConstraint(ConstraintOperations.Less, lastTime, end, true),
                AttributeConstraint.Equal(delFlag, "+")));
            var idAttr = entity.SingleModelKey;
            cmd.AddAttribute(idAttr);
            cmd.AddAttribute(lastTime);
            var data = SimpleDataLoader.GetData(DataManager, cmd);
            var table = data.Data.Tables[entity.Name];
            foreach (DataRow row in table.Rows)
            {
                var id = row.AsLong(idAttr.Name);
                var time = row.AsDate(lastTime.Name);
                AddWithCheck(list, id, time);
            }
        }
        /// <summary>
        /// Returns an object for the debug log whose text, built by the lambda, lists at most Limit
        /// keys separated by commas and ends with "..." when more exist. Example: 45 IDs give the
        /// first 30 followed by "...".
        /// </summary>
        private object DumpList(Dictionary<long, DateTime> list)
        {
            const int Limit = 30;
            return Delayed.ToString(() =>
            {
                var sb = new StringBuilder();
                foreach (var p in list.Take(Limit))
                {
                    if (sb.Length > 0)
                        sb.Append(',');
                    sb.Append(p.Key);
                }
                if (list.Count > Limit)
                    sb.Append("...");
                return sb.ToString();
            });
        }

        /// <summary>
        /// Uses the cached value when present; otherwise reads LastRun from the LD30SCHEDULE row
        /// keyed by ServiceName, throwing ProcessingException if the entity is missing.
        /// </summary>
        private DateTime GetLastRun()
        {
            if (_lastRun != null)
                return _lastRun.Value;
            var rep = _dataManager.RepositoryManager.CurrentRepository;
            string EntityName = "LD30SCHEDULE";
            var scheduleEntity = rep.GetEntity(EntityName);
            if (scheduleEntity == null)
                throw new ProcessingException(log, "Не найдена сущность `{0}`", "LD30SCHEDULE");
            var getCmd = new ReadQuery(scheduleEntity, new AttributeConstraint(ConstraintOperations.Equal,
                scheduleEntity.SingleModelKey, ServiceName));
            getCmd.AddAttribute(scheduleEntity.GetAttribute("LastRun"));
            var data = SimpleDataLoader.GetData(_dataManager, getCmd);
            var table = data.Data.Tables[scheduleEntity.Name];
            if (table.Rows.Count > 0)
            {
                return table.Rows[0].AsDate("LastRun");
            }
            // With no stored row, the first window starts 60 seconds plus the overlap before now.
            return DateTime.Now.AddSeconds(-60);
        }
        /// <summary>
        /// Caches the run end first, so the in-memory value advances even if a database write below
        /// fails; then updates LastRun in the existing row or inserts a new row.
        /// </summary>
        private void SaveRun(DateTime end)
        {
            _lastRun = end;
            var rep = DataManager.RepositoryManager.CurrentRepository;
            string EntityName = "LD30SCHEDULE";
            var scheduleEntity = rep.GetEntity(EntityName);

            var qConstraint = new AttributeConstraint(ConstraintOperations.Equal,
                scheduleEntity.SingleModelKey, ServiceName, true);
            var getCmd = new ReadQuery(scheduleEntity, qConstraint);
            getCmd.AddAttribute(scheduleEntity.SingleModelKey);
            var data = SimpleDataLoader.GetData(DataManager, getCmd);
            var table = data.Data.Tables[scheduleEntity.Name];
            if (table.Rows.Count > 0)
            {
                // The update is written under UserData.ServerAccount.
                var updCmd = new WriteQuery(scheduleEntity, qConstraint);
                updCmd.AddAttribute(scheduleEntity.GetAttribute("LastRun"), end);
                SimpleDataLoader.UpdateData(DataManager, updCmd, UserData.ServerAccount);
            }
            else
            {
                var insCmd = new WriteQuery(scheduleEntity, null);
                insCmd.AddAttribute(scheduleEntity.SingleModelKey, ServiceName);
                insCmd.AddAttribute(scheduleEntity.GetAttribute("LastRun"), end);
                SimpleDataLoader.CreateData(DataManager, insCmd);
            }
        }

        /// <summary>
        /// Carries change times from objects already in the map to the objects referenced through
        /// every modifying child list, except lists named in _excludedLists.
        /// </summary>
        private void AddByChildren(Dictionary<long, DateTime> list)
        {
            // Returning here avoids IN queries over an empty key set.
            if (list.Count == 0)
                return;

            var rep = DataManager.RepositoryManager.CurrentRepository;
            
            // The map grows while this loop runs, so a list handled later also sees owners added
            // by earlier lists; there is no second pass, so how far a change climbs depends on
            // entity order.
            foreach (var entity in rep.Entities)
            {
                foreach (var child in entity.Childs)
                {
                    if (!child.IsModifying)
                        continue;
                    var name = entity.Name + "." + child.Name;
                    if (_excludedLists.Contains(name))
                    {
                        log.DebugFormat("AddByChildren. Skip {0}", name);
                        continue;
                    }
                    try
                    {
                        AddByChild(list, child);
                    }
                    catch (Exception)
                    {
                        // Logs which list failed and rethrows, so the pass stops before SaveRun.
                        log.ErrorFormat("AddByChildren: {0}.{1}", entity, child);
                        throw;
                    }
                }
            }
        }
        /// <summary>
        /// For a one-to-many list, reads rows of the referencing entity whose key is in the map and
        /// gives the referenced object that row's time; for a many-to-many list, does the same
        /// through the link entity's rows. Other child kinds are ignored.
        /// </summary>
        private void AddByChild(Dictionary<long, DateTime> list, IChild child)
        {
            var oneMany = child as IServerOne2ManyChild;
            if (oneMany != null)
            {
                // АТрибут-ссылка
                var refAttr = oneMany.OwnerReference;
                var owner = refAttr.Owner;
                // composite keys not supported now
                if (owner.ModelKeys.Count != 1)
                {
                    log.DebugFormat("в списке {0}.{1} объекты с составным ключом: {2}", oneMany.Owner, oneMany, owner);
                    return;
                }
                var ccmd = new ReadQuery(owner, AttributeConstraint.In(owner.SingleModelKey, list.Keys));
                ccmd.AddAttribute(owner.SingleModelKey);
                ccmd.AddAttribute(refAttr);
                var cdata = SimpleDataLoader.GetData(DataManager, ccmd);
                var ctable = cdata.Data.Tables[owner.Name];
                foreach (DataRow row in ctable.Rows)
                {
                    var ChildId = row.AsLong(owner.SingleModelKey.Name);
                    DateTime time;
                    // The query filters on map keys, so a miss is only logged and the row skipped.
                    if (!list.TryGetValue(ChildId, out time))
                    {
                        log.InfoFormat("AddChild. child {0} ID {1} is not found", child, ChildId);
                        continue;
                    }
                    var id = row.AsLong(refAttr.Name);
                    DateTime time2;
                    // Example: child 501 changed at 12:00:05 and references 77; if 77 is absent it
                    // gets 12:00:05, and if it already has 12:00:07 that stays.
                    if (list.TryGetValue(id, out time2))
                    {
                        if (time > time2)
                            list[id] = time;
                    }
                    else
                    {
                        list.Add(id, time);
                    }
                }
                return;
            }
            var many = child as IServerMany2ManyChild;
            if (many != null)
            {
                // АТрибут-ссылка на Родителя
                var parentRef = many.ParentRef;
                // АТрибут-ссылка  от Родителя к ребенку
                var toRef = many.ToRef;

                // Selects link rows whose child reference is among the map keys, reading both
                // references.
                var ccmd = new ReadQuery(many.LinkEntity,
                    AttributeConstraint.In(toRef, list.Keys));
                ccmd.AddAttribute(toRef);
                ccmd.AddAttribute(parentRef);
                var cdata = SimpleDataLoader.GetData(DataManager, ccmd);
                var ctable = cdata.Data.Tables[many.LinkEntity.Name];
                foreach (DataRow row in ctable.Rows)
                {
                    var ChildId = row.AsLong(toRef.Name);
                    DateTime time;
                    if (!list.TryGetValue(ChildId, out time))
                    {
                        log.InfoFormat("AddChild. child {0} ID {1} is not found", child, ChildId);
                        continue;
                    }
                    var id = row.AsLong(parentRef.Name);
                    DateTime time2;
                    if (list.TryGetValue(id, out time2))
                    {
                        if (time > time2)
                            list[id] = time;
                    }
                    else
                    {
                        list.Add(id, time);
                    }
                }
                return;
            }
        }

        /// <summary>
        /// Merges OPERATION rows marked IsModifying = "+" with ExecDateTime in the window, taking
        /// the object ID from the OBJECT column; throws ProcessingException if the entity is
        /// missing.
        /// </summary>
        private void AddByOperation(Dictionary<long, DateTime> list, DateTime begin, DateTime end)
        {
            var rep = DataManager.RepositoryManager.CurrentRepository;
            string EntityName = "OPERATION";
            var entity = rep.GetEntity(EntityName);
            if (entity == null)
                throw new ProcessingException(log, "Не найдена сущность `{0}`", "OPERATION");
            var execTime = entity.GetAttribute("ExecDateTime");
            var cmd = new ReadQuery(entity, new GroupConstraint(ConstraintGroups.And,
                new AttributeConstraint(ConstraintOperations.NotLess, execTime, begin, true),
                new AttributeConstraint(ConstraintOperations.Less, execTime, end, true),
                new AttributeConstraint(ConstraintOperations.Equal, entity.GetAttribute("IsModifying"), "+", true)));

            cmd.AddAttribute("OBJECT");
            cmd.AddAttribute(execTime);
            var data = SimpleDataLoader.GetData(DataManager, cmd);
            var table = data.Data.Tables[entity.Name];
            foreach (DataRow row in table.Rows)
            {
                var id = row.AsLong("OBJECT");
                var time = row.AsDate(execTime.Name);
                AddWithCheck(list, id, time);
            }
        }

        /// <summary>
        /// Merges CHANGELOG rows whose Modified time is in the window, keyed by ObjectID.
        /// </summary>
        private void AddByChangeLog(Dictionary<long, DateTime> list, DateTime begin, DateTime end)
        {

            var rep = DataManager.RepositoryManager.CurrentRepository;
            string EntityName = "CHANGELOG";
            var entity = rep.GetEntity(EntityName);
            if (entity == null)
                throw new ProcessingException(log, "Не найдена сущность `{0}`", "CHANGELOG");
            var execTime = entity.GetAttribute("Modified");
            var cmd = new ReadQuery(entity, new GroupConstraint(ConstraintGroups.And,
                new AttributeConstraint(ConstraintOperations.NotLess, execTime, begin, true),
                new AttributeConstraint(ConstraintOperations.Less, execTime, end, true)));

            cmd.AddAttribute(execTime);
            var idAttr = entity.GetAttribute("ObjectID");
            cmd.AddAttribute(idAttr);
            var data = SimpleDataLoader.GetData(DataManager, cmd);
            var table = data.Data.Tables[entity.Name];
            foreach (DataRow row in table.Rows)
            {
                var id = row.AsLong(idAttr.Name);
                var time = row.AsDate(execTime.Name);
                AddWithCheck(list, id, time);
            }
        }
        /// <summary>
        /// Merges OBJECT rows whose LastEditDateTime is in the window, keyed by the entity's single
        /// key.
        /// </summary>
        private void AddByEditTime(Dictionary<long, DateTime> list, DateTime begin, DateTime end)
        {
            var rep = DataManager.RepositoryManager.CurrentRepository;
            string EntityName = "OBJECT";
            var entity = rep.GetEntity(EntityName);
            if (entity == null)
                throw new ProcessingException(log, "Не найдена сущность `{0}`", "OBJECT");
            var execTime = entity.GetAttribute("LastEditDateTime");
            var cmd = new ReadQuery(entity, new GroupConstraint(ConstraintGroups.And,
                new AttributeConstraint(ConstraintOperations.NotLess, execTime, begin, true),
                new AttributeConstraint(ConstraintOperations.Less, execTime, end, true)));
            var idAttr = entity.SingleModelKey;
            cmd.AddAttribute(idAttr);
            cmd.AddAttribute(execTime);
            var data = SimpleDataLoader.GetData(DataManager, cmd);
            var table = data.Data.Tables[entity.Name];
            foreach (DataRow row in table.Rows)
            {
                var id = row.AsLong(idAttr.Name);
                var time = row.AsDate(execTime.Name);
                AddWithCheck(list, id, time);
            }
        }
        /// <summary>
        /// Adds the ID or keeps the later of the two times. Example: ID 42 seen at 12:00:03 then at
        /// 12:00:09 ends with 12:00:09; a further sighting at 12:00:01 leaves it unchanged.
        /// </summary>
        private void AddWithCheck(Dictionary<long, DateTime> list, long id, DateTime opTime)
        {
            DateTime current;
            if (list.TryGetValue(id, out current))
            {
                if (opTime > current)
                    list[id] = opTime;
            }
            else
            {
                list.Add(id, opTime);
            }
        }
    }
}
