/*
 * Binds the DEPUTY repository entity to a storable business object built from one data row.
 */
using System.Data;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Utils;

namespace TalbeVia.BusinessObjects
{
	/// <summary>Заместитель пользователя.</summary>
	[EntityName("DEPUTY")]
	public class Deputy : StorableObject
	{
		public Deputy(DataRow objectData)
			: base(objectData)
		{
		}
	}
}
