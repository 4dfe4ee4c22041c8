namespace TalbeVia.BusinessObjects.AutoSearch
{
    using System.Collections.Generic;
    using CommonTypes;
    using Interfaces;
    using Common.Client.Interfaces.VisualControlInterfaces.AutoSearch;
    using CommonTypes.Utils;

    /// <summary>
    /// Простой элемент для автопоиска,
    /// в котором можно задать идентификатор,
    /// отображаемый текст и режим поиска.
    /// </summary>
    public class SimpleAutoSearchItem : IAutoSearchItem
    {
        #region Fields

        /// <summary>
        /// Mode chosen by the creating source, so Check matches the same way the search did.
        /// </summary>
        private AutoSearchMode _mode;

        #endregion Fields
        
        #region Constructors

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="SimpleAutoSearchItem"/>
        /// </summary>
        /// <param name="id">Идентификатор элемента</param>
        /// <param name="displayText">Текст, отображающийся в списке</param>
        /// <param name="mode">Режим поиска</param>
        public SimpleAutoSearchItem(object id, string displayText, AutoSearchMode mode)
        {
            // Any key type from the source dictionary is converted to a CompoundKey here, so a key
            // that does not convert fails at construction.
            Id = id.ConvertTo<CompoundKey>();
            DisplayText = displayText;
            // No separate detail text exists, so advanced text mirrors the display text.
            AdvancedText = displayText;
            _mode = mode;
        }
        
        #endregion Constructors
        
        #region IAutoSearchItem Members
        
        /// <summary>
        /// Идентификатор элемента
        /// </summary>
        public CompoundKey Id { get; set; }

        /// <summary>
        /// Имя сущности
        /// </summary>
        public string EntityName
        {
            // No entity stands behind these items, so the name is always empty.
            get
            { return string.Empty; }
        }

        /// <summary>
        /// Текст, отображающийся в списке
        /// </summary>
        public string DisplayText { get; set; }

        /// <summary>
        /// Расширенный текст, предоставляющийся для детального анализа
        /// </summary>
        public string AdvancedText { get; set; }
        
        /// <summary>
        /// Проверить, удовлетворяет ли элемент заданным условиям
        /// </summary>
        /// <param name="text">текст для поиска, переданный методу поиска</param>
        /// <param name="exceptItems">Список значений, которые следует исключить из проверки</param>
        /// <returns>True - если удовлетворяет</returns>
        public bool Check(string text, IList<string> exceptItems)
        {
            // Empty or null text never matches, even in anywhere mode where an empty string would
            // otherwise match everything.
            if (string.IsNullOrEmpty(DisplayText) || string.IsNullOrEmpty(text))
                return false;

            // Exclusion is an exact, case-sensitive match on the display text.
            if (exceptItems != null && exceptItems.Contains(DisplayText))
                return false;

            if (_mode == AutoSearchMode.StartWith)
                return DisplayText.StartsWith(text, System.StringComparison.OrdinalIgnoreCase);
            else
                return DisplayText.IndexOf(text, System.StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// Проверить, удовлетворяет ли элемент заданным условиям
        /// </summary>
        /// <param name="text">текст для поиска, переданный методу поиска</param>
        /// <returns>True - если удовлетворяет</returns>
        public bool Check(string text)
        {
            // Same check with nothing excluded.
            return Check(text, null);
        }
        
        #endregion IAutoSearchItem Members
    }
}
