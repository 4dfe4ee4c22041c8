using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using log4net;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces.Queries;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.VisualControls.Interfaces;
using TalbeVia.VisualControls.Interfaces.TypeConverters;

namespace TalbeVia.VisualControls.Utils
{
    /// <summary>
    /// Обертка-адаптер для простого получения элементов списка на основе условия и элемента, к-й соответствует объекту
    /// </summary> 
    internal class ControlObjectListValues: IControlValueList, IEnumerable<AttributeValue>
    {
        private readonly IObjectList _objectList;
        private readonly string _infoField;
        private readonly IValuesConverter _controller;
        private readonly ICustomFilter _filter;
        private ValueMembersInfo _metaData;


        public ControlObjectListValues(IObjectList objectList, string infoField, IValuesConverter controller, ICustomFilter filter)
        {
            // Only logged, not thrown. A null controller fails later, on the first lookup.
            if (objectList == null || controller == null)
                Log.Error("ControlObjectListValues. objectList or controller is NULL");

            _objectList = objectList;
            _infoField = infoField;
            _controller = controller;
            _filter = filter;
        }

        public bool UseAdvancedText { get; set; }

        public string FindText(Guid id)
        {
            EnsureMetaData();

            // The id condition is ANDed onto the list's own filter, so items excluded by that
            // filter are not found.
            var combinedFilter = CreateFilter(b => b.And().Eq(_metaData.PhysicalFieldName, id));
            
            var data = _controller.FromObjectList(_objectList, combinedFilter, _infoField);
            // The rows are checked again in memory against the id. The first matching row wins.
            var element = data.FirstOrDefault(i => CommonTools.ConvertTo<Guid>(i.PhysicalValue) == id);
            if (element.PhysicalValue == null)
                return string.Empty;

            return UseAdvancedText ? element.AdvancedText : StringElementsHelper.GetDisplayText(element);
        }

        public ControlValueElement FindText(string text, bool ignoreCase)
        {
            return FindText(text, ignoreCase, null);
        }

        public ControlValueElement FindText(string text, bool ignoreCase, IList<long> ignoreIdList)
        {
            if (text == null)
                return null;

            EnsureMetaData();

            var foundElement = FindTextInternal(text, ignoreCase, ignoreIdList, UseAdvancedText);
            // With advanced text on, an exact match is tried first. After that comes a second pass
            // with the parsed text, which compares display text only.
            if (foundElement != null || !UseAdvancedText)
                return foundElement;

            var parsedAdvancedText = _controller.ParseAdvancedText(text);

            // When parsing does not change the text, a second query would repeat the first, so the
            // search stops.
            if (parsedAdvancedText == text)
                return null;

            return FindTextInternal(parsedAdvancedText, ignoreCase, ignoreIdList, false);
        }

        public ControlValueElement FindElement(long id)
        {
            EnsureMetaData();

            var combinedFilter = CreateFilter(b => b.And().Eq(_metaData.PhysicalFieldName, id));

            var data = _controller.FromObjectList(_objectList, combinedFilter, _infoField);
            var element = data.FirstOrDefault(i => CommonTools.ConvertToLong(i.PhysicalValue) == id);
            if (element.PhysicalValue == null)
                return null;

            return element.ToAutoSearch();
        }

        public IEnumerator<AttributeValue> GetEnumerator()
        {
            // Runs a new query on every enumeration, using only the base filter.
            var elements = _controller.FromObjectList(_objectList, _filter, _infoField);
            return elements.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private ICustomFilter CreateFilter(Func<IQueryBuilder, IQueryBuilder> append)
        {
            return new MergeFilter(_filter, append);
        }

        private void EnsureMetaData()
        {
            if (_metaData == null)
            {
                _metaData = _controller.GetListMembers(_objectList, _infoField);
                if (_metaData == null)
                {
                    Log.WarnFormat("EnsureMetaData. Visual members are null. list={0}, info={1}", _objectList, _infoField);
                    // Default field names are used when the controller returns no metadata. The
                    // result is cached, so the controller is asked only once.
                    _metaData = new ValueMembersInfo() { DisplayFieldName = "Name", PhysicalFieldName = "ID" };
                }
            }
        }

        private ControlValueElement FindTextInternal(string text, bool ignoreCase, IList<long> ignoreIdList, bool useAdvancedText)
        {
            // The query narrows rows by the display field. The final match below applies
            // ignoreCase and the ignore list in memory.
            var combinedFilter = CreateFilter(b => b.And().Eq(_metaData.DisplayFieldName, text));

            var data = _controller.FromObjectList(_objectList, combinedFilter, _infoField);
            if (data.Count == 0)
                return null;

            ICollection<long> ignoreIds = null;
            if (ignoreIdList != null && ignoreIdList.Count > 0)
            {
                // Lists longer than 10 ids are copied into a HashSet for constant-time lookups.
                // Shorter lists are scanned as they are.
                if (ignoreIdList.Count > 10)
                    ignoreIds = new HashSet<long>(ignoreIdList);
                else
                    ignoreIds = ignoreIdList;
            }

            foreach (var element in data)
            {
                if (ignoreIds != null)
                {
                    var id = CommonTools.ConvertToLong(element.PhysicalValue);
                    if (ignoreIds.Contains(id))
                        continue;
                }

                if (useAdvancedText && string.Compare(element.AdvancedText, text, ignoreCase) == 0)
                    return element.ToAutoSearch();

                var displayText = StringElementsHelper.GetDisplayText(element);
                if (string.Compare(displayText, text, ignoreCase) == 0 ||
                    (useAdvancedText && string.Compare(element.AdvancedText, text, ignoreCase) == 0))
                {
                    return element.ToAutoSearch();
                }
            }

            return null;
        }

        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private sealed class MergeFilter: ICustomFilter
        {
            private readonly ICustomFilter _filter;
            private readonly Func<IQueryBuilder, IQueryBuilder> _append;

            public MergeFilter(ICustomFilter filter, Func<IQueryBuilder, IQueryBuilder> append)
            {
                _filter = filter;
                _append = append;
            }

            /// <summary>
            /// Without a base filter the query starts from the whole list. The appended condition
            /// is always applied last.
            /// </summary>
            public IQueryBuilder GetQuery(IObjectList list)
            {
                IQueryBuilder builder;
                if (_filter != null)
                    builder = _filter.GetQuery(list);
                else
                    builder = Linq.Where(list);

                return _append(builder);
            }
        }
    }
}
