using System;
using System.Threading;
using System.Threading.Tasks;

namespace TalbeVia.Common.Interfaces.CommonTypes.Utils
{
    /// <summary>
    /// Обертки задач: отмена по токену и приведение задачи без результата к задаче с результатом.
    /// </summary>
    public static class TaskHelper
    {
        /// <summary>
        /// Задача завершается вместе с source или отменяется токеном - что наступит раньше.
        /// </summary>
        public static Task<T> WrapForCancel<T>(Task<T> source, CancellationToken token)
        {
            return new CancelWrapper<T>(source, token).Wrapped;
        }

        /// <summary>
        /// Функция, возвращающая задачу без результата, как функция с результатом null; ошибка и
        /// отмена исходной задачи переходят в результирующую.
        /// </summary>
        public static Func<TArg, Task<object>> WrapVoidTask<TArg>(Func<TArg, Task> func)
        {
            return arg => func(arg).ContinueWith(task =>
            {
                task.GetAwaiter().GetResult();
                return (object)null;
            }, TaskContinuationOptions.ExecuteSynchronously);
        }
    }
}
