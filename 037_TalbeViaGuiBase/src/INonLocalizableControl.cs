namespace TalbeVia.GuiBase
{
	/// <summary>
	/// Признак контрола, который локализатор пропускает вместе с дочерними элементами.
	/// </summary>
	public interface INonLocalizableControl
	{
	}
}
