/*
 * Wraps an object from either a DataRow or an ID, taking its entity name from the caller instead
 * of a fixed subclass value.
 */
using System.Data;
using TalbeVia.BusinessObjects.Base;

namespace TalbeVia.BusinessObjects
{
	public class RepositoryWrapper : ObjectListSupplier
	{
		private readonly string _entityName;

		public override string EntityName
		{
			get { return _entityName; }
		}

		public RepositoryWrapper(DataRow objectData, string entityName) : base(objectData, false)
		{
			// Set before Initialize runs, so EntityName already returns the caller's name during
			// that call.
			_entityName = entityName;
			Initialize();
		}

		public RepositoryWrapper(long objectID, string entityName) : base(objectID, false)
		{
			_entityName = entityName;
			Initialize();
		}

        /// <summary>
        /// For entity "Order" with ID 42 this gives "Order/42".
        /// </summary>
        public override string ToString() {
            return string.Format("{0}/{1}", EntityName, ID);
        }
    }
}
