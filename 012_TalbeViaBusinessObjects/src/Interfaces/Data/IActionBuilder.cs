/*
 * Declares a builder for one action record. The action, object type and IDs are read-only,
 * OperationID, EDS and Notes are write-only, and AddObjectSignature attaches a signature byte
 * array to an object ID.
 */
using System;

namespace TalbeVia.BusinessObjects.Interfaces.Data
{
    public interface IActionBuilder
    {
        string Action { get; }
        string DataSetName { get; set; }
        Guid ObjectID { get; }
        IObjectBuilder ObjectNode { get; }
        string ObjectType { get; }
        Guid OperationID { set; }
        string EDS { set; }
        string Notes { set; }
        void AddObjectSignature(Guid objectID, byte[] signature);
    }
}
