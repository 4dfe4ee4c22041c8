/*
 * Describes how child objects are loaded: an attribute group, optional extra attribute names and
 * an optional constraint string. Create assembles one from any sequence of names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace TalbeVia.Common.Interfaces.CommonTypes
{
	[Serializable]
	[DataContract(Namespace = "http://services.vendor.example/docs")]
	public class ChildLoadMode
	{
		[DataMember]
		public TalbeVia.CommonTypes.ServerTypes.GroupAttributes Group { get; set; }

		[DataMember]
		public List<string> ExtraAttributes { get; set; }

		[DataMember]
		public string Constraint { get; set; }

		public static ChildLoadMode Create(TalbeVia.CommonTypes.ServerTypes.GroupAttributes loadMode, IEnumerable<string> extraMembers, string constraint)
		{
			var lm = new ChildLoadMode
				{
					Group = loadMode,
					Constraint = constraint
				};
			// A null extraMembers leaves ExtraAttributes null, not empty.
			if (extraMembers != null)
			{
				// A List is stored as the same instance, so later edits by the caller show up
				// here; any other sequence is copied once with ToList.
				if (extraMembers is List<string>)
					lm.ExtraAttributes = (List<string>)extraMembers;
				else
					lm.ExtraAttributes = extraMembers.ToList();
			}
			return lm;
		}
	}
}
