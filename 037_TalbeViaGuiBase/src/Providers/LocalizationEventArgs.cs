using System;
using TalbeVia.GuiBase.Interfaces;

namespace TalbeVia.GuiBase.Providers
{
	/// <summary>
	/// Resources is an interface-typed property, so serialization succeeds only if the assigned
	/// object is itself serializable.
	/// </summary>
	[Serializable]
	public class LocalizationEventArgs : EventArgs
	{
		/// <summary>
		/// Свойство возвращает ссылку на TalbeViaResourceManager из интерфейсного слоя
		/// Нужно для того, чтобы пользователь GuiBase мог перезагрузить при своей подписке на LocalizationManager
		/// </summary>
		public IResourceLoader Resources { get; set; }
	}
}
