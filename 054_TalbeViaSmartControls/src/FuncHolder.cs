/*
 * Wraps a Func<T> behind a non-generic Invoke so callers can run it without knowing T and then
 * read the stored result.
 */
using System;

namespace TalbeVia.SmartControls
{
    public abstract class FuncHolder
    {
        public abstract void Invoke();
    }

    public class FuncHolder<T> : FuncHolder
    {
        private T _result;
        private readonly Func<T> _func;

        public FuncHolder(Func<T> func)
        {
            _func = func;
        }
        public override void Invoke()
        {
            _result = _func();
        }
        /// <summary>
        /// Returns default(T) until Invoke has run.
        /// </summary>
        public T GetResult()
        {
            return _result;
        }
    }
}
