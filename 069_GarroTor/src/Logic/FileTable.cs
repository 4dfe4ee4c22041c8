namespace GarroTor.Logic
{
    ///<summary>
    ///индексы для массива имен файлов FileNameArray
    ///</summary>
    public enum FileName
    {
        /// <summary>
        /// протокол сканирования (mdb)
        /// </summary>
        ProtocolMdb = 0,

        /// <summary>
        /// настройки тулбаров (xml)
        /// </summary>
        FenreMexToolBarXml = 1,

        /// <summary>
        /// настройки грида (xml)
        /// TalbeVia используем для очистки настроек
        /// </summary>
        FenreMexDocumentGridXml = 2,

        /// <summary>
        /// параметры пакетного сканирования (xml)
        /// </summary>
        GarroTorXml = 3,

        /// <summary>
        /// dll с функциями доступа к хранилищу версий
        /// </summary>
        LDImportDll = 4,
    }

    /// <summary>
    /// индексы для массива путей FileNameArray
    /// </summary>
    public enum FilePath
    {
        /// <summary>
        /// полный путь к папке FenreMex в профиле пользователя
        /// </summary>
        FenreMex = 0,

        /// <summary>
        /// полный путь к папке Application Data\TalbeVia пользователя (для других ОС папки и файлы могут иметь другое имя и расположение)
        /// </summary>
        Application = 1,

        /// <summary>
        /// полный путь к папке Мои документы пользователя (для других ОС папки и файлы могут иметь другое имя и расположение)
        /// </summary>
        MyDocuments = 2,

        /// <summary>
        /// полный путь к временной папке пользователя при ее наличии
        /// </summary>
        Temp = 3,

        /// <summary>
        /// полный путь к папке профилей
        /// </summary>
        Profiles = 4,

        /// <summary>
        /// полный путь к папке логов
        /// </summary>
        Logs = 5
    };

    /// <summary>
    /// типы файлов документа
    /// </summary>
    public enum FileType
    {
        /// <summary>
        /// Tiff and Tif have separate values, so a check for TIFF must test both.
        /// </summary>
        Pdf = 0,
        Tiff = 1,
        Tif = 2,
        Png = 3,
        Gif = 4,
        Jpg = 5,
        Bmp = 6
    };
}
