/*
 * Child relation from an entity to many records of another entity, optionally tied back by a
 * reference attribute named at construction. Only the name is stored at first. It is resolved to
 * the reference object in UpdateData, after the base class has run its own update. OwnerReference
 * therefore stays null until then, and also when no name was given.
 */
using System.Reflection;
using log4net;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.Repository.Interfaces;

namespace TalbeVia.Repository
{
    public sealed class One2ManyChild : Child, IOne2ManyChild
    {
        public One2ManyChild(Entity owner, string name, string group, string entity, string viewOperation, string ownerReferenceName,
			bool aggregation, bool isModifying, PreloadMode preload, GroupAttributes defaultMode)
			: base(owner, name, group, entity, viewOperation, aggregation, isModifying, preload, defaultMode)
        {
            log.Debug(string.Format("Конструктор, вход owner='{0}' name='{1}'", owner.Name, name));
            this.ownerReferenceName = ownerReferenceName;
            log.Debug("Конструктор, выход");
        }

        public IReferenceAttribute OwnerReference
        {
            get { return ownerReference; }
        }

		public string OwnerReferenceName
		{
			get { return ownerReferenceName; }
		}

		public override bool Aggregation
		{
			get { return base.Aggregation; }
		}

		internal override void UpdateData(IRepository repository, bool forServer)
		{
			log.Debug("Метод UpdateData, вход");

			base.UpdateData(repository, forServer);

			if (!string.IsNullOrEmpty(ownerReferenceName))
			{
				// The reference is looked up on this relation's Entity, after base.UpdateData has
				// run. A name that cannot be found stops loading with a RepositoryException, where
				// an empty name just leaves OwnerReference null.
				ownerReference = Entity.GetReference(ownerReferenceName);
				if (ownerReference == null)
				{
					throw new RepositoryException("Не удалось найти ссылку '" + ownerReferenceName + "' для дочернего отношения '" + Name + "' сущности '" + Owner.Name + "'", log);
				}
			}

			log.Debug("Метод UpdateData, выход");
		}

        private IReferenceAttribute ownerReference;
        private string ownerReferenceName;
        private static readonly ILog log = LogManager.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
    }
}
