using System;

namespace TalbeVia.Common.Client.Interfaces.VisualControlInterfaces.AutoSearch
{
    /// <summary>
    /// Предоставляет данные для события <see cref="TalbeVia.VisualControlsExt.AutoSearchComboBox.TextChanged"/>.
    /// </summary>
    public class TextChangedEventArgs : EventArgs
    {        
        /// <summary>
        /// Возвращает текущий текст в ComboBox.
        /// </summary>
        public string Text { get; private set; }

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="TalbeVia.Common.Client.Interfaces.VisualControlInterfaces.AutoSearch.TextChangedEventArgs">TextChangedEventArgs</see> с указанным текущим текстом.
        /// </summary>
        public TextChangedEventArgs(string text)
        {
            // Stored as given; null is allowed.
            Text = text;   
        }
    }
}
