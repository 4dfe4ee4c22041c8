using System;
using System.Collections.Generic;

using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Repository;
using TalbeVia.CommonTypes.ServerTypes;

namespace TalbeVia.BusinessObjects.Base
{
    /// <summary>
    /// Описывает фактические реквизиты загружаемого дочернего списка
    /// для клиентских объектов.  
    /// </summary>
    public struct ChildSchema : IChildSchema
    {
        private IEntity entity;
        private GroupAttributes entityGroup;
        private List<IDataMember> entityMembers;
        private string[] entityMembersName;
        /// <param name="entityGroup">Группа реквизитов дочернего списка, 
        /// которую нужно дозагрузить.</param>
        /// <param name="entityMembers">Список объектов описывающий реквизиты,
        /// которые нужно дозагрузить.</param>
        public ChildSchema(
            GroupAttributes entityGroup, List<IDataMember> entityMembers)
        {
            this.entityGroup = entityGroup;
            this.entityMembers = entityMembers;
            this.entity = null;
            if (entityMembers != null && entityMembers.Count > 0)
            {
                // Entity ends up as the most derived owner among all members; owners must lie on
                // one inheritance chain.
                entity = entityMembers[0].Owner;

                // Проверим, чтобы все объекты, которые переда¤тся в entityMembers
                // представляли объекты, которые принадлежат репозиторной сущности, 
                // которая и представляется этим заголовочным классом
                for (int i = 1; i < entityMembers.Count; i++)
                {
                    // Example: members owned by Base, Derived, Base give entity Derived; an owner
                    // on an unrelated branch throws.
                    if (entityMembers[i].Owner.IsSuccessorOf(entity))
                    {
                        entity = entityMembers[i].Owner;
                    }
                    else
                    {
                        if (!entity.IsSuccessorOf(entityMembers[i].Owner))
                        {
                            throw new ArgumentException(
                                "Все элементы IDataMember должны принадлежать репозиторным сущностям, которые связаны иерархией наследования.");
                        }
                    }
                }
            }

            // По прежнему заполняем поля EntityMembersName, т.к. это проще,
            // чем лезть в структуру объектов и доставать от туда список имен
            if (entityMembers != null && entityMembers.Count > 0)
            {
                // Names are copied in member order, so EntityMembersName[i] matches
                // EntityMembers[i].
                entityMembersName = new string[entityMembers.Count];
                for (int i = 0; i < entityMembers.Count; i++)
                {
                    entityMembersName[i] = entityMembers[i].Name;
                }
            }
            else
            {
                entityMembersName = null;
            }
        }

        /// <param name="entityName">Имя сущности, к которой относится запрос.</param>
        /// <param name="entityGroup">Группа реквизитов дочернего списка, 
        /// которую нужно дозагрузить.</param>
        /// <param name="entityMembersName">Список имен реквизитов,
        /// которые нужно дозагрузить.</param>
        public ChildSchema(string entityName, GroupAttributes entityGroup, string[] entityMembersName)
        {
            // A null, empty or whitespace-only name leaves Entity null, which is allowed only if
            // no member names are given.
            if (entityName != null && entityName.Trim() != string.Empty)
            {
                // Requires a current session context with a repository manager.
                this.entity = SessionContext.CurrentContext.RepositoryManager.GetEntity(entityName);
            }
            else
            {
                this.entity = null;
            }
            this.entityGroup = entityGroup;
            this.entityMembersName = entityMembersName;

            if (entityMembersName != null && entityMembersName.Length > 0)
            {
                if (this.entity != null)
                {
                    this.entityMembers = new List<IDataMember>();
                    for (int i = 0; i < entityMembersName.Length; i++)
                    {
                        // Members are resolved in the order of the names array; whatever GetMember
                        // returns for an unknown name is added as is.
                        IDataMember member = this.entity.GetMember(entityMembersName[i]);
                        this.entityMembers.Add(member);
                    }
                }
                else
                {
                    throw new ArgumentException("Если задано значение параметра entityMembersName, то необходимо определить значение параметра entityName.");
                }
            }
            else
            {
                this.entityMembers = null;
            }
        }

        /// <summary>
        /// Репозитная сущность, к которой относится дочерний список объекта.
        /// Это поле может быть null для случая, когда 
        /// в множестве EntityMembers собраны пол¤ из нескольких сущностей.
        /// </summary>
        public IEntity Entity
        {
            get
            {
                return this.entity;
            }
        }
        /// <summary>
        /// Группа реквизитов дочернего списка, которую нужно дозагрузить.
        /// </summary>
        public GroupAttributes EntityGroup
        {
            get
            {
                return this.entityGroup;
            }
        }

        /// <summary>
        /// Список объектов описывающий реквизиты,
        /// которые нужно дозагрузить.
        /// </summary>
        public List<IDataMember> EntityMembers
        {
            get
            {
                return this.entityMembers;
            }
        }

        /// <summary>
        /// Список имен реквизитов,
        /// которые нужно дозагрузить.
        /// </summary>
        public string[] EntityMembersName
        {
            get
            {
                return this.entityMembersName;
            }
        }
    }
}
