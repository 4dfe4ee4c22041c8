using System;

namespace TalbeVia.Common.Client.ApiInterfaces
{
	/// <summary>
	/// Параметры перерегистрации документа.
	/// </summary>
	[Flags]
	public enum ReregisterDocOptions
	{
		None = 0,
		/// <summary>
		/// Перерегистрировать файлы документа.
		/// </summary>
		ReRegisterFiles = 1
	}
}
