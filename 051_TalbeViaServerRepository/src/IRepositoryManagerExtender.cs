using System;

using TalbeVia.Repository;
using System.Reflection;
using log4net;
using System.CodeDom;
using System.CodeDom.Compiler;

namespace TalbeVia.Server.Repository
{
    /// <summary>
    /// Расширения интерфейса IRepositoryManager
    /// </summary>
    public static class IRepositoryManagerExtender
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Проверяет является ли сущность наследником указанной сущности
        /// </summary>
        /// <param name="current">Объект для проверки сущности</param>
        /// <param name="entityName">Имя, предполагаемого родителя</param>
        /// <returns>True, если сущность явлеется наследником</returns>
        public static bool IsSuccessorOf(this IEntity current, string entityName)
        {
            if (current == null || string.IsNullOrEmpty(entityName))
            {
                return false;
            }

            // Names compare ordinally and ignore case, so an entity counts as a successor of
            // itself.
            if (string.Compare(current.Name, entityName, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return true;
            }

            // Without a repository the name cannot be turned into an entity, so only the
            // self-match above can succeed.
            if (current.Repository == null)
            {
                return false;
            }
            IEntity entity = current.Repository.GetEntity(entityName);

            return current.IsSuccessorOf(entity);
        }

        /// <summary>
        /// Получает роль для конкретного типа (original) для заданного атрибута.
        /// </summary>
        /// <param name="attribute">Атрибут, для которого надо определить роль.</param>
        /// <param name="original">Тип (определяется наследованием), для которого надо взять наложение/ребасинг ролей.</param>
        /// <returns>Доступные роли на атрибут.</returns>
        public static AttributeRole GetRole(this IAttribute attribute, IEntity original)
        {
            // Primary keys always keep the attribute's own roles, and overlays of the given type
            // are never applied to them.
            if (original == null || attribute.ModelPrimaryKey || attribute.DatabasePrimaryKey)
                return attribute.RoleForAttribute;
            var overlay = original.GetOverlay(attribute.Name);
            // Each role comes from the overlay when the overlay sets it, and otherwise from the
            // attribute. For example, an overlay with only UpdateRole "U" keeps the attribute's
            // create role and uses "U" for update.
            if (overlay == null)
                return attribute.RoleForAttribute;
            else
                if (overlay.CreateRole == null)
                    if (overlay.UpdateRole == null)
                        return attribute.RoleForAttribute;
                    else
                        return new AttributeRole(attribute.RoleForAttribute.createRoleToString, overlay.UpdateRole);
                else
                    return new AttributeRole(overlay.CreateRole, overlay.UpdateRole ?? attribute.RoleForAttribute.updateRoleToString);
        }


    }
}
