/*
 * Models the named members of an entity. The generic Member base keeps the owner, the name and a
 * caption that internal code can replace. The non-generic Member fixes the owner type to Entity,
 * and DataMember adds a default width and group membership held in MemberGroups. The group list
 * starts with only the member's own group and gains that group's super-groups when UpdateData runs
 * with a repository, which rebuilds the list from scratch each time.
 */
namespace TalbeVia.Repository
{
    using System;
    using System.Collections.Generic;
    using TalbeVia.Common.Interfaces.Repository.Interfaces;
    using TalbeVia.Repository.Interfaces;

    /// <summary>
    /// Член сущности: имя, подпись и сущность-владелец. Общая основа клиентских и серверных членов,
    /// которые различаются только типом владельца.
    /// </summary>
    public abstract class Member<TOwner> : IMember where TOwner : class, IEntity
    {
        private readonly TOwner owner;
        private readonly string name;
        private string caption;

        protected Member(TOwner owner, string name, string caption)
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

        public TOwner Owner
        {
            get { return owner; }
        }

        /// <summary>
        /// The explicit IMember implementation hands out the same owner typed as IEntity, while the
        /// public Owner keeps the specific TOwner type.
        /// </summary>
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
    /// Член клиентской сущности.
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
    }

    /// <summary>
    /// Группы члена сущности: собственная группа первой, за ней её надгруппы, известные репозиторию.
    /// </summary>
    internal sealed class MemberGroups
    {
        private readonly string group;
        private readonly List<string> groups = new List<string>();

        internal MemberGroups(string group)
        {
            this.group = group;
            // A null or empty group leaves the list empty, and Update keeps it empty.
            if (!string.IsNullOrEmpty(group))
                groups.Add(group);
        }

        internal ICollection<string> Items
        {
            // AsReadOnly wraps the live list, so a view taken earlier reflects later Update calls.
            get { return groups.AsReadOnly(); }
        }

        internal bool Contains(string group)
        {
            // Matching ignores case: with Items Price and Finance, Contains("finance") is true.
            return groups.Exists(g => string.Equals(g, group, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Вызывается после загрузки всех модулей: пересобирает надгруппы по группам репозитория.
        /// </summary>
        internal void Update(IGroupCollection repositoryGroups)
        {
            // Clearing first means a repeated call rebuilds the list rather than appending the
            // super-groups again.
            groups.Clear();
            if (string.IsNullOrEmpty(group))
                return;
            groups.Add(group);
            // When the lookup gives null, only the own group stays. For "Price", whose repository
            // group lists the super-groups "Finance" and "Root", Items becomes Price, Finance,
            // Root in the order AllSuperGroups yields.
            IGroup own = repositoryGroups[group];
            if (own != null)
                groups.AddRange(own.AllSuperGroups);
        }
    }

    /// <summary>
    /// Член сущности, хранящий данные: входит в группу атрибутов и во все её надгруппы.
    /// </summary>
    public abstract class DataMember : Member, IDataMember
    {
        private readonly MemberGroups groups;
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
            groups = new MemberGroups(group);
            this.defaultWidth = defaultWidth;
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
            // A member whose Caption is null or empty, including one built by the constructors
            // that pass null, is hidden from the GUI. SetCaption can change this later.
            get { return !string.IsNullOrEmpty(Caption); }
        }

        public int DefaultWidth
        {
            get { return defaultWidth; }
        }

        /// <summary>
        /// Refreshes group membership from repository.Groups; the super-groups stay absent until
        /// this runs.
        /// </summary>
        internal virtual void UpdateData(IRepository repository, bool forServer)
        {
            groups.Update(repository.Groups);
        }
    }
}
