/*
 * Batch step naming one object by entity and ObjectID, with an operation type name and no member
 * values. Dump writes its three fields on one line after the shared prefix.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;

namespace TalbeVia.Common.Interfaces.CommonTypes.Batches
{
	[DataContract]
	public sealed class DeleteLogicallyOperation : BatchOperation
	{
		[DataMember]
		public String OperationTypeName { get; set; }

		[DataMember]
		public String EntityName { get; set; }

		[DataMember]
		public long ObjectID { get; set; }

		protected internal override void Dump(StringBuilder sb)
		{
			WriteHeaderPrefix(sb);
			sb.Append("operTypeName=[");
			sb.Append(OperationTypeName);
			sb.Append("]  entity=[");
			sb.Append(EntityName);
			sb.Append("]  objectID=");
			sb.Append(ObjectID);
			sb.AppendLine();
		}
	}

}
