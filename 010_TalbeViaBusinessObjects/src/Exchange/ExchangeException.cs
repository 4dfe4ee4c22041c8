using System;

using log4net;

using TalbeVia.BusinessObjects.Interfaces.Exceptions;

namespace TalbeVia.BusinessObjects.Exchange
{
    /// <summary>
    /// Представляет исключение в слое бизнес-объектов, возникшее в результате экспорта/импорта карточки документа и присоединенных к нему файлов.
    /// </summary>
    [Serializable]
    public abstract class ExchangeException : BusinessLayerException
    {
        #region .ctor
        protected ExchangeException(ILog log, string message) : base(message, log) { }
        protected ExchangeException(ILog log, string message, Exception innerException) : base(message, innerException, log) { }
        #endregion
    }
}
