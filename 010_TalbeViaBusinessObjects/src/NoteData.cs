using System.Data;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Utils;

namespace TalbeVia.BusinessObjects
{
	/// <summary>Заметка к поручению (строка списка NOTES).</summary>
	[EntityName("NOTE")]
	public class NoteData : BusinessObject
	{
		/// <summary>Конструктор.</summary>
		public NoteData(DataRow objectData)
			: base(objectData)
		{
		}
	}
}
