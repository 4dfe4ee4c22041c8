namespace TalbeVia.BusinessObjects.AutoSearch
{
    using System.Collections.Generic;
    using Interfaces;
    using Interfaces.AutoSearch;
    using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces.AutoSearch;
    using Common.Interfaces;
    using CommonTypes;
    using Interfaces.Queries;

    /// <summary>
    /// Элемент для автопоиска по справочнику
    /// </summary>
    public class VocabularySearchItem : IAutoSearchItem
    {
        #region Fields

        /// <summary>
        /// Every property reads straight from this row, so changes to the row show in the item.
        /// </summary>
        private IDataRow _data;
        private AutoSearchMode _mode;
        private string _entity;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="VocabularySearchItem"/>
        /// на основе строки из выборки
        /// </summary>
        /// <param name="entity">Имя сущности, из которой получена данная строка</param>
        /// <param name="data">Строка данных</param>
        /// <param name="mode">Текущий режим автопоиска</param>
        public VocabularySearchItem(string entity, IDataRow data, AutoSearchMode mode)
        {
            // The entity name is also used to build AdvancedText.
            _entity = entity;
            _data = data;
            _mode = mode;
        }

        #endregion Constructors

        #region IAutoSearchItem Members

        /// <summary>
        /// Идентификатор элемента
        /// </summary>
        public CompoundKey Id
        {
            // Assumes the row has an integer ID column; the id is rebuilt on each read.
            get
            { return (CompoundKey)_data.GetInt("ID"); }
        }

        /// <summary>
        /// Имя сущности
        /// </summary>
        public string EntityName
        {
            get
            { return _entity; }
        }

        /// <summary>
        /// Текст, отображающийся в списке
        /// </summary>
        public string DisplayText
        {
            // Display text and matching both use the row's Name column.
            get
            { return _data.GetString("Name"); }
        }

        /// <summary>
        /// Расширенный текст, предоставляющийся для детального анализа
        /// </summary>
        public string AdvancedText
        {
            // Computed again on every read from the entity and row.
            get { return AutoSearchAttributesHelper.GetAdvancedText(_entity, _data); }
        }

        /// <summary>
        /// Проверить, удовлетворяет ли элемент заданным условиям
        /// </summary>
        /// <param name="text">текст для поиска, переданный методу поиска</param>
        /// <returns>True - если удовлетворяет</returns>
        public bool Check(string text)
        {
            // Matching is delegated to the data source, so items and searches share one rule for a
            // given mode.
            return VocabularyDataSource.IsMatch(DisplayText, text, _mode);
        }

        /// <summary>
        /// Проверить, удовлетворяет ли элемент заданным условиям
        /// </summary>
        /// <param name="text">Текст для поиска, переданный методу поиска</param>
        /// <param name="exceptItems">Список значений, которые следует исключить из проверки</param>
        /// <returns>True - если удовлетворяет, иначе - False</returns>
        public bool Check(string text, IList<string> exceptItems)
        {
            return VocabularyDataSource.IsMatch(DisplayText, text, _mode, exceptItems);
        }

        #endregion IAutoSearchItem Members
    }
}
