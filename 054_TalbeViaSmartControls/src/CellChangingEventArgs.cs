using System;

namespace TalbeVia.SmartControls
{
    /// <summary>
    /// Аргументы события изменения ячейки. 
    /// </summary>
    public class CellChangingEventArgs : EventArgs
    {
        /// <summary>
        /// Допустимо ли новое значение.
        /// </summary>
        public bool Valid { get; set; }

        /// <summary>
        /// Новое значение ячейки.
        /// </summary>
        public string Value { get; set; }
    }
}
