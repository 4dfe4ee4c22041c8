/*
 * Wraps one DOCUMENTCOPY data row as a lockable business object. Its state and number are read
 * from its attributes, and the nested enum maps State values starting at 1.
 */
using System.Data;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Utils;

namespace TalbeVia.BusinessObjects
{
	/// <summary>Экземпляр (копия) документа.</summary>
	[EntityName("DOCUMENTCOPY")]
	public partial class DocumentCopy : LockableObject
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

		public DocumentCopy(DataRow objectData)
			: base(objectData)
		{
		}

		public DocCopyStates DocCopyState
		{
			// A stored value outside 1-5 still casts without error, giving an unnamed
			// DocCopyStates value.
			get { return (DocCopyStates)Attributes.GetInt("State"); }
		}

		public int Number
		{
			get { return Attributes.GetInt("Number"); }
		}
	}
}
