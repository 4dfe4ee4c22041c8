/*
 * Describes a child relation that reaches another entity through a link entity carrying two
 * references: one back to the owner (ParentRef) and one to the target (ToRef). The constructor
 * stores only names. _UpdateData then resolves the link entity in the repository and both
 * references on it, throwing when a configured name cannot be found. Detail attributes added
 * through AddDetailAttribute are registered on the owner entity and kept in one list, which both
 * interfaces read through read-only views.
 */
using System;
using System.Collections.Generic;
using TalbeVia.Repository;
using log4net;
using System.Reflection;

namespace TalbeVia.Server.Repository
{
    using CommonTypes.Utils;
    using Interfaces;

    public sealed class Many2ManyChild : Child, IServerMany2ManyChild
    {
        static ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        #region Данные

        string linkEntityName;
        /// <summary>
        /// Null until _UpdateData runs, and it stays null when no link entity name is configured.
        /// </summary>
        IServerEntity linkEntity;

        string toRefName;
        IServerReferenceAttribute toRefAtr;

        string parentRefName;
        IServerReferenceAttribute parentRefAtr;

        /// <summary>
        /// The single backing list; detailsRO and _detailsSrvRO both wrap it, so an attribute added
        /// later is visible through either.
        /// </summary>
        readonly List<IServerDetailAttribute> details = new List<IServerDetailAttribute>();
        /// <summary>
        /// Exposes the same list typed as IDetailAttribute for callers that use IMany2ManyChild.
        /// </summary>
        readonly IList<IDetailAttribute> detailsRO;
        IList<IServerDetailAttribute> _detailsSrvRO;

        #endregion

        // Конструкторы, инициализаторы
        public Many2ManyChild(
            Entity owner,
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
            : base(owner, name, group, entity, viewOperation, aggregation, isModifying, preload, defaultMode)
        {
            log.Debug("Конструктор, вход owner='" + owner.Name + "' name='" + name + "'");

            detailsRO = new TalbeVia.Common.Interfaces.CommonTypes.Utils.ReadOnlyListCast<IDetailAttribute,IServerDetailAttribute>(this.details);
            // List.AsReadOnly returns a wrapper over the list, not a copy, so later additions show
            // through it.
            _detailsSrvRO = details.AsReadOnly();

            linkEntityName = linkName;
            linkEntity = null;

            this.parentRefName = parentRefName;
            parentRefAtr = null;

            this.toRefName = toRefName;
            toRefAtr = null;

            log.Debug("Конструктор, выход");
        }

        /// <summary>
        /// Имя связываемой сущности
        /// </summary>
        public string LinkEntityName
        {
            get { return linkEntityName; }
        }
        /// <summary>
        /// Имя атрибута дочерней сущности, в котором хранится ID связываемой сущности
        /// </summary>
        public string ToRefName
        {
            get { return toRefName; }
        }

        /// <summary>
        /// Имя атрибута дочерней сущности, в котором хранится ID данной сущности
        /// </summary>
        public string ParentRefName
        {
            get { return parentRefName; }
        }
        ///<summary>
        /// Атрибут с типом ссылка дочерней сущности, в котором хранится ID данной сущности
        ///</summary>
        public IServerReferenceAttribute ParentRef
        {
            get { return parentRefAtr; }
        }

        public IList<IServerDetailAttribute> DetailAttributes
        {
            get { return this._detailsSrvRO; }
        }

        /// <summary>
        /// Always reports the relation as editable.
        /// </summary>
        public bool Editable
        {
            get { return true; }
        }

        IEntity IMany2ManyChild.LinkEntity
        {
            get { return linkEntity; }
        }

        public IServerReferenceAttribute ToRef
        {
            get { return toRefAtr; }
        }

        public IServerEntity LinkEntity
        {
            get { return linkEntity; }
        }

        IReferenceAttribute IMany2ManyChild.ToRef
        {
            get { return toRefAtr; }
        }

        IReferenceAttribute IMany2ManyChild.ParentRef
        {
            get { return parentRefAtr; }
        }

        /// <summary>
        /// Returns false only when the base step does; every configured name that cannot be found
        /// ends in a RepositoryException instead.
        /// </summary>
        protected override bool _UpdateData(IServerRepository Repository)
        {
            if (!base._UpdateData(Repository))
            {
                return false;
            }

            // Заполняем связанную сущность
            if (!string.IsNullOrEmpty(LinkEntityName))
            {
                string linkName = LinkEntityName;

                // Resolved from the repository by name; an unknown name stops loading.
                linkEntity = Repository.GetEntity(linkName);

                if (linkEntity == null)
                {
                    throw new RepositoryException(
                        "Не удалось найти сущность '" + LinkEntityName, log);
                }
            }

            // Заполняем ссылку на родительскую сущность связной
            if (!string.IsNullOrEmpty(parentRefName))
            {
                // Both references are looked up on the link entity, so parentRefName or toRefName
                // can be resolved only when a link entity name is also configured.
                parentRefAtr = LinkEntity.GetReference(parentRefName);

                if (parentRefAtr == null)
                {
                    throw new RepositoryException("Не удалось найти атрибут '"
                        + parentRefName, log);
                }
            }

            // Заполняем ссылку на вторую связную сущность
            if (!string.IsNullOrEmpty(toRefName))
            {
                // The reference to the target entity is resolved from the link entity in the same
                // way as the parent reference.
                toRefAtr = LinkEntity.GetReference(toRefName);

                if (toRefAtr == null)
                {
                    throw new RepositoryException("Не удалось найти ссылку '"
                        + toRefName, log);
                }
            }

            return true;
        }

        /// <summary>
        /// Builds the detail attribute for this relation, adds it to the owner entity's attributes
        /// with the given sort mode, records it in the local list, and returns it.
        /// </summary>
        public DetailAttribute AddDetailAttribute(
            string name,
            string group,
            string sourceAttributeName,
            SortModes sortMode,
            string caption, 
            string formatString,
            int defaultWidth, 
            string sqlFormatString,
            string exprForCreation, 
            string exprForUpdate,
            string attrcreateRole, 
            string attrupdateRole,
            string visibleIndex,
            bool linkKey,
            string autoSearchIndex)
        {
            log.Debug("Метод AddDetailAttribute, вход");

            var result = new DetailAttribute(this, name, group, sourceAttributeName, 
                caption, formatString, defaultWidth, sqlFormatString, exprForCreation, exprForUpdate, 
                attrcreateRole, attrupdateRole, visibleIndex, linkKey, autoSearchIndex);
            this.Owner.AddAttribute(result, sortMode);
            // Keeps the list from holding an equal entry twice.
            if (!details.Contains(result))
            {
                details.Add(result);
            }

            log.Debug("Метод AddDetailAttribute, выход");
            return result;
        }

        /// <summary>
        /// The same list as DetailAttributes, seen through the wrapper typed as IDetailAttribute.
        /// </summary>
        IList<IDetailAttribute> IMany2ManyChild.DetailAttributes
        {
            get { return detailsRO; }
        }
    }
}
