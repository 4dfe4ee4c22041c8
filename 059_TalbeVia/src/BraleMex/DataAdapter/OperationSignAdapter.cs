/*
 * Maps operation signature rows onto OperationSignInfo: the object, operation type and operation
 * IDs, the signature body and its version, and ExecutorID into UserSID. ObjectTypeID differs from
 * its target only by letter case.
 */
using System;
using TalbeVia.WebServices.Server.Interfaces;

namespace BraleMex.DataAdapter
{
    public class OperationSignAdapter : CommonAdapter<OperationSignInfo>
    {
        public OperationSignAdapter()
        {
            AddMapping("Object", "ObjectID");
            AddMapping("ObjectTypeID", "ObjectTypeId");
            AddMapping("ObjectTypeDisplayLabel", "ObjectTypeName");

            AddMapping("OperTypeID", "OperationTypeID");
            AddMapping("ID", "OperationID");

            AddMapping("Sign", "SignBody");
            AddMapping("VersionESign", "Version");

            AddMapping("ExecutorID","UserSID");
        }
    }
}
