using System;
using System.Collections.Concurrent;
using log4net;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes.Extenders;

namespace TalbeVia.Client.Offline.Data
{
    /// <summary>
    /// Размеры таблиц локального хранилища (число полей каждого типа в строке таблицы), записанные
    /// скриптами создания БД в таблицу LocalSchema. Прочитанные значения кэшируются.
    /// </summary>
    internal class LocalSchemaController
    {
        private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private readonly LocalStorage _storage;
        private readonly ConcurrentDictionary<LocalSchemaEnum, int> _values = new ConcurrentDictionary<LocalSchemaEnum, int>();

        public LocalSchemaController(LocalStorage storage)
        {
            _storage = storage;
        }

        /// <summary>
        /// Значение параметра схемы; отсутствие параметра в БД - ошибка хранилища.
        /// </summary>
        public int GetSchemaInfo(LocalSchemaEnum key)
        {
            return _values.GetOrAdd(key, k =>
            {
                using (var scope = _storage.OpenConnectionScope())
                using (var command = scope.Connection.CreateCommand())
                {
                    command.CommandText = "SELECT Value FROM LocalSchema WHERE LocalSchemaID=@id";
                    command.AddParameter("@id", (int)k);
                    var value = command.ExecuteScalar();
                    if (value == null || value == DBNull.Value)
                        throw new LocalStorageException(Log, "В схеме локального хранилища нет параметра {0}", k);
                    return Convert.ToInt32(value);
                }
            });
        }
    }
}
