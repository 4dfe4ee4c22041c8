namespace TalbeVia.VisualControls.Interfaces
{
	/// <summary>
	/// Признак составного элемента управления.
	/// </summary>
	public interface ICombinedControl
	{
	}
}
