/*
 * Provides dictionary auto-search on top of AutoSearchEngine, which is given a WinFormsTimer and
 * the limits from AutoSearchConfig.Default. Entity names are mapped to vocabulary names through
 * VocabulariesLists. Each vocabulary becomes a VocabularyDataSource, and these are combined into
 * one JoinedDataSource that is assigned to DataSource. GetAutosearchItemsFromSourceControl fetches
 * candidates from that source, while SearchValues narrows a given list by each item's Check.
 * Detach also releases the external filter's cache.
 */
namespace TalbeVia.SmartControls.AutoSearch
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces;
    using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces.AutoSearch;
    using TalbeVia.BusinessObjects;
    using TalbeVia.BusinessObjects.AutoSearch;
    using TalbeVia.BusinessObjects.Interfaces;
    using TalbeVia.BusinessObjects.Interfaces.AutoSearch;
    using TalbeVia.VisualControls.Interfaces;

    /// <summary>
    /// Класс автопоиска
    /// </summary>
    public class VocabularyAutoSearch : AutoSearchEngine, IVocabularyAutoSearch
    {
        /// <summary>
        /// _externalFilter, _customFilter and _onlyActual are passed to every VocabularyDataSource
        /// whenever the data source is rebuilt.
        /// </summary>
        private ICustomFilter _customFilter;
        private IList<string> _vocabularyNames;
        private bool _onlyActual;
        private IAutoSearchFilter _externalFilter;
        
        /// <summary>
        /// Записи, которые будут исключены из списка при поиске
        /// </summary>
        public List<KeyValuePair<Guid, string>> ExceptItemsIds = new List<KeyValuePair<Guid, string>>();

        /// <summary>
        /// Main constructor. The shorter overloads fill in defaults step by step: first the
        /// configured mode, no custom filter and onlyActual true; then the configured MaxItems;
        /// then no external filter.
        /// </summary>
        public VocabularyAutoSearch(
            IList<string> entityNames,
            ISearchableControl searchableControl,
            IPopupContainer container,
            int maxItemsCount,
            IAutoSearchFilter externalFilter,
            AutoSearchMode mode,
            ICustomFilter customFilter,
            bool onlyActual)
            : base(
                container,
                searchableControl,
                new WinFormsTimer(),
                new JoinedDataSource(mode),
                maxItemsCount,
                externalFilter,
                mode,
                AutoSearchConfig.Default.MinTextLength,
                AutoSearchConfig.Default.СachedItemsFactor)
        {
            // These fields must be assigned before UpdateVocabularies, because building the data
            // source reads them.
            this._externalFilter = externalFilter;
            this._customFilter = customFilter;
            this._onlyActual = onlyActual;
            // Replaces the JoinedDataSource handed to the base constructor with one built from the
            // resolved vocabularies.
            this.UpdateVocabularies(entityNames);
        }

        public VocabularyAutoSearch(
            IList<string> entityNames,
            ISearchableControl searchableControl,
            IPopupContainer container,
            int maxItemsCount,
            IAutoSearchFilter externalFilter)
            : this(
                entityNames,
                searchableControl, 
                container,
                maxItemsCount,
                externalFilter,
                AutoSearchConfig.Default.Mode,
                null,
                true)
        {
        }

        public VocabularyAutoSearch(
            IList<string> entityNames,
            ISearchableControl searchableControl,
            IPopupContainer container,
            IAutoSearchFilter externalFilter)
            : this(entityNames, searchableControl, container, AutoSearchConfig.Default.MaxItems, externalFilter)
        {
        }

        public VocabularyAutoSearch(IList<string> entityNames, ISearchableControl searchableControl, IPopupContainer container)
            : this(entityNames, searchableControl, container, AutoSearchConfig.Default.MaxItems, null)
        {
        }

        /// <summary>
        /// Имена словарей, для которыхн осуществляется автопоиск
        /// </summary>
        public IList<string> VocabularyNames
        {
            get
            {
                return this._vocabularyNames;
            }

            set
            {
                // Each assignment rebuilds DataSource from the new names, so changing the list in
                // place does not update it.
                this._vocabularyNames = value;
                this.InitDataSource(this.VocabularyNames);
            }
        }

        private void InitDataSource(IEnumerable<string> vocNames)
        {
            this.DataSource = GetDataSource(vocNames, this._externalFilter, this.Mode, this._customFilter, this._onlyActual);
        }

        public static JoinedDataSource GetDataSource(IEnumerable<string> vocNames)
        {
            return GetDataSource(vocNames, null);
        }

        public static JoinedDataSource GetDataSource(IEnumerable<string> vocNames, IAutoSearchFilter filter)
        {
            return GetDataSource(vocNames, filter, AutoSearchConfig.Default.Mode, null);
        }

        public static JoinedDataSource GetDataSource(IEnumerable<string> vocNames, IAutoSearchFilter filter, AutoSearchMode mode, ICustomFilter customFilter)
        {
            return GetDataSource(vocNames, filter, mode, customFilter, true);
        }

        public static JoinedDataSource GetDataSource(IEnumerable<string> vocNames, IAutoSearchFilter filter, AutoSearchMode mode, ICustomFilter customFilter, bool onlyActual)
        {
            // A null name list gives an empty JoinedDataSource; an empty list gives one built from
            // no sources.
            if (vocNames == null)
            {
                return new JoinedDataSource();
            }

            var sources = new List<IAutoSearchDataSource>();
            foreach (var vocName in vocNames)
            {
                // Each vocabulary gets the same filter, mode, custom filter and onlyActual flag,
                // and uses the VocabulariesLists singleton.
                sources.Add(new VocabularyDataSource(vocName, filter, mode, customFilter, VocabulariesLists.Instance, onlyActual));
            }

            return new JoinedDataSource(sources);
        }

        public static IList<string> GetVocNames(IList<string> entityNames)
        {
            return VocabulariesLists.Instance.GetVocabulriesNamesByEntityNames(entityNames);
        }

        public void UpdateVocabularies(IList<string> entityNames)
        {
            this.VocabularyNames = GetVocNames(entityNames);
        }

        /// <summary>
        /// Возвращает реализацию кеша и устанавливает ссылки на объекты в null
        /// </summary>
        public override void Detach()
        {
            // The base detach runs first; after it, the external filter's cache is released if a
            // filter is present.
            base.Detach();
            if (this._externalFilter != null)
            {
                this._externalFilter.ReleaseCache();
            }
        }

        /// <summary>
        /// Выбор элементов из источника, удовлетворяющих условию
        /// </summary>
        /// <param name="query"></param>
        /// <param name="values"></param>
        /// <returns></returns>
        protected override IList<IAutoSearchItem> SearchValues(string query, IList<IAutoSearchItem> values)
        {
            if (values == null) return Empty;
            // Builds a new list and leaves the input untouched; a null input gives Empty.
            var result = values.Where(item => item.Check(query)).ToList();
            return result;
        }

        protected override IList<IAutoSearchItem> GetAutosearchItemsFromSourceControl()
        {
            // Searches with _initialText rather than the current query, takes up to MaxCachedItems
            // and skips ExceptItemsIds; a null result becomes Empty, so callers always receive a
            // list.
            var result = this.DataSource.Search(this._initialText, this.MaxCachedItems, this.ExceptItemsIds);
            return result ?? Empty;
        }
    }
}
