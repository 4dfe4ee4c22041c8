using System.Data;
using TalbeVia.CommonTypes;

namespace TalbeVia.BusinessObjects.Interfaces
{
    public interface IRuntimeBusinessObject : IBusinessObject
    {
        /// <summary>
        /// Возвращает true, если объект может вести "жизнь" независимо от других объектов приложения.
        /// Например, список строк справочника является объектом долгоживущим, а заготовленная в документе ссылка на одну из строк справочника
        /// является не долгоживущим объектом.
        /// </summary>
        bool IsLongLiving { get; }
        /// <summary>
        /// initializedSecurityRequired chooses whether the check needs security to be set up first.
        /// </summary>
        bool CheckSignature(DataRow dr, bool initializedSecurityRequired);
        /// <summary>
        /// Takes a whole DataSet; the schema says which ids or list are being refreshed.
        /// </summary>
        void ParseData(DataSet data, IRuntimeParseDataSchema options);
        /// <summary>
        /// Выполняет разбор данных и вызов обработчиков для каждой строки при необходимости
        /// Так как разбор данных происходит построчно, можно побудить метод разбора к полному прочтению всей таблицы
        /// для использования в эффективном алгоритме кэширования данных, установив <see cref="ParseDataOptions.Complete"/>.
        /// </summary>
        /// <param name="data">разбираемые данные</param>
        /// <param name="options">Определяет, завершить транзакцию при отсутствии новых объектов</param>
        void ParseData(DataTable data, ParseDataOptions options);
        /// <summary>
        /// Parses a single row, with the same options as the table overload.
        /// </summary>
        void ParseData(DataRow data, ParseDataOptions options);
    }

    public interface IRuntimeParseDataSchema : IParseDataSchema
    {
        /// <summary>
        /// Filled in refresh mode; IsObjectRefreshMode tells an object refresh from a refresh of
        /// the list named in RefreshedListName.
        /// </summary>
        CompoundKey[] RefreshedObjectIds { get; }
        string RefreshedListName { get; }
        bool IsObjectRefreshMode { get; }
    }
}
