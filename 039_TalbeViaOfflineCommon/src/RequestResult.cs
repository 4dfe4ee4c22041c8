/*
 * Serializable result record holding a RequestState plus several result slots: object identity, a
 * DataSet, a key map, file metadata, typed scalars, serialized bytes and requested objects. The
 * shown code sets no slot, and nothing here says which slots a given state fills.
 */
using System;
using System.Data;
using System.IO;
using TalbeVia.CommonTypes;

namespace TalbeVia.Offline.Common
{
    [Serializable]
    public class RequestResult
    {
        public RequestState State { get; set; }
        
        public CompoundKey ObjectID { get; set; }
        
        public string ObjectType { get; set; }
        
        public DataSet Data { get; set; }
        
        /// <summary>
        /// A jagged array: each inner array is a separate list of compound keys.
        /// </summary>
        public CompoundKey[][] Map { get; set; }
        
        public FileInfo File { get; set; }
        
        public bool BoolResult { get; set; }
        
        public long IntResult { get; set; }
        
        public string StringResult { get; set; }

        public byte[] SerializedResult { get; set; }

        public ObjectData[] RequestedObjects { get; set; }
    }
}
