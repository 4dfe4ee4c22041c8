using System;
using System.Reflection;
using System.Collections.Generic;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.Common.Interfaces.Repository.Interfaces;
using log4net;

namespace TalbeVia.Repository {
	/// <summary>
	/// Группа атрибутов и прочих членов сущностей
	/// </summary>
	internal class Group : IGroup {
        private static log4net.ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		private String name;
        /// <summary>
        /// Used as an ordered set: key and value are both the name, compared ignoring case.
        /// </summary>
        SortedList<string, string> subGroups;
        /// <summary>
        /// Rebuilt by Groups.UpdateStructure. It holds every direct and indirect supergroup, not
        /// only the parents.
        /// </summary>
        SortedList<string, string> allSuperGroups;

		public Group(string name) {
			log.Debug("Конструктор, вход name='" + name + "'");
			// A group must have a non-empty name.
			if (string.IsNullOrEmpty(name)) { throw new RepositoryException("Пустое имя на входе конструктора Group", log); }
			this.name = name;
            this.subGroups = new SortedList<string, string>(StringComparer.OrdinalIgnoreCase);
            this.allSuperGroups = new SortedList<string, string>(StringComparer.OrdinalIgnoreCase);
			log.Debug("Конструктор, выход");
		}

		#region Контракт класса Group

		/// <summary>
		/// Имя группы
		/// </summary>
		public String Name { get { return this.name; } }

		/// <summary>
		/// Прямо зависимые подгруппы
		/// </summary>
        public IList<string> SubGroups { get { return subGroups.Values; } }

		/// <summary>
		/// Все прямые и косвенные супергруппы (как пример, если группа "Очень полезная инфа" наследуется от группы "Инфа",
		/// которая в свою очередь должна содержаться в группе "Информация", ту в AllSuperGroups группы "Очень полезная инфа" будет и "Инфа", и "Информация"
		/// </summary>
        public IList<string> AllSuperGroups { get { return allSuperGroups.Values; } }

        /// <summary>
        /// Содержит супергруппу
        /// </summary>
        /// <param name="supergroupName"></param>
        /// <returns></returns>
        public bool ContainSupergroup(string supergroupName ) {
            // Comparison ignores case. Groups.SetSupergroup relies on this check to stop the
            // recursion at groups already marked.
            return allSuperGroups.ContainsKey(supergroupName);
        }
       
        /// <summary>
        /// Добавляет имя подгруппы
        /// </summary>
        /// <param name="subgroupName">Имя добавляемой подгруппы</param>
        internal void AddSubGroup(string subgroupName) {
			log.Debug("Метод AddSubGroup, вход");
			if (string.IsNullOrEmpty(subgroupName)) { 
                throw new LoggedException("Пустое имя на входе метода AddSubGroup", log); 
            }
            // SortedList.Add throws on a repeated subgroup name (ignoring case), unlike
            // AddSuperGroup, which skips repeats.
            subGroups.Add(subgroupName, subgroupName);
			log.Debug("Метод AddSubGroup, выход");
		}

        internal void AddSuperGroup(string supergroupName) {
            log.Debug("Метод AddSubGroup, вход");
            // Repeats are skipped because one supergroup can be reached along several paths.
            if (!allSuperGroups.ContainsKey(supergroupName)) { allSuperGroups.Add(supergroupName, supergroupName); }
            log.Debug("Метод AddSubGroup, выход");
        }
        
        /// <summary>
        /// Назначает эту группу группой по умолчанию для типа
        /// </summary>
        /// <param name="typeName">Имя хранимого типа</param>
        internal void AddDefaultMemberType(string typeName, RepositoryClass repository) {
            log.Debug("Метод AddDefaultMemberType, вход");
            if (string.IsNullOrEmpty(typeName)) { 
                throw new LoggedException("Пустое имя на входе метода AddDefaultMemberType", log); 
            }
            // The default is stored in the repository's global group collection, not in this
            // group. A later call for the same type replaces it.
            repository.GlobalGroup.AddDefaults(typeName, this.name);
            log.Debug("Метод AddDefaultMemberType, выход");
        }

        /// <summary>
        /// Called before a rebuild so that supergroups from an earlier structure do not linger.
        /// </summary>
        internal void ClearSupergroups() {
            allSuperGroups.Clear();
        }
		#endregion
	}
}
