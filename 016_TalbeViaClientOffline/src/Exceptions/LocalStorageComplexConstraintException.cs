using System;
using log4net;
using TalbeVia.BusinessObjects.Interfaces;

namespace TalbeVia.Client.Offline.Exceptions
{
    /// <summary>
    /// Ограничение, которое локальное хранилище не умеет перевести в запрос к БД.
    /// </summary>
    [Serializable]
    public class LocalStorageComplexConstraintException : LocalStorageException
    {
        public LocalStorageComplexConstraintException(string message, ILog log)
            : base(message, log)
        { }
    }
}
