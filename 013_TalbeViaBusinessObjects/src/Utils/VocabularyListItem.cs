/*
 * Serializable item identified by list name and CompoundKey ID, with an original caption kept
 * apart from its name.
 */
using System;
using TalbeVia.CommonTypes;

namespace TalbeVia.BusinessObjects.Utils
{
	[Serializable]
	public sealed class VocabularyListItem
	{
		public string ListName { get; set; }
		public CompoundKey ID { get; set; }
		public string OriginalCaption { get; set; }
		public string Name { get; set; }
		public VocabularyListItem()
		{
			
		}
	}
}
