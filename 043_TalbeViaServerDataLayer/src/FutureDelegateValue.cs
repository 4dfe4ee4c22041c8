/*
 * Wraps a value that may not exist yet as two delegates: a predicate that says whether the value
 * is available, and a function that produces it. Both are called again on every access, so nothing
 * is cached.
 */
using System;
using log4net;
using System.Reflection;

namespace TalbeVia.Server.DataLayer
{
    /// <summary>
    /// Отложенное значение
    /// 
    /// Для получения значения вызывает указанную функцию, если она не null
    /// </summary>
    public class FutureDelegateValue : CommonTypes.IFutureValue
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private Func<object> _func;
        private Func<bool> _hasValueFunc;

        public FutureDelegateValue(Func<object> func)
            : this(True, func) { }

        public FutureDelegateValue(Func<bool> has, Func<object> func)
        {
            _func = func;
            // A null predicate falls back to one that always returns true, so the value counts as
            // always available.
            _hasValueFunc = has ?? True;
        }

        public object GetValue()
        {
            if (!_hasValueFunc())
            {
                throw new Common.Interfaces.Exceptions.OperationDeniedException("Отложенное значение не установлено", log);
            }
            return _func();
        }

        public bool HasValue { get { return _hasValueFunc(); } }

        public static CommonTypes.IFutureValue Fixed(object result)
        {
            // The lambda captures result, so every GetValue call returns that same object.
            return new FutureDelegateValue(() => result);
        }

        private static bool True()
        {
            return true;
        }
    }
}
