/*
 * Batch step that invokes a named method on an entity with named arguments, which Dump logs
 * through the shared dictionary dump.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;

namespace TalbeVia.Common.Interfaces.CommonTypes.Batches
{
	[DataContract]
	public sealed class CallMethodOperation : BatchOperation
	{
		private Dictionary<string, object> _arguments;

		[DataMember]
		public String EntityName { get; set; }

		[DataMember]
		public string MethodName { get; set; }

		[DataMember]
		public Dictionary<String, Object> Arguments
		{
			get
			{
				// A lazily created dictionary ignores key case, so "Id" and "ID" reach the same
				// argument; a dictionary assigned through the setter keeps its own comparer.
				if (_arguments == null)
					_arguments = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
				return _arguments;
			}
			set { _arguments = value; }
		}

		protected internal override void Dump(StringBuilder sb)
		{
			WriteHeaderPrefix(sb);
			sb.Append("entity=[");
			sb.Append(EntityName);
			sb.Append("] methodName=[");
			sb.Append(MethodName);

			sb.Append("] Arguments="); DumpDictionary(sb, Arguments);
			sb.AppendLine();
		}
	}
}
