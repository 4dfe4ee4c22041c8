using System;

namespace TalbeVia.CommonTypes.Utils {
    /// <summary> Область жизни объекта: объект, записанный в Object, освобождается при выходе из using.
    /// </summary>
    public sealed class DisposableScope<T> : IDisposable where T : class, IDisposable {
        /// <summary> Объект области; null - освобождать нечего </summary>
        public T Object { get; set; }

        public void Dispose() {
            DisposableList.SafeDispose(Object);
            Object = null;
        }
    }
}
