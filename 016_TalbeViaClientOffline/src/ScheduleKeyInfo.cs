/*
 * Holds an entity name, an attribute name and a compound key, and formats them as labelled,
 * bracketed text.
 */
using TalbeVia.CommonTypes;

namespace TalbeVia.Client.Offline
{
	public class ScheduleKeyInfo
	{
		public string EntityName
		{
			get;
			set;
		}

		public string AttributeName
		{
			get;
			set;
		}

		public CompoundKey Key
		{
			get;
			set;
		}

		public override string ToString()
		{
			return string.Format("Key=[{0}] EntityName=[{1}] AttributeName=[{2}]", Key, EntityName, AttributeName);
		}
	}
}
