/*
 * Batch step that deletes an entity object described by its Members values under an operation type
 * name; Dump logs them through the shared dictionary dump.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;

namespace TalbeVia.Common.Interfaces.CommonTypes.Batches
{
	[DataContract]
	public sealed class DeleteOperation : BatchOperation
	{
		private Dictionary<string, object> _members;

		[DataMember]
		public String OperationTypeName { get; set; }

		[DataMember]
		public String EntityName { get; set; }

		[DataMember]
		public Dictionary<String, Object> Members
		{
			get
			{
				// Lazily created members ignore key case, while an assigned dictionary keeps
				// whatever comparer it was built with.
				if (_members == null)
					_members = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
				return _members;
			}
			set { _members = value; }
		}

		protected internal override void Dump(StringBuilder sb)
		{
			WriteHeaderPrefix(sb);
			sb.Append("operTypeName=[");
			sb.Append(OperationTypeName);
			sb.Append("] entity=[");
			sb.Append(EntityName);
			sb.Append("] Members="); DumpDictionary(sb, Members);
			sb.AppendLine();
		}
	}
}
