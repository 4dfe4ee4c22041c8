using TalbeVia.GuiBase.Interfaces;

namespace TalbeVia.GuiBase.Localizers
{
	/// <summary>
	/// Реализует ленивую инициализацию статического поля, которое поддерживает шаблон Одиночка
	/// </summary>
	public sealed class StaticActivator<TActual> : ILocalizerActivator where TActual: class, ILocalizer, new()
	{
		/// <summary>
		/// The single instance is built on first use of this closed generic type, so every
		/// activator for the same TActual hands out one shared localizer.
		/// </summary>
		private static readonly ILocalizer instance = new TActual();

		ILocalizer ILocalizerActivator.CreateLocalizer()
		{
			return instance;
		}
	}
}
