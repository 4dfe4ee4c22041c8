using System.Data;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Utils;

namespace TalbeVia.BusinessObjects
{
	/// <summary>Экземпляр (копия) документа.</summary>
	[EntityName("DOCUMENTCOPY")]
	public class DocumentCopy : LockableObject
	{
		/// <summary>Состояния экземпляра документа (атрибут State).</summary>
		public enum DocCopyStates
		{
			/// <summary>Создан.</summary>
			CREATED = 1,
			/// <summary>Передан.</summary>
			MOVED,
			/// <summary>Списан.</summary>
			WRITEDOFF,
			/// <summary>Уничтожен.</summary>
			DESTROYED,
			/// <summary>Возвращен.</summary>
			RETURNED
		}

		/// <summary>Конструктор.</summary>
		public DocumentCopy(DataRow objectData)
			: base(objectData)
		{
		}

		/// <summary>Состояние экземпляра.</summary>
		public DocCopyStates DocCopyState
		{
			get { return (DocCopyStates)Attributes.GetInt("State"); }
		}

		/// <summary>Номер экземпляра.</summary>
		public int Number
		{
			get { return Attributes.GetInt("Number"); }
		}
	}
}
