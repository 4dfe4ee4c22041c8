/*
 * Extension methods that reach entities, attributes, members and children of the current
 * repository model by name through a repository manager. Each returns null, rather than throwing,
 * when the manager, its current repository or the named entity is missing. Two further helpers
 * test entity inheritance by name and work out an attribute's create and update roles. In that
 * role calculation, an overlay declared on an entity can override the attribute's own roles.
 */
using System;
using log4net;
using TalbeVia.Common.Exceptions;
using TalbeVia.Common.Interfaces.Repository.DataTypes;
using TalbeVia.Common.Interfaces.Repository.Interfaces;
using TalbeVia.Repository.Interfaces;

namespace TalbeVia.Repository {

    public static class IRepositoryManagerExtender {
        static ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
		/// Получить сущность загруженной модели репозитория
		/// </summary>
		/// <param name="entityName">имя сущности</param>
		/// <returns>юнитару модели репозитория</returns>
        public static IEntity GetEntity(this IRepositoryManager Instance, string entityName) {
            // Among these lookups, only GetEntity logs the missing-manager case; the others return
            // null without logging.
            if (Instance == null || Instance.CurrentRepository == null) {
                log.Error("GetEntity: Instance == null || Instance.Repository == null");
                return null;
            }
            return Instance.CurrentRepository.GetEntity(entityName);
        }

        /// <summary>
		/// Получить член сущности
		/// </summary>
		/// <param name="entityName">имя сущности</param>
		/// <param name="attributeName">имя атрибута</param>
		/// <returns>юнитару модели репозитория</returns>
        public static IAttribute GetAttribute(this IRepositoryManager Instance, string entityName, string attributeName) {
			if (Instance == null || Instance.CurrentRepository == null) {
				return null;
			}
			// The entity is resolved first, so an unknown entity name yields null before the
			// member name is used.
			IEntity ent = Instance.CurrentRepository.GetEntity(entityName);
			if (ent == null) {
				return null;
			}
			return ent.GetAttribute(attributeName);
		}
        public static IDataMember GetMember(this IRepositoryManager Instance, string entityName, string memberName) {
			if (Instance == null || Instance.CurrentRepository == null) {
				return null;
			}
			IEntity ent = Instance.CurrentRepository.GetEntity(entityName);
			if (ent == null) {
				return null;
			}
			return ent.GetMember(memberName);
		}

        /// <summary>
		/// Получить дочерний юнитар
		/// </summary>
		/// <param name="entityName">имя сущности</param>
		/// <param name="childName">имя дочернего юнитара</param>
		/// <returns>юнитару модели репозитория</returns>
		public static IChild GetChild(this IRepositoryManager Instance, string entityName, string childName) {
			if (Instance == null || Instance.CurrentRepository == null) {
				return null;
			}
			IEntity ent = Instance.CurrentRepository.GetEntity(entityName);
			if (ent == null) {
				return null;
			}
			return ent.GetChild(childName);
		}

        /// <summary>
        /// A null entity or empty name gives false. A name equal to the entity's own, without case,
        /// gives true with no lookup. Any other name is resolved in the entity's repository and
        /// passed to the IEntity overload.
        /// </summary>
        public static bool IsSuccessorOf(this IEntity current, string entityName) {
            if(current == null || string.IsNullOrEmpty(entityName)) { return false;}
            
            if (string.Compare(current.Name, entityName, StringComparison.OrdinalIgnoreCase)==0 ) { return true; }

            IEntity optionsets = current.Repository.GetEntity(entityName);

            return current.IsSuccessorOf(optionsets);
        }

        #region Статические методы переделки атрибутов под нужды интерфейса

        /// <summary>
        /// With no original entity, or for a model or database primary key, the attribute's own
        /// role is used unchanged.
        /// </summary>
        public static AttributeRole GetRole(this IAttribute attribute, IEntity original) {
            if (original == null || attribute.ModelPrimaryKey || attribute.DatabasePrimaryKey) { return attribute.RoleForAttribute; }
            var overlay = original.GetOverlay(attribute.Name);
            if (overlay == null) {
                return attribute.RoleForAttribute;
            }
            // Example: an overlay with no create role and update role "Admin" gives the
            // attribute's create role plus "Admin". With create role "X" and no update role, it
            // gives "X" plus the attribute's update role. If both are missing, the attribute's
            // role object is returned.
            if (overlay.CreateRole == null) {
                if (overlay.UpdateRole == null) {
                    return attribute.RoleForAttribute;
                }
                return new AttributeRole(attribute.RoleForAttribute.createRoleToString, overlay.UpdateRole);
            }
            return new AttributeRole(overlay.CreateRole, overlay.UpdateRole ?? attribute.RoleForAttribute.updateRoleToString);
        }
        #endregion
    }

}
