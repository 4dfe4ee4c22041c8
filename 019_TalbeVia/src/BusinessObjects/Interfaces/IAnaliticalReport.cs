using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces;
using TalbeVia.CommonTypes;
using TalbeVia.Common.Interfaces.CommonTypes.Reports;

namespace TalbeVia.BusinessObjects.Interfaces
{
	/// <summary>
	/// Определяет аналитический отчет
	/// </summary>
	public interface IAnaliticalReport
	{
		/// <summary>
		/// Presumably raised when CreateAsync finishes; the synchronous Create returns its result
		/// directly.
		/// </summary>
		event AnaliticalReportEventHandler Complete;

		long Id { get; }

		string Name { get; }

		/// <summary>
		/// Параметры аналитического отчета
		/// </summary>
		IReportParameters ReportParameters { get; }

		/// <summary>
		/// Состояние отчета
		/// </summary>
		ReportState State { get; }

		/// <summary>
		/// Получает результат отчета
		/// </summary>
		/// <returns></returns>
		IReportResult Create();

		/// <summary>
		/// Получает результат отчета
		/// </summary>
		/// <param name="options">Параметры</param>
		/// <returns></returns>
		IReportResult Create(IReportOptions options);

		/// <summary>
		/// Получает результат отчета в фоновом режиме
		/// </summary>
		void CreateAsync();

		/// <summary>
		/// Получает результат отчета в фоновом режиме
		/// </summary>
		/// <param name="options"></param>
		void CreateAsync(IReportOptions options);
	}
}
