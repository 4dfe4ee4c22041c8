namespace TalbeVia.GuiBase.Localizers
{
	/// <summary>
	/// Контейнер без собственного текста: обрабатываются только дочерние элементы.
	/// </summary>
	public sealed class ChildrenLocalizer : LocalizerBase<object>
	{
		protected override LocalizationProcessingFlags Process(object control)
		{
			return LocalizationProcessingFlags.Children;
		}
	}
}
