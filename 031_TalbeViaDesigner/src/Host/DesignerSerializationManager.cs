using System;
using System.Collections;

namespace TalbeVia.Designer.Host
{
	/// <summary>
	/// Менеджер сериализации дизайнера карточки; отдает ошибки последней сериализации
	/// </summary>
	public class DesignerSerializationManager : System.ComponentModel.Design.Serialization.DesignerSerializationManager
	{
		public DesignerSerializationManager(IServiceProvider provider)
			: base(provider)
		{
		}

		/// <summary>
		/// Ошибки сериализации
		/// </summary>
		public ICollection GetErrors()
		{
			return Errors;
		}
	}
}
