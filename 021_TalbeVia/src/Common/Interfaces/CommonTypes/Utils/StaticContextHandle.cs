using System;

namespace TalbeVia.Common.Interfaces.CommonTypes.Utils
{
    /// <summary>
    /// Ссылка на общий для процесса экземпляр T. Первый открытый хэндл создаёт экземпляр, закрытие
    /// последнего хэндла освобождает его. Каждый хэндл закрывается один раз.
    /// </summary>
    public sealed class StaticContextHandle<T> : IDisposable where T : class, IDisposable, new()
    {
        private static readonly object _lock = new object();
        private static T _instance;
        private static int _count;

        private bool _closed;

        public StaticContextHandle()
        {
            lock (_lock)
            {
                if (_count == 0)
                    _instance = new T();
                _count++;
            }
        }

        /// <summary>
        /// Общий экземпляр; после закрытия хэндла недоступен.
        /// </summary>
        public T Instance
        {
            get
            {
                lock (_lock)
                {
                    if (_closed)
                        throw new ObjectDisposedException(GetType().Name);
                    return _instance;
                }
            }
        }

        public void Close()
        {
            T toDispose = null;
            lock (_lock)
            {
                if (_closed)
                    return;
                _closed = true;
                _count--;
                if (_count == 0)
                {
                    toDispose = _instance;
                    _instance = null;
                }
            }
            if (toDispose != null)
                toDispose.Dispose();
        }

        public void Dispose()
        {
            Close();
        }
    }
}
