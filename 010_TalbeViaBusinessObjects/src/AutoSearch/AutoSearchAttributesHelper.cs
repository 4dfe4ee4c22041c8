namespace TalbeVia.BusinessObjects.AutoSearch
{
    using System.Collections.Generic;
    using System.Linq;
    using Interfaces;
    using Interfaces.Queries;

    /// <summary>
    /// Расширенный текст элемента автопоиска: отображаемое имя и, в скобках через запятую, непустые
    /// значения поисковых атрибутов сущности (кроме Name), например "Иванов И.И. (Бухгалтерия, 1234)".
    /// </summary>
    public static class AutoSearchAttributesHelper
    {
        private const string OpenBracket = " (";
        private const string CloseBracket = ")";
        private const string Separator = ", ";

        /// <summary>
        /// Appends the row's values of the given search attributes to the text.
        /// </summary>
        public static string GetAdvancedText(this string text, List<string> autoSearchAttributes, IDataRow row)
        {
            return Append(text, autoSearchAttributes.Where(a => a != "Name").Select(row.GetString));
        }

        /// <summary>
        /// Row of the vocabulary list listName, read with the search attributes loaded in that list
        /// (the members VocabularyDataSource selects).
        /// </summary>
        public static string GetAdvancedText(string listName, IDataRow data)
        {
            IObjectList list = VocabulariesLists.Instance[listName];
            List<string> attributes = list.ItemEntity.AutoSearchAttributes
                .Where(a => list.IsMemberLoaded(a.Name)).Select(a => a.Name).ToList();
            return data.GetString("Name").GetAdvancedText(attributes, data);
        }

        /// <summary>
        /// Object id of the vocabulary list listName; the name alone if the object is not in the list.
        /// </summary>
        public static string GetAdvancedText(long id, string name, string listName)
        {
            return GetAdvancedText(id, name, new IObjectList[] { VocabulariesLists.Instance[listName] });
        }

        /// <summary>
        /// Object id taken from the first of the lists that holds it.
        /// </summary>
        public static string GetAdvancedText(long id, string name, IList<IObjectList> lists)
        {
            foreach (IObjectList list in lists)
            {
                IBusinessObject item = list.FirstOrDefault(bo => bo.Attributes.GetLong("ID") == id);
                if (item != null)
                    return Append(name, list.ItemEntity.AutoSearchAttributes.Where(a => a.Name != "Name").Select(a => item.Attributes.GetString(a.Name)));
            }
            return name;
        }

        /// <summary>
        /// Reverses GetAdvancedText: the text without a trailing " (...)" part.
        /// </summary>
        public static string RemoveAutoSearchAttributes(string text)
        {
            if (string.IsNullOrEmpty(text) || !text.EndsWith(CloseBracket))
                return text;
            int start = text.LastIndexOf(OpenBracket, System.StringComparison.Ordinal);
            return start < 0 ? text : text.Substring(0, start);
        }

        private static string Append(string text, IEnumerable<string> values)
        {
            List<string> filled = values.Where(v => !string.IsNullOrEmpty(v)).ToList();
            return filled.Count == 0 ? text : text + OpenBracket + string.Join(Separator, filled) + CloseBracket;
        }
    }
}
