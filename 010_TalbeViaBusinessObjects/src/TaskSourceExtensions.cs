namespace TalbeVia.BusinessObjects
{
    using System.Threading.Tasks;
    using global::TalbeVia.Common.Interfaces.CommonTypes.Utils;

    /// <summary>
    /// Задачи фоновой загрузки: ошибка задачи отмечается как обработанная (чтобы не считалась
    /// незамеченной), сама задача или источник возвращаются для цепочки вызовов.
    /// </summary>
    internal static class TaskSourceExtensions
    {
        public static TaskCompletionSource<T> IgnoreExceptions<T>(this TaskCompletionSource<T> source)
        {
            return CommonTools.IgnoreExceptions(source);
        }

        public static Task IgnoreExceptions(this Task task)
        {
            task.ContinueWith(t => t.Exception, TaskContinuationOptions.OnlyOnFaulted | TaskContinuationOptions.ExecuteSynchronously);
            return task;
        }
    }

    /// <summary>
    /// Уже завершенная задача.
    /// </summary>
    internal static class CompletedTask
    {
        public static readonly Task Default = CompletedTask<int>.Default;
    }
}
