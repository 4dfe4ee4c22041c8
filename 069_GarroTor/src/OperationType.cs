using UserManagerClient;

namespace GarroTor
{
    /// <summary>
    /// Типы операций: независимо от задач клиентского приложения у пользователя может быть разный доступ на выполнение типов операций
    /// </summary>
    public static class OperationType
    {
        /// <summary>
        /// Операция сканирования
        /// </summary>
        public const string cScanDoc = "1";
        /// <summary>
        /// Операция редактирования
        /// </summary>
        public const string cEditDoc = "2";
        /// <summary>
        /// Операция удаления
        /// </summary>
        public const string cDelDoc = "3";
        /// <summary>
        /// Операция распознавания
        /// </summary>
        public const string cRecognizeDoc = "4";
        /// <summary>
        /// Операция выгрузки документа
        /// </summary>
        public const string cExportDoc = "5";
        /// <summary>
        /// Слияние документов в один
        /// </summary>
        public const string cMakeDoubleDoc = "6";
        /// <summary>
        /// Удаление точки слияния документов
        /// </summary>
        public const string cDelPointDoubleDoc = "7";
    }
}
