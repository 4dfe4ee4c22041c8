using System;
using TalbeVia.Repository;

namespace TalbeVia.BusinessObjects.Interfaces
{
    /// <summary>
    /// Короткие формы загрузки объекта по схеме
    /// </summary>
    public static class LoadableExtenders
    {
        /// <summary>
        /// Загружает объект по схеме и условию (по умолчанию синхронно), без состояния для асинхронного метода
        /// </summary>
        public static void Load(this ILoadable obj, ILoadSchema loadSchema, IConstraint constraint, bool sync = true, EventHandler<AsyncLoadEventArgs> asyncCallback = null)
        {
            obj.Load(loadSchema, constraint, sync, asyncCallback, null);
        }
    }
}
