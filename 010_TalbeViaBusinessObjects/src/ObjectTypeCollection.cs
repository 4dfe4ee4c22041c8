using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces;
using TalbeVia.BusinessObjects.Interfaces.Queries;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.BusinessObjects.Interfaces;

namespace TalbeVia.BusinessObjects
{
    internal class ObjectTypeCollection : IObjectTypeCollection
    {
        Dictionary<long, IObjectType> _types = new Dictionary<long, IObjectType>();
        Dictionary<string, long> _nameIndex = new Dictionary<string, long>(StringComparer.OrdinalIgnoreCase);

        public ObjectTypeCollection(
#pragma warning disable CS0618
            IVocabularyList vocabularies)
#pragma warning restore CS0618
        {
            var objTypesDict = vocabularies["OBJECTTYPES"];

            var rows = objTypesDict.SelectMembers(new[] 
                { "ID", "Name", "ParentID" , "ObjTpCategoryID", "ResName","VersionAllow", "VersionESign" },
                null, 
                ValueCompareOptions.SuppressNormalization);

            foreach (var row in rows)
            {
                var type = new ObjectType(this)
                {
                    ID = row.GetLong("ID"),
                    Name = row.GetString("Name"),
                    CategoryID = row.GetInt("ObjTpCategoryID"),
                    ParentId = row.GetLong("ParentID"),
                    ResourceName = row.GetString("ResName"),
                    AllowVersions =  row.GetString("VersionAllow") == "+", 
                    ESignVersion = row.GetInt("VersionESign")
                };
                _types[type.ID] = type;
                _nameIndex[type.Name] = type.ID;
            }
        }

        #region IEnumerable<IObjectTyoe> Members

        public IEnumerator<IObjectType> GetEnumerator()
        {
            return _types.Values.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        #region ICollection<IObjectType> Members

        public void Add(IObjectType item)
        {
            throw new NotImplementedException();
        }

        public void Clear()
        {
            throw new NotImplementedException();
        }

        public bool Contains(IObjectType item)
        {
            if (item == null)
                return false;

            return _types.ContainsKey(item.ID);
        }

        public void CopyTo(IObjectType[] array, int arrayIndex)
        {
            _types.Values.CopyTo(array, arrayIndex);
        }

        public bool Remove(IObjectType item)
        {
            throw new NotImplementedException();
        }

        public int Count
        {
            get { return _types.Count; }
        }

        public bool IsReadOnly
        {
            get { return true; }
        }

        #endregion

        public IObjectType FindByID(long objectTypeID)
        {
            IObjectType val;
            _types.TryGetValue(objectTypeID, out val);
            return val;
        }

        public IObjectType FindByName(string objectTypeName)
        {
            long id;
            if (!_nameIndex.TryGetValue(objectTypeName, out id))
                return null;
            return FindByID(id);
        }

        class ObjectType : IObjectType
        {
            ObjectTypeCollection _parent;

            public ObjectType(ObjectTypeCollection parent)
            {
                _parent = parent;
            }

            public long ID { get; set; }

            public string Name { get; set; }

            public string DisplayName { get; set; }

            public string ResourceName { get; set; }

            public IObjectType Parent
            {
                get
                {
                    if (ParentId == 0)
                        return null;

                    return _parent.FindByID(ParentId);
                }
            }

            public bool AllowVersions
            {
                get;
                set;
            }

            public int ESignVersion { get; set; }

            public int CategoryID { get; set; }

            public long ParentId { get; set; }
        }

    }
}
