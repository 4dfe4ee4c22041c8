/*
 * Describes a many-to-many child collection of an entity, joined through a link entity that holds
 * two named references. The constructor stores only names. UpdateData resolves the link entity and
 * both references from the loaded repository, and stops loading with a RepositoryException when a
 * named one is missing. AddDetailAttribute creates detail attributes for this child, registers
 * them on the owning entity, and keeps them in a list exposed read-only.
 */
using System;
using System.Reflection;
using System.Collections.Generic;
using TalbeVia.Common.Exceptions;
using TalbeVia.Common.Interfaces.Repository.DataTypes;
using TalbeVia.Common.Interfaces.Repository.Interfaces;
using TalbeVia.Repository.Interfaces;
using log4net;

namespace TalbeVia.Repository {
	public sealed class Many2ManyChild : Child, IMany2ManyChild  {
      private static readonly log4net.ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod()
         .DeclaringType);

		/// <summary>
		/// Each name below comes with an object that stays null until UpdateData resolves it.
		/// </summary>
		private String linkEntityName;
		private IEntity linkEntity;

		private String toRefName;
		private IReferenceAttribute toRefAtr;

		private String parentRefName;
		private IReferenceAttribute parentRefAtr;

        private readonly IList<IDetailAttribute> detailsRO;
        private readonly System.Collections.Generic.List<IDetailAttribute> details = new System.Collections.Generic.List<IDetailAttribute>();

		public Many2ManyChild(Entity owner, 
                              string name, 
                              string group, 
                              string entity, 
                              string viewOperation, 
                              string linkName, 
                              string parentRefName, 
                              string toRefName, 
                              bool aggregation, 
                              bool isModifying,
                              PreloadMode preload,
                              TalbeVia.CommonTypes.ServerTypes.GroupAttributes defaultMode)
            : base(owner, name, group, entity, viewOperation, aggregation, isModifying, preload, defaultMode) {
            log.Debug("Конструктор, вход owner='" + owner.Name + "' name='" + name + "'");
            // AsReadOnly wraps the live list, so details added later through AddDetailAttribute
            // appear in DetailAttributes.
            detailsRO = details.AsReadOnly();
			linkEntityName = linkName;
			linkEntity = null;
			this.parentRefName = parentRefName;
			toRefAtr = null;
			this.toRefName = toRefName;
			parentRefAtr = null;
            log.Debug("Конструктор, выход");
		}

		/// <summary>
		/// Имя связывающей сущности
		/// </summary>
		public string LinkEntityName { get { return linkEntityName; } }

		/// <summary>
		/// Имя ссылки, идущей на верхнюю сущность
		/// </summary>
		public string ToRefName { get { return toRefName; } }

		/// <summary>
		/// Имя ссылки, идущей на связываемую дочернюю сущность
		/// </summary>
		public string ParentRefName { get { return parentRefName; } }

		/// <summary>
		/// Редактируемый ли этот юнитар (многие к многим всегда редактируемы)
		/// </summary>
		public bool Editable { get { return true; } }

		/// <summary>
		/// Получить сущность связывания
		/// </summary>
		public IEntity LinkEntity { get { return linkEntity; } }

		/// <summary>
		/// Ссылка связывающей сущности, идущая на верхнюю сущность
		/// </summary>
		public IReferenceAttribute ToRef { get { return toRefAtr; } } 

		/// <summary>
		/// Ссылка связывающей сущности, идущая на связываемую дочернюю сущность
		/// </summary>
		public IReferenceAttribute ParentRef { get { return parentRefAtr; } }

		#region Реализация функций DataMember

        internal override void UpdateData(Interfaces.IRepository Repository, bool forServer)
        {
          // The base data is updated first, then the link parts, in that order.
          base.UpdateData(Repository, forServer);
          // An empty link name leaves LinkEntity null.
          if (!string.IsNullOrEmpty(LinkEntityName))
          {
            linkEntity = Repository.GetEntity(LinkEntityName);

            if (linkEntity == null)
            {
              throw new RepositoryException("Не удалось найти сущность '" + LinkEntityName, log);
            }
          }

          if (!string.IsNullOrEmpty(parentRefName))
          {
            // Both references are looked up on the link entity, not on the owner, so a reference
            // name needs a link entity name too.
            parentRefAtr = LinkEntity.GetReference(parentRefName);
            if (parentRefAtr == null)
            {
              throw new RepositoryException("Не удалось найти атрибут '" + parentRefName, log);
            }
          }
          if (!string.IsNullOrEmpty(toRefName))
          {
            // The same lookup applies to the reference pointing at the upper entity, which ToRef
            // exposes once it is found.
            toRefAtr = LinkEntity.GetReference(toRefName);
            if (toRefAtr == null)
            {
              throw new RepositoryException("Не удалось найти ссылку '" + toRefName, log);
            }
          }

        }

    #endregion

        public DetailAttribute AddDetailAttribute(string name, string group, string sourceAttributeName,  SortModes sortMode, string caption, string formatString, int defaultWidth, string sqlFormatString, string attrcreateRole, string attrupdateRole, string visibleIndex, bool linkKey, string autoSearchIndex)
        {
            log.Debug("Метод AddDetailAttribute, вход");
            // The detail attribute is created with this child as its source.
            var result = new DetailAttribute(this, name, group, sourceAttributeName, caption, formatString, defaultWidth, attrcreateRole, attrupdateRole, visibleIndex, linkKey, autoSearchIndex);
            // It is also added to the owning entity's attributes under the given sort mode, so the
            // owner lists it next to its own members.
            Owner.AddAttribute(result, sortMode);
            if (!details.Contains(result)) details.Add(result);
            log.Debug("Метод AddDetailAttribute, выход");
            return result;
        }

        public IList<IDetailAttribute> DetailAttributes
        {
          // Callers get the read-only wrapper and cannot change the list directly.
          get { return detailsRO; }
        }
  }
}
