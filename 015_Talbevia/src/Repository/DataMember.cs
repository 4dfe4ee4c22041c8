namespace TalbeVia.Repository
{
    using System;
    using System.Collections.Generic;
    using TalbeVia.Common.Interfaces.Repository.Interfaces;
    using TalbeVia.Repository.Interfaces;

    /// <summary>
    /// Член сущности: имя, подпись и сущность-владелец.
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

        /// <summary>
        /// Собственная подпись члена; пустая, если не задана.
        /// </summary>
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

        public override string ToString()
        {
            return name;
        }
    }

    /// <summary>
    /// Член сущности, хранящий данные: входит в группу атрибутов и во все её надгруппы.
    /// </summary>
    public abstract class DataMember : Member, IDataMember
    {
        private readonly string group;
        private readonly List<string> groups = new List<string>();
        protected int defaultWidth;

        protected DataMember(Entity owner, string name)
            : this(owner, name, null)
        {
        }

        protected DataMember(Entity owner, string name, string group)
            : this(owner, name, group, null, 0)
        {
        }

        protected DataMember(Entity owner, string name, string group, string caption, int defaultWidth)
            : base(owner, name, caption)
        {
            this.group = group;
            this.defaultWidth = defaultWidth;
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
            get { return defaultWidth; }
        }

        /// <summary>
        /// Вызывается после загрузки всех модулей: пересобирает надгруппы по группам репозитория.
        /// </summary>
        internal virtual void UpdateData(IRepository repository, bool forServer)
        {
            groups.Clear();
            if (string.IsNullOrEmpty(group))
                return;
            groups.Add(group);
            IGroup own = repository.Groups[group];
            if (own != null)
                groups.AddRange(own.AllSuperGroups);
        }
    }
}
