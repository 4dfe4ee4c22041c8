using System.Collections.Generic;
using TalbeVia.Repository;

namespace TalbeVia.Server.Repository
{
    using Interfaces;

    /// <summary>
    /// Член серверной сущности: имя, подпись и сущность-владелец. UpdateData связывает член с
    /// остальной моделью после загрузки всех модулей и возвращает false, если то, на что он
    /// ссылается, ещё не готово.
    /// </summary>
    public abstract class Member : Member<Entity>
    {
        protected Member(Entity owner, string name)
            : this(owner, name, null)
        {
        }

        protected Member(Entity owner, string name, string caption)
            : base(owner, name, caption)
        {
        }

        internal virtual bool UpdateData(IServerRepository repository)
        {
            return _UpdateData(repository);
        }

        protected virtual bool _UpdateData(IServerRepository repository)
        {
            return true;
        }
    }

    /// <summary>
    /// Член серверной сущности, хранящий данные: входит в свою группу атрибутов и во все её
    /// надгруппы.
    /// </summary>
    public abstract class DataMember : Member, IDataMember
    {
        private readonly MemberGroups groups;
        protected int size;

        protected DataMember(Entity owner, string name, string group)
            : this(owner, name, group, null, 0)
        {
        }

        protected DataMember(Entity owner, string name, string group, string caption, int defaultWidth)
            : base(owner, name, caption)
        {
            groups = new MemberGroups(group);
            this.size = defaultWidth;
        }

        public ICollection<string> Groups
        {
            get { return groups.Items; }
        }

        public bool IsMemberOfGroup(string group)
        {
            return groups.Contains(group);
        }

        public bool ShowInGUI
        {
            get { return !string.IsNullOrEmpty(Caption); }
        }

        public int DefaultWidth
        {
            get { return size; }
        }

        protected override bool _UpdateData(IServerRepository repository)
        {
            groups.Update(repository.Groups);
            return true;
        }
    }
}
