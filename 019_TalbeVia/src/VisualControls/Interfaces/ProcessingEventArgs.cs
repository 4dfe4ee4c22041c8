using System;

namespace TalbeVia.VisualControls.Interfaces
{
    ///<summary>
    /// Сообщение о процессе выполнения операции
    /// </summary>
    public class ProcessingEventArgs : EventArgs
    {
        private readonly string processingMessage;

        /// <summary>
        /// Shared instance created through the private constructor, so its Message is null.
        /// </summary>
        private static readonly ProcessingEventArgs _empty = new ProcessingEventArgs();

        private ProcessingEventArgs()
        { }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="mess">Сообщение</param>
        public ProcessingEventArgs(string mess)
        {
            processingMessage = mess;
        }

        /// <summary>
        /// Сообщение о процессе выполнения операции
        /// </summary>
        public string Message
        {
            get { return processingMessage; }
        }

        /// <summary>
        /// Returns the same object every time; handlers must not rely on a Message being present.
        /// </summary>
        public static ProcessingEventArgs Empty
        {
            get { return _empty; }
        }
    }
}
