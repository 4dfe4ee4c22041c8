/*
 * Carries a map from long keys to int values, named InstrWithOrders, and Execute sends it with the
 * session id to the data manager's UpdateInstructionsOrder.
 */
using System.Collections.Generic;
using TalbeVia.Offline.Requests;
using TalbeVia.Offline.Common;

namespace TalbeVia.Offline.Tools.Requests
{
    public class UpdateInstructionsOrderRequest : IRequest
    {
        /// <summary>
        /// The caller's dictionary is converted once, through FromDictionary, into the serializable
        /// form that Execute later sends.
        /// </summary>
        public UpdateInstructionsOrderRequest(IDictionary<long, int> instrWithOrders)
        {
            _instrWithOrders = SerializableDictionary<long, int>.FromDictionary(instrWithOrders);
        }

        private UpdateInstructionsOrderRequest()
        {
        }

        private SerializableDictionary<long, int> _instrWithOrders;

        public SerializableDictionary<long, int> InstrWithOrders
        {
            get { return _instrWithOrders; }
            set { _instrWithOrders = value; }
        }

        #region IRequest Members

        public RequestResult Execute(System.Guid sessionId, IDataManager dataManager)
        {
            return dataManager.UpdateInstructionsOrder(sessionId, _instrWithOrders);
        }
        #endregion
    }
}
