using System;
using System.Drawing;

namespace GarroTor.Logic.Interface
{
    /// <summary>
    /// Представляет основное окно приложения.
    /// </summary>
    public interface IForm
    {
        /// <summary>
        /// Выделенные страницы.
        /// </summary>
        int[] SelectedPages { get; set; }

        /// <summary>
        /// Номер страницы для отображения.
        /// </summary>
        int CurrentPage { get; set; }

        /// <summary>
        /// Дескриптор окна.
        /// </summary>
        IntPtr WindowHandle { get; }

        /// <summary>
        /// устанавливает доступность пунктов меню и кнопок панели инструментов
        /// </summary>
        /// <param name="properties"></param>
        void SetProperties(MainFormControlProperties properties);

        /// <summary>
        /// устанавливает доступность настроек и хранит отображение на панели статус страницы
        /// </summary>
        /// <param name="AValue"></param>
        void SetUserNameBarBtnOptions(bool AValue);

        /// <summary>
        /// возвращает текущие установки параметров сканирования и сохранения
        /// </summary>
        /// <param name="parameters">параметры</param>
        void GetFormParameters(IniParametrs parameters);

        /// <summary>
        /// Устанавливает текущие параметры по умолчанию определенные в файле настроек
        /// </summary>
        /// <param name="parameters">параметры</param>
        void SetFormParameters(IniParametrs parameters);

        /// <summary>
        /// Изменить значения свойств
        /// </summary>
        /// <param name="parameters">Параметры</param>
        void EditProperties(IniParametrs parameters);

        /// <summary>
        /// Создает дополнительные области для эскизов.
        /// </summary>
        /// <param name="size">Размер области.</param>
        /// <param name="count">Количество областей.</param>
        void PrepareThumbnail(Size size, int count);

        /// <summary>
        /// Обновляет эскиз страницы.
        /// </summary>
        /// <param name="page">Страница.</param>
        /// <param name="thumb">Эскиз страницы.</param>
        void UpdateThumbnail(int page, Bitmap thumb);

        /// <summary>
        /// Вставляет эскиз страницы.
        /// </summary>
        /// <param name="page">Страница.</param>
        /// <param name="thumb">Эскиз страницы.</param>
        void InsertThumbnail(int page, Bitmap thumb);

        /// <summary>
        /// Удаляет эскиз страницы.
        /// </summary>
        /// <param name="page">Страница.</param>
        void DeleteThumbnail(int page);

        /// <summary>
        /// Меняет местами два эскиза.
        /// </summary>
        /// <param name="page">Исходная страница.</param>
        /// <param name="destination">Конечная страница.</param>
        void MoveThumbnail(int page, int destination);

        /// <summary>
        /// Обновляем строку таблицы в описи с документами
        /// </summary>
        /// <param name="Row">строка table</param>
        /// <param name="FileSize">размер документа (KB)</param>
        /// <param name="APageCount">количество страниц в документе</param>
        void UpdateEditRow(int Row, long FileSize, int APageCount);

        /// <summary>
        /// обновляем грид превью документов
        /// </summary>
        void RefreshDocumentTreeList();

        /// <summary>
        /// Возвращает индекс записи в DocTable по полному имени файла.
        /// </summary>
        /// <param name="AfileName">полное имя файла.</param>
        /// <returns></returns>
        int GetRowByFileName(String AfileName);

        /// <summary>
        /// Открывает диалоговое окно для выбора файла.
        /// </summary>
        /// <param name="filter">Фильтр возможных для открытия файлов.</param>
        /// <param name="defaultExt">Расширение файла по умолчанию.</param>
        /// <param name="initDirectory">Начальная директория.</param>
        /// <returns>Путь к файлу.</returns>
        string OpenFileDialog(string filter, string defaultExt, string initDirectory);

        /// <summary>
        /// Открывает диалоговое окно для выбора файла.
        /// </summary>
        /// <param name="filter">Фильтр возможных для открытия файлов.</param>
        /// <param name="defaultExt">Расширение файла по умолчанию.</param>
        /// <param name="initDirectory">Начальная директория.</param>
        /// <param name="insertTop">Вставлять ли выбранный документ перед текущим.</param>
        /// <returns>Пути к файлам.</returns>
        string[] OpenInsertDialog(string filter, string defaultExt, string initDirectory, out bool insertTop);

        /// <summary>
        /// Открывает диалоговое окно для сохранения файла.
        /// </summary>
        /// <param name="filter">Фильтр возможных для открытия файлов.</param>
        /// <param name="defaultExt">Расширение файла по умолчанию.</param>
        /// <param name="selectedExt">Выбранная в фильтре категория.</param>
        /// <param name="fileName">Путь к выбранному файлу.</param>
        string OpenSaveDialog(string filter, string defaultExt, int selectedExt, string fileName);

        /// <summary>
        /// окно смены профиля
        /// </summary>
        /// <param name="currentProfile">текущий профиль</param>
        /// <returns>false - отмена, true – подтверждение</returns>
        bool ChangeProfileDialog(string currentProfile);
        
        /// <summary>
        /// Отображает диалоговое окно ручной подстройки контраста и яркости.
        /// </summary>
        /// <param name="image">Изображение, характеристики которого надо отобразить.</param>
        /// <param name="enableApplyToAll">Указывает, должна ли быть доступна кнопка "Применить ко всем страницам".</param>
        /// <returns>Данные из диалогового окна.</returns>
        BrightnessContrastData OpenBrightnessContrastDialog(IImageHandle image, bool enableApplyToAll);

        /// <summary>
        /// Отображает диалог изменения свойст страницы в зависимости от состояния флагов.
        /// </summary>
        /// <param name="parameters">Параметры сканирования/сохранения.</param>
        /// <param name="resolution">Разрешение изображения.</param>
        /// <returns>Данные из диалогового окна.</returns>
        OptimizeData OpenOptimizeDialog(IniParametrs parameters, SizeF resolution);

        /// <summary>
        /// Обновляет информацию о текущем документе.
        /// </summary>
        /// <param name="info">Информация о текущем документе.</param>
        /// <remarks>Если установлено значение null, то обновление игнорируется.</remarks>
        void UpdateImageInfo(ImageInfo? info);

        /// <summary>
        /// Отображает диалоговое окно для изменения угла поворота изображения.
        /// </summary>
        /// <returns>Угол поворота изображения.</returns>
        /// <remarks>Возвращает 0 если пользователем была нажата кнопка "Отмена".</remarks>
        int OpenRotateDialog();

        /// <summary>
        /// Отображает диалоговое окно перемещения страницы
        /// </summary>
        /// <param name="total">Количество страниц в документе.</param>
        /// <param name="current">Номер выделенной страницы, перемещение которой необходимо выполнить.</param>
        /// <returns>Номер страницы, в место которой необходимо перемещение.</returns>
        int OpenMovePageDialog(int total, int current);

        /// <summary>
        /// Обновление состояния интерфейса программы и отображение окна со статистикой пакетного сканирования.
        /// </summary>
        /// <param name="fileCount">Создано файлов.</param>
        /// <param name="pageCount">Отсканировано страниц.</param>
        void ShowPacketScanResultDialog(int fileCount, int pageCount);

        /// <summary>
        /// Последовательный поиск файла с уникальным именем в указанной директории
        /// </summary>
        /// <param name="AfileName">путь и имя файла</param>
        /// <returns>-1 - операция отменена;
        /// 0 - замена;
        /// 2 - создание новой версии, к имени файла дописывается "New_"+N, где N убывающий порядковый номер создания версии.</returns> 
        int CheckFileDublicate(ref string AfileName);
        
        /// <summary>
        /// отображаем текущий масштаб страницы.
        /// </summary>
        /// <param name="percent">масштаб в процентах.</param>
        void ZoomChanged(int percent);

        /// <summary>
        /// Вставляем строку в протокол
        /// </summary>
        /// <param name="NewFileName">имя файла</param>
        /// <param name="PageCount">количество страниц</param>
        /// <param name="barcode">вывозить операциию со штрих-кодом</param>
        void InsertToProtocol(String NewFileName, int PageCount, BarcodeInfo? barcode, Boolean isReplacing);
        
        /// <summary>
        /// Barcode hooks: hovering shows or hides barcode hints at the given point, and a chosen
        /// value is copied into document attributes.
        /// </summary>
        void InsertBarCodeValueToAttribute(BarcodeInfo barcode);
        void MouseInBarcode(BarcodeInfo barcode, Point position);
        void MouseOutBarcode(Point position);
        void EscSelectBarCodeArea();
        void ClearBarCodeAttributes();
        
        /// <summary>
        /// Экспортирует в Xls документы
        /// </summary>
        /// <param name="filePath">Папка</param>
        void ExportDocumentsToXls(string filePath);
    }
}
