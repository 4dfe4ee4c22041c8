/*
 * Wraps a delegate as a deferred value, with a second delegate that tells whether the value is
 * available yet. A null availability check is treated as always available.
 */
using System;
using System.Reflection;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.CommonTypes;
using log4net;

namespace TalbeVia.Server.DataLayer
{
    public class FutureDelegateValueT<T> : IFutureValue<T>, IFutureValue
    {
        public FutureDelegateValueT(Func<T> func) : this(() => true, func)
        {
        }

        public FutureDelegateValueT(Func<bool> has, Func<T> func)
        {
            _func = func;
            _hasValueFunc = has ?? (() => true);
        }

        public T Get()
        {
            if (!_hasValueFunc())
                throw new OperationDeniedException("Отложенное значение не установлено", log);
            // The producing delegate runs on every call and its result is not cached.
            return _func();
        }

        object IFutureValue.GetValue()
        {
            return Get();
        }

        public bool HasValue
        {
            // The check is run again on every read, so the answer can change between reads.
            get { return _hasValueFunc(); }
        }
        static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        Func<T> _func;
        Func<bool> _hasValueFunc;
    }


}
