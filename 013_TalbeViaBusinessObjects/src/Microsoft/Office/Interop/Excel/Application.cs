using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// Приложение Excel: интерфейс объекта с интерфейсом по умолчанию <see cref="_Application"/>;
    /// new Application() создает COM-объект Excel.Application.
    /// </summary>
    [Guid("000208D5-0000-0000-C000-000000000046")]
    [ComImport, CoClass(typeof(ApplicationClass))]
    public interface Application : _Application
    {
    }

    /// <summary>
    /// COM-класс Excel.Application.
    /// </summary>
    [Guid("00024500-0000-0000-C000-000000000046")]
    [ComImport]
    public class ApplicationClass
    {
    }
}
