/*
 * Event data for a cancelled request, carrying its ID and the exception behind it; a long converts
 * implicitly into an instance with only RequestID set.
 */
using System;

namespace TalbeVia.CommonTypes
{
    [Serializable]
    public class RequestCanceledEventArgs : EventArgs
    {
        /// <summary>
        /// Excluded from binary serialization, so a deserialized copy has Error null.
        /// </summary>
        [NonSerialized]
        private Exception _error;

        /// <summary>
        /// Идентификатор процесса
        /// </summary>
        public long RequestID { get; set; }

        /// <summary>
        /// Ошибка, которая произошла в обработке запроса
        /// </summary>
        public Exception Error
        {
            get { return _error; }
            set { _error = value; }
        }

        public static implicit operator RequestCanceledEventArgs(long requestID)
        {
            return new RequestCanceledEventArgs { RequestID = requestID };
        }
    }
}
