/*
 * Holds a single attribute name, fixed at construction and exposed through Name, in an object that
 * can be passed wherever an IAttribute or ISimpleDataMember is expected. Apart from Name, the
 * members that return without throwing are the public VisibleIndex and Calculated auto-properties.
 * Nothing in this class assigns those two, so they keep their default values.
 */
using System;
using System.Collections.Generic;
using TalbeVia.Repository;

namespace TalbeVia.BusinessObjects.Utils.Queries
{
    public class AttrName : IAttribute, ISimpleDataMember
    {
        /// <summary>
        /// Assigned only by the constructor and readable through Name, so the name cannot change
        /// after construction.
        /// </summary>
        private string _name;

        /// <summary>
        /// Stores the name exactly as passed. Null or empty names are not checked here.
        /// </summary>
        public AttrName(string name)
        {
            _name = name;
        }

        public string Name
        {
            get { return _name; }
        }

        #region IMember Members

        IEntity IMember.Owner
        {
            get { throw new NotImplementedException(); }
        }

        string IMember.Caption
        {
            get { throw new NotImplementedException(); }
        }

        #endregion
        #region IDataMember Members

        bool IDataMember.IsMemberOfGroup(string group)
        {
            throw new NotImplementedException();
        }

        ICollection<string> IDataMember.Groups
        {
            get { throw new NotImplementedException(); }
        }

        bool IDataMember.ShowInGUI
        {
            get { throw new NotImplementedException(); }
        }

        #endregion
        #region IAttribute Members

        void IAttribute.FindVisibleIndexes(string name)
        {
            throw new NotImplementedException();
        }

        bool IAttribute.TryParseEnumValue(string text, out int key)
        {
            throw new NotImplementedException();
        }

        public int AutoSearchIndex
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// This explicit implementation is reached only through an IAttribute reference. A caller
        /// holding an AttrName reference gets the public auto-property below instead.
        /// </summary>
        int IAttribute.VisibleIndex
        {
            get { throw new NotImplementedException(); }
        }

        /// <summary>
        /// Has a private setter that this class never calls, so it reads 0.
        /// </summary>
        public int VisibleIndex
        {
            get;
            private set;
        }

        public int DefaultWidth
        {
            get { throw new NotImplementedException(); }
        }

        IDictionary<int, EnumValue> IAttribute.EnumValues
        {
            get { throw new NotImplementedException(); }
        }

        int IAttribute.Length
        {
            get { throw new NotImplementedException(); }
        }

        #endregion
        #region ISimpleDataMember Members

        string ISimpleDataMember.Column
        {
            get { throw new NotImplementedException(); }
        }

        DataTypes ISimpleDataMember.Type
        {
            get { throw new NotImplementedException(); }
        }

        #endregion

        /// <summary>
        /// Has a private setter that this class never calls, so it reads false.
        /// </summary>
        public bool Calculated
        {
            get;
            private set;
        }


        bool IAttribute.ModelPrimaryKey
        {
            get { throw new NotImplementedException(); }
        }

        bool IAttribute.DatabasePrimaryKey
        {
            get { throw new NotImplementedException(); }
        }

        string IAttribute.FormatString
        {
            get { throw new NotImplementedException(); }
        }

        AttributeRole IAttribute.RoleForAttribute
        {
            get { throw new NotImplementedException(); }
        }

        int IAttribute.KeyNumber
        {
            get { throw new NotImplementedException(); }
        }
    }
}
