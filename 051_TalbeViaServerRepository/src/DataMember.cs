using System;
using System.Collections.Generic;
using TalbeVia.Common.Interfaces.Repository.Interfaces;
using TalbeVia.Repository;

namespace TalbeVia.Server.Repository
{
    using Interfaces;

    /// <summary>
    /// Член серверной сущности: имя, подпись и сущность-владелец. UpdateData связывает член с
    /// остальной моделью после загрузки всех модулей и возвращает false, если то, на что он
    /// ссылается, ещё не готово.
    /// </summary>
    public abstract class Member : IMember
    {
        private readonly Entity owner;
        private readonly string name;
        private string caption;

        protected Member(Entity owner, string name)
            : this(owner, name, null)
        {
        }

        protected Member(Entity owner, string name, string caption)
        {
            this.owner = owner;
            this.name = name;
            this.caption = caption;
        }

        public string Name
        {
            get { return name; }
        }

        public virtual string Caption
        {
            get { return caption; }
        }

        public Entity Owner
        {
            get { return owner; }
        }

        IEntity IMember.Owner
        {
            get { return owner; }
        }

        internal void SetCaption(string value)
        {
            caption = value;
        }

        internal virtual bool UpdateData(IServerRepository repository)
        {
            return _UpdateData(repository);
        }

        protected virtual bool _UpdateData(IServerRepository repository)
        {
            return true;
        }

        public override string ToString()
        {
            return name;
        }
    }

    /// <summary>
    /// Член серверной сущности, хранящий данные: входит в свою группу атрибутов и во все её
    /// надгруппы.
    /// </summary>
    public abstract class DataMember : Member, IDataMember
    {
        private readonly string group;
        private readonly List<string> groups = new List<string>();
        protected int size;

        protected DataMember(Entity owner, string name, string group)
            : this(owner, name, group, null, 0)
        {
        }

        protected DataMember(Entity owner, string name, string group, string caption, int defaultWidth)
            : base(owner, name, caption)
        {
            this.group = group;
            this.size = defaultWidth;
            if (!string.IsNullOrEmpty(group))
                groups.Add(group);
        }

        /// <summary>
        /// Собственная группа первой, за ней её надгруппы, известные репозиторию.
        /// </summary>
        public ICollection<string> Groups
        {
            get { return groups.AsReadOnly(); }
        }

        public bool IsMemberOfGroup(string group)
        {
            return groups.Exists(g => string.Equals(g, group, StringComparison.OrdinalIgnoreCase));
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
            groups.Clear();
            if (string.IsNullOrEmpty(group))
                return true;
            groups.Add(group);
            IGroup own = repository.Groups[group];
            if (own != null)
                groups.AddRange(own.AllSuperGroups);
            return true;
        }
    }
}
