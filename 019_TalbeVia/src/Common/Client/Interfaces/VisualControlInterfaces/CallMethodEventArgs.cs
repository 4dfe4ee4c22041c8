using TalbeVia.Common.Interfaces.CommonTypes.Interfaces;
using TalbeVia.Common.Client.ApiInterfaces;

namespace TalbeVia.Common.Client.Interfaces.VisualControlInterfaces
{
    /// <summary>
    /// Информация о событии завершения серверного запроса
    /// </summary>
    public class CallMethodEventArgs : System.EventArgs
    {
        private string _entityName;

        private string _methodName;

        private CallResult _result;

        private System.Exception _error;

        /// <summary>
        /// Stores the four values as given; any of them may be null, and nothing here checks that a
        /// result and an error are not both set.
        /// </summary>
        public CallMethodEventArgs(string entityName, string methodName, CallResult result, System.Exception error)
        {
            _entityName = entityName;

            _methodName = methodName;

            _result = result;

            _error = error;
        }

        ///<summary>
        /// Имя сущности объекта
        /// </summary>
        public string EntityName
        {
            get { return _entityName; }
        }

        /// <summary>
        /// Серверный метод, для которого инициировался запрос
        /// </summary>
        public string MethodName
        {
            get { return _methodName; }
        }

        /// <summary>
        /// Результат выполнения запроса
        /// </summary>
        public CallResult Result
        {
            get { return _result; }
        }

        /// <summary>
        /// Ошибка при выполнении запроса
        /// </summary>
        public System.Exception Error
        {
            get { return _error; }
        }
    }
}
