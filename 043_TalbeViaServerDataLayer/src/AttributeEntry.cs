/*
 * Pairs one attribute with its sort mode, a flag for inclusion in the result, an optional value
 * and the source of that value.
 */
using TalbeVia.Repository;
using TalbeVia.Server.DataLayer.Interfaces;

namespace TalbeVia.Server.DataLayer
{
    public class AttributeEntry<TAttribute> : IAttributeEntry<TAttribute> where TAttribute : ISimpleDataMember
    {
        public AttributeEntry(TAttribute attribute, SortModes sortMode, bool includeInResult)
            : this(attribute, sortMode, includeInResult, null)
        {
        }

        public AttributeEntry(TAttribute attribute, SortModes sortMode, bool includeInResult, object value)
            : this(attribute, sortMode, includeInResult, value, ValueSource.Calculated)
        {
        }

        /// <summary>
        /// Public constructors all end here with ValueSource.Calculated; only code in this assembly
        /// can pass another source.
        /// </summary>
        internal AttributeEntry(TAttribute attribute, SortModes sortMode, bool includeInResult, object value, ValueSource source)
        {
            Attribute = attribute;
            SortMode = sortMode;
            IncludeInResult = includeInResult;
            Value = value;
            Source = source;
        }

        /// <summary>
        /// Defaults: no sorting, included in the result, null value.
        /// </summary>
        public AttributeEntry(TAttribute attribute)
            : this(attribute, SortModes.None, true, null)
        {
        }

        public AttributeEntry(TAttribute attribute, object value)
            : this(attribute, SortModes.None, true, value)
        {
        }

        /// <summary>
        /// Gives callers of the non-generic interface the typed attribute as its base member type.
        /// </summary>
        ISimpleDataMember IAttributeEntry.Attribute
        {
            get { return Attribute; }
        }

        public TAttribute Attribute { get; private set; }

        public SortModes SortMode { get; private set; }
        
        public bool IncludeInResult { get; private set; }

        /// <summary>
        /// Only Value can change after construction, and changing it leaves Source as it was.
        /// </summary>
        public object Value { get; set; }

        public ValueSource Source { get; private set; }
    }
}
