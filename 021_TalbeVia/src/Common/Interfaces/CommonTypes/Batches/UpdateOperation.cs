/*
 * Batch steps that create and update entity objects. Each holds an operation type name, an entity
 * name and case-insensitive Members, and UpdateOperation also carries a VersionOption. Both log
 * through the shared prefix and dictionary dump.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;
using TalbeVia.CommonTypes;

namespace TalbeVia.Common.Interfaces.CommonTypes.Batches
{
	/// <summary>
	/// Create has no versioning field, so its dump is the same shape as DeleteOperation's.
	/// </summary>
	[DataContract]
	public sealed class CreateOperation : BatchOperation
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
				// "Name" and "NAME" land on the same member in a lazily created dictionary.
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

	/// <summary>
	/// Update differs from Create only by the Version option, which Dump writes before the members.
	/// </summary>
	[DataContract]
	public sealed class UpdateOperation : BatchOperation
	{
		private Dictionary<string, object> _members;

		[DataMember]
		public String OperationTypeName { get; set; }

		[DataMember]
		public String EntityName { get; set; }

		[DataMember]
		public VersionOption Version { get; set; }

		[DataMember]
		public Dictionary<String, Object> Members
		{
			get
			{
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
			sb.Append("] versioning=");
			// Version is appended as an object, so its ToString text is what gets logged.
			sb.Append(Version);
			sb.Append(" Members="); DumpDictionary(sb, Members);
			sb.AppendLine();
		}
	}
}
