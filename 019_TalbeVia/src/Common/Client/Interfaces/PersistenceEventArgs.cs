using System;

namespace TalbeVia.Common.Client.Interfaces
{
	/// <summary>
	/// Аргументы для рабты с конфигурацией в классе Persistence
	/// </summary>
    /// <remarks>
    /// Документировано
    /// </remarks>
    [Serializable]
	public class PersistenceEventArgs : EventArgs
	{
		/// <summary>
		/// Имя конфигурации
		/// </summary>
		/// <remarks>
		/// Документировано
		/// </remarks>
		public string ConfigurationName { get; set; }

		/// <summary>
		/// Хэлпер к конфигурации
		/// </summary>
		/// <remarks>
		/// Документировано
		/// </remarks>
		public IConfigurationHelper Configuration { get; set; }
	}
}
