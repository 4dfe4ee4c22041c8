/*
 * Sort entry for server attributes that keeps the attribute typed as IServerAttribute, so the new
 * Attribute property needs no cast.
 */
using System;
using TalbeVia.Repository;

namespace TalbeVia.Server.Repository.Interfaces
{
	public class ServerSortEntry : SortEntry
	{
		private readonly IServerAttribute _attribute;
		public new IServerAttribute Attribute { get { return _attribute; } }

		public ServerSortEntry(IServerAttribute Attribute, SortModes SortMode)
			: base(Attribute, SortMode)
		{
			_attribute = Attribute;
		}
	}
}
