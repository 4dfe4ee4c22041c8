using System.Collections.Generic;
using System.Collections.Specialized;

namespace TalbeVia.SmartControls.Interfaces.MultiValuesControl
{
    /// <summary>
    /// Делегат обработки события, возникающего при перестановке, очистке коллекции многоэлементного поля ввода
    /// Вместе с {System.Collections.Specialized.NotifyCollectionChangedEventHandler}
    /// </summary>
    public delegate void NotifyElementsCollectionChangedEventHandler(IEnumerable<IMultipleValuesTextBox> sender, NotifyCollectionChangedEventArgs e);    
}
