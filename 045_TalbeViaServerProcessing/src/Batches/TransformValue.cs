/*
 * Exposes a deferred CompoundKey as a deferred Int64 by casting the source's value each time it is
 * read.
 */
using System;
using TalbeVia.CommonTypes;

namespace TalbeVia.Server.Processing.Batches
{
    public sealed class TransformValue : IFutureValue<Int64>
    {
        private IFutureValue<CompoundKey> _source;

        public TransformValue(IFutureValue<CompoundKey> source)
        {
            _source = source;
        }

        #region IFutureValue Members

        public long Get()
        {
            // With no source, the value is 0 and HasValue reports true.
            if (_source == null)
            {
                return (Int64)0;
            }
            return (Int64)_source.Get();
        }

        public object GetValue()
        {
            return Get();
        }

        public bool HasValue
        {
            get { return _source == null || _source.HasValue; }
        }

        #endregion
    }
}
