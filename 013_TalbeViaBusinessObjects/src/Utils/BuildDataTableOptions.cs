/*
 * Flags, each a distinct power of two, that combine with bitwise OR to tune how a DataTable is
 * built.
 */
using System;

namespace TalbeVia.BusinessObjects.Utils
{
	[Flags]
	public enum BuildDataTableOptions
	{
		DefinePrimaryKey = 1,
		ModelKeysOnly = 2,
		ListItemMode = 4,
		AppendEntityName = 8,
	}
}
