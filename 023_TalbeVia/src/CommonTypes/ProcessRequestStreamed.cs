/*
 * WCF message contracts for a streamed exchange. ProcessRequestStreamed sends session and request
 * ids and an XmlLength header, with the request XML as the streamed body.
 * ProcessRequestResultStreamed returns light data, counts and state as headers, with the bulk data
 * as a body stream. Each message disposes its own body stream.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.IO;

namespace TalbeVia.CommonTypes
{
    [MessageContract()]
    [KnownType(typeof(LockingResult))]
    [KnownType(typeof(SaveObjectResult))]
    public class ProcessRequestResultStreamed : IDisposable
    {
        /// <summary>
        /// Unlike the streamed body, WCF buffers headers, so these dictionaries travel in full with
        /// the message.
        /// </summary>
        [MessageHeader]
        public IDictionary<CompoundKey, ILightData>[] LightData { get; set; }

        [MessageHeader]
        public IDictionary<TableID, int> Counts { get; set; }

        [MessageHeader]
        public RequestStates State { get; set; }

        [MessageBodyMember]
        public Stream AllDataStream { get; set; }

        /// <summary>
        /// A null check lets a message without a body still be disposed.
        /// </summary>
        public void Dispose()
        {
            if (AllDataStream != null)
                AllDataStream.Dispose();
        }
    }

    [MessageContract()]
    public class ProcessRequestStreamed : IDisposable
    {
        [MessageHeader]
        public Guid SessionID { get; set; }

        [MessageHeader]
        public Guid RequestID { get; set; }

        [MessageHeader]
        public int XmlLength { get; set; }

        [MessageBodyMember]
        public Stream RequestXmlStream { get; set; }

        public void Dispose()
        {
            if (RequestXmlStream != null)
                RequestXmlStream.Dispose();
        }
    }

   
}
