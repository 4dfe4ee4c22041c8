/*
 * Describes how an entity's tables are joined. RootJoin is the entity's base table and always
 * counts as required for creation, while Join adds a table linked to another of the entity's
 * tables through a column pair. Join finds its parent join by table name in UpdateData, so the
 * join it points at must already be registered with the owning entity when UpdateData runs.
 */
using System;
using log4net;
using System.Reflection;
namespace TalbeVia.Server.Repository
{
    using CommonTypes.Utils;
    using Server.Repository.Interfaces;

    public class RootJoin : TalbeVia.Repository.IJoin
    {
        static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        IServerEntity _owner;
        public RootJoin(IServerEntity owner, string table, string alias, string view)
            : this(owner, table, alias)
        {
            View = view;
        }

        public RootJoin(IServerEntity owner, string table, string alias)
        {
            log.DebugFormat("Конструктор, вход, owner=`{0}`, alias=`{1}`", owner, alias);
            _owner = owner;
            Table = table;
            Alias = StringUtils.GetValue(alias, table);
            log.Debug("Конструктор, выход");
        }

        #region IJoin Members

        public string Alias { get; private set; }

        public IServerEntity Owner {
            get {
                return ServerEntity;
            }
        }

        public string Table { get; private set; }

        public string View { get; private set; }

        /// <summary>
        /// The setter throws, so only a subclass that overrides the property with its own storage,
        /// as Join does, can assign it.
        /// </summary>
        public virtual bool RequiredForCreate {
            get { return true; }
            protected set { throw new NotImplementedException(); }
        }

        #endregion

        protected IServerEntity ServerEntity {
            get {
                return _owner;
            }
        }

        /// <summary>
        /// The base table has nothing to resolve.
        /// </summary>
        internal virtual void UpdateData()
        {
        }
    }

    public sealed class Join : RootJoin, TalbeVia.Repository.IAddedJoin
    {
        static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Holds the table name until UpdateData turns it into FromJoin.
        /// </summary>
        readonly string _fromTable;

        public Join(IServerEntity owner, string table, string alias, string fromColumn, string fromTable, string toColumn, bool required, string createRole)
            : base(owner, table, alias)
        {
            log.DebugFormat("Конструктор, вход, owner=`{0}` alias=`{1}`", owner, alias);
            _fromTable = fromTable;
            FromColumn = fromColumn;
            ToColumn = StringUtils.GetValue(toColumn, "ID");
            Required = required;
            // Example: required true with createRole "Unused" gives false, and required false
            // always gives false. This assignment reaches the overriding auto-property, not the
            // throwing base setter.
            RequiredForCreate = required && "Unused" != createRole;
            log.Debug("Конструктор, выход");
        }

        #region IJoin Members

        /// <summary>
        /// Null until UpdateData succeeds.
        /// </summary>
        public TalbeVia.Repository.IJoin FromJoin { get; private set; }

        public string FromColumn { get; private set; }
        
        public string ToColumn { get; private set; }

        public bool Required { get; private set; }

        public override bool RequiredForCreate { get; protected set; }

        #endregion

        internal override void UpdateData()
        {
            log.Debug("Метод UpdateData, вход");

            // Looks up the join by table name on the owning entity; if none is found, loading
            // stops with a RepositoryException that names the table, the alias and the entity.
            FromJoin = ServerEntity.GetJoin(this._fromTable);
            if (FromJoin == null) {
                throw new TalbeVia.Repository.RepositoryException(log,
                    "Не удалось найти родительскую таблицу `{0}` для соединения `{1}` сущности `{2}`",
                        _fromTable, Alias, Owner);
            }

            log.Debug("Метод UpdateData, выход");
        }
    }
}
