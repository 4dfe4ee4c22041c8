/*
 * Models an attribute whose data comes from an attribute of another entity, reached through a
 * reference attribute of the owner. Until _UpdateData runs, it holds only the configured strings.
 * _UpdateData resolves the reference and then the source attribute by name, and sets the role
 * according to whether the source is a model key. It then fills a missing visible index and the
 * source attribute's length by searching the source's entity and its parent entities. Column,
 * type, enum values, width and formats pass through to, or fall back on, the resolved source
 * attribute, so they need _UpdateData to have succeeded first.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using TalbeVia.Repository;
using System.Reflection;
using log4net;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Server.Repository.Interfaces;

namespace TalbeVia.Server.Repository
{
    public class LinkedAttribute : DataMember, IServerLinkedAttribute
    {
        static ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Reference on the same entity whose target entity holds the source attribute; the base
        /// constructor takes its owner from it.
        /// </summary>
        private ReferenceAttribute sourceReference;
        /// <summary>
        /// Null until _UpdateData resolves sourceAttributeName on the reference's target entity.
        /// </summary>
        IServerAttribute sourceAttribute;
        string sourceAttributeName;
        protected AttributeRole AttrRole;

        string formatString = "";
        string sqlFormatString = "";
        int defaultWidth;
        string exprForCreation = "";
        protected string exprForUpdate = "";
        /// <summary>
        /// Kept as text; empty means not configured, which lets FindVisibleIndexes fill it from the
        /// source.
        /// </summary>
        protected string visibleIndex = "";
        string _autoSearchIndex;

        public LinkedAttribute(ReferenceAttribute reference, string name, string group,
            string sourceAttributeName, string caption, string formatString,
            int defaultWidth, string sqlFormatString, string exprForCreation, string exprForUpdate,
            string attrcreateRole, string attrupdateRole, string visibleIndex, string autoSearchIndex)
            : base(reference.Owner, name, group, caption, defaultWidth)
        {
            log.Debug("Конструктор, вход owner='" + Owner.Name + "' name='" + name + "'");

            sourceReference = reference;
            this.sourceAttributeName = sourceAttributeName;
            this.formatString = formatString;
            this.sqlFormatString = sqlFormatString;
            this.defaultWidth = defaultWidth;
            this.exprForCreation = exprForCreation;
            this.exprForUpdate = exprForUpdate;
            // Provisional: _UpdateData overwrites it with either the reference's role or Unused
            // for both create and update.
            this.AttrRole = new AttributeRole(attrcreateRole, attrupdateRole);
            this.visibleIndex = visibleIndex;
            this._autoSearchIndex = autoSearchIndex;

            log.Debug("Конструктор, выход");
        }

        IReferenceAttribute ILinkedAttribute.SourceReference
        {
            get { return sourceReference; }
        }

        public IServerAttribute SourceAttribute
        {
            get
            {
                return sourceAttribute;
            }
        }

        public IServerReferenceAttribute SourceReference
        {
            get { return sourceReference; }
        }

        IAttribute ILinkedAttribute.SourceAttribute
        {
            get { return sourceAttribute; }
        }

        public void SetLength(int value)
        {
            throw new NotImplementedException();
        }

        public int AutoSearchIndex
        {
            get
            {
                int value;
                // Empty, null or non-numeric text yields -1; for example, "2" gives 2 and "" gives
                // -1.
                if(!int.TryParse(_autoSearchIndex, out value))
                {
                    value = -1;
                }
                return value;
            }
        }

        /// <summary>
        /// Parsed the same way as AutoSearchIndex, with -1 meaning no index; after _UpdateData the
        /// text may have been copied from the source attribute.
        /// </summary>
        public int VisibleIndex
        {
            get
            {
                int value;
                if (int.TryParse(visibleIndex, out value))
                {
                    return value;
                }
                
                return -1;
            }
        }

        /// <summary>
        /// Enum values belong to the source attribute, so this always throws.
        /// </summary>
        public EnumValue AddEnumValue(string number, string stringValue, string resName)
        {
            throw new NotImplementedException(
                "У прилинкованных атрибутов эта функция не имеет смысла");
        }

        public int Length
        {
            get
            {
                // Before resolution there is no source attribute, and the length reads as 0.
                if (sourceAttribute != null)
                {
                    return sourceAttribute.Length;
                }
                return 0;
            }
        }

        public IDictionary<int, EnumValue> EnumValues
        {
            get
            {
                return sourceAttribute.EnumValues;
            }
        }
        public string ExprForUpdate
        {
            get { return exprForUpdate; }
        }

        public TalbeVia.Repository.AttributeRole RoleForAttribute
        {
            get
            {
                return AttrRole;
            }
            set
            {
                AttrRole = value;
            }
        }

        public string Column
        {
            get { return sourceAttribute.Column; }
        }
        public DataTypes Type
        {
            get { return sourceAttribute.Type; }
        }

        IServerEntity IServerAttribute.Owner
        {
            get { return Owner; }
        }

        /// <summary>
        /// A linked attribute has no join of its own; its table is reached through the source
        /// reference.
        /// </summary>
        public IJoin Join
        {
            get { throw new RepositoryException("Попытка получить Join у LinkedAttribute", log); }
        }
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
        public ICollection DependOnAttributes
        {
            get { return null; }
        }
        public int DefaultWidth
        {
            get
            {
                // A configured width of 0 means the source's width is used; for example, 0 here
                // and 120 on the source gives 120.
                if (defaultWidth != 0)
                {
                    return defaultWidth;
                }
                else
                {
                    return sourceAttribute.DefaultWidth;
                }
            }
        }
        public string FormatString
        {
            get { return StringUtils.GetValue(formatString, sourceAttribute.FormatString); }
        }
        public string SQLFormatString
        {
            get
            {
                return StringUtils.GetValue(sqlFormatString, sourceAttribute.SQLFormatString);
            }
            internal set
            {
                sqlFormatString = value;
            }
        }
        public string ExprForCreation
        {
            get { return exprForCreation; }
        }
        public bool IsAutoIncrement
        {
            get { return false; }
        }
        public DataTypes PhysicalType
        {
            get
            {
                return sourceAttribute.PhysicalType;
            }
        }

        /// <summary>
        /// Returns false when the base step fails or the reference's target entity is not yet
        /// resolved, and throws when the source attribute name is missing on that entity.
        /// </summary>
        protected override bool _UpdateData(IServerRepository repository)
        {
            log.Debug("Метод UpdateData, вход");

            if (!base._UpdateData(repository))
            {
                return false;
            }

            // The reference must be resolved first, since its ServerEntity is where the source
            // attribute is looked up.
            sourceReference.UpdateData(repository);

            if (sourceReference.ServerEntity == null)
            {
                return false;
            }

            sourceAttribute = this.sourceReference.ServerEntity.GetAttribute(sourceAttributeName);
            if (sourceAttribute == null)
            {
                throw new RepositoryException("Не удалось найти атрибут или ссылку '"
                    + sourceAttributeName + "' в сущности '" + sourceReference.Entity.Name
                    + "' для прилинкованного атрибута '" + Name + "' сущности '" + Owner.Name + "'", log);
            }

            // A source that is a Member is brought up to date before its role, index and length
            // are read.
            var member = sourceAttribute as Member;
            if (member != null)
            {
                member.UpdateData(repository);
            }

            if (sourceAttribute.ModelPrimaryKey)
            {
                // если исходный ключевой атрибут, то роль такая же как у ссылки
                this.AttrRole = sourceReference.RoleForAttribute;
            }
            else
            {
                // если неисходный ключевой атрибут, то он вычисляется в триггерах
                // и пишется только по команде WriteLinkedValue
                // или не пишется вообще, если приходит в режиме модификации
                AttrRole = new AttributeRole("Unused", "Unused");
            }

            // Both searches start at the entity that declares the source attribute and then climb
            // through its parents.
            FindVisibleIndexes(this.sourceAttribute.Owner.Name);
            UpdateLength(sourceAttribute.Owner.Name);

            log.Debug("Метод UpdateData, выход");

            return true;
        }

        /// <summary>
        /// Finds a usable length for the source attribute. It first takes the same-named attribute
        /// on the named entity if that attribute's length is non-zero and it is not itself linked;
        /// otherwise it runs the same search on each parent via UpdateLength2. Each match is
        /// written into the source attribute with AttributeBuilder.SetLength.
        /// </summary>
        public void UpdateLength(string name)
        {
            if (sourceAttribute != null)
            {
                var ent = this.Owner.Repository.GetEntity(name);
                if (ent != null)
                {
                    var atr = ent.GetAttribute(sourceAttribute.Name);
                    if (atr != null)
                    {
                        int len = atr.Length;
                        if (len != 0 && !(atr is LinkedAttribute))
                        {
                            AttributeBuilder.SetLength(sourceAttribute, len);
                        }
                        else
                        {
                            UpdateLength2(name);
                        }
                    }
                }
                // Runs whatever the check above found, so the parents are searched too, and a
                // usable length on a parent is set after the one taken from the named entity.
                UpdateLength2(name);
            }
        }

        /// <summary>
        /// Visits each entity in ParentNames. A parent with a usable length sets it, and any other
        /// attribute found there sends the search further up through UpdateLength; an entity with
        /// no parents ends the walk.
        /// </summary>
        private void UpdateLength2(string name)
        {
            var ent = this.Owner.Repository.GetEntity(name);

            if (ent.ParentNames != null && ent.ParentNames.Count > 0)
            {
                foreach (string key in ent.ParentNames)
                {
                    var par = this.Owner.Repository.GetEntity(key);
                    if (par != null)
                    {
                        var atr = par.GetAttribute(sourceAttribute.Name);
                        if (atr != null)
                        {
                            int len = atr.Length;
                            if (len != 0 && !(atr is LinkedAttribute))
                            {
                                AttributeBuilder.SetLength(sourceAttribute, len);
                            }
                            else
                            {
                                UpdateLength(key);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills visibleIndex only while it is empty, so a configured index is kept. The first
        /// same-named attribute found with an index other than -1 supplies it, and -1 sends the
        /// search on to the parents.
        /// </summary>
        public void FindVisibleIndexes(string name)
        {
            if (sourceAttribute != null)
            {
                var ent = this.Owner.Repository.GetEntity(name);
                if (String.IsNullOrEmpty(visibleIndex) && ent != null)
                {
                    var atr = ent.GetAttribute(sourceAttribute.Name);
                    if (atr != null)
                    {
                        int idx = atr.VisibleIndex;
                        if (idx != -1)
                        {
                            visibleIndex = idx.ToString();
                        }
                        else
                        {
                            FindVisibleIndexes2(name);
                        }
                    }
                }
                // Also runs after the direct check; FindVisibleIndexes2 does nothing once
                // visibleIndex already holds a value.
                FindVisibleIndexes2(name);
            }
        }

        public int KeyNumber
        {
            get { return 0; }
        }

        public string ParentFieldName
        {
            get { return ""; }
        }

        /// <summary>
        /// The text is parsed against the source attribute's own enum values.
        /// </summary>
        public bool TryParseEnumValue(string text, out int key)
        {
            return sourceAttribute.TryParseEnumValue(text, out key);
        }

        /// <summary>
        /// Walks ParentNames in the same way as UpdateLength2, recursing through FindVisibleIndexes
        /// for a parent whose attribute has no index.
        /// </summary>
        private void FindVisibleIndexes2(string name)
        {
            var ent = this.Owner.Repository.GetEntity(name);
            if (String.IsNullOrEmpty(visibleIndex) && ent.ParentNames != null && ent.ParentNames.Count > 0)
            {
                foreach (string key in ent.ParentNames)
                {
                    var par = this.Owner.Repository.GetEntity(key);
                    if (par != null)
                    {
                        var atr = par.GetAttribute(sourceAttribute.Name);
                        if (atr != null)
                        {
                            int idx = atr.VisibleIndex;
                            if (idx != -1)
                            {
                                visibleIndex = idx.ToString();
                            }
                            else
                            {
                                FindVisibleIndexes(key);
                            }
                        }
                    }
                }
            }
        }
    }
}
