namespace TalbeVia.CommonTypes
{
    /// <summary>
    /// Набор параметров отчета, передаваемый на построение (реализация - ReportParameters)
    /// </summary>
    public interface IReportParameters
    {
    }

    /// <summary>
    /// Параметр отчета: номер, имя, заголовок, вид элемента ввода и значение
    /// </summary>
    public interface IReportParameter
    {
        int Id { get; }

        string ParameterName { get; }

        string Title { get; }

        string TypeControl { get; }

        object Value { get; set; }
    }
}
