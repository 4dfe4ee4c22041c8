/*
 * Serializable parameter set for fetching objects of one type by a list of IDs. It also carries an
 * attribute group, members, a child load mode per string key and a request tag.
 */
using System;
using TalbeVia.Common.Interfaces.CommonTypes;
using TalbeVia.CommonTypes;
using System.Collections.Generic;
using TalbeVia.CommonTypes.ServerTypes;

namespace TalbeVia.Client.Offline.Sync
{
	[Serializable]
	public class GetObjectsProcessorData
	{
		public string ObjectType
		{
			get;
			set;
		}

		public CompoundKey[] IDList
		{
			get;
			set;
		}

		public GroupAttributes Group
		{
			get;
			set;
		}

		public Object Members
		{
			get;
			set;
		}

		public RequestTag Tag
		{
			get;
			set;
		}

		public Dictionary<string, ChildLoadMode> Childs { get; set; }

		public override string ToString()
		{
			// IDList is formatted through the GetText extension and Members through its own
			// ToString. Childs is left out of the text.
			return string.Format("ObjectType={0}; IDList={1}; Group={2}; Members={3}; Tag={4}", ObjectType, IDList.GetText(), Group, Members, Tag);
		}
	}
}
