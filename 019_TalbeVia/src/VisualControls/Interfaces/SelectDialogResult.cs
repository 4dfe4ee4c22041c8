using System.Collections.Generic;
using System.Windows.Forms;

namespace TalbeVia.VisualControls.Interfaces
{
    /// <summary>
    /// Результат вызова диалога выбора объектов
    /// </summary>
    public class SelectDialogResult : ISelectDialogResult
    {
        // Идентификаторы выбранных объектов
        private readonly List<long> _selectedObjectsIds = new List<long>();

        /// <summary>
        /// Result keeps its default value and the id list starts empty until filled.
        /// </summary>
        public SelectDialogResult()
        { }

        public SelectDialogResult(DialogResult result, ICollection<long> selectedObjectsIds)
        {
            Result = result;

            // A null or empty collection leaves the list empty; the ids are copied, so later
            // changes to the argument are not seen.
            if (selectedObjectsIds != null && selectedObjectsIds.Count > 0)
            {
                _selectedObjectsIds.AddRange(selectedObjectsIds);
            }
        }

        /// <summary>
        /// Результат вызова диалога
        /// </summary>
        public DialogResult Result { get; set; }

        /// <summary>
        /// Идентификаторы выбранных объектов
        /// </summary>
        public IList<long> SelectedObjectsIds
        {
            // Returns the internal list itself, so callers can add or remove ids in place.
            get { return _selectedObjectsIds; }
        }
    }
}
