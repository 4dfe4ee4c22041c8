using System;
using System.Collections.Generic;

namespace TalbeVia.CommonTypes
{
	[System.Serializable]
    public sealed class SaveListResult
    {
        private string nameVal;

        /// <summary>
        /// List of SaveObjectResults
        /// </summary>
        private readonly IDictionary<CompoundKey, SaveObjectResult> objectsColl = new Dictionary<CompoundKey, SaveObjectResult>();

        public SaveListResult(string name)
        {
            nameVal = name;
        }

        /// <summary>
        /// Name of List
        /// </summary>
        public string Name
        {
            get { return nameVal; }
        }

        /// <summary>
        /// Get an SaveObjectResult for an object specified by ID
        /// </summary>
        /// <param name="objectID">ID of SaveObjectResult to get</param>
        /// <returns>The SaveObjectResult</returns>
        public SaveObjectResult this[CompoundKey objectID]
        {
            get
            {
                SaveObjectResult obj;
                // Returns null rather than throwing when the key is absent.
                objectsColl.TryGetValue(objectID, out obj);
                return obj;
            }
        }

        /// <summary>
        /// Get the Objects collection
        /// </summary>
        public IDictionary<CompoundKey, SaveObjectResult> Objects
        {
            // Returns the live dictionary, so callers can add or remove entries and bypass
            // AddObject's duplicate check.
            get { return objectsColl; }
        }

        /// <summary>
        /// Sets the name of this list
        /// </summary>
        /// <param name="name">Name of list</param>
        public void SetName(string name)
        {
            nameVal = name;
        }

        /// <summary>
        /// Add an SaveObjectResult to this list
        /// </summary>
        public void AddObject(CompoundKey key, SaveObjectResult value)
        {
            // Duplicate keys are silently ignored; the first result added for a key is kept.
            if (!objectsColl.ContainsKey(key))
                objectsColl.Add(key, value);
        }
    }


}
