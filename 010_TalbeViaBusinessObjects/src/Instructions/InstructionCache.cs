/*
 * Keeps instruction lookups in three id-keyed caches (relation id, parent id, and per-mail
 * receiver checks) that share one size limit and the short expiration, plus a one-slot cache
 * holding the actual receivers collection with the long expiration. Getters return null on a miss,
 * so callers can tell "not cached" from a stored value, and the matching setters write to the same
 * caches. ClearEntries drops given ids, ResetReplacers drops receiver-related data only, and Clear
 * empties all four caches.
 */
namespace TalbeVia.BusinessObjects.Instructions
{
    using System;
    using System.Collections.Generic;
    using CommonTypes.Utils;
    using Interfaces;
    using Common.Client.Interfaces;

    internal sealed class InstructionCache : IInstructionCache
    {
        /// <summary>
        /// Only key ever used in _objectLongCache; ActualReceivers reads and writes its entry here.
        /// </summary>
        private const int ActualReceiversKey = 1;

        private readonly LiteCache<long, long> _relationCache;

        private readonly LiteCache<long, long> _parentCache;

        /// <summary>
        /// Per mail id, a map from user id to the stored result of a receiver check.
        /// </summary>
        private readonly LiteCache<long, IDictionary<long, bool>> _receiversCache;

        private readonly LiteCache<int, object> _objectLongCache;

        /// <summary>
        /// Initializes a new instance of the InstructionCache class
        /// </summary>
        /// <param name="maxItems">Maximum number of items in each cache</param>
        /// <param name="shortExpiration">Expiration of relation, parent and receiver entries</param>
        /// <param name="longExpiration">Expiration of the actual receivers entry</param>
        public InstructionCache(int maxItems, TimeSpan shortExpiration, TimeSpan longExpiration)
        {
            // The three id-keyed caches get shortExpiration; only the actual receivers slot uses
            // longExpiration.
            _relationCache = new LiteCache<long, long>(maxItems, shortExpiration);
            _parentCache = new LiteCache<long, long>(maxItems, shortExpiration);
            _receiversCache = new LiteCache<long, IDictionary<long, bool>>(maxItems, shortExpiration);

            _objectLongCache = new LiteCache<int, object>(maxItems, longExpiration);
        }


        /// <summary>
        /// Retrieves the cached relation id of an instruction
        /// </summary>
        /// <param name="id">Instruction id</param>
        /// <returns>Relation id or <c>null</c></returns>
        public long? GetRelationId(long id)
        {
            long res;
            // Returning long? lets a cached 0 be a real relation id rather than a miss.
            if (_relationCache.TryGet(id, out res))
                return res;

            return null;
        }

        /// <summary>
        /// Stores the relation id of an instruction to cache
        /// </summary>
        /// <param name="id">Instruction id</param>
        /// <param name="relationId">Relation id</param>
        public void SetRelationId(long id, long relationId)
        {
            _relationCache.Add(id, relationId);
        }

        public long? GetParentId(long id)
        {
            long res;
            if (_parentCache.TryGet(id, out res))
                return res;

            return null;
        }

        public void SetParentId(long id, long relationId)
        {
            _parentCache.Add(id, relationId);
        }

        public ICollection<long> ActualReceivers
        {
            get { return CommonUtils.Cast<ICollection<long>>(_objectLongCache.Get(ActualReceiversKey), true); }
            set { _objectLongCache.Add(ActualReceiversKey, value); }
        }

        public void Clear()
        {
            _parentCache.Clear();
            _relationCache.Clear();
            _objectLongCache.Clear();
            _receiversCache.Clear();
        }

        public bool? IsUserReceiver(long mailId, long userId)
        {
            // A null from the cache is treated as "no checks cached for this mail".
            IDictionary<long, bool> boolDictionary = _receiversCache.Get(mailId);
            if (boolDictionary == null)
                return null;

            bool val;
            // Having checks for the mail but none for this user is still a miss (null), not false.
            if (!boolDictionary.TryGetValue(userId, out val))
                return null;

            return val;
        }

        public void SetReceiverCheck(long mailId, long userId, bool result)
        {
            // Reuses the mail's existing dictionary so checks stored for other users of that mail
            // are kept; new or not, it is added back under the mail id.
            IDictionary<long, bool> boolDictionary = _receiversCache.Get(mailId);
            if(boolDictionary == null)
                boolDictionary = new Dictionary<long, bool>();

            boolDictionary[userId] = result;
            _receiversCache.Add(mailId, boolDictionary);
        }

        /// <summary>
        /// The same ids are removed from all three id-keyed caches; the actual receivers entry is
        /// left as is.
        /// </summary>
        public void ClearEntries(IEnumerable<long> ids)
        {
            _relationCache.RemoveRange(ids);
            _parentCache.RemoveRange(ids);
            _receiversCache.RemoveRange(ids);
        }

        public void ResetReplacers()
        {
            // Drops the actual receivers entry and every per-mail receiver check, but keeps
            // relation and parent ids.
            _objectLongCache.Remove(ActualReceiversKey);
            _receiversCache.Clear();
        }
    }
}
