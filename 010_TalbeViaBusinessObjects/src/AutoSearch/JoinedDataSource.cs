namespace TalbeVia.BusinessObjects.AutoSearch
{
    using System;
    using System.Collections.Generic;
    using Interfaces.AutoSearch;
    using Common.Client.Interfaces.VisualControlInterfaces.AutoSearch;
    using Interfaces;
    using CommonTypes;

    /// <summary>
    /// Объединённый источник данных для функции автопоиска
    /// </summary>
    public class JoinedDataSource : IAutoSearchDataSource
    {
        #region Fields

        /// <summary>
        /// Sources are queried in list order, so earlier sources fill the limit first and later
        /// ones may contribute nothing.
        /// </summary>
        private IList<IAutoSearchDataSource> _dataSources;
        private AutoSearchMode _mode;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="JoinedDataSource"/>
        /// </summary>
        public JoinedDataSource()
            : this(AutoSearchConfig.Default.Mode, null)
        {
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="JoinedDataSource"/>
        /// </summary>
        /// <param name="mode">Режим поиска</param>
        public JoinedDataSource(AutoSearchMode mode)
            : this(mode, null)
        {
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="JoinedDataSource"/>
        /// </summary>
        /// <param name="dataSources">Источники данных</param>
        public JoinedDataSource(IList<IAutoSearchDataSource> dataSources)
            : this(AutoSearchConfig.Default.Mode, dataSources)
        {
        }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="JoinedDataSource"/>
        /// </summary>
        /// <param name="mode">Режим поиска</param>
        /// <param name="dataSources">Источники данных</param>
        private JoinedDataSource(AutoSearchMode mode, IList<IAutoSearchDataSource> dataSources)
        {
            _mode = mode;
            // A null list becomes empty, so Search returns an empty list and Dispose does nothing
            // instead of failing on a null field.
            _dataSources = dataSources ?? new List<IAutoSearchDataSource>();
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
        public IList<IAutoSearchItem> Search(string text, int maxItems, IList<string> exceptItems)
        {
            // Every source gets the full maxItems, not the remainder; the shared loop trims the
            // merged result.
            return Search(maxItems, source => source.Search(text, maxItems, exceptItems));
        }

        /// <summary>
        /// Осуществить поиск в источнике данных
        /// </summary>
        /// <param name="text">Текст, по которому осуществляется поиск</param>
        /// <param name="maxItems">Максимальное количество элементов в результирующей выборке</param>
        /// <param name="exceptItems">Коллекция значений, которые не требуется включать в выборку</param>
        /// <returns>Список обнаруженных элементов</returns>
        public IList<IAutoSearchItem> Search(string text, int maxItems, IEnumerable<KeyValuePair<Guid, string>> exceptItems)
        {
            return Search(maxItems, source => source.Search(text, maxItems, exceptItems));
        }

        /// <summary>
        /// Merges source results in order and stops once maxItems is reached; maxItems of zero or
        /// less means no limit. Example: maxItems 5 with sources returning 3 and 4 items gives all
        /// 3 from the first and 2 from the second. Duplicates across sources are kept.
        /// </summary>
        private IList<IAutoSearchItem> Search(int maxItems, Func<IAutoSearchDataSource, IList<IAutoSearchItem>> sourceSearch)
        {
            var results = new List<IAutoSearchItem>();
            foreach (var source in _dataSources)
            {
                var currentItems = sourceSearch(source);
                // A source may return null or nothing; either is skipped rather than ending the
                // merge.
                if (currentItems == null || currentItems.Count == 0)
                    continue;

                foreach (var item in currentItems)
                {
                    results.Add(item);
                    // Checked after each add so the result never exceeds maxItems, even partway
                    // through one source.
                    if (maxItems > 0 && results.Count >= maxItems)
                        return results;
                }
            }

            return results;
        }

        #endregion IAutoSearchDataSource Members

        #region IDisposable Members

        /// <summary>
        /// Освободить все занятые ресурсы
        /// </summary>
        public void Dispose()
        {
            // Disposing this object disposes every source it holds, so sources passed in must not
            // be used afterwards.
            foreach (var source in _dataSources)
                source.Dispose();
        }

        #endregion IDisposable Members
    }
}
