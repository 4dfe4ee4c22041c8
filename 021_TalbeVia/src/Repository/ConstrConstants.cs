/*
 * Holds the element and attribute names, operator keywords and symbols used when constraints are
 * written to XML, plus one shared empty constraint. The names are plain strings, and several
 * values repeat under different names ("name", "value", "field", "ID"), so a reader of the XML
 * sees only the text, not which constant produced it. Empty returns a single EmptyConstraint
 * instance that ConstraintSaver matches by reference and writes as nothing.
 */
namespace TalbeVia.Repository
{
	public class ConstrConstants
    {
		/// <summary>
		/// AND and OR are the element names for constraint groups, with any group type other than
		/// Or written as AND; NOT wraps exactly one subconstraint.
		/// </summary>
		public const string And = "AND";
        public const string Or = "OR";
        public const string Not = "NOT";
		public const string Filter = "FILTER";
		public const string Parameters = "PARAMETERS";
		public const string Parameter = "PARAMETER";
		//
		public const string Attribute = "attribute";
		/// <summary>
		/// ConstraintSaver writes a filter's ID under "filterID" when it is a database ID and under
		/// "ID" otherwise, and always adds IsDatabaseID alongside.
		/// </summary>
		public const string FilterID = "filterID";
		public const string FilterObjectID = "ID";
		public const string FilterIsDatabaseID = "IsDatabaseID";
		/// <summary>
		/// ParamName and FilterNameField share the text "name", and ParamValue and Value share
		/// "value".
		/// </summary>
		public const string ParamName = "name";
		public const string ParamValue = "value";
		public const string FilterNameField = "name";
		public const string IDValue = "ID";

		// Attribute
		public const string Equal = "EQUAL";
        public const string NotEqual = "NOTEQUAL";
        public const string Less = "LESS";
        public const string NotLess = "NOTLESS";
        public const string Great = "GREAT";
        public const string NotGreat = "NOTGREAT";
        public const string Contains = "CONTAINS";
        public const string StartsWith = "STARTSWITH";
        public const string Like = "LIKE";
        public const string NotLike = "NOTLIKE";
        public const string IsNull = "ISNULL";
        public const string NotIsNull = "ISNOTNULL";
        public const string In = "IN";
        public const string Field = "field"; // поле, по которому фильтруется
        public const string Value = "value"; // значение "фильтрации"
        public const string databaseValue = "isDatabaseValue"; // Значение "фильтрации" указывает на идентификатор объекта в базе данных
        public const string notConstantValue = "isNotConstant"; // Значение "фильтрации" не является константой 
        public const string CompareTo = "compareTo";

        /// <summary>
        /// An INFUNCTION element carries the restricted field, the method owner under "objectName"
        /// and the method under "methodName".
        /// </summary>
        public const string InFunction = "INFUNCTION";
        public const string MethodName = "methodName";

        /// <summary>
        /// RestrictedField has the same text as Field, so IN-query, IN-function and attribute
        /// elements all name their primary attribute "field".
        /// </summary>
        public const string InQuery = "INQUERY";
        public const string RestrictedField = "field"; // Первичный атрибут, по которому производится ограничение внешней таблицей
        public const string NestedObject = "objectName"; // внешняя таблица
        public const string NestedField = "objectField"; // атрибут внешней таблицы
        public const string BoundOperType = "boundOperTypeName";

        /// <summary>
        /// Full-text search is written as a FILECONTENT element with the query text in an attribute
        /// named "string".
        /// </summary>
        public const string FullTextSearch = "FILECONTENT";
        public const string Query = "string";

        public const string EqualSymbol = "=";
        public const string NotEqualSymbol = "!=";
        public const string LessSymbol = "<";
        public const string NotLessSymbol = "<=";
        public const string GreatSymbol = ">";
        public const string NotGreatSymbol = ">=";
        public const string LikeSymbol = "LIKE";
        public const string NotLikeSymbol = "NOT LIKE";
        public const string InSymbol = "IN";
        public const string IsNullSymbol = "IS NULL";
        public const string NotIsNullSymbol = "IS NOT NULL";

        /// <summary>
        /// Root element of the string form produced by ConstraintSaver and the wrapper for an
        /// IN-query's nested constraint.
        /// </summary>
        public const string NodeCONSTRAINTS = "CONSTRAINTS";

        /// <summary>
        /// Always the same instance, which is what lets ConstraintSaver recognise it with a
        /// reference comparison.
        /// </summary>
        public static IConstraint Empty { get { return _emptyConstraint; } }

        private static readonly IConstraint _emptyConstraint = new EmptyConstraint();
        /// <summary>
        /// Private and nested, so it can only be created inside ConstrConstants; _emptyConstraint
        /// is the one instance made here.
        /// </summary>
        private sealed class EmptyConstraint : IConstraint
        {
            /// <summary>
            /// Reads entity.Repository before passing it on, so a null entity throws here even
            /// though UpdateData does nothing with either value.
            /// </summary>
            public void SetEntity(IEntity entity)
            {
                UpdateData(entity, entity.Repository);
            }

            /// <summary>
            /// Empty body: the empty constraint keeps no state, so setting an entity changes
            /// nothing.
            /// </summary>
            internal void UpdateData(IEntity entity, Interfaces.IRepository Repository)
            {
            }

            /// <summary>
            /// The shared instance is its own copy, so ConstraintSaver still recognises it by reference.
            /// </summary>
            public IConstraint Clone()
            {
                return this;
            }
        }
	}
}
