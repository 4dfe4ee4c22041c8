/*
 * Batch step that registers a document with a journal ID, a card ID, a ReregisteredFrom value and
 * member values. Dump logs the three numbers, then the members through the shared dictionary dump.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;

namespace TalbeVia.Common.Interfaces.CommonTypes.Batches
{
	[DataContract]
	public sealed class RegisterDocumentOperation : BatchOperation
	{
		private Dictionary<string, object> _members;

		[DataMember]
		public long JournalID { get; set; }

		[DataMember]
		public long CardID { get; set; }

		[DataMember]
		public long ReregisteredFrom { get; set; }

		[DataMember]
		public Dictionary<String, Object> Members
		{
			get
			{
				// Case-insensitive keys apply only to the lazily created dictionary, not to one
				// assigned through the setter.
				if (_members == null)
					_members = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
				return _members;
			}
			set { _members = value; }
		}

		protected internal override void Dump(StringBuilder sb)
		{
			WriteHeaderPrefix(sb);
			sb.Append("journalID=");
			sb.Append(JournalID);
			sb.Append(" cardID=");
			sb.Append(CardID);
			sb.Append(" ReregisteredFrom=").Append(ReregisteredFrom);
			sb.Append(" Members="); DumpDictionary(sb, Members);
			sb.AppendLine();
		}
	}
}
