using System;

namespace TalbeVia.CommonTypes.Utils {
    /// <summary> Освобождение объектов без исключений </summary>
    public static class DisposableExtensions {
        /// <summary> Dispose без исключений: null пропускается, ошибка записывается в журнал </summary>
        public static void SafeDispose(this IDisposable disposable) {
            DisposableList.SafeDispose(disposable);
        }
    }
}
