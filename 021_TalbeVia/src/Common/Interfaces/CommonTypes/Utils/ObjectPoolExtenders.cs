/*
 * Wraps an object taken from an IObjectPool in a disposable holder, so that disposing the holder
 * returns the object to its pool. The two-type overload takes an item from a pool of the base type
 * U and casts it down to T with CommonTools.CastDown. It then binds a closure that calls
 * pool.Return, and Dispose runs that closure.
 */
using System;
using TalbeVia.CommonTypes.Utils;

namespace TalbeVia.Common.Interfaces.CommonTypes.Utils {
    public static class ObjectPoolExtenders {
        public static IPoolableObjectHolder<T> GetDisposable<T>(this IObjectPool<T> pool) where T : class {
            return GetDisposable<T, T>(pool);
        }

        public static IPoolableObjectHolder<T> GetDisposable<T, U>(this IObjectPool<U> pool)
            where T : class, U
            where U : class {
            var value = CommonTools.CastDown<T, U>(pool.Get());
            // The lambda captures the pool, so the holder always returns the object to the pool it
            // was taken from.
            return new PoolDisposable<T>(o => pool.Return(o), value);
        }

        #region Nested type: PoolDisposable

        private sealed class PoolDisposable<T> : IPoolableObjectHolder<T>
            where T : class {
            private readonly Action<T> _release;
            private readonly T obj;

            public PoolDisposable(Action<T> release, T obj) {
                _release = release;
                this.obj = obj;
            }

            #region IPoolableObjectHolder<T> Members

            public void Dispose() {
                _release(obj);
            }


            public T Object {
                get { return obj; }
            }

            #endregion
        }

        #endregion
    }
}
