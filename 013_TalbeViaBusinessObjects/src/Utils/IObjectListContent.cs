/*
 * Exposes the DataTable that holds a list's rows.
 */
using System.Data;

namespace TalbeVia.BusinessObjects.Utils
{
	public interface IObjectListContent
	{
		DataTable Content { get; }
	}
}
