using System;
using TalbeVia.VisualControls.Interfaces;

namespace TalbeVia.VisualControls
{
    /// <summary>
    /// Элемент выпадающего списка колонки таблицы: показывает имя элемента справочника и хранит его ID;
    /// при сортировке списка порядок задает SortMode колонки.
    /// </summary>
    public class ComboBoxItemCustom : IComparable
    {
        private readonly string _name;
        private readonly DropDownSortMode _sortMode;

        public ComboBoxItemCustom(string name, long id, DropDownSortMode sortMode)
        {
            _name = name;
            ID = id;
            _sortMode = sortMode;
        }

        public long ID { get; private set; }

        public int CompareTo(object obj)
        {
            var result = string.Compare(_name, Convert.ToString(obj), StringComparison.CurrentCulture);
            return _sortMode == DropDownSortMode.Descending ? -result : result;
        }

        public override string ToString()
        {
            return _name;
        }
    }
}
