using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using log4net;
using TalbeVia.Repository;
using ILanDbConstraint = TalbeVia.Repository.IConstraint;
using TalbeVia.Common.Interfaces.Repository.Interfaces;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;

namespace TalbeVia.Server.Repository.Constraints
{
	public class AttributeConstraint : Constraint, IAttributeConstraint
	{
        /// <summary>
        /// In keeps a single constraint only for fewer keys than this; at this count or above it
        /// passes one less than this, 39,999, to CommonTools.Split.
        /// </summary>
        public const int MAX_COLLECTION_COUNT = 40000;

        private ConstraintOperations operation;
        /// <summary>
        /// Null when the constraint was built from a name only, until UpdateData binds it or the
        /// Attribute getter caches a shim.
        /// </summary>
        private IAttribute attribute;
        private readonly string attributeName;
        private object value;
        private bool databaseValue;
        private bool constantValue;

        /// <summary>
        /// Takes only the attribute name, so attribute stays null and the constraint must be bound
        /// through UpdateData before the real attribute is known.
        /// </summary>
        internal AttributeConstraint(ConstraintOperations operation, string attributeName, object value, bool databaseValue, bool constantValue)
        {
			log.Debug("Конструктор, вход");
            this.operation = operation;
            this.attributeName = attributeName;
            this.value = value;
            this.databaseValue = databaseValue;
            this.constantValue = constantValue;
			log.Debug("Конструктор, выход");
        }
        /// <summary>
        /// Defaults databaseValue to true, unlike Equal and In, which pass false for both flags.
        /// </summary>
        public AttributeConstraint(ConstraintOperations operation, IAttribute attribute, object value)
            :
            this(operation, attribute, value, true, false)
        {
        }
        /// <summary>
        /// constantValue defaults to false.
        /// </summary>
        public AttributeConstraint(ConstraintOperations operation, IAttribute attribute, object value, bool databaseValue)
            :
            this(operation, attribute, value, databaseValue, false)
        {
        }
        /// <summary>
        /// Reads attribute.Name in the chained call before storing attribute, so a null attribute
        /// fails there.
        /// </summary>
        public AttributeConstraint(ConstraintOperations operation, IAttribute attribute, object value, bool databaseValue, bool constantValue)
            :
            this(operation, attribute.Name, value, databaseValue, constantValue)
        {
			log.Debug("Конструктор, вход");
            this.attribute = attribute;
			log.Debug("Конструктор, выход");
        }
        public string AttributeName
        {
            get
            {
                return attributeName;
            }
        }
        /// <summary>
        /// Never returns null: if nothing is bound, it creates and caches a shim that answers only
        /// Name; a later UpdateData replaces the shim with the entity's attribute.
        /// </summary>
        public IAttribute Attribute
        {
            get
            {
                if (attribute == null)
                {
                    attribute = new AttributeShim(this);
                }
                return attribute;
            }
        }
        public TalbeVia.Repository.ConstraintOperations Operation { get { return operation; } }
        public object Value
        {
            get { return value; }
            // Settable after construction; Clone passes the same value object to the new
            // constraint.
            set { this.value = value; }
        }
        public bool ConstantValue
        {
            get
            {
                return constantValue;
            }
        }
        public bool DatabaseValue
        {
            get
            {
                return databaseValue;
            }
        }
		/// <summary>
		/// Rebinds by name against the given entity, replacing any earlier attribute or shim; a
		/// missing attribute raises RepositoryException with this class's logger.
		/// </summary>
		internal override void UpdateData(IEntity entity, TalbeVia.Repository.Interfaces.IRepository Repository)
        {
			log.Debug("Метод UpdateData, вход");
            attribute = entity.GetAttribute(attributeName);
            if (attribute == null)
            {
                throw new RepositoryException("Не удалось найти атрибут '" + attributeName + "' сущности '" + entity.Name + "' для ограничения!", log);
            }
			log.Debug("Метод UpdateData, выход");
        }
        /// <summary>
        /// Reading Attribute here creates a shim on an unbound constraint, so Clone caches that
        /// shim in this instance and hands it to the clone.
        /// </summary>
        public override ILanDbConstraint Clone()
        {
            if (Attribute != null)
            {
                return new AttributeConstraint(Operation, Attribute, Value, DatabaseValue, ConstantValue);
            }
            else
            {
                return new AttributeConstraint(Operation, attributeName, Value, DatabaseValue, ConstantValue);
            }
        }
        /// <summary>
        /// Sets both flags to false, whereas the three-argument constructor sets databaseValue to
        /// true.
        /// </summary>
        public static AttributeConstraint Equal(IAttribute attribute, object value)
        {
            return new AttributeConstraint(ConstraintOperations.Equal, attribute, value, false, false);
        }
        /// <summary>
        /// A null collection becomes an empty array, so the result is one In constraint over zero
        /// keys. With 39,999 keys the strict test below still yields one constraint. With 40,000
        /// keys, CommonTools.Split is called with 39,999, each resulting range becomes its own In
        /// constraint, and GroupConstraint.Combine joins them with Or, so a row matches if its
        /// value is in any range.
        /// </summary>
        public static ILanDbConstraint In<T>(IAttribute attr, ICollection<T> keys)
        {
            if (keys == null)
            {
                keys = new T[0];
            }
            int cnt = keys.Count;
            
            if (cnt < MAX_COLLECTION_COUNT)
                return new AttributeConstraint(ConstraintOperations.In, attr, keys, false, false);
            
            // Длина списка превышает максимально-допустимую длину для SQL-запроса, разбиваем ограничение на несколько
            return GroupConstraint.Combine(ConstraintGroups.Or, CommonTools.Split(keys, MAX_COLLECTION_COUNT - 1).Select(range => new AttributeConstraint(ConstraintOperations.In, attr, range, false, false)).Cast<ILanDbConstraint>().ToArray());
        }
        public bool WriteDefaults { get; set; }
        /// <summary>
        /// Stands in for an attribute when only its name is known; every member except Name throws
        /// NotImplementedException, so code that needs type, column or other metadata must run
        /// after UpdateData.
        /// </summary>
        private class AttributeShim : IAttribute
        {
            private AttributeConstraint _owner;

            public AttributeShim(AttributeConstraint owner)
            {
                _owner = owner;
            }
            #region IAttribute Members

            public string Name
            {
                // Reads the owner's name on each call rather than copying it at construction.
                get { return _owner.AttributeName; }
            }

            public IEntity Owner
            {
                get { throw new NotImplementedException(); }
            }

            public string Caption
            {
                get { throw new NotImplementedException(); }
            }

            public bool IsMemberOfGroup(string group)
            {
                throw new NotImplementedException();
            }

            public ICollection<string> Groups
            {
                get { throw new NotImplementedException(); }
            }

            public bool ShowInGUI
            {
                get { throw new NotImplementedException(); }
            }

            public void FindVisibleIndexes(string name)
            {
                throw new NotImplementedException();
            }

            public bool TryParseEnumValue(string text, out int key)
            {
                throw new NotImplementedException();
            }

            public int AutoSearchIndex
            {
                get
                {
                    throw new NotImplementedException();
                }
            }

            public int VisibleIndex
            {
                get
                {
                    throw new NotImplementedException();
                }
            }

            public IDictionary<int, EnumValue> EnumValues
            {
                get { throw new NotImplementedException(); }
            } 

            #endregion

            #region ISimpleDataMember Members

            public int Length
            {
                get { throw new NotImplementedException(); }
            }

            public string Column
            {
                get { throw new NotImplementedException(); }
            }

            public DataTypes Type
            {
                get { throw new NotImplementedException(); }
            }

            public IJoin Join
            {
                get { throw new NotImplementedException(); }
            }

            public bool ModelPrimaryKey
            {
                get { throw new NotImplementedException(); }
            }

            public bool DatabasePrimaryKey
            {
                get { throw new NotImplementedException(); }
            }

            public bool Calculated
            {
                get { throw new NotImplementedException(); }
            }

            public string CalculatedExpression
            {
                get { throw new NotImplementedException(); }
            }

            public System.Collections.ICollection DependOnAttributes
            {
                get { throw new NotImplementedException(); }
            }

            public int DefaultWidth
            {
                get { throw new NotImplementedException(); }
            }

            public string FormatString
            {
                get { throw new NotImplementedException(); }
            }

            public string SQLFormatString
            {
                get { throw new NotImplementedException(); }
            }

            public string ExprForCreation
            {
                get { throw new NotImplementedException(); }
            }

            public string ExprForUpdate
            {
                get { throw new NotImplementedException(); }
            }

            public AttributeRole RoleForAttribute
            {
                get { throw new NotImplementedException(); }
            }

            public int KeyNumber
            {
                get { throw new NotImplementedException(); }
            }

            #endregion

            #region IDataMember Members

            public string ParentFieldName
            {
                get { throw new NotImplementedException(); }
            }

            #endregion

            public bool IsAutoIncrement
            {
                get { throw new NotImplementedException(); }
            }
        }

        /// <summary>
        /// One logger per class, shared by all instances; the constructors write to it, and
        /// UpdateData passes it to RepositoryException.
        /// </summary>
        private static ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
	}
}
