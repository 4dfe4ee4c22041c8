/*
 * Models an attribute that refers from its owner entity to another entity, known only by name at
 * construction. The constructor stores the target name and flags. _UpdateData later resolves the
 * target entity and collects the linked attributes that point back through this reference. It also
 * fixes the model-key link, the attribute type, the referenced field and a fallback physical type.
 * Until _UpdateData succeeds, Entity, ReferencedModelPK, ReferencedField and LinkedAttributes stay
 * null. AddLinkedAttribute registers new linked attributes on the owner, which is where
 * _UpdateData finds them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Repository;
using TalbeVia.Server.Repository.Interfaces;
using log4net;
using IAttribute = TalbeVia.Repository.IAttribute;
using ISimpleDataMember = TalbeVia.Repository.ISimpleDataMember;

namespace TalbeVia.Server.Repository
{
    public class ReferenceAttribute : Attribute, IServerReferenceAttribute
    {
        protected bool required;
        private IServerEntity entity;
        private string entityName;
        private bool columnIsDatabaseKey;
        private LinkedAttribute referencedModelPK;
        /// <summary>
        /// Points to this instance only when the column is a database key; otherwise it stays null.
        /// </summary>
        private Attribute databaseAttribute;

        private IServerAttribute referencedField;

        /// <summary>
        /// Set to true only when _UpdateData falls back to picking a model key of the target by
        /// KeyNumber.
        /// </summary>
        private bool columnIsModelKey;

        private static ILog log =
            LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private IList<ILinkedAttribute> _linkedAttributes;

        /// <summary>
        /// Fallback for PhysicalType, copied from the source attribute of the referenced model key
        /// during _UpdateData.
        /// </summary>
        private DataTypes _sourcePhysicalType;

        /// <summary>
        /// The base receives default(DataTypes) as the type; the real type is assigned in
        /// _UpdateData from the referenced model key.
        /// </summary>
        public ReferenceAttribute(Entity owner, string name, string group, string column, string table,
            bool isModelPK, bool isDatabasePK, bool columnIsdbPK, bool isRequired,
            string calculatedExpression, string exprForCreation, string exprForUpdate,
            string attrcreateRole, string attrupdateRole,
            string toEntity, string visibleIndex, string length, int keyNumber, string parentFieldName,
            DataTypes physicalType, string autoSearchIndex)
            : base(owner, name, default(DataTypes), group, column, table, isModelPK, isDatabasePK, calculatedExpression,
            exprForCreation, exprForUpdate, attrcreateRole, attrupdateRole, null, null, 0, null, visibleIndex, length, keyNumber, parentFieldName, physicalType,
            autoSearchIndex)
        {
            log.Debug(string.Format("Конструктор, вход owner='{0}' name='{1}'", owner.Name, name));
            this.entityName = toEntity;
            this.columnIsDatabaseKey = columnIsdbPK;
            required = isRequired;
            if (columnIsdbPK)
                databaseAttribute = this;
            log.Debug("Конструктор, выход");
        }

        public override string Caption
        {
            get
            {
                // The target entity is null until _UpdateData or ResolvedEntity has looked it up,
                // so the caption is empty before that.
                if (Entity != null)
                {
                    return StringUtils.GetValue(base.Caption, Entity.Caption);
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        IEntity IReferenceAttribute.Entity
        {
            get { return entity; }
        }

        public IServerEntity Entity
        {
            get { return entity; }
        }

        public IServerLinkedAttribute ReferencedModelPK
        {
            get { return referencedModelPK; }
        }

        public IServerAttribute DatabaseAttribute
        {
            get { return databaseAttribute; }
        }

        ILinkedAttribute IReferenceAttribute.ReferencedModelPK
        {
            get { return referencedModelPK; }
        }

        public bool Required
        {
            get { return required; }
        }

        public IServerAttribute ReferencedField
        {
            get { return referencedField; }
        }

        public IServerEntity ServerEntity
        {
            get
            { return entity; }
        }

        public bool ColumnIsModelKey
        {
            get { return columnIsModelKey; }
        }

        /// <summary>
        /// The read-only wrapper is assigned in _UpdateData and is null before then.
        /// </summary>
        public IList<ILinkedAttribute> LinkedAttributes
        {
            get { return _linkedAttributes; }
        }

        public override DataTypes PhysicalType
        {
            get
            {
                var result = RawPhysicalType;
                // A zero raw type means none was given explicitly, so the type comes from the
                // referenced model key's source attribute.
                if (result != 0)
                    return result;
                return _sourcePhysicalType;
            }
        }

        public LinkedAttribute AddLinkedAttribute(string name, string group, string sourceAttributeName, SortModes sortMode, string caption,
            string formatString, int defaultWidth, string sqlFormatString, string exprForCreation, string exprForUpdate,
            string attrcreateRole, string attrupdateRole, string visibleIndex, string autoSearchIndex)
        {
            log.Debug("Метод AddLinkedAttribute, вход");
            LinkedAttribute result = new LinkedAttribute(this, name, group, sourceAttributeName, caption, formatString, defaultWidth, sqlFormatString,
                exprForCreation, exprForUpdate, attrcreateRole, attrupdateRole, visibleIndex, autoSearchIndex);
            // Registering the attribute on the owner is what lets _UpdateData find it later
            // through Owner.AllAttributes.
            Owner.AddAttribute(result, sortMode);
            log.Debug("Метод AddLinkedAttribute, выход");
            return result;
        }


        protected override bool _UpdateData(IServerRepository repository)
        {
            log.Debug("Метод UpdateData, вход");

            if (!base._UpdateData(repository))
                return false;

            entity = repository.GetEntity(entityName);

            if (entity == null)
            {
                RepositoryClass.RegisterValidationError(this, log,
                    string.Format("Не удалось найти сущность '{0}' для ссылки '{1}' сущности '{2}'", entityName, Name,
                        Owner.Name));
                return false;
            }

            // Only linked attributes whose SourceReference is this exact instance belong to the
            // reference. The list is wrapped rather than copied, so the later Insert also shows in
            // LinkedAttributes.
            var linkedAttributes = Owner.AllAttributes.OfType<ILinkedAttribute>().Where(l => l.SourceReference == this).ToList();
            _linkedAttributes = linkedAttributes.AsReadOnly();
            var result = true;

            referencedModelPK = null;
            // With no model keys on the target, referencedModelPK stays null and the type keeps
            // its earlier value.
            if (entity.ModelKeys.Count > 0)
            {
                foreach (var linkedAttribute in linkedAttributes.OfType<LinkedAttribute>())
                {
                    // A failed update only marks the result and the loop goes on. The first
                    // attribute that updates and whose source is a model primary key is chosen,
                    // and the loop stops there, so any later linked attributes are not updated
                    // here.
                    if (!linkedAttribute.UpdateData(repository))
                        result = false;
                    else if (linkedAttribute.SourceAttribute.ModelPrimaryKey)
                    {
                        referencedModelPK = linkedAttribute;
                        type = linkedAttribute.Type;
                        break;
                    }

                }

                // No linked attribute exposes the key, so a synthetic one named after this
                // reference is built on the single model key. It is placed first in the list.
                if (result && referencedModelPK == null)
                {
                    // Construct reference's model primary key
                    referencedModelPK = new LinkedAttribute(this, Name, "", entity.SingleModelKey.Name, null, null, 0, null,
                        null,
                        null, null, null, null, null);
                    linkedAttributes.Insert(0, referencedModelPK);
                    if (!referencedModelPK.UpdateData(repository))
                        result = false;

                    type = entity.SingleModelKey.Type;
                }
            }

            if (!result)
                return false;

            // The referenced field is chosen in priority order: an explicit parent field name,
            // then the database key, and otherwise the model key at position KeyNumber. For
            // example, KeyNumber 1 selects the second model key.
            if (!String.IsNullOrEmpty(ParentFieldName))
                referencedField = ServerEntity.GetAttribute(ParentFieldName);
            else if (columnIsDatabaseKey)
                referencedField = Entity.SingleDatabaseKey;
            else
            {
                referencedField = Entity.ModelKeys[KeyNumber];
                columnIsModelKey = true;
            }

            // Taken from referencedModelPK, which is only set when the referenced entity has at least
            // one model key; otherwise it stays unset.
            _sourcePhysicalType = referencedModelPK != null
                ? referencedModelPK.SourceAttribute.PhysicalType
                : default(DataTypes);

            // Both calls pass the target entity's name rather than the resolved entity.
            FindVisibleIndexes(entityName);
            UpdateLength(entityName);

            log.Debug("Метод UpdateData, выход");

            return true;
        }

        /// <summary> Сущность, на которую ссылается атрибут. </summary>
        public IEntity ResolvedEntity
        {
            get
            {
                // The lookup result is cached in the same field that Entity returns, so Entity
                // becomes non-null even without _UpdateData.
                if (entity == null)
                    entity = Owner.Repository.GetEntity(entityName);
                return entity;
            }
        }
    }
}
