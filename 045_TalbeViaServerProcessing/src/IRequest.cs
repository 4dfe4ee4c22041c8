using TalbeVia.Server.DataLayer.Interfaces;

namespace TalbeVia.Server.Processing
{
    /// <summary>
    /// A unit of server work. User, OperTypeName and ObjectID feed logging, and ChangedObjectID
    /// records which object the change is fixed against.
    /// </summary>
    public interface IRequest
    {
        TalbeVia.Server.DataLayer.IUserData User { get; }

        /// <summary>
        /// Тип запроса. Требуется для логгирования.
        /// </summary>
        string OperTypeName { get; }

        /// <summary>
        /// Индентификатор объекта, по которому строится запрос. Требуется для логгирования.
        /// </summary>
        long? ObjectID { get; }

        /// <summary>
        /// Индентификатор объекта, по которому строится запрос для фиксации изменения
        /// </summary>
        long? ChangedObjectID { get; }

        /// <summary>
        /// В процессе выполнения запроса поле будет заполняться ответом сервера. Данное поле нужно для того,
        /// чтобы у редактирующей операции появлилась возможность отдать ответ на запрос.
        /// </summary>
        object Response { get; set; }

        /// <summary>
        /// Режим логгирования. Если Logged, то логгирование производится. Если Done
        /// то не производится.
        /// </summary>
        LoggingMode DefaultLoggingMode { get; }

        /// <summary>
        /// Подсказки для оптимизации выполнения запроса. Например, необходимо пойти по
        /// кешу, а не ходить каждый раз в базу.
        /// </summary>
        TalbeVia.Server.DataLayer.Interfaces.IQueryHints Hints { get; }

        /// <summary>
        ///  Выполняет запрос. Основная точка входа. Синхронный запуск действия.
        /// </summary>
        void Execute();

        /// <summary>
        /// Передается в запрос из контейнера. Доступ через контейнер имеют:
        /// Процессоры шифрования, хранения, доступа
        /// </summary>
        IObjectContainer Container { get; set; }

        /// <summary>
        /// Запрос должен выполняться в фоне для текущего пользователя, в котором он выполняться
        /// должен не замедлять текущий пользовательский запрос, но обе операции могут выполняться одновременно.
        /// </summary>
        bool IsBackgroundForUser { get; }


    }
}
