/*
 * Keeps one completed Task<T> per type argument, with default(T) as its result.
 */
using System.Threading.Tasks;

namespace TalbeVia.Common.Interfaces.CommonTypes.Utils
{
    /// <summary>
    /// Уже завершенная задача со значением по умолчанию.
    /// </summary>
    public static class CompletedTask<T>
    {
        public static readonly Task<T> Default = FromResult(default(T));

        private static Task<T> FromResult(T value)
        {
            var source = new TaskCompletionSource<T>();
            // Default is finished before any caller can read it.
            source.SetResult(value);
            return source.Task;
        }
    }
}
