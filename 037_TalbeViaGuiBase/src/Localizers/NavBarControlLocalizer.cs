using DevExpress.XtraNavBar;

namespace TalbeVia.GuiBase.Localizers
{
	/// <summary>
	/// Группы и элементы NavBar берут заголовки из ресурсов форм по имени; контролы внутри групп
	/// обрабатываются как дочерние.
	/// </summary>
	public sealed class NavBarControlLocalizer : LocalizerBase<NavBarControl>
	{
		protected override LocalizationProcessingFlags Process(NavBarControl navBar)
		{
			foreach (NavBarGroup group in navBar.Groups)
			{
				if (!string.IsNullOrEmpty(group.Name))
				{
					group.Caption = ResourceLoader.GetFormString(group.Name, group.Caption);
				}
			}
			foreach (NavBarItem item in navBar.Items)
			{
				if (!string.IsNullOrEmpty(item.Name))
				{
					item.Caption = ResourceLoader.GetFormString(item.Name, item.Caption);
				}
			}
			return LocalizationProcessingFlags.Children;
		}
	}
}
