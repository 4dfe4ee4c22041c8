using System.Reflection;

using log4net;

namespace TalbeVia.Connection
{
	#region Класс RequestEntry.

	/// <summary>
	/// Вспомогательный класс, который обеспечить хранение связки: DataReceiver -- требование.
	/// </summary>
	struct RequestEntry
	{
		// ---------- Переменная. ----------
        private static ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		/// <summary>
		/// Объект, обеспечивающий прием данных.
		/// </summary>
		public DataReceiver DataReceiver;

		/// <summary>
		/// Обрабатываемое требование.
		/// </summary>
		public readonly RequestProcessing RequestProcessing;


		/// <summary>
		/// Pairs a receiver with the request it serves. Only DataReceiver stays assignable after
		/// construction, since RequestProcessing is readonly; being a struct, every copy carries
		/// its own DataReceiver field.
		/// </summary>
		public RequestEntry(DataReceiver _DataReceiver, RequestProcessing _RequestProcessing)
		{
            log.Debug("Конструктор, вход");
			DataReceiver = _DataReceiver;
			RequestProcessing = _RequestProcessing;
            log.Debug("Конструктор, выход");
		}
	}
	#endregion
}
