using System;
using System.Collections.Generic;
using System.Reflection;
using log4net;

namespace TalbeVia.CommonTypes.Utils {
    /// <summary> Список дочерних, "подчиненных" обьеков, которые требуется обнулить при вызове
    /// метода Dispose родительского объекта.
    /// </summary>
    public sealed class DisposableList : IDisposable {
        // ReSharper disable RedundantDefaultFieldInitializer
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        private LinkedList<IDisposable> _links = null;
        
        /// <summary> Игнорирование исключения при вызове Dispose любого объекта </summary>
        public static void SafeDispose(IDisposable disposable) {
            // Null is ignored, and exceptions are logged and swallowed so that one failing child
            // does not stop the others from being disposed.
            if (disposable == null) return;
            try {
                disposable.Dispose();
            }
            catch (Exception exception) {
                log.Warn("Dispose failed", exception);
            }
        }

        /// <summary> Добавляет объект в список дочерних объектов для последующего обнуления. Сообщения о добавлении объектов
        /// не выводятся так как содержат ссылки на объекты, т.е. применяются для отладки не часто.
        /// </summary>
        public void Add(IDisposable obj) {
            // Null is skipped. Duplicates are kept, so an object added twice is disposed twice.
            if (obj == null) return;
            // The list update runs inside a finally block of a constrained region, so a thread
            // abort cannot interrupt it halfway; the object is either fully appended or not added
            // at all.
            System.Runtime.CompilerServices.RuntimeHelpers.PrepareConstrainedRegions();
            try { }
            finally {
                if (_links == null)
                    _links = new LinkedList<IDisposable>();
                _links.AddLast(obj);
            }
        }

        /// <summary> Удаление объекта из списка дочерних объектов</summary>
        public bool Remove(IDisposable obj) {
            if (obj == null) return false;
            if (_links == null) return false;
            return _links.Remove(obj);
        }

        /// <summary> Очистки связанных объектов </summary>
        public void Dispose() {
            if(_links == null) return;
            // Each node is unlinked before its Dispose runs, so a child that throws or calls
            // Remove cannot disturb the loop. Children are disposed in insertion order, and a
            // second Dispose call finds the list empty.
            while (_links.Count > 0) {
                LinkedListNode<IDisposable> node = _links.First;
                _links.RemoveFirst();
                IDisposable item = node.Value;
                SafeDispose(item);
            }
        }
        
        /// <summary> Добавление списка объектов </summary>
        public void AddRange(IEnumerable<IDisposable> disposables) {
            if (disposables == null) {
                return;
            }
            if (_links == null) _links = new LinkedList<IDisposable>();
            // Null items are skipped, as in Add.
            foreach (IDisposable disposable in disposables) {
                if (disposable != null) {
                    _links.AddLast(disposable);
                }
            }
        }
    }
}
