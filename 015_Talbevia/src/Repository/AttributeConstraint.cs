/*
 * Describes one condition on a single entity attribute: an operation, the attribute (held by name
 * until resolved), a value and two flags passed on to consumers. Constructors that take an
 * IAttribute chain into the name-based internal constructor and then store the attribute.
 * UpdateData later replaces the attribute with the entity's own attribute of that name. Until then
 * the Attribute getter hands out a placeholder that answers only Name. The static helpers build
 * Equal, NotEqual and In constraints, and In splits very large key collections into several In
 * constraints joined by OR.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

using log4net;

using TalbeVia.Common.Interfaces.FieldTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.Repository;
using TalbeVia.Common.Interfaces.Repository.Interfaces;
using TalbeVia.ServiceContracts.Interfaces;

namespace TalbeVia.Repository
{
	public class AttributeConstraint : Constraint, IAttributeConstraint
	{
        /// <summary>
        /// Threshold used by In: a collection with this many keys or more is not put into one
        /// constraint but split into parts.
        /// </summary>
        public const int MAX_COLLECTION_COUNT = 40000;
#region Privat variables

        private ConstraintOperations operation;


        /// <summary>
        /// Stays null for name-only construction until UpdateData or the Attribute getter fills it.
        /// </summary>
        private IAttribute attribute;
        private readonly string attributeName;
        /// <summary>
        /// For constraints built by the static In helpers this holds the key collection itself, or
        /// one part of it after splitting.
        /// </summary>
        private object value;
        private bool databaseValue;
        private bool constantValue;
#endregion

        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

#region Constructors
        /// <summary>
        /// End of every constructor chain: it only stores the arguments and never resolves the
        /// attribute.
        /// </summary>
        internal AttributeConstraint(ConstraintOperations operation, string attributeName, object value,  
                              bool databaseValue, bool constantValue)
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
		/// Defaults to databaseValue true and constantValue false. Like every IAttribute overload
		/// it reads attribute.Name while chaining, so a null attribute throws
		/// NullReferenceException.
		/// </summary>
		public AttributeConstraint(ConstraintOperations operation, IAttribute attribute, object value) 
            : this(operation, attribute, value, true, false)
		{
		}

		public AttributeConstraint(ConstraintOperations operation, IAttribute attribute, object value, bool databaseValue)
            : this(operation, attribute, value, databaseValue, false)
		{
		}

		/// <summary>
		/// Same defaults as the IAttribute form, databaseValue true and constantValue false; the
		/// attribute stays unresolved until UpdateData.
		/// </summary>
		public AttributeConstraint(ConstraintOperations operation, string attributeName, object value)
            : this(operation, attributeName, value, true, false)
		{
		}


        /// <summary>
        /// The name is taken from the attribute through the internal constructor first, then the
        /// attribute object itself is kept so no later lookup is needed to reach it.
        /// </summary>
        public AttributeConstraint(ConstraintOperations operation, IAttribute attribute, object value, 
                                    bool databaseValue, bool constantValue)
            : this( operation, attribute.Name, value, databaseValue, constantValue)
		{
            log.Debug("Конструктор, вход");

			this.attribute = attribute;

            log.Debug("Конструктор, выход");
		}

#endregion

#region Properties
        public string AttributeName
        {
        	get { return attributeName; }
        }

        /// <summary>
        /// Never returns null: with no resolved attribute it creates and caches a placeholder, and
        /// later reads return that same placeholder until UpdateData overwrites the field.
        /// </summary>
        public IAttribute Attribute
		{
            get
            {
                if (attribute == null)
                {
                    // костыль для совместимости с серверным объектом.
                    // ConstraintOperations дергает этот атрибут после того как отработает конструктор класса,
                    // то есть attribute никак не может быть разрезолвлен на стадии конструирования, надо разрезолвливать позднее в методе UpdateData
                    attribute = new AttributeShim(this);
                }

		        return attribute;
            }
		}
        /// <summary>
        /// Placeholder whose Name reads the owner's attributeName live; every other member throws
        /// NotImplementedException, so only Name may be read before the constraint is resolved.
        /// </summary>
        private class AttributeShim : IAttribute
        {
            private AttributeConstraint _owner;
            public AttributeShim(AttributeConstraint owner)
            {
                _owner = owner;
            }
            public string Name
            {
                get { return _owner.AttributeName; }
            }

            #region Another stub methods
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

            public System.Collections.Generic.ICollection<string> Groups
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
                get { throw new NotImplementedException(); }
            }

            public int VisibleIndex
            {
                get { throw new NotImplementedException(); }
            }

            public System.Collections.Generic.IDictionary<int, EnumValue> EnumValues
            {
                get { throw new NotImplementedException(); }
            }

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

            public string ParentFieldName
            {
                get { throw new NotImplementedException(); }
            }

            public bool IsAutoIncrement
            {
                get { throw new NotImplementedException(); }
            }
            #endregion
        }

        public ConstraintOperations Operation
        {
            get
            {
                return operation;
            }
        }

        /// <summary>
        /// Settable after construction; Clone passes on whatever value is current at that moment.
        /// </summary>
        public object Value
        {
            set { this.value = value; }
            get { return this.value; }
        }

        public bool ConstantValue
        {
            get { return constantValue; }
        }

        public bool DatabaseValue
        {
            get { return databaseValue; }
        }


#endregion


        /// <summary>
        /// Looks the attribute up by the stored name on the given entity and overwrites whatever
        /// the field held, a placeholder included; a name the entity lacks raises
        /// RepositoryException.
        /// </summary>
        internal override void UpdateData(IEntity entity,  TalbeVia.Repository.Interfaces.IRepository Repository)
        {
            log.Debug("Метод UpdateData, вход");

            attribute = entity.GetAttribute(attributeName);
            if (attribute == null)
                throw new RepositoryException("Не удалось найти атрибут '" + attributeName + "' сущности '" +
                                              entity.Name + "' для ограничения!", log); 

            log.Debug("Метод UpdateData, выход");
        }

        /// <summary>
        /// Reading Attribute here can create the placeholder, so an unresolved constraint is cloned
        /// through the IAttribute constructor with that placeholder, whose Name still reads this
        /// instance. WriteDefaults is copied explicitly because no constructor takes it.
        /// </summary>
        public override IConstraint Clone()
        {
            if (Attribute != null)
                return new AttributeConstraint(Operation, Attribute, Value, DatabaseValue, ConstantValue) { WriteDefaults = WriteDefaults };
            else
                return new AttributeConstraint(Operation, attributeName, Value, DatabaseValue, ConstantValue) { WriteDefaults = WriteDefaults };
        }

        #region Конструкторы для приема данных из Javascript-a
        /// <summary>
        /// Goes through the three-argument constructor, so the result has databaseValue true and
        /// constantValue false.
        /// </summary>
        public static AttributeConstraint Equal(IAttribute attribute, object value)
        {
            return new AttributeConstraint(ConstraintOperations.Equal, attribute, value);
        }

        public static AttributeConstraint Equal(string attributeName, object value)
        {
            return new AttributeConstraint(ConstraintOperations.Equal, attributeName, value);
        }

        public static AttributeConstraint NotEqual(IAttribute attribute, object value)
        {
            return new AttributeConstraint(ConstraintOperations.NotEqual, attribute, value);
        }

        public static AttributeConstraint NotEqual(string attributeName, object value)
        {
            return new AttributeConstraint(ConstraintOperations.NotEqual, attributeName, value);
        }
        #endregion

        /// <summary>
        /// Ограничение "из списка"
        /// </summary>
        public static IConstraint In<T>(IAttribute attr, ICollection<T> keys)
        {
            // A null collection is treated as empty, so the count below is 0 and the result is an
            // In constraint holding an empty array.
            if (keys == null)
            {
                keys = new T[0]; 
            }
            int cnt = keys.Count;
            // One key becomes Equal instead of In; this path uses databaseValue true, while the In
            // paths below pass false.
            if (cnt == 1)
                return Equal(attr, keys.First());

            // Example: 39999 keys stay in one In constraint; 40000 keys fail this test and go to
            // the splitting path.
            if (cnt < MAX_COLLECTION_COUNT )
                return new AttributeConstraint(ConstraintOperations.In, attr, keys, false, false);

            // не вмещается в параметры запроса с одной стороны и делаем вид что ставим одно ограничение, с другой.
            var parts = CommonTools.Split(keys, MAX_COLLECTION_COUNT - 1);
            // Each part returned by CommonTools.Split becomes its own In constraint, and Combine
            // joins them with OR; if only one part comes back, Combine returns that constraint
            // without a group.
            return GroupConstraint.Combine(ConstraintGroups.Or, parts.Select(range => new AttributeConstraint(ConstraintOperations.In, attr, range, false, false)).Cast<IConstraint>().ToArray());
        }

		/// <summary>
		/// Same rules as the IAttribute overload, with the attribute left to be resolved by name
		/// later: null becomes empty, one key becomes Equal, fewer than MAX_COLLECTION_COUNT keys
		/// give one In, and larger sets are split and joined with OR.
		/// </summary>
		public static IConstraint In<T>(string attributeName, ICollection<T> keys)
        {
            if (keys == null)
            {
                keys = new T[0];
            }
            int cnt = keys.Count;
            if (cnt == 1)
                return Equal(attributeName, keys.First());

            if (cnt < MAX_COLLECTION_COUNT)
                return new AttributeConstraint(ConstraintOperations.In, attributeName, keys, false, false);

            var parts = CommonTools.Split(keys, MAX_COLLECTION_COUNT - 1);
            return GroupConstraint.Combine(ConstraintGroups.Or, parts.Select(range => new AttributeConstraint(ConstraintOperations.In, attributeName, range, false, false)).Cast<IConstraint>().ToArray());
       }

        /// <summary>
        /// если true, то даже если в Value null будет записан дефолт (для вставки -- новое значение, для удаления -- первое значение).
        /// </summary>
        public bool WriteDefaults { get; set; }
	}
}
