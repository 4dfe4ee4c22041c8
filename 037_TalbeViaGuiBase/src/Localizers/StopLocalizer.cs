namespace TalbeVia.GuiBase.Localizers
{
	/// <summary>
	/// Завершает цепочку локализаторов, никакого действия не предпринимает
	/// Необходим для того, чтобы не пытаться локализировать неинтересные объекты с помощью Reflection
	/// </summary>
	public sealed class StopLocalizer : LocalizerBase<object>
	{
		/// <summary>
		/// Метод для обработки интересного объекта
		/// </summary>
		/// <param name="control">контрол - строго указанного типа</param>
		protected override LocalizationProcessingFlags Process(object control)
		{
			// Returning Stop ends the chain here, so no later localizer inspects the object by
			// reflection.
			return LocalizationProcessingFlags.Stop;
		}
	}
}
