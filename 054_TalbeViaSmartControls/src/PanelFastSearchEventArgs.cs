using System;

namespace TalbeVia.SmartControls
{
    /// <summary>
    /// Аргументы поиска следующего/предыдущего вхождения на панели быстрого поиска
    /// </summary>
    public class PanelFastSearchEventArgs : EventArgs
    {
        public PanelFastSearchEventArgs(string searchText)
        {
            SearchText = searchText;
        }

        /// <summary>
        /// Искомый текст
        /// </summary>
        public string SearchText { get; private set; }
    }
}
