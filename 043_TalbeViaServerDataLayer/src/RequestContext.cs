/*
 * Holds per-request state: named variables plus one data object per type. A type lookup that
 * misses here falls back to the parent context. Disposing hands local disposable values to a
 * DisposableList and empties both stores.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalbeVia.Server.DataLayer.Interfaces;

namespace TalbeVia.Server.DataLayer
{
    public class RequestContext : IRequestContext, IDisposable
    {
        private readonly Dictionary<string, object> _variables = new Dictionary<string, object>();
        private readonly Dictionary<Type, object> _data = new Dictionary<Type, object>();
        private IRequestContext _parent;

        public RequestContext()
            : this(null)
        {
        }

        public RequestContext(IRequestContext parent)
        {
            _parent = parent;
        }

        public IDictionary<string, object> Variables => _variables;

        public T GetData<T>()
        {
            object o;
            if (_data.TryGetValue(typeof(T), out o))
            {
                return (T)o;
            }

            if (_parent != null)
            {
                return _parent.GetData<T>();
            }

            // Reached only when this context has no T and there is no parent, giving null for
            // reference types.
            return default(T);
        }

        public void SetData<T>(T data)
        {
            // Add throws if T is already set here, so each type is set once per context; a
            // parent's value is shadowed, not replaced.
            _data.Add(typeof(T), data);
        }

        public void Dispose()
        {
            using (var disposables = new CommonTypes.Utils.DisposableList())
            {
                disposables.AddRange(_data.Values.OfType<IDisposable>());

                disposables.AddRange(_variables.Values.OfType<IDisposable>());
                _data.Clear();
                _variables.Clear();
            }
        }
    }
}
