/*
 * Constrains an attribute by a stored filter, identified by a numeric id that is either a database
 * key or an object key, plus named string parameters. Like AttributeConstraint it can start from
 * an attribute name and resolve the attribute in UpdateData. Clone copies the parameters into a
 * new collection.
 */
using System;
using System.Reflection;
using System.Collections.Specialized;

using log4net;

using TalbeVia.CommonTypes.Utils;

using TalbeVia.Repository.Constraints;
using TalbeVia.CommonTypes;
using TalbeVia.Common.Interfaces.Repository.Interfaces;
using TalbeVia.Common.Interfaces.Repository;

namespace TalbeVia.Repository
{
    /// <summary>
    /// Класс реализующий интегральный фильтр - огрничение 
    /// </summary>
    public class FilterConstraint : Constraint, IFilterConstraint
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private string _attributeName;
        private IAttribute _attribute;
        private long _id;
        private bool _isDatabaseID;
        /// <summary>
        /// Created empty by every constructor; the XML loader fills it after construction through
        /// Parameters.
        /// </summary>
        private NameValueCollection filterParams;

        /// <summary>
        /// Признак того, что ID фильтра задан ключом в БД
        /// </summary>
        public bool IsDatabaseID
        {
            get { return _isDatabaseID; }
        }

        public long ID
        {
            get { return _id; }
        }

        public IAttribute Attribute
        {
            get { return _attribute; }
        }

        public NameValueCollection Parameters
        {
            get { return filterParams; }
        }

        public FilterConstraint(IAttribute attribute, decimal id, bool isDatabaseID)
            :this(attribute.Name, id, isDatabaseID)
        {
            this._attribute = attribute;
        }

        /// <summary>
        /// Treats the id as a database key.
        /// </summary>
        public FilterConstraint(string attributeName, decimal filterID)
            :this(attributeName, filterID, true)
        { 
        }
        
        public FilterConstraint(string attributeName, decimal filterID, bool isDatabaseID)
        {
            this._attributeName = attributeName;
            // The explicit decimal-to-long cast drops any fraction, so 12.9 becomes 12, and it
            // throws OverflowException for values outside the long range.
            this._id = (long) filterID;
            this._attribute = null;
            this._isDatabaseID = isDatabaseID;
            filterParams = new NameValueCollection();
        }

        internal override void UpdateData(IEntity entity, TalbeVia.Repository.Interfaces.IRepository Repository)
        {
            log.Debug("Метод UpdateData, вход");

            // Replaces any attribute given at construction with the entity's own attribute of that
            // name; a missing one raises RepositoryException.
            this._attribute = entity.GetAttribute(this._attributeName);
            if (this._attribute == null)
                throw new RepositoryException("Не удалось найти атрибут '" + this._attributeName + "' сущности '" +
                                              entity.Name + "' для ограничения!", log);                

            log.Debug("Метод UpdateData, выход");
        }

        public override IConstraint Clone()
        {
            FilterConstraint clone;
            if (this.Attribute != null)
                clone = new FilterConstraint(this.Attribute, this.ID, this.IsDatabaseID);
            else
                clone = new FilterConstraint(this._attributeName, this.ID, this.IsDatabaseID);
            // Copies every name and value into the clone's own collection, so later changes to
            // either constraint's parameters do not reach the other.
            clone.filterParams.Add(this.filterParams);
            return clone;
        }
    }
}
