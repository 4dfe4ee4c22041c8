using log4net;
using TalbeVia.GuiBase.Interfaces;

namespace TalbeVia.GuiBase.Localizers
{
	/// <summary>
	/// Локализатор объектов одного типа: ControlTypeUtils выбирает его по типу объекта,
	/// поэтому объект приводится к T без проверки.
	/// </summary>
	public abstract class LocalizerBase<T> : ILocalizer where T : class
	{
		protected static readonly ILog log = LogManager.GetLogger(typeof(LocalizerBase<T>));

		public LocalizationProcessingFlags Localize(object objectToLocalize)
		{
			return Process((T)objectToLocalize);
		}

		/// <summary>
		/// Метод для обработки интересного объекта
		/// </summary>
		/// <param name="control">контрол - строго указанного типа</param>
		/// <returns>как обрабатывать сам объект и его дочерние элементы дальше</returns>
		protected abstract LocalizationProcessingFlags Process(T control);
	}
}
