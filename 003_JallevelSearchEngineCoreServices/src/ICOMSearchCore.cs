using System.EnterpriseServices;
using System.Runtime.InteropServices;

namespace Jallevel.SearchEngine.Core.Services
{
    /// <summary>
    /// Интерфейс COM объекта поискового ядра
    /// </summary>
    [ComVisible(true)]
    public interface ICOMSearchCore
    {
        /// <summary>
        /// Осуществить поиск
        /// </summary>
        /// <param name="query"></param>
        /// <param name="files">Массив найденных файлов</param>
        /// <returns> 
        /// 0 - поиск завершился успешно
        /// -1 - Не удалось определить расширение файла
        /// -2 - Недопустимый формат uri
        /// -3 - All Noise Query
        /// -4 - Не правильный запрос
        /// -5 - Не правильное имя свойства
        /// -6 - параметр строки равен  null
        /// </returns>
        [return: MarshalAs(UnmanagedType.I4)]
        int Query([MarshalAs(UnmanagedType.BStr), In]string query, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_RECORD, SafeArrayUserDefinedSubType = typeof(FoundingFiles))]out FoundingFiles[] files);

        /// <summary>
        /// Получить или задать uri сервер свойств документов
        /// </summary>
        string ServerURI { get; set; }
        /// <summary>
        /// Получить результаты последнего запроса
        /// </summary>
        FoundingFiles[] FoundingFiles { get; }
    }
}
