using System.Data;

namespace TalbeVia.VisualControls.Interfaces
{
    /// <summary>
    /// A specific type of an attribute view
    /// </summary>
    public interface IAttributeSpecial : IAttributeChoiceView
    {
        /// <summary>
        /// A flag for unsaved edits. Callers can set it, for example to clear it after applying.
        /// </summary>
        bool HasChanges
        {
            get; set;
        }

        /// <summary>
        /// Returns the edited data as a DataTable.
        /// </summary>
        DataTable ApplyChanges();
    }
}
