using System;
namespace TalbeVia.BusinessObjects
{
    /// <summary>
    /// Типизированный класс аргументов со ссылкой на бизнес объект. Применяется в тех случаях, когда объкт подменяется новым объектом. Например если объект сохранен в фабрике как Новый объект, и после сохранения на сервере объект помечается как ссылочный, ZCorbaObject или другой. 
    /// </summary>
    public class ObjectInstanceChangedArgs : EventArgs
    {

        /// <summary>
        /// Конструктор класса
        /// </summary>
        /// <param name="newObj">Новый объкт, который встанет на замену</param>
        public ObjectInstanceChangedArgs(object newObj)
        {
            // Typed as object and publicly settable, so a handler may replace the value and later
            // handlers see the replacement.
            NewObj = newObj;
        }

        /// <summary>
        /// Новый объект, который должен встать на место старого, 
        /// </summary>
        public object NewObj { get; set; }

    }
}
