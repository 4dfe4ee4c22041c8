namespace TalbeVia.BusinessObjects.AutoSearch
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Interfaces;
    using Interfaces.AutoSearch;
    using Common.Client.Interfaces.VisualControlInterfaces.AutoSearch;

    /// <summary>
    /// Источник данных для функции автопоиска,
    /// который создаётся из пар "ключ-значение".
    /// </summary>
    public class SimpleAutoSearchDataSource : IAutoSearchDataSource
    {
        #region Fields

        private IDictionary<object, object> _dataSource;
        private AutoSearchMode _mode;

        #endregion Fields
        
        #region Constructors

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="SimpleAutoSearchDataSource"/>
        /// </summary>
        /// <param name="dataSource">Источник данных</param>
        public SimpleAutoSearchDataSource(IDictionary<object, object> dataSource)
            : this(dataSource, AutoSearchConfig.Default.Mode)
        {
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="SimpleAutoSearchDataSource"/>
        /// </summary>
        /// <param name="dataSource">Источник данных</param>
        /// <param name="mode">Режим поиска</param>
        public SimpleAutoSearchDataSource(IDictionary<object, object> dataSource, AutoSearchMode mode)
        {
            _dataSource = dataSource;
            _mode = mode;
        }
        
        #endregion Constructors

        #region IAutoSearchDataSource Members

        /// <summary>
        /// Осуществить поиск в источнике данных
        /// </summary>
        /// <param name="text">Текст, по которому осуществляется поиск</param>
        /// <param name="maxItems">Максимальное количество элементов в результирующей выборке</param>
        /// <param name="exceptItems">Коллекция значений, которые не требуется включать в выборку</param>
        /// <returns>Список обнаруженных элементов</returns>
        public IList<IAutoSearchItem> Search(string text, int maxItems, IEnumerable<KeyValuePair<Guid, string>> exceptItems)
        {
            // Only the texts of the excluded pairs matter here; their Guids are dropped, and
            // repeated texts are collapsed once before filtering.
            return Search(text, maxItems, exceptItems.Select(el => el.Value).Distinct().ToList());
        }

        /// <summary>
        /// Осуществить поиск в источнике данных
        /// </summary>
        /// <param name="text">Текст, по которому осуществляется поиск</param>
        /// <param name="maxItems">Максимальное количество элементов в результирующей выборке</param>
        /// <param name="exceptItems">Коллекция значений, которые не требуется включать в выборку</param>
        /// <returns>Список обнаруженных элементов</returns>
        public IList<IAutoSearchItem> Search(string text, int maxItems, IList<string> exceptItems)
        {
            IEnumerable<KeyValuePair<object, object>> results;
            // Entries with a null value never match. Matching ignores case in both modes;
            // LineStart requires a prefix, otherwise the text may appear anywhere.
            if (_mode == AutoSearchMode.StartWith)
                results = _dataSource.Where(x => x.Value != null && x.Value.ToString().StartsWith(text, StringComparison.OrdinalIgnoreCase));
            else
                results = _dataSource.Where(x => x.Value != null && x.Value.ToString().IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0);

            // A null exclusion list excludes nothing. Exclusion compares exact strings, so case
            // differences are not excluded even though matching ignores case.
            results = results.Where(item => exceptItems == null || !exceptItems.Contains(item.Value.ToString()));
            // Limit applied after filtering, so excluded entries do not use up slots; zero or less
            // returns every match.
            var items = maxItems > 0 ? results.Take(maxItems) : results;
            // Results follow the dictionary's enumeration order, and each item keeps this source's
            // mode for later Check calls.
            return items
                .Select(item => new SimpleAutoSearchItem(item.Key, item.Value.ToString(), _mode))
                .Cast<IAutoSearchItem>().ToList();
        }

        #endregion IAutoSearchDataSource Members

        #region IDisposable Members

        /// <summary>
        /// Освободить все занятые ресурсы
        /// </summary>
        public void Dispose()
        {
            // ничего не требуется делать
        }

        #endregion IDisposable Members
    }
}
