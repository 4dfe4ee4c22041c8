/*
 * Holds the physical, display and advanced-text field names of a value list.
 */
using System.Collections.Generic;

namespace TalbeVia.VisualControls.Interfaces.TypeConverters
{
    public sealed class ValueMembersInfo
    {
        public string PhysicalFieldName { get; set; }
        public string DisplayFieldName { get; set; }
        public IList<string> AdvancedTextFields { get; set; }
        /// <summary>
        /// True only when the advanced text field list is non-null and has at least one item, so
        /// null or empty gives false.
        /// </summary>
        public bool HasAdvancedText
        {
            get
            {
                return AdvancedTextFields != null && AdvancedTextFields.Count > 0;
            }
        }
    }
}
