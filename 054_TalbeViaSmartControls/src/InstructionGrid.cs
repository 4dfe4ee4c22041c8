using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Utils;

namespace TalbeVia.SmartControls
{
    /// <summary>
    /// Таблица списка поручений (резолюций).
    /// </summary>
    public class InstructionGrid : ObjectListGridView
    {
        /// <summary>
        /// Отбор поручений по факту прочтения.
        /// </summary>
        public enum ReadFilterMode { All, Unread, Read }

        public bool ShowDeleted
        {
            get { return ShowDeletedInstructions; }
            set { ShowDeletedInstructions = value; }
        }

        /// <summary>
        /// Отбор по факту прочтения: All - ReadFilter выключен, Unread/Read - включён с IsRead false/true.
        /// </summary>
        public ReadFilterMode InstructionReadFilterMode
        {
            get { return !ReadFilter.Enabled ? ReadFilterMode.All : ReadFilter.IsRead ? ReadFilterMode.Read : ReadFilterMode.Unread; }
            set
            {
                ReadFilter.Enabled = value != ReadFilterMode.All;
                ReadFilter.IsRead = value == ReadFilterMode.Read;
            }
        }

        /// <summary>
        /// Ставит фокус на строку с заданным ID; возвращает её объект или null, если такой строки в гриде нет.
        /// </summary>
        public IDocumentViewDocument TryFocusObject(long id)
        {
            var row = GetRowByID(id);
            if (row == null)
                return null;
            var key = DataSetUtils.ExtractKey(row, DisplayedList.ItemEntity);
            if (!ContainsInList(key))
                return null;
            FocusRow(key);
            return SelectedObject;
        }

        /// <summary>
        /// Перечитывает строки того же показанного списка.
        /// </summary>
        public void RefreshSource()
        {
            DisplayData();
        }
    }
}
