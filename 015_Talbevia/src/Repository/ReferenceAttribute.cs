/*
 * Attribute that refers to another entity by name. The target name and the required flag are kept
 * from construction. UpdateData, after the base update, resolves the target entity and collects
 * the owner's linked attributes whose source reference is this attribute. It then picks the one
 * carrying the target's model primary key, or creates one when none does, and that choice sets
 * this attribute's type. AddLinkedAttribute registers new linked attributes on the owning entity.
 */
using System;
using log4net;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using TalbeVia.Repository.Interfaces;
using TalbeVia.CommonTypes.ServerTypes;

namespace TalbeVia.Repository
{
	public class ReferenceAttribute : Attribute, IReferenceAttribute
	{
		public ReferenceAttribute(Entity owner, string name, string group, string column,
			bool isModelPK, bool isDatabasePK, bool isRequired, bool calculated, 
			string attrcreateRole, string attrupdateRole, string toEntity, string visibleIndex, string length, int keyNumber, string autoSearchIndex)
            : base(owner, name, DataTypes.Unknown, group, column, isModelPK, isDatabasePK, calculated, attrcreateRole, attrupdateRole,
			null, null, 0, visibleIndex, length, keyNumber, autoSearchIndex)
		{
			log.Debug("Конструктор, вход owner='" + owner.Name + "' name='" + name + "'");
			this.entityName = toEntity;
			this.required = isRequired;
			log.Debug("Конструктор, выход");
		}

		public override string Caption
		{
			get 
			{
				// The caption is empty until the target entity has been resolved.
				if (Entity != null)
				{
					return InternalStringUtils.GetValue(base.Caption, Entity.Caption);
				}
				return string.Empty;
			}
		}

		public IEntity Entity
		{
			get { return entity; }
		}

		public ILinkedAttribute ReferencedModelPK
		{
			get { return referencedModelPK; }
		}

		public bool Required
		{
			get { return required; }
		}

		public IList<ILinkedAttribute> LinkedAttributes
		{
			get { return _linkedAttributes; }
		}

		public LinkedAttribute AddLinkedAttribute(string name, string group, string sourceAttributeName, SortModes sortMode, string caption, string formatString, int defaultWidth,
			string sqlFormatString, string attrcreateRole, string attrupdateRole, string visibleIndex, string autoSearchIndex)
		{
			log.Debug("Метод AddLinkedAttribute, вход");

			LinkedAttribute linkedAttribute = new LinkedAttribute(this, name, group, sourceAttributeName, caption, formatString, defaultWidth, attrcreateRole,
				attrupdateRole, visibleIndex, autoSearchIndex);
			// The new attribute is stored on the owner entity, not here, so LinkedAttributes only
			// lists it after the next UpdateData.
			this.Owner.AddAttribute(linkedAttribute, sortMode);
			
			log.Debug("Метод AddLinkedAttribute, выход");
			return linkedAttribute;
		}

        internal override void UpdateData(IRepository repository, bool forServer)
		{
			log.Debug("Метод UpdateData, вход");

			base.UpdateData(repository, forServer);

			entity = repository.GetEntity(this.entityName);
			if (this.entity == null)
			{
				// A missing target is recorded as a validation error and the method returns
				// without throwing. LinkedAttributes, the key and the type are then left as they
				// were.
				RepositoryClass.RegisterValidationError(this, log, "Не удалось найти сущность '" + this.entityName + "' для ссылки '" + Name + "' сущности '" + Owner.Name + "'");
				return;
			}

			// The identity comparison keeps only linked attributes built for this reference, even
			// when another reference points at the same entity.
			List<ILinkedAttribute> linkedAttributes = new List<ILinkedAttribute>(Owner.AllAttributes.OfType<ILinkedAttribute>().Where(l => object.ReferenceEquals(l.SourceReference, this)));
			this._linkedAttributes = linkedAttributes.AsReadOnly();

			this.referencedModelPK = null;
			// When the target has no model keys, no key attribute is chosen and the type is left
			// unchanged.
			if(this.entity.ModelKeys.Count > 0)
			{
				// Each linked attribute is updated before its SourceAttribute is checked. The loop
				// stops at the first key match, so later ones are not updated here.
				foreach (LinkedAttribute linkedAttribute in linkedAttributes.OfType<LinkedAttribute>())
				{
					linkedAttribute.UpdateData(repository, forServer);
					if(linkedAttribute.SourceAttribute.ModelPrimaryKey)
					{
						this.referencedModelPK = linkedAttribute;
						this.type = linkedAttribute.Type;
						break;
					}  
				}
				if(this.referencedModelPK == null)
				{
					// As a fallback, an implicit linked attribute named after this reference is
					// sourced from the target's single model key and placed first. AsReadOnly
					// wraps the same list, so LinkedAttributes shows this insertion. It is not
					// added to the owner's attributes.
					this.referencedModelPK = new LinkedAttribute(this, this.Name, string.Empty,
						this.entity.SingleModelKey.Name, null, null, 0, null, null, null, null);
					linkedAttributes.Insert(0, this.referencedModelPK);
					this.referencedModelPK.UpdateData(repository, forServer);
					this.type = this.entity.SingleModelKey.Type;
                }
            }

            FindVisibleIndexes(entityName);
		    UpdateLength(entityName);

            log.Debug("Метод UpdateData, выход");
        }

        public IEntity ResolvedEntity 
        {
            get
            {
                // The entity is resolved lazily through the owner's repository when UpdateData has
                // not set it. A lookup that returns null is repeated on the next read.
                if (entity == null)
                {
                    entity = Owner.Repository.GetEntity(entityName);
                }
                return entity;
            }
        }

		private IList<ILinkedAttribute> _linkedAttributes;
		private string entityName;
		private static log4net.ILog log = log4net.LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
		private IEntity entity;
		protected bool required;
		private LinkedAttribute referencedModelPK;

    }
}
