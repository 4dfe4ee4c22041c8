/*
 * Identifies a cached object list by a child member, a supplier ID and a list load mode, and
 * renders them as a readable key.
 */
using System;
using TalbeVia.Repository;
using TalbeVia.CommonTypes.ServerTypes;

namespace TalbeVia.Server.DataLayer.Interfaces
{
    /// <summary>
    /// Помогает маркировать списки объектов в кэше
    /// </summary>
    public sealed class CachedListId
    {
        /// <summary>
        /// There is no Equals or GetHashCode override, so two instances with equal values are still
        /// distinct dictionary keys.
        /// </summary>
        private readonly long _supplierId;
		private readonly GroupAttributes _listMode;
		private readonly IChild _child;

        /// <summary>
        /// Создает экземпляр кэш-идентификатора
        /// </summary>
        public CachedListId(IChild child, long supplierId, GroupAttributes listMode)
        {
            // Null is rejected here so Child and ToString can dereference it without checks.
            if (child == null) throw new ArgumentNullException("child");
            _child = child;
            _supplierId = supplierId;
            _listMode = listMode;
        }

        public IChild Child
        {
            get { return _child; }
        }

        public long SupplierId
        {
            get { return _supplierId; }
        }

		public GroupAttributes ListLoadMode
		{
			get { return _listMode; }
		}

        public override string ToString()
        {
            // Owner Doc, supplier 5, child Files and mode M give "[Doc/5]Files:M"; the child's
            // Owner must be non-null.
            return string.Format("[{0}/{1}]{2}:{3}", _child.Owner.Name, SupplierId, _child.Name, ListLoadMode);
        }
    }
}
