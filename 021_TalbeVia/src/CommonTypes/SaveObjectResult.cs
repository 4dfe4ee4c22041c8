using System.Collections.Generic;
using System.ServiceModel;

namespace TalbeVia.CommonTypes
{
	[System.Serializable]
    public sealed class SaveObjectResult : ILightData
    {
        CompoundKey objectID;

        /// <summary>
        /// SaveResult is an enum used to determin if a save was a success or what went wrong.
        /// </summary>
        public enum SaveResults
        {
            /// <summary>
            /// Undefined is first, so an unset SaveResults is never mistaken for Success.
            /// </summary>
            Undefined,
            Success,
            UnknownFailure,
            InProgress,
            /// <summary>
            /// Запрос отвергнут проверкой (состояние, права, неверные данные).
            /// </summary>
            Invalid,
        }

        private SaveResults resultVal;

        /// <summary>
        /// List of SaveListResults on this object
        /// </summary>
        private readonly IDictionary<string, SaveListResult> listsColl = new Dictionary<string, SaveListResult>();

        /// <param name="objectID">ID of object related to this result</param>
        /// <param name="result">Result of the save</param>
        public SaveObjectResult(CompoundKey objectID, SaveResults result)
        {
            this.objectID = objectID;
            resultVal = result;
        }

        /// <summary>
        /// ID(CompoundKey) of Object this SaveObjectResult refers to
        /// </summary>
        public CompoundKey ID
        {
            get { return objectID; }
        }

        /// <summary>
        /// Result of save on object
        /// </summary>
        public SaveResults Result
        {
            get { return resultVal; }
        }

        /// <summary>
        /// Get an SaveListResult for an list specified by Name
        /// </summary>
        /// <param name="name">Name of List to get</param>
        /// <returns>SaveListResult for given list</returns>
        public SaveListResult this[string name]
        {
            get
            {
                SaveListResult list;
                // Returns null for an unknown name instead of throwing; a null name throws
                // ArgumentNullException from the dictionary.
                listsColl.TryGetValue(name, out list);
                return list;
            }
        }

        /// <summary>
        /// Get the Lists colleciton
        /// </summary>
        public IDictionary<string, SaveListResult> Lists
        {
            // Exposes the live dictionary, so direct edits skip AddList's duplicate check.
            get { return listsColl; }
        }

        /// <summary>
        /// Sets the ID of this object
        /// </summary>
        /// <param name="id">CompoundKey of new ID</param>
        public void SetID(CompoundKey id)
        {
            // Does not rekey any parent SaveListResult that stores this result under its old ID.
            objectID = id;
        }

        /// <summary>
        /// Sets the result for this object
        /// </summary>
        /// <param name="result">New Result</param>
        public void SetSaveResult(SaveResults result)
        {
            resultVal = result;
        }

        /// <summary>
        /// Add an SaveListResult to this object
        /// </summary>
        public void AddList(string key, SaveListResult value)
        {
            // A second list with the same key is dropped silently; the first one wins.
            if (!listsColl.ContainsKey(key))
                listsColl.Add(key, value);
        }

    }
}
