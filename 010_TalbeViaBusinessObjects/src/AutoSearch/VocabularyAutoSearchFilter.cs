/*
 * Loads and caches the ids of one vocabulary list's items that match either a constraint or a
 * where-template, then answers whether a given id passes. The first Validate call runs the query
 * and subscribes to the list's ObjectChanged event. Any change to the list calls ReleaseCache,
 * which drops the set and the subscription so that the next Validate reloads them.
 */
using System.Collections.Generic;

using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Queries;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces.Queries;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.Repository;

namespace TalbeVia.BusinessObjects.AutoSearch
{
    public class VocabularyAutoSearchFilter : IAutoSearchFilter
    {
        /// <summary>
        /// Chooses whether EnsureData passes _template or _constraint to Where; each constructor
        /// fixes it.
        /// </summary>
        private bool _useTemplate;
        private IVocabularyList _vocabulary;
        private string _listName;
        private IConstraint _constraint;
        /// <summary>
        /// A non-null _list marks the cache as loaded, and _ids and the event subscription last
        /// exactly as long as it does.
        /// </summary>
        private IObjectList _list;
        private HashSet<long> _ids;
        private WhereTemplates.Templates _template;

        public VocabularyAutoSearchFilter(IVocabularyList vocabulary, string listName, IConstraint constraint)
        {
            _vocabulary = vocabulary;
            _listName = listName;
            _constraint = constraint;
            _useTemplate = false;
        }

        public VocabularyAutoSearchFilter(IVocabularyList vocabulary, string listName, WhereTemplates.Templates template)
        {
            _vocabulary = vocabulary;
            _listName = listName;
            _template = template;
            _useTemplate = true;
        }

        public FilterResult Validate(string vocabularyListName, long id)
        {
            // Data is loaded before the name check, so even a call for another list runs the query
            // once.
            EnsureData();
            // Names match ignoring case: with _listName "Colors", Validate("COLORS", 7) checks id
            // 7 and Validate("Sizes", 7) gives NotApplicable.
            if (string.Compare(vocabularyListName, _listName, System.StringComparison.OrdinalIgnoreCase) != 0)
                return FilterResult.NotApplicable;
            else
                return _ids.Contains(id)? FilterResult.Accept: FilterResult.Reject;
        }

        public void ReleaseCache()
        {
            if (_list == null) return;
            // Detaching before clearing keeps each reload from stacking a second handler.
            _list.ObjectChanged -= OnListChanged;
            _ids = null;
            _list = null;
        }

        private void OnListChanged(object sender, ObjectChangedEventArgs e)
        {
            ReleaseCache();
        }

        private void EnsureData()
        {
            if (_list != null)
                return;

            _list = _vocabulary[_listName];
            _list.EnsureMode(GroupAttributes.Items);
            _ids = new HashSet<long>();
            IQueryBuilder builder = _useTemplate? _list.Where(_template): _list.Where(_constraint);
            foreach (var row in builder.SelectMembers("ID"))
            {
                _ids.Add(row.GetLong("ID"));
            }
            _list.ObjectChanged += OnListChanged;
        }
    }
}
