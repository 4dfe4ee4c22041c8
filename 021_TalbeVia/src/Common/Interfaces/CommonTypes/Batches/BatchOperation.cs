/*
 * Base of every batch step: it holds the LocalID and Tag shared by all operations, builds textual
 * reference tokens, and gives subclasses helpers to dump themselves for logs. The KnownType list
 * lets the data contract serializer accept each listed subclass where a BatchOperation is
 * declared, so a new subclass must be added there as well. ToString runs the virtual Dump, which
 * subclasses override to append their own fields after WriteHeaderPrefix.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;
using System.Globalization;

namespace TalbeVia.Common.Interfaces.CommonTypes.Batches
{
	[DataContract]
	[KnownType(typeof(RegisterDocumentOperation))]
	[KnownType(typeof(AddVersionOperation))]
	[KnownType(typeof(DeleteLogicallyOperation))]
	[KnownType(typeof(AddFileOperation))]
	[KnownType(typeof(UpdateOperation))]
	[KnownType(typeof(CreateOperation))]
	[KnownType(typeof(DeleteOperation))]
	[KnownType(typeof(CallMethodOperation))]
	public abstract class BatchOperation
	{
		/// <summary>
		/// A token is prefix, number, suffix; both suffixes are "%", and a formatted integer holds
		/// only digits and a sign, so the token ends at the first "%" after its number.
		/// </summary>
		public const string LocalRefPrefix = "%LOID=";
		public const string IndexRefPrefix = "%OIDX=";
		public const string LocalRefSuffix = "%";
		public const string IndexRefSuffix = "%";

		[DataMember]
		public long LocalID { get; set; }

		[DataMember]
		public String Tag { get; set; }

		/// <summary>
		/// MakeLocalRef(42) gives "%LOID=42%"; invariant culture keeps the number's formatting the
		/// same on every machine.
		/// </summary>
		public static string MakeLocalRef(long localID)
		{
			return string.Format(CultureInfo.InvariantCulture, "{0}{1}{2}", LocalRefPrefix, localID, LocalRefSuffix);
		}

		public static string MakeIndexRef(int index)
		{
			// This closes the reference with IndexRefSuffix, so
			// MakeIndexRef(2) gives "%OIDX=2%".
			return string.Format(CultureInfo.InvariantCulture, "{0}{1}{2}", IndexRefPrefix, index, IndexRefSuffix);
		}

		/// <summary>
		/// Default for operations with no fields of their own: only the prefix, then a newline.
		/// </summary>
		protected internal virtual void Dump(StringBuilder sb)
		{
			WriteHeaderPrefix(sb);
			sb.AppendLine();
		}

		/// <summary>
		/// The prefix is the runtime type name plus a space. LocalId is left out when it is zero,
		/// and tag when it is null, while an empty tag still prints as "tag=[] ".
		/// </summary>
		protected void WriteHeaderPrefix(StringBuilder sb)
		{
			sb.Append(GetType().Name);
			sb.Append(' ');
			if (LocalID != 0)
				sb.AppendFormat("localId={0} ", LocalID);
			if (Tag != null)
			{
				sb.Append("tag=[");
				sb.Append(Tag);
				sb.Append("] ");
			}
		}

		/// <summary>
		/// Null and empty dictionaries write a marker with no line break. Otherwise each entry goes
		/// on its own line, indented two spaces, so the caller's trailing AppendLine adds one more
		/// break after a non-empty dump.
		/// </summary>
		protected void DumpDictionary(StringBuilder sb, IDictionary<string, object> members)
		{
			if (members == null)
			{
				sb.Append("[null]"); return;
			}
			if (members.Count == 0)
			{
				sb.Append("[empty]"); return;
			}

			sb.AppendLine();

			foreach (var pair in members)
			{
				sb.Append("  ");
				sb.Append(pair.Key);
				sb.Append("=");
				var value = pair.Value;
				if (value == null)
				{
					sb.AppendLine("[null]");
					continue;
				}

				var str = value as string;
				if (str != null)
				{
					if (str.Length == 0)
						sb.AppendLine("[empty]");
					else
					{
						// Strings under 30 chars are shown whole. Longer ones keep 27 chars plus
						// "...", so a 40-char value shows its first 27 chars and the bracketed
						// text is 30 chars long.
						if (str.Length < 30)
						{
							sb.Append('[');
							sb.Append(str);
							sb.AppendLine("]");
						}
						else
						{
							sb.Append('[');
							sb.Append(str.Substring(0, 27));
							sb.AppendLine("...]");
						}
					}
					continue;
				}

				// Byte arrays are only marked, and their contents are never printed.
				var bytes = value as byte[];
				if (bytes != null)
				{
					sb.AppendLine("[bytes...]");
					continue;
				}

				// Any other value is written through its ToString.
				sb.Append(value);
				sb.AppendLine();
			}
		}

		public override string ToString()
		{
			var sb = new StringBuilder();
			Dump(sb);
			return sb.ToString();
		}
	}
}
