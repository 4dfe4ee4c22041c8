using System;

namespace TalbeVia.VisualControls.Interfaces
{
    ///<summary>
    /// Данные события, в котором передается контекст
    /// </summary>
    public class CustomContextEventArgs : EventArgs
    {
        private object _context;

        ///<summary>
        /// Создает экземпляр
        /// </summary>
        public CustomContextEventArgs(object context)
        {
            _context = context;
        }

        ///<summary>
        /// Контекст
        /// </summary>
        public object Context { get { return _context; } }
    }
}
