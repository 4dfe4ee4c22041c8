namespace TalbeVia.GuiBase.Localizers
{
	/// <summary>
	/// LocalizableControl локализуется через свои дочерние элементы.
	/// </summary>
	public sealed class LocalizableControlLocalizer : LocalizerBase<LocalizableControl>
	{
		protected override LocalizationProcessingFlags Process(LocalizableControl control)
		{
			return LocalizationProcessingFlags.Children;
		}
	}
}
