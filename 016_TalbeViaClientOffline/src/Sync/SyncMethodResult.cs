/*
 * Carries one request's outcome as EventArgs: the RequestData, result, object data, file info,
 * DataSet, error and light data, with RequestID and Tag derived from Request.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TalbeVia.CommonTypes;

namespace TalbeVia.Client.Offline.Sync
{
    /// <summary>
    /// Serializable, so each field's type must also be serializable for instances to be serialized.
    /// </summary>
    [Serializable]
    public class SyncMethodResult : EventArgs
    {
        #region Свойства

        public RequestData Request { get; set; }
        public Guid RequestID
        {
            // With no Request this gives Guid.Empty rather than dereferencing null.
            get { return Request != null ? Request.ID : Guid.Empty; }
        }
        [Obsolete("Только для тестов")]
        public Guid InternalRequestID
        {
            // Write-only: replaces Request with a new RequestData holding only the ID, dropping
            // any earlier Request.
            set
            {
                Request = new RequestData { ID = value };
            }
        }
        public TalbeVia.Offline.Common.RequestResult RequestResult { get; set; }
        public TalbeVia.Offline.Common.ObjectData[] ObjectData { get; set; }
        public TalbeVia.Offline.Common.FileInfo FileInfo { get; set; }
        public DataSet Data { get; set; }
        public Exception Error { get; set; }
        public bool RequestCompleted { get; set; }
        public RequestSource Source { get; set; }
        public RequestTag Tag 
        { 
            get 
            { 
                // Unspecified when Request is null.
                return Request != null ? Request.Tag : RequestTag.Unspecified; 
            } 
        }

        public IDictionary<CompoundKey, ILightData>[] LightData { get; set; }
        #endregion

        public override string ToString()
        {
            // Arrays format as their type name, so ObjectData prints no items.
            return
                String.Format(
                    "RequestID={0} Tag={1} Data={2} ObjectData={3}",RequestID,Tag,Data,ObjectData);
        }
    }
}
