/*
 * Keeps a case-insensitive registry of named groups, where each group records its direct subgroups
 * and, after UpdateStructure runs, every group above it; it also keeps a map from type names to
 * default group names. Groups.AddGroup creates Group instances and AddSubGroup fills them, while
 * AddDefaultMemberType writes into the repository's GlobalGroup map. UpdateStructure must run
 * after subgroup links change, because AllSuperGroups and ContainSupergroup read only what it
 * computed. It also creates any group that is named as a subgroup but was never added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalbeVia.Common.Interfaces.Repository.Interfaces;
using TalbeVia.Common.Interfaces.Exceptions;
using log4net;
using System.Reflection;

namespace TalbeVia.Server.Repository
{
    using Interfaces;

    /// <summary>
    /// Key comparisons ignore case, so "Admins" and "admins" are one entry in either list.
    /// </summary>
    class Group : IGroup
    {
        static ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private string name;
        /// <summary>
        /// Holds direct children only, as added through AddSubGroup; each value equals its key, so
        /// the list is just the names in sorted order.
        /// </summary>
        SortedList<string, string> subGroups;
        /// <summary>
        /// Holds transitive ancestors, filled only by Groups.UpdateStructure and emptied by
        /// ClearSupergroups before each rebuild.
        /// </summary>
        SortedList<string, string> allSuperGroups;

        public Group(string name)
        {
            log.Debug("Конструктор, вход name='" + name + "'");

            if (string.IsNullOrEmpty(name))
            {
                throw new TalbeVia.Repository.RepositoryException("Пустое имя на входе конструктора Group", log);
            }

            this.name = name;
            subGroups = new SortedList<string, string>(StringComparer.OrdinalIgnoreCase);
            allSuperGroups = new SortedList<string, string>(StringComparer.OrdinalIgnoreCase);

            log.Debug("Конструктор, выход");
        }

        #region IGroup Members

        public string Name
        {
            get { return name; }
        }

        public IList<string> SubGroups
        {
            get { return subGroups.Values; }
        }

        public IList<string> AllSuperGroups
        {
            get { return allSuperGroups.Values; }
        }

        /// <summary>
        /// Reflects only the last UpdateStructure run; a subgroup link added afterwards is not seen
        /// until the structure is rebuilt.
        /// </summary>
        public bool ContainSupergroup(string supergroupName)
        {
            return allSuperGroups.ContainsKey(supergroupName);
        }

        #endregion

        #region То, что внутренние для сервера

        internal void AddSubGroup(string subgroupName)
        {
            log.Debug("Метод AddSubGroup, вход");

            if (string.IsNullOrEmpty(subgroupName))
            {
                throw new LoggedException("Пустое имя на входе метода AddSubGroup", log);
            }
            // SortedList.Add throws ArgumentException when the name is already present under any
            // casing, so a repeated subgroup is rejected rather than ignored.
            subGroups.Add(subgroupName, subgroupName);

            log.Debug("Метод AddSubGroup, выход");
        }

        internal void AddSuperGroup(String supergroupName)
        {
            log.Debug("Метод AddSubGroup, вход");

            // A repeat is skipped here, unlike in AddSubGroup, because SetSupergroup can reach one
            // group along several paths.
            if (!allSuperGroups.ContainsKey(supergroupName))
            {
                allSuperGroups.Add(supergroupName, supergroupName);
            }

            log.Debug("Метод AddSubGroup, выход");
        }

        internal void AddDefaultMemberType(String typeName, RepositoryClass repository)
        {
            log.Debug("Метод AddDefaultMemberType, вход");

            if (string.IsNullOrEmpty(typeName))
            {
                throw new LoggedException("Пустое имя на входе метода AddDefaultMemberType", log);
            }
            // Registers this group as the default for the type in the repository-wide map, where a
            // later call for the same type replaces the earlier one.
            repository.GlobalGroup.AddDefaults(typeName, name);

            log.Debug("Метод AddDefaultMemberType, выход");
        }

        internal void ClearSupergroups()
        {
            allSuperGroups.Clear();
        }

        #endregion

    }

    class Groups : IGroupCollection, IEnumerable<IGroup>
    {
        static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        readonly SortedList<string, Group> groups;
        /// <summary>
        /// Maps a type name to its default group name; callers get a read-only view through
        /// TypeDefaultGroup, while this class writes through Source.
        /// </summary>
        readonly CommonTypes.Utils.ReadOnlyDictionary<string, string> type2defaultGroupNameRO;

        #region IGroupCollection Members

        internal Groups()
        {
            groups = new SortedList<string, Group>(System.StringComparer.OrdinalIgnoreCase);
            type2defaultGroupNameRO = new CommonTypes.Utils.ReadOnlyDictionary<string, string>(
                new SortedList<string, string>(System.StringComparer.OrdinalIgnoreCase));
        }

        internal Group AddGroup(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new LoggedException("Пустое имя на входе метода AddGroup", log);
            }

            var group = new Group(name);
            // A name already registered under any casing makes SortedList.Add throw
            // ArgumentException.
            groups.Add(name, group);
            return group;
        }

        internal void AddDefaults(String typeName, string groupName)
        {
            // The last declaration wins: an existing entry is logged as a warning and then
            // replaced.
            if (type2defaultGroupNameRO.Source.ContainsKey(typeName))
            {
                log.Warn( "Повторное описание группы по умолчанию для типа '" + typeName + "'");
                type2defaultGroupNameRO.Source.Remove(typeName);
            }
            type2defaultGroupNameRO.Source.Add(typeName, groupName);
        }

        public Group this[string name]
        {
            get
            {
                Group g;
                // TryGetValue leaves g null when the name is missing, so the indexer returns null
                // instead of throwing.
                groups.TryGetValue(name, out g);
                return g;
            }
        }

        public System.Collections.Generic.IDictionary<string, string> TypeDefaultGroup
        {
            get { return type2defaultGroupNameRO; }
        }

        #endregion

        /// <summary>
        /// Empties only the groups; the type-to-default-group map keeps its entries.
        /// </summary>
        internal void Clear()
        {
            groups.Clear();
        }

        internal void UpdateStructure()
        {
            // Supergroups are rebuilt from scratch so that removed links leave no stale ancestors.
            foreach (Group v in groups.Values)
            {
                v.ClearSupergroups();
            }

            // ToList takes a snapshot because SetSupergroup may add groups, and changing a
            // SortedList while enumerating it throws; groups added that way have no subgroups, so
            // skipping them loses nothing.
            foreach (var group in groups.Values.ToList())
            {
                foreach (string subGroupName in group.SubGroups)
                {
                    SetSupergroup(group, subGroupName);
                }
            }
        }

        /// <summary>
        /// Records superGroup as an ancestor of the named group and of all its descendants, depth
        /// first. Example: A has subgroup B and B has subgroup C. Processing A gives B and C the
        /// supergroup A, and processing B gives C the supergroup B, so C ends with {A, B}.
        /// </summary>
        private void SetSupergroup(Group superGroup, string subGroupName)
        {
            var subGroup = this[subGroupName];
            if (subGroup == null)
            {
                subGroup = new Group(subGroupName);
                groups.Add(subGroupName, subGroup);
            }

            // If the ancestor is already recorded, this branch has been walked for it; returning
            // here stops repeat visits to shared branches and ends recursion on cycles, where a
            // group in a cycle ends up listing itself as its own supergroup.
            if (subGroup.ContainSupergroup(superGroup.Name))
            {
                return;
            }

            subGroup.AddSuperGroup(superGroup.Name);

            foreach (string item in subGroup.SubGroups)
            {
                SetSupergroup(superGroup, item);
            }
        }


        #region IGroupCollection Members

        public bool Contains(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new LoggedException("Пустое имя на входе индексера", log);
            }
            return groups.ContainsKey(name);
        }

        #endregion

        #region IGroupCollection Members

        /// <summary>
        /// Returns the group name registered for the type through AddDefaults.
        /// </summary>
        public string GetDefaultMemberType(string typeName)
        {
            return type2defaultGroupNameRO.Source[typeName];
        }

        #endregion

        public System.Collections.Generic.IEnumerator<IGroup> GetEnumerator()
        {
            return groups.Values.GetEnumerator();
        }

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        #region IGroupCollection Members

        IGroup IGroupCollection.this[string name]
        {
            get { return this[name]; }
        }

        #endregion
    }
}
