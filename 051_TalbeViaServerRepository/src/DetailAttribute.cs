/*
 * Describes a list column of a many-to-many child whose data lives in an attribute of the child's
 * link entity. The constructor keeps the raw repository values and takes the owner from the child.
 * UpdateData then looks up the link entity and the source attribute by name. Only after that do
 * the members that read sourceAttribute work: Column, Type, EnumValues, the formats, and
 * DefaultWidth when it is zero. The key, calculated and auto-increment flags are constant, and
 * Join throws RepositoryException.
 */
using System;
using System.Collections.Generic;
using TalbeVia.Repository;
using System.Reflection;
using log4net;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Server.Repository.Interfaces;

namespace TalbeVia.Server.Repository
{
    /// <summary>
    /// Атрибут списка "многие ко многим": значение берётся из атрибута связной сущности списка.
    /// После UpdateData большая часть описания берётся из этого исходного атрибута.
    /// </summary>
    public sealed class DetailAttribute : DataMember, IServerDetailAttribute
    {
        /// <summary>
        /// Shared by all instances and handed to each RepositoryException thrown below.
        /// </summary>
        static ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly Many2ManyChild sourceChild;
        private readonly string sourceAttributeName;
        /// <summary>
        /// Null until _UpdateData resolves it by sourceAttributeName in the link entity; only
        /// Length checks it for null.
        /// </summary>
        private IServerAttribute sourceAttribute;
        /// <summary>
        /// Starts with the create and update roles given to the constructor and is replaced once by
        /// _UpdateData.
        /// </summary>
        private AttributeRole _role;
        private readonly string formatString;
        private readonly string sqlFormatString;
        private readonly int defaultWidth;
        private readonly string exprForCreation;
        private readonly string exprForUpdate;
        private readonly string visibleIndex;
        private readonly bool _isLinkKey;
        private readonly string _autoSearchIndex;

        public DetailAttribute(Many2ManyChild child, string name, string group, string sourceAttributeName,
            string caption, string formatString, int defaultWidth, string sqlFormatString, string exprForCreation,
            string exprForUpdate, string attrcreateRole, string attrupdateRole, string visibleIndex, bool linkKey,
            string autoSearchIndex)
            : base(child.Owner, name, group, caption, defaultWidth)
        {
            sourceChild = child;
            this.sourceAttributeName = sourceAttributeName;
            this.formatString = formatString;
            this.sqlFormatString = sqlFormatString;
            this.defaultWidth = defaultWidth;
            this.exprForCreation = exprForCreation;
            this.exprForUpdate = exprForUpdate;
            _role = new AttributeRole(attrcreateRole, attrupdateRole);
            this.visibleIndex = visibleIndex;
            _isLinkKey = linkKey;
            _autoSearchIndex = autoSearchIndex;
        }

        public IServerMany2ManyChild SourceChild
        {
            get { return sourceChild; }
        }

        IMany2ManyChild IDetailAttribute.SourceChild
        {
            get { return sourceChild; }
        }

        public IServerAttribute SourceAttribute
        {
            get { return sourceAttribute; }
        }

        IAttribute IDetailAttribute.SourceAttribute
        {
            get { return sourceAttribute; }
        }

        /// <summary>
        /// Ключ - если исходный атрибут является ключом БД, либо ключом модели у сущности, которая
        /// может использовать ключи БД.
        /// </summary>
        public bool IsSourceAttributeModelOrDataBasePK
        {
            get
            {
                // Example: a source attribute that is a model key but not a database key counts
                // only when SourceChild.Entity has CanUseDBID. A database key always counts.
                // Either way, the source attribute must already be resolved.
                return (SourceAttribute.ModelPrimaryKey && SourceChild.Entity.CanUseDBID) ||
                    SourceAttribute.DatabasePrimaryKey;
            }
        }

        public bool IsLinkKey
        {
            get { return _isLinkKey; }
        }

        /// <summary>
        /// Пустой или нечисловой текст даёт -1.
        /// </summary>
        public int AutoSearchIndex
        {
            get
            {
                int value;
                return int.TryParse(_autoSearchIndex, out value) ? value : -1;
            }
        }

        public int VisibleIndex
        {
            get
            {
                int value;
                // For example, "3" gives 3, while null, "" or "abc" give -1, so -1 stands for no
                // index; AutoSearchIndex parses the same way.
                return int.TryParse(visibleIndex, out value) ? value : -1;
            }
        }

        public int Length
        {
            // The only member that tolerates an unresolved source attribute: before _UpdateData it
            // reports 0.
            get { return sourceAttribute != null ? sourceAttribute.Length : 0; }
        }

        public IDictionary<int, EnumValue> EnumValues
        {
            get { return sourceAttribute.EnumValues; }
        }

        public AttributeRole RoleForAttribute
        {
            get { return _role; }
        }

        public string Column
        {
            get { return sourceAttribute.Column; }
        }

        public DataTypes Type
        {
            get { return sourceAttribute.Type; }
        }

        public DataTypes PhysicalType
        {
            get { return sourceAttribute.PhysicalType; }
        }

        IServerEntity IServerAttribute.Owner
        {
            get { return Owner; }
        }

        public IJoin Join
        {
            // Своей таблицы у атрибута списка нет: соединение берётся у исходного атрибута.
            get { throw new RepositoryException("Попытка получить Join у DetailAttribute", log); }
        }

        /// <summary>
        /// This attribute itself never counts as a key, calculated or auto-increment; whether its
        /// source is a key is asked through IsSourceAttributeModelOrDataBasePK.
        /// </summary>
        public bool ModelPrimaryKey
        {
            get { return false; }
        }

        public bool DatabasePrimaryKey
        {
            get { return false; }
        }

        public bool Calculated
        {
            get { return false; }
        }

        public string CalculatedExpression
        {
            get { return string.Empty; }
        }

        public bool IsAutoIncrement
        {
            get { return false; }
        }

        /// <summary>
        /// Ноль означает, что ширина не задана, и берётся ширина исходного атрибута.
        /// </summary>
        public new int DefaultWidth
        {
            // Example: a width of 120 from the repository wins, while 0 falls back to the source
            // attribute's width, which needs _UpdateData first. Access through a DataMember
            // reference reaches the hidden base property and gets the raw value, 0 included.
            get { return defaultWidth != 0 ? defaultWidth : sourceAttribute.DefaultWidth; }
        }

        public string FormatString
        {
            // The own format goes first and the source attribute's second to StringUtils.GetValue.
            // sourceAttribute must be resolved even when an own format is set, because its
            // FormatString is read before the call.
            get { return StringUtils.GetValue(formatString, sourceAttribute.FormatString); }
        }

        public string SQLFormatString
        {
            get { return StringUtils.GetValue(sqlFormatString, sourceAttribute.SQLFormatString); }
        }

        public string ExprForCreation
        {
            get { return exprForCreation; }
        }

        public string ExprForUpdate
        {
            get { return exprForUpdate; }
        }

        public string ParentFieldName
        {
            get { return string.Empty; }
        }

        public int KeyNumber
        {
            get { return 0; }
        }

        public void FindVisibleIndexes(string name)
        {
        }

        public bool TryParseEnumValue(string text, out int key)
        {
            return sourceAttribute.TryParseEnumValue(text, out key);
        }

        /// <summary>
        /// Исходный атрибут ищется в связной сущности списка, а не в сущности-владельце. После
        /// этого роли атрибута - "Unused": значение пишется только через связную сущность.
        /// </summary>
        protected override bool _UpdateData(IServerRepository repository)
        {
            // Groups are refreshed first; the base result is ignored because
            // DataMember._UpdateData always returns true.
            base._UpdateData(repository);

            // The link entity is found by the child's LinkEntityName, not through the owner. A
            // missing entity or attribute raises RepositoryException rather than returning false.
            IServerEntity linkedEntity = repository.GetEntity(sourceChild.LinkEntityName);
            if (linkedEntity == null)
            {
                throw new RepositoryException("Не удалось найти сущность '" + sourceChild.LinkEntityName
                    + "' для дочернего отношения '" + Name + "' сущности '" + Owner + "'", log);
            }

            sourceAttribute = linkedEntity.GetAttribute(sourceAttributeName);
            if (sourceAttribute == null)
            {
                throw new RepositoryException("Не удалось найти атрибут '" + sourceAttributeName + "' в сущности '"
                    + linkedEntity + "' для атрибута '" + Name + "' списка '" + sourceChild + "' сущности '" + Owner + "'", log);
            }

            // From here on, the create and update roles passed to the constructor are no longer
            // visible.
            _role = new AttributeRole("Unused", "Unused");
            return true;
        }
    }
}
