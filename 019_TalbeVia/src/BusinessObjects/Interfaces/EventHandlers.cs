using System;

using TalbeVia.BusinessObjects.Interfaces.Data;

namespace TalbeVia.BusinessObjects.Interfaces
{
	/// <summary>
	/// Обработчик события асинхронной операции
	/// </summary>
	[Serializable]
	public delegate void AsyncEventHandler(object sender, AsyncEventArgs e);

	/// <summary>
	/// Обработчик события с данными
	/// </summary>
	[Serializable]
	public delegate void DataEventHandler(object sender, DataEventArgs e);

	/// <summary>
	/// Обработчик события изменения идентификатора
	/// </summary>
	[Serializable]
	public delegate void GuidChangedEventHandler(object sender, GuidChangedEventArgs e);
}
