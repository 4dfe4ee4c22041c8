/*
 * Identifies a cached list by entity name, list name, supplier id and load mode, with value
 * equality so that keys built separately still match. Both constructors lead into one that turns
 * null names into empty strings. The fields are set only there, so a key's hash stays stable while
 * it is held in a dictionary.
 */
using System;
using TalbeVia.CommonTypes.BaseTypes;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.Server.DataLayer.Interfaces;

namespace TalbeVia.Server.DataLayer.Caching
{

    public sealed class ListKey
    {
        #region Construction

        public ListKey(string entityName, string listName, long supplierId, GroupAttributes listLoadMode)
        {
            // Turning null into an empty string lets GetHashCode and Equals call string members
            // without a null check.
            _entityName = entityName ?? string.Empty;
            _listName = listName ?? string.Empty;
            _supplierId = supplierId;
            _listLoadMode = listLoadMode;
        }

        /// <summary>
        /// The entity name comes from the owner of the id's child, not from the id itself.
        /// </summary>
        public ListKey(CachedListId id) : this(id.Child.Owner.Name, id.Child.Name, id.SupplierId, id.ListLoadMode)
        {
        }

        #endregion Construction

        #region Properties

        public string EntityName {
            get { return _entityName; }
        }
        public string ListName {
            get { return _listName; }
        }
        public long SupplierId {
            get { return _supplierId; }
        }
        public GroupAttributes ListLoadMode {
            get { return _listLoadMode; }
        }

        #endregion Properties
        #region Object Overrides

        /// <summary>
        /// EntityName is left out of the hash but kept in Equals. Equal keys still hash alike,
        /// while keys that differ only by entity share a hash.
        /// </summary>
        public override int GetHashCode()
        {
            return SupplierId.GetHashCode() ^ ListName.GetHashCode() ^ ListLoadMode.GetHashCode();
        }
        
        public override bool Equals(object obj)
        {
  			if(ReferenceEquals(this,obj))
				return true;
            var o = obj as ListKey;
            if (o == null)
                return false;
            return o.SupplierId == SupplierId && ListName == o.ListName && EntityName == o.EntityName && ListLoadMode == o.ListLoadMode;
        }

        public override string ToString()
        {
            // For entity "Order", supplier 5 and list "Open", this gives "[Order/5]Open:" followed
            // by the load mode.
            return string.Format("[{0}/{1}]{2}:{3}", EntityName, SupplierId, ListName, ListLoadMode);
        }

        #endregion Object Overrides
        private string _entityName;
        private string _listName;
        private long _supplierId;
        private readonly GroupAttributes _listLoadMode;
    }
}
