namespace TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces
{
	/// <summary>
	/// Результат построения аналитического отчета.
	/// </summary>
	public interface IReportResult
	{
	}
}
