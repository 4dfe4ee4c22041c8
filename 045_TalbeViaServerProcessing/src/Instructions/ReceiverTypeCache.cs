/*
 * Decides whether a receiver is a task executor by checking its type against a set of enabled
 * types, loading all receiver types once on first use.
 */
using System;
using System.Collections.Generic;

namespace TalbeVia.Server.Processing.Instructions
{
    class ReceiverTypeCache
    {
        private IReceiversListDataProvider _dataProvider;
        private IList<Int64> _receivers;
        private IDictionary<Int64, Int64> _userTypes = null;
        private HashSet<Int64> _enabledTypes = null;

        public ReceiverTypeCache(IReceiversListDataProvider dataProvider, IList<Int64> receivers)
        {
            _dataProvider = dataProvider;
            _receivers = receivers;
        }

        public Boolean IsTaskExecutor(Int64 receiverId)
        {
            EnsureData();

            Int64 receiverType;
            // A receiver missing from the provider's result counts as not an executor.
            if (! _userTypes.TryGetValue(receiverId, out receiverType))
                return false;

            return _enabledTypes.Contains(receiverType);
        }

        private void EnsureData()
        {
            // A null _userTypes means nothing is loaded yet; the first call fetches types for
            // every receiver in one provider call.
            if (_userTypes != null)
                return;

            _userTypes = _dataProvider.GetReceiversTypes(_receivers);
            _enabledTypes = new HashSet<Int64>();
            // Only type 6 is enabled, so a receiver mapped to 6 returns true and any other type
            // returns false.
            _enabledTypes.Add(6L);
        }
    }
}
