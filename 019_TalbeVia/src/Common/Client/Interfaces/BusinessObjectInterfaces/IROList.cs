using System.Collections.Generic;

namespace TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces
{
	/// <summary>
	/// Список только для чтения.
	/// </summary>
	public interface IROList<T> : IEnumerable<T>
	{
	}
}
