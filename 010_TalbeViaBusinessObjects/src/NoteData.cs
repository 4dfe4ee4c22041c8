using System.Data;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Utils;

namespace TalbeVia.BusinessObjects
{
	/// <summary>Заметка к поручению (строка списка NOTES).</summary>
	[EntityName("NOTE")]
	public class NoteData : BusinessObject
	{
		public NoteData(DataRow objectData)
			: base(objectData)
		{
		}

		public string Text
		{
			get { return Attributes.GetString("Text"); }
		}

		/// <summary>Имя автора заметки (объекта по ссылке OWNER); null, если автор не задан.</summary>
		public string OwnerName
		{
			get
			{
				var owner = GetReference("OWNER");
				return owner == null ? null : owner.Attributes.GetString("Name");
			}
		}
	}
}
