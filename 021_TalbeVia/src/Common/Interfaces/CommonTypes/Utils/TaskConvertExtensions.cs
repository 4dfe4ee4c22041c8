using System;
using System.Threading.Tasks;

namespace TalbeVia.Common.Interfaces.CommonTypes.Utils
{
    /// <summary>
    /// Преобразование результата задачи.
    /// </summary>
    public static class TaskConvertExtensions
    {
        /// <summary>
        /// Задача с результатом convert(результат task); ошибка и отмена исходной задачи переходят в
        /// результирующую.
        /// </summary>
        public static Task<TOut> ConvertTask<TIn, TOut>(this Task<TIn> task, Func<TIn, TOut> convert)
        {
            return task.ContinueWith(t => convert(t.GetAwaiter().GetResult()), TaskContinuationOptions.ExecuteSynchronously);
        }
    }
}
