/*
 * Supplies autocomplete suggestions drawn from one named vocabulary list. The public Search
 * overloads turn their exclusions into a row predicate and call the private Search. That method
 * gets a base query from GetData, narrows it by Name, loads the members from
 * GetMembersWithAutoSearchAttributes, drops excluded or filter-rejected rows, sorts and trims the
 * rest, and wraps each row in a VocabularySearchItem. When nothing matches, it repeats the query
 * with the search attributes removed from the text. The static IsMatch methods apply the same
 * StartWith/Contains matching to plain strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalbeVia.BusinessObjects.AutoSearch;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.AutoSearch;
using TalbeVia.BusinessObjects.Interfaces.Queries;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces.Queries;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces.AutoSearch;
using TalbeVia.CommonTypes.ServerTypes;
using log4net;

namespace TalbeVia.BusinessObjects
{
    public class VocabularyDataSource : IAutoSearchDataSource, IDisposable
    {
        private static readonly ILog log =
            LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private string _listName;
        private readonly IAutoSearchFilter _elementsFilter;
        private readonly ICustomFilter _customFilter;
        private readonly IVocabularyList _vocabularyList;
        private AutoSearchMode _mode;
        /// <summary>
        /// Shared by IsMatch as the exclusion list when the caller passes null, so the exclusion
        /// check needs no null test.
        /// </summary>
        private static readonly IList<string> _empty = new string[0];
        private bool _onlyActual;

        public VocabularyDataSource(string listName)
            : this(listName, null)
        {

        }

        /// <summary>
        /// Passes through the chain below: the mode comes from AutoSearchConfig.Default, the list
        /// source is VocabulariesLists.Instance, onlyActual is true, and the custom filter is null.
        /// </summary>
        public VocabularyDataSource(string listName, IAutoSearchFilter elementsFilter)
            : this(listName, elementsFilter, AutoSearchConfig.Default.Mode, null)
        {

        }

        public VocabularyDataSource(string listName, IAutoSearchFilter elementsFilter, AutoSearchMode mode,
            ICustomFilter customFilter)
            : this(listName, elementsFilter, mode, customFilter, VocabulariesLists.Instance)
        {

        }

        public VocabularyDataSource(string listName, IAutoSearchFilter elementsFilter, AutoSearchMode mode,
            ICustomFilter customFilter, IVocabularyList vocabularyList)
            : this(listName, elementsFilter, mode, customFilter, vocabularyList, true)
        {

        }

        /// <summary>
        /// This empty array is returned whenever there are no results, so callers receive a
        /// fixed-size list; calling Add on it throws NotSupportedException.
        /// </summary>
        private IList<IAutoSearchItem> _emptySearch = new IAutoSearchItem[0];

        public VocabularyDataSource(string listName, IAutoSearchFilter elementsFilter, AutoSearchMode mode,
            ICustomFilter customFilter, IVocabularyList vocabularyList, bool onlyActual)
        {
            _listName = listName;
            _elementsFilter = elementsFilter;
            _mode = mode;
            _customFilter = customFilter;
            _vocabularyList = vocabularyList;
            _onlyActual = onlyActual;
        }

        /// <summary>
        /// The caller's isExceptedRow is checked before ValidateElement for each row. A maxItems of
        /// zero or less means no limit; with maxItems 10 and 25 matches, the 25 rows are sorted
        /// case-insensitively by Name and the first 10 are kept.
        /// </summary>
        private IList<IAutoSearchItem> Search(string text, int maxItems, Func<IDataRow, bool> isExceptedRow)
        {
            var query = GetData();
            if (query == null)
            {
                return _emptySearch;
            }
            query = _mode == AutoSearchMode.Contains ? query.Contains("Name", text) : query.StartsWith("Name", text);
            var vocabulariesMembers = GetMembersWithAutoSearchAttributes();

            var data = query.SelectMembers(vocabulariesMembers).Where(r => !isExceptedRow(r) && ValidateElement(r));
            var rows = maxItems > 0
                ? data.OrderBy(r => r.GetString("Name"), StringComparer.OrdinalIgnoreCase).Take(maxItems).ToList()
                : data.OrderBy(r => r.GetString("Name"), StringComparer.OrdinalIgnoreCase).ToList();
            // This fallback runs only when the first pass found nothing and the list's item entity
            // declares search attributes. Because GetData already returned a query, the indexer
            // here has a list to return.
            if (!rows.Any() &&
                _vocabularyList[_listName].ItemEntity.AutoSearchAttributes.Any())
            {
                // В обычном поиске не нашлось. Попробуем искать по поисковым атрибутам
                var textToSearch = AutoSearchAttributesHelper.RemoveAutoSearchAttributes(text);
                // If stripping the attributes changes nothing, a second query would repeat the
                // first one, so it is skipped.
                if (string.Equals(textToSearch, text))
                {
                    return _emptySearch;
                }
                query = GetData();
                if (query == null)
                {
                    return _emptySearch;
                }
                query = _mode == AutoSearchMode.Contains
                    ? query.Contains("Name", textToSearch)
                    : query.StartsWith("Name", textToSearch);

                data = query.SelectMembers(vocabulariesMembers).Where(r => !isExceptedRow(r) && ValidateElement(r));

                rows = maxItems > 0
                    ? data.OrderBy(r => r.GetString("Name"), StringComparer.OrdinalIgnoreCase).Take(maxItems).ToList()
                    : data.OrderBy(r => r.GetString("Name"), StringComparer.OrdinalIgnoreCase).ToList();
                // With more than one row, each item's AdvancedText must still match the original,
                // unstripped text under the same mode. With zero rows or one row, control falls
                // through to the plain conversion below.
                if (rows.Count > 1)
                {
                    // Найден только один элемент, то дальше смысли его сравнивать с введённым пользователем нет.
                    // Это будет выбранный элемент
                    var items = rows.Select(r => new VocabularySearchItem(_listName, r, _mode))
                        .Cast<IAutoSearchItem>()
                        .Where(
                            i => _mode == AutoSearchMode.Contains
                                ? i.AdvancedText.ToLower().Contains(text.ToLower())
                                : i.AdvancedText.StartsWith(text, StringComparison.CurrentCultureIgnoreCase));
                    var res = items.ToList();
                    if (res.Count == 0) return _emptySearch;
                    return res;
                }
            }
            var searchResult = rows.Select(r => new VocabularySearchItem(_listName, r, _mode)).Cast<IAutoSearchItem>().ToList();
            if (searchResult.Count == 0) return _emptySearch;
            return searchResult;
        }

        /// <summary>
        /// Excludes a row when its "ID", read as a Guid, equals the key of any pair; the string
        /// values of the pairs are ignored. A null exceptItems excludes nothing.
        /// </summary>
        public IList<IAutoSearchItem> Search(string text, int maxItems, IEnumerable<KeyValuePair<Guid, string>> exceptItems)
        {
            return Search(text, maxItems, row =>
            {
                if (exceptItems == null)
                {
                    return false;
                }
                return exceptItems.Select(item => item.Key).Any(guid => guid == row.GetGuid("ID"));
            });
        }

        /// <summary>
        /// Excludes a row when its Name matches any entry, ignoring case under ordinal comparison;
        /// a null list excludes nothing.
        /// </summary>
        public IList<IAutoSearchItem> Search(string text, int maxItems, IList<string> exceptItems)
        {
            return Search(text, maxItems,
                row =>
                    (exceptItems != null) &&
                    exceptItems.Any(x => 0 == string.Compare(x, row.GetString("Name"), StringComparison.OrdinalIgnoreCase))
                    );
        }

        /// <summary>
        /// The filter is given the list name and the row ID read as a long. Only
        /// FilterResult.Reject removes the row, so any other result keeps it.
        /// </summary>
        private bool ValidateElement(IDataRow row)
        {
            if (_elementsFilter == null)
            {
                return true;
            }

            return _elementsFilter.Validate(_listName, row.GetLong("ID")) != FilterResult.Reject;
        }

        /// <summary>
        /// Returns null, after logging an error, when the list is missing or lacks loaded Name and
        /// ID members; both Search passes treat null as no results. EnsureMode must run before the
        /// loaded-member checks.
        /// </summary>
        internal IQueryBuilder GetData()
        {
            var list = _vocabularyList[_listName];
            if (list == null)
            {
                log.ErrorFormat("GetData. Dictionary [{0}] is not found.", _listName);
                return null;
            }
            list.EnsureMode(GroupAttributes.Select);
            if (!list.IsMemberLoaded("Name") ||
                !list.IsMemberLoaded("ID"))
            {
                log.ErrorFormat("GetData. Missed NAME and ID in dictionary [{0}].", _listName);
                return null;
            }
            IQueryBuilder qb = null;
            // A query from the custom filter takes precedence. If the filter returns null, the
            // default query below is used instead.
            if (_customFilter != null)
            {
                qb = _customFilter.GetQuery(list);
            }
            if (qb == null)
            {
                // The StateID condition is added only when that member is loaded and _onlyActual
                // is set; otherwise the query selects all rows.
                if (list.IsMemberLoaded("StateID") && _onlyActual)
                {
                    qb = list.Where("StateID", "<>", 5);
                }
                else
                {
                    qb = list.Where();
                }
            }
            return qb;
        }

        /// <summary>
        /// ID and Name always come first, followed by the loaded search attributes other than Name.
        /// For example, attributes Name, Code (loaded) and Region (not loaded) give ID, Name, Code.
        /// A missing list yields only ID and Name.
        /// </summary>
        private string[] GetMembersWithAutoSearchAttributes()
        {
            var baseMembers = new[] { "ID", "Name" };

            var list = _vocabularyList[_listName];

            if (list != null)
            {
                var items =
                    list.ItemEntity.AutoSearchAttributes.Where(
                        a => a.Name != "Name" && list.IsMemberLoaded(a.Name)).Select(a => a.Name).ToList();
                items.InsertRange(0, baseMembers);
                return items.ToArray();
            }

            return baseMembers;
        }

        #region Static methods

        public static bool IsMatch(string checkedValue, string textToSearch, AutoSearchMode mode)
        {
            return IsMatch(checkedValue, textToSearch, mode, null);
        }

        /// <summary>
        /// Returns false for a null value or a null search text, and for any value found in
        /// exceptItems, ignoring case. Otherwise, for "Moscow" and "sco", Contains mode finds it at
        /// index 2 and returns true, while StartWith returns false.
        /// </summary>
        public static bool IsMatch(string checkedValue, string textToSearch, AutoSearchMode mode, IList<string> exceptItems)
        {
            if (checkedValue == null || textToSearch == null)
            {
                return false;
            }
            exceptItems = exceptItems ?? _empty;
            if (exceptItems.Any(x => string.Equals(x, checkedValue, StringComparison.OrdinalIgnoreCase)))
            {
                return false;
            }
            if (mode == AutoSearchMode.StartWith)
            {
                return checkedValue.StartsWith(textToSearch, StringComparison.OrdinalIgnoreCase);
            }
            else
            {
                return checkedValue.IndexOf(textToSearch, StringComparison.OrdinalIgnoreCase) >= 0;
            }
        }
        #endregion

        #region Dispose support

        public void Dispose()
        {
            
        }

        #endregion
    }
}
