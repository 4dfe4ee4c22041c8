/*
 * Carries one object id, held as a long, and on Execute asks the data manager to merge all
 * versions of that object's vocabulary entries under the session, returning the result unchanged.
 */
using System;
using TalbeVia.CommonTypes.Client;
using TalbeVia.Offline.Common;


namespace TalbeVia.Offline.Tools.Requests
{
    /// <summary>
    /// Запрос на слияние всех версий словарных статей
    /// </summary>
    public class MergeVocabularyVersionsRequest : IRequest
    {
        /// <summary>
        /// Идентификатор объекта
        /// </summary>
        private long _objectID;

        public long ObjectID
        {
            get { return _objectID; }
            set { _objectID = value; }
        }

        /// <summary>
        /// The id is stored as given; no range or existence check happens before Execute.
        /// </summary>
        public MergeVocabularyVersionsRequest(long objectID)
        {
            _objectID = objectID;
        }

        private MergeVocabularyVersionsRequest()
        {
        }

        #region IRequest Members

        public RequestResult Execute(Guid sessionId, IDataManager dataManager)
        {
            return dataManager.MergeVocabularyVersions(sessionId, _objectID);
        }

        #endregion
    }
}
