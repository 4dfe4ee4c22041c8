/*
 * Describes a child relation in which the child entity holds a reference attribute pointing back
 * to the owner. The constructor stores that reference's name, and _UpdateData looks it up on the
 * child entity once the base Child step succeeds. A RepositoryException is thrown when a
 * configured name is not found there; with no name configured, OwnerReference stays null.
 */
using TalbeVia.Repository;
using log4net;
using System.Reflection;

namespace TalbeVia.Server.Repository
{
    using CommonTypes.Utils;
    using Interfaces;

    public sealed class One2ManyChild : Child, IServerOne2ManyChild
    {
        static ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        // Конструкторы, инициализаторы
        public One2ManyChild(
            Entity owner,
            string name,
            string group,
            string entity,
            string viewOperation,
            string ownerReferenceName,
            bool aggregation,
            bool isModifying,
            PreloadMode preload,
            TalbeVia.CommonTypes.ServerTypes.GroupAttributes defaultMode)
            : base(owner, name, group, entity, viewOperation, aggregation, isModifying, preload, defaultMode)
        {
            log.Debug("Конструктор, вход owner='" + owner.Name + "' name='" + name + "'");

            this.ownerReferenceName = ownerReferenceName;

            log.Debug("Конструктор, выход");
        }

        /// <summary>
        /// Null until _UpdateData resolves ownerReferenceName; both OwnerReference properties
        /// return this field.
        /// </summary>
        private IServerReferenceAttribute ownerReference;
        IReferenceAttribute IOne2ManyChild.OwnerReference
        {
            get { return ownerReference; }
        }
        private string ownerReferenceName;

        public string OwnerReferenceName
        {
            get { return ownerReferenceName; }
        }

        /// <summary>
        /// Adds no behaviour of its own and returns the base value.
        /// </summary>
        public override bool Aggregation
        {
            get
            {
                return base.Aggregation;
            }
        }

        protected override bool _UpdateData(IServerRepository repository)
        {
            log.Debug("Метод UpdateData, вход");

            if (!base._UpdateData(repository))
            {
                return false;
            }

            if (!string.IsNullOrEmpty(ownerReferenceName))
            {
                // Searched on the child entity, not the owner, because the child is the side that
                // points back to the owner.
                ownerReference = this.Entity.GetReference(ownerReferenceName);

                if (ownerReference == null)
                {
                    throw new RepositoryException("Не удалось найти ссылку '"
                        + ownerReferenceName + "' для дочернего отношения '"
                        + Name + "' сущности '" + Owner.Name + "'",
                         log);
                }
            }

            log.Debug("Метод UpdateData, выход");

            return true;
        }

        public IServerReferenceAttribute OwnerReference
        {
            get
            {
                return ownerReference;
            }
        }
    }
}
