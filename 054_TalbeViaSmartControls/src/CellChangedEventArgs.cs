/*
 * Event data holding the value that was assigned to a cell, as a string.
 */
using System;
using TalbeVia.SmartControls.Interfaces;

namespace TalbeVia.SmartControls
{
    public class CellChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Присвоенное значение ячейки
        /// </summary>
        public string Value { get; set; }
    }
}
