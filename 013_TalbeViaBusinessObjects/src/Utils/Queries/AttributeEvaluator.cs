/*
 * Tests DataRows against one attribute criterion: a column, an operation and a sample value. The
 * constructor finds the column by name and converts the sample to that column's type. It then
 * either builds a specialised evaluator, for IN, LIKE, Contains or StartsWith, or leaves _special
 * null. When _special is null, Match uses the static Match and CompareSameTypeObjects pair to
 * compare. The sample and every row value go through the same IsNullValue normalisation, so null
 * rules apply the same way to both sides. TrySelect offers a primary-key lookup when the criterion
 * is Equal on the table's single key column.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using log4net;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.BusinessObjects.Interfaces.Exceptions;
using TalbeVia.BusinessObjects.Interfaces.Queries;
using TalbeVia.Repository;

namespace TalbeVia.BusinessObjects.Utils.Queries
{
    internal class AttributeEvaluator : IRowEvaluator
    {
        private static ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Used for the LIKE and Contains/StartsWith evaluators. The generic comparison in Match
        /// passes its own literal true.
        /// </summary>
        private const bool IGNORE_CASE = true;
        private ConstraintOperations _oper;
        /// <summary>
        /// Ordinal of the criterion's column. Both Match and TryGetColumnValue rely on it.
        /// </summary>
        private int _index;
        /// <summary>
        /// The sample converted to the column type, or null when it counts as null under _options.
        /// IN criteria never set it.
        /// </summary>
        private object _value;
        private Type _dataType;
        private ValueCompareOptions _options;
        /// <summary>
        /// Set for IN, LIKE and Contains/StartsWith. When it is set, Match delegates to it and
        /// ignores _value and _oper.
        /// </summary>
        private IEvaluator _special;

        public AttributeEvaluator(DataTable table, AttributeCriteria criteria, ValueCompareOptions options)
        {
            // IndexOf gives a negative result when the table has no column with this name, and the
            // next line turns that into a QueryException.
            _index = table.Columns.IndexOf(criteria.AttributeName);
            if (_index < 0)
                throw new QueryException(log, "Атрибут [{0}] не найден в списке (таблице)", criteria.AttributeName);
            _options = options;
            _dataType = table.Columns[_index].DataType;
            _oper = criteria.Operation;
            // IN takes a collection of values, so it returns before the whole value is converted
            // to the column type. _value then stays null.
            if (_oper == ConstraintOperations.In)
            {
                SetupOpIn(criteria.Value);
                return;
            }
            _value = criteria.Value.ConvertTo(_dataType);
            // Normalises null-like samples to plain null so the null handling in the evaluators
            // and in CompareSameTypeObjects applies.
            if (_value.IsNullValue(_options))
                _value = null;
            // Any operation not listed here leaves _special null and is handled by the static
            // Match.
            switch (_oper)
            {
                case ConstraintOperations.CONTAINS_LIKE:
                case ConstraintOperations.NOT_CONTAINS_LIKE:
                    SetupOpLike();
                    break;

                case ConstraintOperations.Contains:
                case ConstraintOperations.StartsWith:
                    SetupStringOp();
                    break;
            }
        }

        #region IRowEvaluator implementation

        public bool Match(DataRow row)
        {
            object value = row[_index];
            // Uses the same normalisation as the sample, so a null-like cell and a null-like
            // sample both become null.
            if (value.IsNullValue(_options))
                value = null;
            // Logged for every row tested, so it runs once per row.
            log.DebugFormat("Match: value=[{0}], pattern=[{1}], oper={2}", value, _value, _oper);
            if (_special != null)
                return _special.Match(value);
            return Match(value, _value, _oper);
        }

        // Даже не рассматриваем AND и OR, поскольку утилита сомнительная
        public void Add(IRowEvaluator child)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns a value only for an Equal criterion on the given column. For example, Equal on
        /// ordinal 2 with a sample of 7 gives 7 for column 2. Any other column or operation gives
        /// false and null.
        /// </summary>
        public bool TryGetColumnValue(DataColumn column, out object value)
        {
            value = null; // предположим худшее
            if (_oper != ConstraintOperations.Equal || column.Ordinal != _index)
                return false;
            value = _value;
            return true;
        }

        /// <summary>
        /// A null result means no key lookup is possible: the table has no primary key, a compound
        /// key, or a criterion other than Equal on the key column.
        /// </summary>
        public IEnumerable<DataRow> TrySelect(DataTable table)
        {
            DataColumn[] pk = table.PrimaryKey;
            if (pk == null || pk.Length == 0)
                return null;
            if (pk.Length != 1)
                return null;
            object value;
            if (!TryGetColumnValue(pk[0], out value))
                return null;
            // Rows.Find looks up nulls by DBNull.Value, so a null sample is translated back to it.
            if (value == null) value = DBNull.Value;
            DataRow row = table.Rows.Find(value);
            // If Find finds no row, the array holds a single null element.
            return new[] { row };
        }

        #endregion

        #region Job

        /// <summary>
        /// Accepts a scalar, a collection, or a one-element collection that wraps a collection. For
        /// example, 5 becomes {5}, and a list holding only the list [1, 2, 3] is unwrapped to [1,
        /// 2, 3].
        /// </summary>
        private void SetupOpIn(object sampleValues)
        {
            ICollection vc = sampleValues as ICollection;
            if (vc == null)
                vc = new[] { sampleValues };
            else if (vc.Count == 1)
            {
                object first = vc.Cast<object>().First();
                ICollection temp = first as ICollection;
                if (temp != null)
                    vc = temp;
            }
            // Tries a typed fast path first. If it applies, the caller's collection is used as it
            // is, without conversion, and null cells never match.
            _special = TryGetCollection(vc, _dataType);
            if (_special != null)
                return;
            // The hashtable is used as a set, with null values. Keys are converted to the column
            // type because a boxed int 5 and a boxed long 5 are different keys. Duplicate values
            // collapse into one entry. Null-like entries only set nullAllowed.
            Hashtable vals = new Hashtable(vc.Count);
            bool nullAllowed = false;
            foreach (object v in vc)
            {
                if (v.IsNullValue(_options))
                    nullAllowed = true;
                else
                    vals[v.ConvertTo(_dataType)] = null;
            }
            _special = new InEval(vals, nullAllowed);
        }

        /// <summary>
        /// Applies only when the column type is long, Guid or int and the collection implements
        /// ICollection of exactly that type. Otherwise it returns null.
        /// </summary>
        private IEvaluator TryGetCollection(ICollection vc, Type dataType)
        {
            if (dataType == typeof(long) && vc is ICollection<long>)
                return new InEvalC<long>((ICollection<long>)vc, false);
            if (dataType == typeof(Guid) && vc is ICollection<Guid>)
                return new InEvalC<Guid>((ICollection<Guid>)vc, false);
            if (dataType == typeof(int) && vc is ICollection<int>)
                return new InEvalC<int>((ICollection<int>)vc, false);
            return null;
        }

        /// <summary>
        /// Only string columns are accepted. A null sample becomes an empty pattern.
        /// NOT_CONTAINS_LIKE reuses the same parser and inverts its result.
        /// </summary>
        private void SetupOpLike()
        {
            if (_dataType != typeof(string))
                throw new QueryException(log, "Для LIKE тип должен быть string, а не {0}", _dataType);
            if (_value == null)
                _value = String.Empty; // Длинная история - почему null эквивалентен пустой строке?
            _special = new LikeEval(new LikeParser(_value.ToString(), IGNORE_CASE), _oper == ConstraintOperations.NOT_CONTAINS_LIKE);
        }

        /// <summary>
        /// Only string columns are accepted, and a null sample becomes an empty pattern. StringEval
        /// checks the operation again and throws for anything other than Contains or StartsWith.
        /// </summary>
        private void SetupStringOp()
        {
            if (_dataType != typeof(string))
                throw new QueryException(log, "Для {1} тип должен быть string, а не {0}", _dataType, _oper);
            if (_value == null)
                _value = String.Empty; // Длинная история - почему null эквивалентен пустой строке?
            _special = new StringEval(_value.ToString(), _oper, IGNORE_CASE);
        }

        #endregion
        #region evaluators

        /// <summary>
        /// Receives row values after null normalisation, so it sees either null or a real value.
        /// </summary>
        private interface IEvaluator
        {
            Boolean Match(object value);
        }

        private class InEval : IEvaluator
        {
            private Hashtable _inValues;
            private bool _inNullAlowed;

            public InEval(Hashtable inValues, bool inNullAlowed)
            {
                _inValues = inValues;
                _inNullAlowed = inNullAlowed;
            }

            /// <summary>
            /// A null cell matches only if the IN list contained a null-like entry. Other values
            /// are looked up by Equals and GetHashCode against the converted keys.
            /// </summary>
            public bool Match(object value)
            {
                if (value == null)
                    return _inNullAlowed;
                return _inValues.ContainsKey(value);
            }
        }
        private class InEvalC<T> : IEvaluator
        {
            private ICollection<T> _inValues;
            private bool _inNullAlowed;

            public InEvalC(ICollection<T> inValues, bool inNullAlowed)
            {
                _inValues = inValues;
                _inNullAlowed = inNullAlowed;
            }

            public bool Match(object value)
            {
                if (value == null)
                    return _inNullAlowed;
                // The cast is valid because the fast path is chosen only when T equals the
                // column's data type.
                return _inValues.Contains((T)value);
            }
        }
        private class LikeEval : IEvaluator
        {
            private LikeParser _like;
            private bool _notLike;

            public LikeEval(LikeParser like, bool notLike)
            {
                _like = like;
                _notLike = notLike;
            }

            /// <summary>
            /// A null cell is matched as an empty string. For NOT LIKE the result is inverted, so
            /// null cells are included whenever an empty string would not match the pattern.
            /// </summary>
            public bool Match(object value)
            {
                if (value == null)
                    value = String.Empty; // скомнительно, но может быть
                bool result = _like.Match(value.ToString());
                if (_notLike)
                    result = !result;
                return result;
            }
        }

        private class StringEval : IEvaluator
        {
            private string _pattern;
            private ConstraintOperations _operation;
            private StringComparison _comparer;

            /// <summary>
            /// Builds an ordinal comparison, case-insensitive when ignoreCase is set. Any operation
            /// other than Contains or StartsWith throws ArgumentOutOfRangeException.
            /// </summary>
            public StringEval(string pattern, ConstraintOperations operation, Boolean ignoreCase)
            {
                if (pattern == null)
                    pattern = String.Empty;
                _pattern = pattern;
                _operation = operation;
                switch (_operation)
                {
                    case ConstraintOperations.Contains:
                    case ConstraintOperations.StartsWith:
                        _comparer = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("operation");
                }
            }

            public bool Match(object value)
            {
                string stringValue = (value == null ? null : value.ToString()) ?? String.Empty;
                if (_operation == ConstraintOperations.Contains)
                    return stringValue.IndexOf(_pattern, _comparer) >= 0;
                return stringValue.StartsWith(_pattern, _comparer);
            }
        }
        #endregion

        public enum CompareResultEnum
        {
            Incompative = 0,
            Equal,
            /// <summary>
            /// Returned when the first value is not IComparable and not equal to the second.
            /// </summary>
            NoEqual, // неизвестно, что больше а что меньше
            FirstLess,
            FirstGreater
        }

        /// <summary>
        /// Maps a comparison result to the operation. Because null sorts first, Less with a null
        /// cell and a sample of 5 is true. NotEqual is true for NoEqual as well. EG and EG_NOT
        /// behave like Equal and NotEqual. IsNull and IsNotNull look only at the cell and ignore
        /// the sample.
        /// </summary>
        public static bool Match(object value, object sample, ConstraintOperations oper)
        {
            var comp = CompareSameTypeObjects(value, sample, /*ignoreCase*/true);
            switch (oper)
            {
                case ConstraintOperations.Equal: return comp == CompareResultEnum.Equal;
                case ConstraintOperations.NotEqual: return comp != CompareResultEnum.Equal;
                case ConstraintOperations.Less: return comp == CompareResultEnum.FirstLess;
                case ConstraintOperations.NotGreat: return comp == CompareResultEnum.Equal ||
                                                             comp == CompareResultEnum.FirstLess;
                case ConstraintOperations.Great: return comp == CompareResultEnum.FirstGreater;
                case ConstraintOperations.NotLess: return comp == CompareResultEnum.Equal ||
                                                               comp == CompareResultEnum.FirstGreater;
                case ConstraintOperations.EG: return comp == CompareResultEnum.Equal;
                case ConstraintOperations.EG_NOT: return comp != CompareResultEnum.Equal;
                case ConstraintOperations.IsNull: return value == null;
                case ConstraintOperations.IsNotNull: return value != null;
                default: throw new QueryException(log, "Не поддерживаемая операция {0}", oper);
            }
        }

        /// <summary>
        /// Two nulls are equal, and a single null is less than any value. Two strings are compared
        /// ordinally without case when ignoreCase is set. Otherwise the first value's CompareTo is
        /// used, which relies on both sides already being converted to the column type.
        /// </summary>
        private static CompareResultEnum CompareSameTypeObjects(object first, object second, bool ignoreCase)
        {
            if (first == null && second == null)
                return CompareResultEnum.Equal;
            if (first == null)
                return CompareResultEnum.FirstLess;
            if (second == null)
                return CompareResultEnum.FirstGreater;
            string fs, ss;
            int res;
            if (ignoreCase && null != (fs = first as string) && null != (ss = second as string))
            {
                res = String.Compare(fs, ss, StringComparison.OrdinalIgnoreCase);
                if (res == 0)
                    return CompareResultEnum.Equal;
                // After the check for zero, this branch handles positive results only.
                if (res >= 0)
                    return CompareResultEnum.FirstGreater;
                return CompareResultEnum.FirstLess;
            }
            IComparable comparable = first as IComparable;
            // Values that cannot be ordered are compared only for equality, so Less and Great
            // never match them.
            if (comparable == null)
            {
                if (first.Equals(second))
                    return CompareResultEnum.Equal;
                return CompareResultEnum.NoEqual;
            }
            res = comparable.CompareTo(second);
            if (res == 0)
                return CompareResultEnum.Equal;
            if (res >= 0)
                return CompareResultEnum.FirstGreater;
            return CompareResultEnum.FirstLess;

        }
    }
}
