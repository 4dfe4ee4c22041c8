/*
 * Holds the repository's named groups and a table that maps a type name to its default group name.
 * Groups are registered with AddGroup and linked through subgroup names. After that,
 * UpdateStructure must run to rebuild every group's full set of supergroups by walking the
 * subgroup links downward. The default-group table is read-only through TypeDefaultGroup but is
 * written through its Source by AddDefaults.
 */
using System;
using System.Reflection;
using System.Collections;
using System.Collections.Generic;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.Common.Interfaces.Repository.Enums;
using TalbeVia.Common.Interfaces.Repository.Interfaces;
using TalbeVia.CommonTypes.Utils;
using log4net;

namespace TalbeVia.Repository {
	internal class Groups : IGroupCollection 
    {

      private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod()
         .DeclaringType);

      private readonly SortedList<string, Group> groups;
      /// <summary>
      /// Callers only ever see this read-only wrapper. Changes go through Source, a sorted list
      /// keyed by type name without case.
      /// </summary>
      private readonly ReadOnlyDictionary<string, string> type2defaultGroupNameRO;

		internal Groups() 
      {
			groups = new SortedList<string, Group>(StringComparer.OrdinalIgnoreCase);
         type2defaultGroupNameRO = new ReadOnlyDictionary<string, string>(
            new SortedList<string, string>(StringComparer.OrdinalIgnoreCase));
		}

		#region Метод AddGroup

		internal Group AddGroup(string name) 
      {
			if (string.IsNullOrEmpty(name)) { throw new LoggedException("Пустое имя на входе метода AddGroup", log); }
			Group g = new Group(name);
			// SortedList.Add throws ArgumentException when a name, compared without case, is
			// already registered.
			groups.Add(name, g);
			return g;
		}

      internal void AddDefaults(string typeName, string groupName) 
      {
			// A repeated declaration for the same type logs a warning and replaces the earlier
			// one, so the last one wins.
			if (type2defaultGroupNameRO.Source.ContainsKey(typeName)) {
				log.Warn("Повторное описание группы по умолчанию для типа '" + typeName + "'");
				type2defaultGroupNameRO.Source.Remove(typeName);
			}
			type2defaultGroupNameRO.Source.Add(typeName, groupName);
		}


        #endregion


      #region Контракт класса

		public Group this[string name] 
        {
			get 
            {
				Group res;
				// An unknown name yields null instead of an exception.
				if (!groups.TryGetValue(name, out res)) res = null;
				return res;
			}
		}

        /// <summary>
        /// Хранит имена групп по умолчанию для атрибутов разных типов
        /// </summary>
        public IDictionary<string, string> TypeDefaultGroup 
      { 
            get { 
                return type2defaultGroupNameRO;
            }
        }

		internal void Clear() {
			groups.Clear();
		}

        internal void UpdateStructure()
        {
            // Old supergroups are cleared first, so a second call does not keep links that no
            // longer exist.
            foreach (var g in groups.Values)
            {
                g.ClearSupergroups();
            }
            // The loop runs over a copy because SetSupergroup may register new groups, which would
            // otherwise break the enumeration.
            foreach (var group in new List<Group>(groups.Values))
            {
                foreach (var subgroupName in group.SubGroups)
                {
                    SetSupergroup(group, subgroupName);
                }
            }
        }

        /// <summary>
        /// Gives superGroup to the named subgroup and then, recursively, to all of its descendants.
        /// Example: A contains B and B contains C. Processing A adds A to B and to C, and
        /// processing B adds B to C, so C ends with both A and B.
        /// </summary>
        private void SetSupergroup(Group superGroup, string subGroupName)
        {
            Group subGroup = this[subGroupName];
            if (subGroup == null)
            {
                // A subgroup name with no declared group gets an empty group of its own.
                subGroup = new Group(subGroupName);
                groups.Add(subGroupName, subGroup);
            }

            // Each group gains a given supergroup at most once, so this check also ends the
            // recursion when subgroup links form a cycle.
            if (subGroup.ContainSupergroup(superGroup.Name))
            {
                // супергруппа уже добавлена этой подгруппе и её потомкам
                return;
            }

            subGroup.AddSuperGroup(superGroup.Name);

            foreach (string name in subGroup.SubGroups)
            {
                SetSupergroup(superGroup, name);
            }
        }

        #endregion

        #region Implementation of IGroupCollection

        public bool Contains(string name) {
			// A null or empty name throws instead of returning false.
			if (string.IsNullOrEmpty(name)) {
				throw new LoggedException("Пустое имя на входе индексера", log);
			}
			return groups.ContainsKey(name);
		}
		
        public string GetDefaultMemberType(string typeName) {
			// The SortedList indexer throws KeyNotFoundException when the type has no default
			// group.
			return type2defaultGroupNameRO.Source[typeName];
		}

        #endregion

        #region Member access, indexers, properties		
		
		public IEnumerator<IGroup> GetEnumerator() {
			// Groups are enumerated in name order, without case.
			return groups.Values.GetEnumerator();
		}

        IEnumerator System.Collections.IEnumerable.GetEnumerator() {
			return this.GetEnumerator();
		}

		IGroup IGroupCollection.this[string name] {
			get { return this[name]; }
		}

		#endregion
    }
}
