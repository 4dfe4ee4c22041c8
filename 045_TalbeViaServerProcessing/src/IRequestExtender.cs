using System.Runtime.CompilerServices;

namespace TalbeVia.Server.Processing
{
    /// <summary>
    /// Класс для выполнения запросов
    /// </summary>
    public static class IRequestExtender
    {
        /// <summary>
        /// Выполнить запрос
        /// </summary>
        /// <param name="newRequest">Запрос, который нужно выполнить</param>
        /// <param name="parent">Запрос для инициализации вложенного</param>
        public static void Execute(this IRequest newRequest, IRequest parent)
        {
            // The nested request takes only the parent's container; everything else stays as it
            // was when the request was constructed.
            newRequest.Container = parent.Container;
            newRequest.Execute();
        }

        /// <summary>
        /// Выполнить запрос
        /// </summary>
        /// <param name="newRequest">Запрос, который нужно выполнить</param>
        /// <param name="parent">Запрос для инициализации вложенного</param>
        public static void Execute(this IRequest newRequest, IProcessor parent)
        {
            newRequest.Container = parent.Container;
            newRequest.Execute();
        }

        /// <summary>
        /// Выполнить запрос в контейнере с заданным логировщиком
        /// </summary>
        /// <param name="newRequest">Запрос, который нужно выполнить</param>
        /// <param name="container">Контейнер с необходимыми методами (DataManager, UserDataProvider, OperationTypes)</param>
        /// <param name="rqLogger">Логгер, в который надо передать информацию о запросе <see cref="IRequestLogger"/></param>
        public static void Execute(this IRequest newRequest, IObjectContainer container, IRequestLogger rqLogger)
        {
            // Unlike the other two overloads, this one copies no container onto the request. The
            // container and logger go to Request.ExecuteRequest instead.
            Request.ExecuteRequest(newRequest, container, rqLogger);
        }
    }
}
