using System;

using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces;

namespace TalbeVia.BusinessObjects.Interfaces
{
	/// <summary>
	/// Объект, манипулирующий бизнес-объектами
	/// </summary>
    public interface IObjectManager: IBusinessObjectFactory, IDisposable
    {
		/// <summary>Возвращает объект, представляющий текущего пользователя.</summary>
		ICurrentUser CurrentUser { get; }

		/// <summary> Возвращает объект-коллекцию владельца, содержащую процессы </summary>
		IVocabularyList Vocabularies { get;  }

		/// <summary>
		/// Предоставляет доступ к типам объектов на сервере
		/// </summary>
		IObjectTypeCollection ObjectTypes { get; }

		/// <summary>
		/// Активный контексты быстрого доступа к объектам
		/// </summary>
		ISpecialLists SpecialLists { get; }
    }
}
