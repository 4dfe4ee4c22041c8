namespace TalbeVia.DiskTools
{
	/// <summary>
	/// Сервис очистки памяти.
	/// </summary>
	public interface IDiskCleaner
	{
		/// <summary>
		/// Запоминает параметры сервиса и запускает его.
		/// </summary>
		/// <param name="parameters">Параметры сервиса.</param>
		void Configure(DiskCleanerParameters parameters);

		/// <summary>
		/// Останавливает сервис, если тот был активирован.
		/// </summary>
		void Shutdown();

		/// <summary>
		/// Конфигуация сервиса.
		/// </summary>
		DiskCleanerParameters Configuration { get; }
	}
}
