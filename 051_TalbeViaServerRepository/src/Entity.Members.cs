using System.Collections.Generic;
using TalbeVia.Repository;

namespace TalbeVia.Server.Repository
{
    public sealed partial class Entity : Interfaces.IBuildable
    {
        /// <summary>
        /// Добавляет члены родителя. Член с уже занятым именем заменяется только тогда, когда
        /// сущность нового члена наследует сущность прежнего или IsPredecessorOf ставит её первой,
        /// так что остаётся самое производное определение либо определение из родителя, указанного
        /// раньше.
        /// </summary>
        private void AddMembers<T>(IDictionary<string, T> members, IEnumerable<T> parentMembers) where T : IDataMember
        {
            foreach (T parentMember in parentMembers)
            {
                string name = parentMember.Name;
                if (!members.ContainsKey(name))
                {
                    members.Add(name, parentMember);
                    continue;
                }
                IEntity parentEntity = members[name].Owner;
                IEntity childEntity = parentMember.Owner;
                if (childEntity.IsSuccessorOf(parentEntity) || IsPredecessorOf(childEntity, parentEntity))
                {
                    members[name] = parentMember;
                }
            }
        }
    }
}
