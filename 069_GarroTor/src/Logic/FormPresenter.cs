/*
 * Coordinates an editing window (IForm) with an imaging library for one open document at a time.
 * It holds the current IImage, its file name, the modified and read-only flags, an undo history
 * and a settings object loaded at construction. Button handlers send page edits through
 * ExecuteOperation, which picks the target pages, runs ExecuteOnePageOperation on each page in
 * turn, pushes the recorded history as one undo step and refreshes toolbar state through
 * SetFormProperties. Scan handlers either build a new document with NewFromImage or append to the
 * open one, and can then read a barcode automatically. Plain saves go through Save; OLE saves go
 * through SaveOnFlags, SaveOle and Save, with an optional file-size check. Most handlers
 * dereference _image without checking it, so a document must be opened, created or scanned before
 * they are called.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using GarroTor.Logic.Clipboard;
using GarroTor.Logic.History;
using GarroTor.Logic.Interface;
using GarroTor.Logic.OCR;
using GarroTor.Misc;
using GarroTor.ProtocolWork;
using System.IO;
using System.Xml;
using System.Diagnostics;
using GarroTor.Services;
using GarroTor.Logic.Pdf;
using System.Linq;

namespace GarroTor.Logic
{
    using FileMode = GarroTor.Logic.Interface.FileMode;
    using OperationType = GarroTor.ProtocolWork.OperationType;
    /// <summary>
    /// Класс для выполнения бизнес-логики 
    /// </summary>
    public class FormPresenter
    {
        /// <summary>
        /// Used only by ExportDocumentTreeListToXls, which passes it the path of the exported
        /// spreadsheet.
        /// </summary>
        private readonly IStartProcessService _startProcessService;
        #region *** Fields ***

        /// <summary>
        /// Supplies the read-only processor that the background thumbnail thread in
        /// OpenImageFromFile uses, and the WIA or TWAIN scanner that ProcessScan uses when no
        /// scanner name is stored.
        /// </summary>
        private readonly ImagePlaginFactory plaginFactory;
        /// <summary>
        /// Undo/redo stack. ExecuteOperation pushes one HistoryItemList per operation and the
        /// undo/redo handlers pop from it; CloseDocument leaves it untouched.
        /// </summary>
        private HistoryManager _history;
        private IForm _form;
        /// <summary>
        /// Creates and opens IImage instances and also provides scanners and file processors.
        /// </summary>
        private IImagingLibrary _library;
        /// <summary>
        /// Null while no document is open; CloseDocument disposes it and sets it back to null.
        /// </summary>
        private IImage _image;
        /// <summary>
        /// Thumbnail size shared by all thumbnail helpers and the background thumbnail thread. It
        /// is recomputed by GetThumbSize(150) after each load and fixed at 200x200 for a blank new
        /// document.
        /// </summary>
        private Size _thumbSize;
        private FileMode _mode;
        /// <summary>
        /// Path of the opened or last saved file. Null or empty marks the document as new (IsNew),
        /// and FileName then falls back to a generated scan name.
        /// </summary>
        private string _fileName;
        // Для подавления повторного запроса при выборе формата сохранения для ole
        private bool _connectFlag;
        /// <summary>
        /// Replaced wholesale by RefreshProFiles (default profile), UpdateParameters, ProcessScan
        /// and OnFormLoad, so any caller holding an earlier reference keeps the old object; read
        /// through InitParameters each time.
        /// </summary>
        private IniParametrs _initParameters = new IniParametrs();
        /// <summary>
        /// Set in millimetres by Viewer_OnZoomRect. ScanBarCode only checks whether it is non-null
        /// to decide to scan the viewer's own selection, and then resets it to null.
        /// </summary>
        private Rectangle? _barcodeSelectedArea = null;
        
        /// <summary>
        /// Shows messages, questions and the numbered dialog messages used throughout.
        /// </summary>
        private IWindowManager _windowManager;
        /// <summary>
        /// Format chosen for an OLE save; set in SaveOnFlags and passed on to SaveOle.
        /// </summary>
        private FileType TypeOfFile;

        #endregion

        #region *** Public Properties ***

        /// <summary>
        /// Свойство для экземпляра изображения
        /// </summary>
        public IImage Image
        {
            // Null whenever HasImage is false; DebuggerStepThrough only makes the debugger skip
            // this getter.
            [System.Diagnostics.DebuggerStepThrough]
            get { return _image; }
        }

        /// <summary>
        /// Является ли редактируемый документ новым
        /// </summary>
        public bool IsNew
        {
            // True after OnNewButtonClick, after scanning into a fresh document, and after
            // CloseDocument, because none of these set a file name.
            get { return String.IsNullOrEmpty(_fileName); }
        }

        /// <summary>
        /// Был ли отредактирован документ
        /// </summary>
        public bool IsModified { get; private set; }

        /// <summary>
        /// Является ли редактируемый документ доступным только на чтение
        /// </summary>
        public bool IsReadonly { get; private set; }

        /// <summary>
        /// Редактируется ли изображение из OLE - объекта
        /// </summary>
        public bool IsOle { get; set; }

        /// <summary>
        /// Архивный ли сканер 
        /// </summary>
        public bool IsBatch { get; set; }

        /// <summary>
        /// Просмотрщик
        /// </summary>
        public bool IsViewer { get; set; }
        
        /// <summary>
        /// Set by ProcessScan when the profile changed during a scan. SaveOnFlags then writes the
        /// hide-dialog option into that profile's XML as well.
        /// </summary>
        private string lastUsedProfileName = String.Empty;

        /// <summary>
        /// Тип сохранения, для сохранения по умолчанию
        /// </summary>
        public FileType SaveAsType { get; set; }

        /// <summary>
        /// Есть ли открытое / считанное /отсканированное изображение
        /// </summary>
        public bool HasImage
        {
            get { return _image != null; }
        }

        /// <summary>
        /// A non-empty value marks the document as OLE-backed; SaveOnFlags uses its directory when
        /// _fileName is null.
        /// </summary>
        public String OleFileName { get; set; }

        /// <summary>
        /// Является ли редактируемый документ OLE_документом
        /// </summary>
        public bool HasOleFile
        {
            get { return !String.IsNullOrEmpty(OleFileName); }
        }

        /// <summary>
        /// Выделенная область для привязки Штрих-кода
        /// </summary>
        public BarcodeInfo? BarCodeSelectDocument
        {
            get { return _barcodeSelectedDocument; }
            set
            {
                // Viewer_OnPagePaint writes back through this setter after drawing, so each paint
                // that finds changed display coordinates triggers another Refresh.
                _barcodeSelectedDocument = value;

                if (HasImage)
                {
                    _image.Viewer.Refresh();
                }
            }
        }

        /// <summary>
        /// The setter already refreshes the viewer; withRedraw adds an explicit Redraw and needs an
        /// open image, because Image.Viewer is dereferenced. ScanBarCode calls it only inside its
        /// HasImage branch.
        /// </summary>
        public void SetBarCodeSelectDocument(BarcodeInfo? barCodeInfo, bool withRedraw)
        {
            BarCodeSelectDocument = barCodeInfo;
            if (withRedraw)
            {
                Image.Viewer.Redraw();
            }
        }

        /// <summary>
        /// Server connection object: Done disconnects and reports the new state through its ref
        /// flag, and InitLibrary connects.
        /// </summary>
        public ITransmitter ImageTransmiter = new Transmitter();
        private BarcodeInfo? _barcodeSelectedDocument = null;

        #endregion

        #region *** Construct ***

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="form">Форма</param>
        /// <param name="library">Библиотека</param>
        /// <param name="mode">Рабочий режим</param>
        /// <param name="factory">Фабрика плагинов</param>
        public FormPresenter(IForm form, IImagingLibrary library, FileMode mode, ImagePlaginFactory factory, IWindowManager wndManager, IStartProcessService startProcessService)
        {
            // Only stores the collaborators and loads the saved settings into _initParameters,
            // replacing the default instance; no image exists until a document is opened, created
            // or scanned.
            _startProcessService = startProcessService;
            plaginFactory = factory;
            _history = new HistoryManager();
            _form = form;
            _mode = mode;
            _library = library;
            _windowManager = wndManager;

            // Инициализация параметров
            IniParametrs.DeSerializ(ref _initParameters);
            
        }

        #endregion

        /// <summary>
        /// Console-driven entry point. 1 scans all pages, 2 and 3 force single-sided or duplex
        /// scanning, 4 loads the named profile first, and 6 runs packet scanning; 0 and unlisted
        /// values only close the document and do the optional OLE scan.
        /// </summary>
        public void InitOLE(int consoleRegim, string profileName)
        {
            // Closing first leaves HasImage false, so the scan handlers below start a fresh
            // document through NewFromImage instead of appending.
            if (_image != null)
            {
                CloseDocument();
            }

            // With an OLE file name set, one scan runs with whatever ScanRegim is current before
            // the mode switch below.
            if (HasOleFile)
            {
                ProcessScan();
            }

            switch (consoleRegim)
            {
                //0-ничего не делать
                //1-сканировать все страницы
                case 1:
                    // ScanRegim 1 makes ProcessScan call OnScanAllPageButtonClick.
                    ScanRegim = 1;
                    ProcessScan();
                    break;

                //2-сканировать все страницы с одной стороны
                case 2:
                    ScanRegim = 1;
                    // Duplex is changed on the shared settings object, which the scan handler
                    // passes to GetScanner; ProcessScan reloads settings from storage after
                    // scanning and replaces this object.
                    InitParameters.Duplex = false;
                    ProcessScan();
                    break;

                //3-сканировать все страницы с двух сторон
                case 3:
                    ScanRegim = 1;
                    InitParameters.Duplex = true;
                    ProcessScan();
                    break;

                //4-открыть окно настроек
                case 4:
                    //Настроить
                    RefreshProFiles(profileName);
                    // The profile named by the caller has just been loaded into ProfileOptions (or
                    // full defaults for the default name) before all pages are scanned.
                    ScanRegim = 1;
                    ProcessScan();
                    break;

                //6-пакетное сканирование
                case 6:
                    // ScanRegim 3 routes to OnScanPacketButtonClick, followed by a refresh of the
                    // document tree.
                    ScanRegim = 3;
                    ProcessScan();
                    break;

            }
        }

        /// <summary>
        /// Число страниц в открытом изображении
        /// </summary>
        public int PageCount
        {
            // Zero without an image, so loops over 1..PageCount do nothing.
            get { return HasImage ? _image.Processing.PageCount : 0; }
        }

        /// <summary>
        /// Возвращает элемент списка страниц в открытом изображении
        /// </summary>
        public int CurrentPage
        {
            // Pages are 1-based. The getter returns 0 without an image, and the setter is ignored
            // in that case.
            get { return HasImage ? _image.Processing.CurrentPage : 0; }
            private set
            {
                if (HasImage)
                    _image.Processing.CurrentPage = value;
            }
        }

        public string GetFileNameForSaving()
        {
            // For a new document this builds a name with GetScanFileName(false): DefaultFileName
            // or the numbering template, with an extension picked from the page count.
            return string.IsNullOrEmpty(_fileName) ? GetScanFileName(false) : _fileName;
        }

        /// <summary>
        /// Путь к открытому изображению
        /// </summary>
        public string FileName
        {
            // For a new document the getter calls the packet variant of GetScanFileName, which
            // always adds ".TIF". It can therefore differ from GetFileNameForSaving, and it may
            // create TempDir or show a dialog as a side effect.
            get { return String.IsNullOrEmpty(_fileName) ? GetScanFileName() : _fileName; }
            set { _fileName = value; }
        }

        /// <summary>
        /// Информация о формате открытого изображения
        /// </summary>
        public ImageInfo? Info
        {
            // Null when no image is open.
            get { return HasImage ? _image.Processing.Info : (ImageInfo?)null; }
        }

        /// <summary>
        /// Формат файла открытого изображения
        /// </summary>
        public FileType? ImageType
        {
            // Derived from the file name alone through FileManager, not from the image contents.
            get { return FileManager.GetFileTypeByName(_fileName); }
        }

        /// <summary>
        /// Текущий рабочий режим
        /// </summary>
        public WorkModes Mode
        {
            get
            {
                // Combines four flag pairs with bitwise OR; for example, a batch, writable editor
                // session on a .pdf file gives Batch | FullFeatured | Editor | Pdf.
                // OnHelpButtonClick compares the result with composite values.
                return (IsBatch ? WorkModes.Batch : WorkModes.Standalone)
                        | (IsReadonly ? WorkModes.Readonly : WorkModes.FullFeatured)
                        | (IsViewer ? WorkModes.Viewer : WorkModes.Editor)
                        | ((ImageType == FileType.Pdf) ? WorkModes.Pdf : WorkModes.Image);
            }
        }
        /// <summary>
        /// Режим работы просмотрщика(зум или перемещение)
        /// </summary>
        public MouseMode MouseMode
        {
            set
            {
                // Write-only and ignored when no image is open.
                if (HasImage) _image.Viewer.MouseMode = value;
            }
        }

        /// <summary>
        /// 1 scans all pages, 2 scans one page, 3 scans packets; with any other value ProcessScan
        /// scans nothing.
        /// </summary>
        public int ScanRegim { get; set; }

        /// <summary>
        /// Подключен ли пользователь
        /// </summary>
        public bool ConnectFlag
        {
            get { return _connectFlag; }
            set
            {
                // Each assignment also updates the form's user-name button state.
                _connectFlag = value;
                _form.SetUserNameBarBtnOptions(_connectFlag);
            }
        }

        private string tempFile = "Temp.tiff";
        /// <summary>
        /// Строка
        /// </summary>
        public String TempFile
        {
            get { return tempFile; }
        }

        /// <summary>
        /// Returns whatever object _initParameters holds right now, which several methods replace.
        /// </summary>
        public IniParametrs InitParameters
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return _initParameters; }
        }

        #region *** Private Methods ***

        /// <summary>
        /// Получение размеров иконки изображения
        /// </summary>
        /// <param name="width">Ширина</param>
        /// <returns>Ширина и высота превью изображения</returns>
        private Size GetThumbSize(int width)
        {
            //Размер иконки
            var res = !HasImage ? new Size(100, 150) : _image.ImageSize;
            // Fits the image's aspect ratio into a width-by-width square. A 2000x1000 image gives
            // k=2 and 150x75; a 1000x2000 image gives 75x150. With no image the 100x150 default
            // gives 100x150, and a zero dimension falls back to width by 4/3 width, for example
            // 150x200.
            if (res.Width > 0 && res.Height > 0)
            {
                double k = res.Width / (double)res.Height;
                int newW = (k > 1) ? width : (int)(k * width);
                int newH = (k > 1) ? (int)(width / k) : width;
                return new Size(newW, newH);
            }

            return new Size(width, 4 * width / 3);
        }

        /// <summary>
        /// Обновление иконки страницы изображения
        /// </summary>
        /// <param name="pages">Обновляемые страницы</param>
        private void UpdateThumbnail(params int[] pages)
        {
            // Only pages that SetCurrentPage accepts are redrawn. This moves the processing
            // object's current page, so callers restore the page afterwards
            // (UpdateAllPageThumbnail sets page 1, and undo/redo set CurrentPage).
            foreach (int page in pages)
            {
                if (_image.Processing.SetCurrentPage(page))
                    using (var processor = _image.Processing.GetThumbnail(_thumbSize).ToProcessor())
                        _form.UpdateThumbnail(page, processor.GetBitmap());
            }
        }

        /// <summary>
        /// Обновить миниатюру текущей
        /// </summary>
        private void UpdateCurrentPageThumbnail()
        {
            // Renders whichever page the processing object currently has selected, so
            // ExecuteOperation sets CurrentPage before each per-page call that reaches here.
            using (var processor = _image.Processing.GetThumbnail(_thumbSize).ToProcessor())
                _form.UpdateThumbnail(CurrentPage, processor.GetBitmap());
        }

        /// <summary>
        /// Обновить все миниатюры
        /// </summary>
        private void UpdateAllPageThumbnail()
        {
            // Rebuilds the whole thumbnail strip after the document content has been replaced: a
            // new thumbnail size, PageCount slots on the form, a render of each page, page 1 left
            // current, and the viewer events bound again.
            _thumbSize = GetThumbSize(150);
            using (new ViewerLocker(_image, true))
            using (new ViewerLocker(_image.Preview, true))
            {
                _form.PrepareThumbnail(_thumbSize, PageCount);

                for (int i = 1; i <= PageCount; i++)
                    UpdateThumbnail(i);

                _image.Processing.SetCurrentPage(1);

                BindImageEvents();
            }
        }

        /// <summary>
        /// Установка состояния основного окна
        /// </summary>
        private void SetFormProperties(Operations oper)
        {
            // Packs mode, operation, page position, modified and OLE flags, redo availability,
            // clipboard state and barcode presence into one properties object for the form; almost
            // every handler ends here so the toolbar matches the new state.
            log.Info("Метод SetFormProperties");
            var p = new MainFormControlProperties();
            p.Initialize(Mode, oper, CurrentPage, PageCount, IsOle, IsModified, _history.IsEmptyRedo, ClipboardManager.HasImage, ClipboardManager.HasImage, BarCodeSelectDocument.HasValue);
            // The brightness button is disabled for black-and-white images, matching
            // ExecuteOnePageOperation, which skips brightness changes on them.
            if (Image != null && Image.Processing.IsBlackAndWhiteImage)
                p.BrightnesBttnEnable = false;

            _form.SetProperties(p);
        }

        /// <summary>
        /// Получить клонированные выбранные страницы изображения
        /// </summary>
        /// <returns>Cловарь клонированных страниц изображения</returns>
        private Dictionary<int, IImageHandle> GetClonedPages(params int[] pages)
        {
            // Keys are page numbers, so a page listed twice makes Dictionary.Add throw.
            log.Info("Метод GetClonedPages");
            var result = new Dictionary<int, IImageHandle>();

            foreach (int page in pages)
                result.Add(page, _image.Processing.ClonePage(page));

            return result;
        }

        /// <summary>
        /// Page 0 is treated as page 1 and the range is clipped to the page count; for example,
        /// page 4 with count 3 in a 5-page image returns thumbnails 4 and 5. The returned bitmaps
        /// belong to the caller.
        /// </summary>
        private List<Bitmap> GetThumbnailBitmapList(int page, int count)
        {
            log.Info("Метод GetThumbnailBitmapList");

            var result = new List<Bitmap>();
            if (page == 0) page++;

            int last = Math.Min(page + count - 1, _image.Processing.PageCount);
            while (page <= last)
                using (var processor = _image.Processing.GetThumbnail(page++, _thumbSize).ToProcessor())
                    result.Add(processor.GetBitmap());

            return result;
        }

        /// <summary>
        /// Получить историю
        /// </summary>
        /// <param name="itemType">Тип элемента истории для исполняемой операции</param>
        /// <param name="pages">Массив страниц для исполняемой операции</param>
        /// <returns>История исполняемой операции с выбранными страницами</returns>
        private HistoryItem GetPagesHistoryList(Type itemType, int selected, params int[] pages)
        {
            // One cloned page returns a bare item; several return a HistoryItemList that remembers
            // the selected page; an empty page list returns an empty list. itemType needs a
            // constructor taking (int, IImageHandle), because the items are created by reflection.
            log.Info("Метод GetPagesHistoryList");
            var clones = GetClonedPages(pages);

            if (clones.Count == 1)
                return (HistoryItem)Activator.CreateInstance(itemType, pages[0], clones[pages[0]]);

            var result = new HistoryItemList(selected);
            foreach (int page in pages)
                result.AddItem((HistoryItem)Activator.CreateInstance(itemType, page, clones[page]));

            return result;
        }

        /// <summary>
        /// Descending comparison: {2, 5, 3} sorts to {5, 3, 2}.
        /// </summary>
        private static int ReverseSort(int x, int y)
        {
            return -x.CompareTo(y);
        }

        /// <summary>
        /// Выполнить операцию с изображением.
        /// </summary>
        /// <param name="operation">Операция</param>
        /// <param name="args">Аргументы</param>
        private void ExecuteOperation(Operations operation, params object[] args)
        {
            // Runs one user operation over a set of pages and records it as a single undo step.
            // The targets are the selected thumbnails, the current page when nothing is selected,
            // or a list chosen by the switch below.
            log.Info("Метод ExecuteOperation");
            // Создать историю
            var history = new HistoryItemList(CurrentPage);

            // Получить список страниц, на которых должна выполняться операция 
            int[] pages = _form.SelectedPages;
            bool applyInAll = false;
            // Remembered so the viewer can return to the original page after the loop has made
            // each target page current in turn.
            int selected = CurrentPage;

            // если не выбраны страницы
            if (pages.Length == 0)
                pages = new[] { selected };

            // The switch may replace the target list: blank pages for DelEmptyPages, the current
            // page only for scan-type operations, and every page when brightness or optimisation
            // is applied to all pages.
            switch (operation)
            {
                case Operations.DelPage:
                case Operations.DelEmptyPages:
                    {
                        if (operation == Operations.DelEmptyPages)
                        {
                            // The selection is replaced by the blank pages detected by the
                            // processing object. None found gives a warning and returns; answering
                            // No returns; in both cases the document is left unchanged.
                            pages = _image.Processing.BlankPages;
                            if ((pages != null) && (pages.Length > 0))
                            {
                                if (_windowManager.ShowQuestion((IWin32Window)_form, String.Format("В документе найдено пустых страниц: {0}. Удалить?", pages.Length)) == DialogResult.No)
                                    return;
                            }
                            else
                            {
                                _windowManager.ShowWarning((IWin32Window)_form, "В документе не найдено пустых страниц.");
                                return;
                            }
                        }

                        // Deleting from the highest page down keeps the lower page numbers valid.
                        // Deleting 2 and then 5 would remove what was originally page 6, while 5
                        // then 2 removes the intended pages.
                        Array.Sort(pages, ReverseSort);

                    }; break;
                // Scan-type operations always act once at the current page, whatever is selected,
                // and mark the document modified up front because they return no history item.
                case Operations.RescanDocument:
                case Operations.RescanPage:
                case Operations.InsertPAges:
                case Operations.Scan:
                    {
                        IsModified = true;
                        pages = new[] { CurrentPage };
                    }; break;
                case Operations.OptimizeSize:
                case Operations.ContrastAndBrightness:
                    {
                        // The dialog data decides the scope: without Commit2AllPages the selection
                        // stands; with it, every page is targeted, for example {1, 2, 3} for a
                        // 3-page image.
                        if (operation == Operations.ContrastAndBrightness)
                            applyInAll = ((BrightnessContrastData)args[0]).Commit2AllPages;
                        else
                            applyInAll = ((OptimizeData)args[0]).Commit2AllPages;

                        if (!applyInAll)
                            break;

                        pages = new int[_image.Processing.PageCount];
                        for (int i = 0; i < pages.Length; i++)
                            pages[i] = i + 1;
                    }; break;
            }

            // Each target becomes the current page before its single-page operation runs. Only
            // when at least one history item comes back is the document marked modified and the
            // batch pushed, so scan, rescan, insert and move, which return null, add nothing to
            // undo.
            using (new ViewerLocker(_image, true, true))
            {
                int cnt = 0;
                // для каждой выбранной страницы
                foreach (int page in pages)
                {
                    CurrentPage = page;
                    HistoryItem hi = ExecuteOnePageOperation(operation, args);
                    if (hi != null)
                    {
                        history.AddItem(hi);
                        cnt++;
                    }
                }

                if (cnt > 0)
                {
                    IsModified = true;
                    _history.Push(history);
                }
            }

            // Restores the page that was current before the loop moved through the targets.
            CurrentPage = selected;
            
            // A scan switches the viewer to fit the whole page.
            if (operation == Operations.Scan)
                _image.Viewer.ZoomMode = ZoomMode.All;

            // The preview and toolbar are refreshed once after the whole batch rather than per
            // page.
            _image.UpdatePreview();

            SetFormProperties(operation);
        }

        /// <summary>
        /// Выполнить операцию с изображением.
        /// </summary>
        /// <param name="operation">Операция</param>
        /// <param name="arg">Аргументы</param>
        private HistoryItem ExecuteOnePageOperation(Operations operation, params object[] arg)
        {
            // Applies the operation to the current page only. It returns a HistoryItemUpdate
            // holding a clone of the page taken before the change, or null for operations that are
            // not undoable.
            log.Info("Метод ExecuteOperation");
            // Пустая история
            HistoryItem result = null;

            int curpage;
            int count;
            switch (operation)
            {
                // The angle comes from arg[0] (90, -90, 180, a custom angle, or 0 for flips); the
                // flip flags are derived from the operation itself.
                case Operations.RotateRight:
                case Operations.RotateLeft:
                case Operations.Rotate180:
                case Operations.RotateByAngle:
                case Operations.FlipHorisontal:
                case Operations.FlipVertical:
                    {
                        result = new HistoryItemUpdate(CurrentPage,
                                                       _image.Processing.CloneCurrentPage());
                        _image.Processing.Rotate((int)arg[0],
                                                 operation == Operations.FlipHorisontal,
                                                 operation == Operations.FlipVertical);
                        UpdateCurrentPageThumbnail();
                    }; break;
                // The clone is taken before the change. For a black-and-white image, brightness is
                // skipped but the history item is still returned, so an undo entry is recorded.
                case Operations.ContrastAndBrightness:
                case Operations.OptimizeSize:
                    {
                        result = new HistoryItemUpdate(CurrentPage,
                                                       _image.Processing.CloneCurrentPage());
                        if (operation == Operations.OptimizeSize)
                        {
                            var val = (OptimizeData)arg[0];
                            _image.Processing.OptimizeSize(val.ColorModel, val.Resolution);
                        }
                        else
                        {
                            var val = (BrightnessContrastData)arg[0];
                            if (!_image.Processing.IsBlackAndWhiteImage)
                                _image.Processing.Brightness(val.Brightness, val.Contrast);
                        }

                        UpdateCurrentPageThumbnail();
                    }
                    break;
                // Clears the current page after saving its previous content for undo.
                case Operations.ErasePage:
                    {
                        result = new HistoryItemUpdate(CurrentPage,
                                                       _image.Processing.CloneCurrentPage());
                        _image.Processing.ClearPage();
                    }
                    break;

                // The skew correction is preceded by a clone for undo and followed by a thumbnail
                // refresh.
                case Operations.Deskew:
                    {
                        result = new HistoryItemUpdate(CurrentPage,
                                                       _image.Processing.CloneCurrentPage());
                        _image.Processing.UnSkrew();
                        UpdateCurrentPageThumbnail();
                    }
                    break;

                // The clone is stored under the page number it had before deletion, so undo can
                // put it back at the same position; the matching thumbnail is removed as well.
                case Operations.DelPage:
                case Operations.DelEmptyPages:
                    {
                        curpage = CurrentPage;

                        // создать историю для удаляемой страницы
                        result = new HistoryItemUpdate(curpage, _image.Processing.CloneCurrentPage());

                        _image.Processing.DeletePage(curpage);
                        _form.DeleteThumbnail(curpage);
                    } break;
                // Replaces the whole image with the scanned handle, whose content is detached into
                // the image, and rebuilds every thumbnail.
                case Operations.RescanDocument:
                    {
                        IsModified = true;
                        _image.LoadImage(((IImageHandle)arg[0]).Detach());
                        UpdateAllPageThumbnail();
                    } break;
                // AddPage appends the scanned pages; if it fails nothing else happens. New
                // thumbnails cover the added range: 3 existing pages plus 2 scanned gives
                // thumbnails for pages 4 and 5.
                case Operations.Scan:
                    {
                        count = PageCount;
                        curpage = CurrentPage;
                        if (!_image.Processing.AddPage((IImageHandle)arg[0]))
                            break;
                        int count1 = count + 1;
                        foreach (var bitmap in GetThumbnailBitmapList(count + 1, PageCount - count))
                            _form.InsertThumbnail(count1++, bitmap);
                    }
                    break;
                // Inserts the scanned pages at the current position and then deletes the page that
                // follows them, which is the original. For example, with current page 2 and one
                // scanned page, the new page takes position 2, the old one moves to 3, curpage
                // advances to 3 and that page is deleted.
                case Operations.RescanPage:
                    IsModified = true;
                    count = PageCount;
                    curpage = CurrentPage;
                    if (!_image.Processing.InsertPage(curpage, (IImageHandle)arg[0]))
                        break;

                    foreach (var bitmap in GetThumbnailBitmapList(curpage, PageCount - count))
                        _form.InsertThumbnail(curpage++, bitmap);

                    if (operation == Operations.RescanPage)
                    {
                        _image.Processing.DeletePage(curpage);
                        _form.DeleteThumbnail(curpage);
                    }
                    break;
                // arg[0] is the insert position, arg[1] chooses appending, and arg[2] is the page
                // source. Appending adds thumbnails after the old last page; otherwise a single
                // thumbnail is inserted at the given position.
                case Operations.InsertPAges:
                    {
                        int selected = (int)arg[0]; // 0 - не выбрано, 1 - первая страница, >1-последняя страница
                        count = PageCount;
                        curpage = CurrentPage;
                        bool append = (bool)arg[1];
                        IImageHandle img = (IImageHandle)arg[2];
                        if (append)
                        {
                            if (!_image.Processing.AddPage(img))
                                break;
                            curpage = count + 1;
                            foreach (var bitmap in GetThumbnailBitmapList(count + 1, PageCount - count))
                                _form.InsertThumbnail(curpage++, bitmap);
                        }
                        else
                        {
                            if (!_image.Processing.InsertPage(selected, img))
                                break;

                            foreach (var bitmap in GetThumbnailBitmapList(selected, 1))
                                _form.InsertThumbnail(selected, bitmap);
                        }
                    }
                    break;
                // Moves the current page to position arg[0] in both the image and the thumbnail
                // strip; no history item is produced.
                case Operations.MovePage:
                    int @from = CurrentPage;
                    int to = (int)arg[0];
                    _image.Processing.MovePage(@from, to);
                    _form.MoveThumbnail(@from, to);
                    break;
            }
            return result;
        }

        /// <summary>
        /// Synchronises the thumbnail selection with the viewer's page and refreshes the image
        /// information panel.
        /// </summary>
        private void SelectCurrentPageOnForm()
        {
            _form.SelectedPages = new[] { _image.Viewer.CurrentPage };
            _form.UpdateImageInfo(this.Info);
        }

        #endregion

        #region *** Public Methods ***

        #region Menu Handlers
        
        /// <summary>
        /// Функция обновления параметров. Функция работает с классом
        /// IniParametrs, который содержит все сохраняемые параметры.
        /// </summary>
        public void RefreshProFiles(String ProfilesName)
        {
            // Any name other than the default loads Profiles/<name>.xml from the application
            // folder into ProfileOptions only, keeping the other settings. The default name
            // reloads the full settings and replaces the object. The profile name and window
            // handle are then stored on whichever object is now current.
            log.Info("Метод RefreshProFiles");
            if (ProfilesName != "По умолчанию")
            {
                string filepath = FileManager.GetPath(FilePath.FenreMex);
                filepath = Path.Combine(filepath, "Profiles");
                String fileName = Path.Combine(filepath, ProfilesName + ".xml");
                var file = new ProfileIniParametrs();
                IniParametrs.DeSerializ(ref file, fileName);
                _initParameters.ProfileOptions = file;
            }
            else
            {
                var file = new IniParametrs();
                IniParametrs.DeSerializ(ref file);
                _initParameters = file;
            }

            InitParameters.CurrentProfileName = ProfilesName;
            InitParameters.WindowHandle = _form.WindowHandle;
        }

        /// <summary>
        /// Обработчик окончания сканирирования
        /// </summary>
        private void DoAfterScan()
        {
            // Moves the viewer to the first or last page depending on ViewFirstOrLastPageAfterScan
            // and selects that page's thumbnail.
            log.Info("Метод DoAfterScan");
            if (HasImage)
            {
                if (InitParameters.ViewFirstOrLastPageAfterScan)
                    _image.Viewer.GoFirstPage();
                else
                    _image.Viewer.GoLastPage();

                _form.SelectedPages = new[] { CurrentPage };
            }
        }

        /// <summary>
        /// Обработчик перехода к странице
        /// </summary>
        public void OnSelectCurrentPage(int currentPage)
        {
            // Does nothing when the requested page is already shown.
            if (_image.Viewer.CurrentPage != currentPage)
            {
                _image.Viewer.CurrentPage = currentPage;
                SetFormProperties(Operations.ChangePage);
            }
        }

        /// <summary>
        /// Обработчик клика на следующей странице
        /// </summary>
        public void OnNextPageButtonClick()
        {
            // Each navigation handler moves the viewer and then refreshes toolbar state for a page
            // change.
            _image.Viewer.GoNextPage();
            SetFormProperties(Operations.ChangePage);
        }

        /// <summary>
        /// Обработчик клика на предыдущей странице
        /// </summary>
        public void OnPrevPageButtonClick()
        {
            _image.Viewer.GoPrevPage();
            SetFormProperties(Operations.ChangePage);
        }

        /// <summary>
        /// Обработчик клика на первой странице
        /// </summary>
        public void OnFirstPageButtonClick()
        {
            _image.Viewer.GoFirstPage();
            SetFormProperties(Operations.ChangePage);
        }

        /// <summary>
        /// Обработчик клика на последней странице 
        /// </summary>
        public void OnLastPageButtonClick()
        {
            _image.Viewer.GoLastPage();
            SetFormProperties(Operations.ChangePage);
        }

        /// <summary>
        /// Обновить параметры
        /// </summary>
        /// <param name="parameters">Параметры</param>
        public void UpdateParameters(IniParametrs parameters)
        {
            // Adopts the given settings and the form's window handle. WorkRegim 1 selects pan and
            // 2 selects area selection, while other values keep the mouse mode. The settings are
            // then applied to the form and saved.
            log.Info("Метод UpdateParameters");
            _initParameters = parameters;
            _initParameters.WindowHandle = _form.WindowHandle;

            if (parameters.WorkRegim == 1)
                MouseMode = MouseMode.Pan;

            if (parameters.WorkRegim == 2)
                MouseMode = MouseMode.Area;

            _form.SetFormParameters(parameters);
            IniParametrs.Serializ(parameters);
        }

        /// <summary>
        /// Закрыть текущий документ
        /// </summary>
        public void CloseDocument()
        {
            // IsModified is cleared even when no image is open. Thumbnails on the form and the
            // undo history are not touched here.
            log.Info("Метод CloseDocument");
            IsModified = false;
            if (HasImage)
            {
                _image.Dispose();
                _image = null;
                _fileName = null;
                _barcodeSelectedDocument = null;
            }
        }
        

        #endregion

        #region General
        #region *** Event Handlers ***

        /// <summary>
        /// Связка обработки событий от просмотрщика
        /// </summary>
        private void BindImageEvents()
        {
            // Connects the viewer and preview events to this presenter; each newly created image
            // needs this before page changes, zooming, painting and area selection reach the
            // handlers below.
            _image.Viewer.OnPageChanged += Viewer_OnPageChanged;
            _image.Viewer.OnZoomChanged += Viewer_OnZoomChanged;
            _image.Viewer.OnPagePaint += Viewer_OnPagePaint; // рисуем рамку Штрих-кода
            _image.Viewer.OnMouseMove += Viewer_OnMouseMove;
            _image.Viewer.OnZoomRect += Viewer_OnZoomRect;
            _image.Preview.OnZoomRect += Preview_OnZoomRect;
        }

        /// <summary>
        /// Обработчик изменения страницы просмотрщика
        /// </summary>
        private void Viewer_OnPageChanged(object sender, EventArgs e)
        {
            // Keeps the thumbnail selection following pages changed inside the viewer.
            SelectCurrentPageOnForm();
        }

        /// <summary>
        /// Обработчик окончания рисования рамки выделения в просмотре изображения
        /// </summary>
        private void Viewer_OnZoomRect(object sender, EventArgs e)
        {
            // Stores the viewer's selection in millimetres; ScanBarCode later reads the selection
            // from the viewer again and uses this field only as a marker.
            _barcodeSelectedArea = ImageSizeConverter.Pixel2MM(_image.Processing, _image.Viewer.SelectedArea);
        }

        /// <summary>
        /// Обработчик перемещения мышки над полем просмотра 
        /// </summary>
        private void Viewer_OnMouseMove(object sender, MouseEventArgs e)
        {
            //Если присутствует BarcodeInfo для текущей страницы отображаемой в просмотрщике
            if ((BarCodeSelectDocument != null) && // если есть  отображаемые прямоугольники для Штрих-кода
                (BarCodeSelectDocument.Value.PageNumber == _image.Viewer.CurrentPage)) // если это есть для текущей страницы
            {
                // The barcode rectangle is stored in image coordinates, so the mouse position is
                // converted before the hit test.
                Point screenXYofMouse = _image.Viewer.Client2Image( new Point(e.X, e.Y));

                if (BarCodeSelectDocument.Value.Rect.Contains(screenXYofMouse))
                {
                    //Курсор Мышки над прямоугольником для  Штрих-кода
                    _form.MouseInBarcode(BarCodeSelectDocument.Value, new Point(e.X, e.Y));
                }
                else
                {
                    //Курсор мышки не над прямоугольником для  Штрих-кода
                    _form.MouseOutBarcode(new Point(e.X, e.Y));
                }
            }
        }

        /// <summary>
        /// Метод рисует область Штрих-кода на изображении, вызывается OnPagePaint
        /// </summary>
        private void Viewer_OnPagePaint(object sender, PaintEventArgs e)
        {
            // Draws the frame only when the on-screen corners differ from those stored at the last
            // paint, then stores the new corners. A zoom change moves the corners and causes a
            // redraw; a later paint with the same corners skips drawing.
            if ((BarCodeSelectDocument != null) && // есть бар код документа
               (BarCodeSelectDocument.Value.PageNumber == _image.Viewer.CurrentPage)) // и это бар код для текущей страницы
            {
                Rectangle RectOfBarCode = BarCodeSelectDocument.Value.Rect;
                //Перевод координат из системы Image в систему Clien
                Point Img2ClientTopLeftPoint = _image.Viewer.Image2Client(RectOfBarCode.Location);
                Point Img2ClientBottomRightPoint = _image.Viewer.Image2Client(new Point(RectOfBarCode.Right, RectOfBarCode.Bottom));

                if ((Img2ClientTopLeftPoint != BarCodeSelectDocument.Value.DisplayedTopLeft) || // коорд левого угла не равны
                    (Img2ClientBottomRightPoint != BarCodeSelectDocument.Value.DisplayedBottomRight)) //или коорд правого угла не равны
                {
                    //рисуем прямоугольник документа Штрих-кода
                    e.Graphics.DrawRectangle(new Pen(Brushes.Blue, 2), Rectangle.FromLTRB(
                                                                        Img2ClientTopLeftPoint.X,
                                                                        Img2ClientTopLeftPoint.Y,
                                                                        Img2ClientBottomRightPoint.X,
                                                                        Img2ClientBottomRightPoint.Y
                        ));
                    ((IImageViewer)sender).Refresh();
                    // BarcodeInfo is a nullable value type, so it is copied, changed and assigned
                    // back through the property.
                    var tmp = BarCodeSelectDocument.Value;
                    // сохраняем координаты
                    tmp.DisplayedTopLeft = Img2ClientTopLeftPoint;
                    tmp.DisplayedBottomRight = Img2ClientBottomRightPoint;
                    BarCodeSelectDocument = tmp; 
                }
            }
        }

        /// <summary>
        /// Обработчик окончания масштабирования просмотрщика
        /// </summary>
        private void Viewer_OnZoomChanged(object sender, EventArgs e)
        {
            // Reports the viewer's zoom to the form after each zoom change.
            _form.ZoomChanged(_image.Viewer.Zoom);
        }

        /// <summary>
        /// Обработчик окончания выбора прямоугольной области предпросмотра
        /// </summary>
        private void Preview_OnZoomRect(object sender, EventArgs e)
        {
            // Maps a rectangle drawn on the small preview onto the main viewer by the ratio of
            // their sizes. For example, a viewer of 800x600 and a preview of 200x150 give a scale
            // of 4, so (10,10)-(50,40) becomes (40,40)-(200,160). A zero-sized preview is skipped.
            Size imgsize = _image.Viewer.Size;
            Size pvwsize = _image.Preview.Size;
            float maxWidth = imgsize.Width;
            float maxHeight = imgsize.Height;
            float minWidth = pvwsize.Width;
            float minHeight = pvwsize.Height;

            if (minWidth > 0 && minHeight > 0)
            {
                float scaleY = maxHeight / minHeight;
                float scaleX = maxWidth / minWidth;
                Rectangle selection = _image.Preview.SelectedArea;
                _image.Viewer.ZoomArea(Rectangle.FromLTRB
                                           ((int)(scaleX * selection.Left),
                                            (int)(scaleY * selection.Top),
                                            (int)(scaleX * selection.Right),
                                            (int)(scaleY * selection.Bottom)));
            }
        }

        #endregion

        /// <summary>
        /// Инициализация объекта изображения из IImageHandle
        /// </summary>
        private void NewFromImage(IImageHandle image)
        {
            // Replaces the current document with a scanned handle. If the library returns no image
            // the method stops with no document open.
            CloseDocument();

            _image = _library.CreateImage(FileMode.FullFeatured, Operations.None, image);
            if (!HasImage)
                return;

            // Clearing _isNewDoc makes later scans append to this document instead of replacing
            // it.
            _isNewDoc = false;
            _thumbSize = GetThumbSize(150);
            using (new ViewerLocker(_image, true))
            using (new ViewerLocker(_image.Preview, true))
            {
                _form.PrepareThumbnail(_thumbSize, PageCount);

                for (int i = 1; i <= PageCount; i++)
                    UpdateThumbnail(i);

                _image.Processing.SetCurrentPage(1);

                BindImageEvents();
            }

            // A scanned document has no file yet, so it starts out modified.
            IsModified = true;
            SelectCurrentPageOnForm();
            SetFormProperties(Operations.Scan);
        }

        /// <summary>
        /// Обработчик клика на Новое
        /// </summary>
        public void OnNewButtonClick()
        {
            // Creates a blank one-page document with 200x200 thumbnails. _isNewDoc stays true
            // until the first scan replaces it through NewFromImage.
            CloseDocument();

            _thumbSize = new Size(200, 200);
            _image = _library.CreateImage(FileMode.FullFeatured, Operations.None, _thumbSize);
            _isNewDoc = true;

            using (new ViewerLocker(_image, true))
            using (new ViewerLocker(_image.Preview, true))
            {
                _form.PrepareThumbnail(_thumbSize, 1);
                _image.Processing.SetCurrentPage(1);

                BindImageEvents();
            }

            SelectCurrentPageOnForm();
            SetFormProperties(Operations.NewFile);
        }

        /// <summary>
        /// Открыть изображение по пути к файлу
        /// </summary>
        /// <param name="fileName">Имя открываемого файла</param>
        public void OpenImageFromFile(String fileName)
        {
            // The existence check throws FileNotFoundException before the current document is
            // closed, so a missing file leaves the open document intact.
            log.Info("Метод OpenImageFromFile");
            var info = new FileInfo(fileName);
            if (!info.Exists)
                throw new FileNotFoundException("Файл не найден", fileName);

            IsReadonly = info.IsReadOnly;

            CloseDocument();

            // If LoadImage then returns false, the new image object stays in _image without bound
            // events, and the form is not refreshed because no thumbnail thread is created.
            _image = _library.GetImage(FileMode.FullFeatured, Operations.None, fileName);

            // Поток обновления миниатюр
            Thread thumbnaiWorker = null;
            using (new ViewerLocker(_image, true))
            using (new ViewerLocker(_image.Preview, true))
            {
                if (_image.LoadImage(fileName))
                {
                    IsModified = false;
                    _fileName = fileName;

                    _thumbSize = GetThumbSize(150);
                    _form.PrepareThumbnail(_thumbSize, PageCount);

                    // For ISpecialImage, thumbnails are rendered now on the calling thread and the
                    // worker only hands them to the form. Otherwise the worker opens its own
                    // read-only processor on the file and renders each page without touching
                    // _image.
                    if (_image as ISpecialImage != null)
                    {
                        var bitmaps = GetThumbnailBitmapList(1, _image.Processing.PageCount);
                        thumbnaiWorker = new Thread(() =>
                        {
                            for (int i = 0; i < bitmaps.Count; i++)
                            {
                                // Sleep(0) yields the time slice between pages.
                                Thread.Sleep(0);
                                _form.UpdateThumbnail(i + 1, bitmaps[i]);
                            }
                        });
                    }
                    else
                    {
                        ThreadStart work = () =>
                        {
                            Thread.Sleep(0);
                            using (var processor = plaginFactory.GetReadonlyProcessor())
                            {
                                processor.LoadImageFromFile(fileName);
                                for (int i = 1; i <= processor.PageCount; i++)
                                {
                                    Thread.Sleep(0);
                                    if (processor.SetCurrentPage(i))
                                        using (var tempProcessor = processor.GetThumbnail(_thumbSize).ToProcessor())
                                            _form.UpdateThumbnail(i, tempProcessor.GetBitmap());
                                }
                            }
                        };

                        thumbnaiWorker = new Thread(work);
                    }

                    // Page 1 is current when the document first appears.
                    _image.Processing.SetCurrentPage(1);

                    // Применение масштаба, указанного в настройках
                    try
                    {
                        // "0", "1" and "2" select fit-all, fit-width and fit-height, and any other
                        // text is read as a zoom percentage, for example "150" gives Zoom 150.
                        // Text that does not parse leaves the value at 0, and exceptions from the
                        // viewer are only logged. OnFormClose writes the same encoding.
                        if (!String.IsNullOrEmpty(_initParameters.UserScale))
                        {
                            double scale;
                            switch (_initParameters.UserScale)
                            {
                                case "0":
                                    _image.Viewer.ZoomMode = ZoomMode.All;
                                    break;
                                case "1":
                                    _image.Viewer.ZoomMode = ZoomMode.Width;
                                    break;
                                case "2":
                                    _image.Viewer.ZoomMode = ZoomMode.Height;
                                    break;
                                default:
                                    double.TryParse(_initParameters.UserScale, out scale);
                                    _image.Viewer.Zoom = (int)scale;
                                    break;
                            }
                        }
                    }
                    catch (Exception)
                    {
                        log.Warn("Попытка применить некорректный масштаб");
                    }

                    BindImageEvents();
                }
            }

            // The form is updated and the STA worker is started only after both locks have been
            // released and a document was loaded.
            if (thumbnaiWorker != null)
            {
                SelectCurrentPageOnForm();
                SetFormProperties(Operations.Open);
                thumbnaiWorker.SetApartmentState(ApartmentState.STA);
                thumbnaiWorker.Start(); // старт обновления миниатюр
            }
        }

        /// <summary>
        /// Обработчик клика на "Открыть"
        /// </summary>
        public void OnOpenButtonClick()
        {
            // Automatic barcode reading runs even when the dialog is cancelled, acting on whatever
            // document is open; ScanBarCode does nothing without an image.
            String file =
            _form.OpenFileDialog("Tiff|*.tiff;*.tif|Jpeg|*.jpg;*.jpeg|Gif|*.gif|Pdf|*.pdf", "*.tiff", "");

            if (!String.IsNullOrEmpty(file))
            {
                OpenImageFromFile(file);
            }

            //ШТРИХ-КОД
            if (InitParameters.BarcodeScanAuto)
            {
                ScanBarCode();
            }
        }

        /// <summary>
        /// Сохранить изображение в указанном файле
        /// </summary>
        /// <param name="fileName">Имя файла</param>
        private bool Save(string fileName)
        {
            // First tries to save directly. If that fails, it saves to tmp.tiff in the same
            // folder, closes the processing object, replaces the target with the temporary file
            // and reloads it. Either success clears IsModified and records the new file name.
            log.Info("Метод Save");
            var result = false;
            String fileDir = Path.GetDirectoryName(fileName);
            String curf = Path.Combine(fileDir, "tmp.tiff");
            
            if (_image.Processing.Save(fileName, InitParameters.Tiffcompression, InitParameters.PdfQuality))
            {
                IsModified = false;
                _fileName = fileName;

                SetFormProperties(Operations.Save);
                result = true;
            }
            else if (_image.Processing.Save(curf, InitParameters.Tiffcompression, InitParameters.PdfQuality))
            {
                _image.Processing.Close();
                File.Delete(fileName);
                File.Move(curf, fileName);
                _image.LoadImage(fileName);
                
                IsModified = false;
                _fileName = fileName;
                SetFormProperties(Operations.Save);
                result = true;
            }

            // In batch mode a successful save also updates the document list row with the size in
            // whole kilobytes; for example, 2,560,000 bytes is shown as 2500.
            if (IsBatch)
            {
                if (result && File.Exists(fileName))
                {
                    log.InfoFormat("Режим BatchFenreMex, файл по пути {0} уже существует", fileName);
                    var fileInfo = new FileInfo(fileName);
                    long sizeFile = fileInfo.Length / 1024;
                    int rowNumber = _form.GetRowByFileName(fileName);
                    if (rowNumber >= 0)
                    {
                        _form.UpdateEditRow(rowNumber, sizeFile, PageCount);
                        _form.RefreshDocumentTreeList();
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Возвращает размер выбранного файла.
        /// </summary>
        /// <returns>Размер выбранного файла</returns>
        public long GetCurFileSize()
        {
            log.Info("Метод GetCurFileSize");
            // FileName may generate a name for an unsaved document; a missing file counts as size
            // 0.
            return this.FileName != "" ? (File.Exists(this.FileName) ? new FileInfo(this.FileName).Length : 0) : 0;
        }

        /// <summary>
        /// Проверяет размер файла в соответствии с настойками.
        /// </summary>
        /// <returns>Докумет сохранен = true </returns>
        private bool CheckFileSize()
        {
            // When size control is enabled (1 hard, 2 soft), the file's size in kilobytes is
            // compared with MaxFileSize; for example, a 1500 KB file against a limit of 1000 shows
            // the dialog. Retry measures again, Ignore accepts, and Abort or Cancel leave the size
            // unaccepted. An accepted size saves again in the stored format without a dialog;
            // otherwise every format variant of the file name is deleted from its folder.
            log.Info("Метод CheckFileSize");
            bool saveDoc = false;
            if (InitParameters.ControlMaxFileSize > 0)
            {
                var form = new CheckOptimizeFileSize { presenter = this, FileName = this.FileName };
                bool isRetry;
                bool sizeCorrect = false;
                long curFileSize;
                do
                {
                    isRetry = false;
                    curFileSize = GetCurFileSize() / 1024;
                    if (InitParameters.MaxFileSize < curFileSize)
                    {
                        form.SoftMode = InitParameters.ControlMaxFileSize == 2;
                        form.ShowDialog();
                        //что нажал пользователь
                        switch (form.DialogResult)
                        {
                            // Игнорировать
                            case DialogResult.Abort:
                                break;
                            // Обрезать
                            case DialogResult.Cancel:
                                break;
                            // Сжать
                            case DialogResult.Retry:
                                isRetry = true;
                                break;
                            //Сохранить
                            case DialogResult.Ignore:
                                sizeCorrect = true;
                                break;
                        }
                    }
                    else
                    {
                        sizeCorrect = true;
                    }
                } while (isRetry);
                if (sizeCorrect)
                {
                    saveDoc = SaveOnFlags(false);
                }
                else 
                {
                    var fn = Path.GetDirectoryName(this.FileName);
                    var tn = Path.GetFileNameWithoutExtension(this.FileName);
                    DeleteNotUseFiles(true, true, true, true, true, true, true, tn, fn);
                }
            }
            else 
            {
                saveDoc = true;
            }

            return saveDoc;
        }

        /// <summary>
        /// Обработчик клика на сохранить
        /// </summary>
        public bool OnSaveButtonClick()
        {
            log.Info("Метод OnSaveButtonClick");
            // A new non-OLE document goes to Save As. Otherwise the save follows the stored flags,
            // with the format dialog unless hidden, and OLE documents then pass the size check.
            if (IsNew && !IsOle)
                return OnSaveAsButtonClick();

            bool saveDoc = SaveOnFlags(!_initParameters.HideSaveToTalbeViaDialog);

            if (IsOle)
            {
                if (saveDoc)
                {
                    saveDoc = CheckFileSize();
                }
            }

            return saveDoc;
        }
        /// <summary>
        /// Определеяет расширение файла в зависимости от установленной опции в настройке параметров
        /// </summary>
        /// <param name="pageCount"></param>
        /// <returns></returns>
        private String GetCurrentExtention(int pageCount)
        {
            // Multi-page documents allow 0 TIFF, 1 TIF, 2 PDF; single-page ones add 3 JPG, 4 GIF,
            // 5 PNG, 6 BMP; unknown values give TIFF. For example, one page with setting 4 gives
            // ".GIF". SaveScanImage and DeleteNotUseFiles use the same upper-case suffixes.
            String extention = String.Empty;
            if (pageCount > 1)
            {
                switch (InitParameters.FormatFileMultiPageDoc)
                {
                    case 0:
                        extention = ".TIFF";
                        break;
                    case 1:
                        extention = ".TIF";
                        break;
                    case 2:
                        extention = ".PDF";
                        break;
                    default:
                        extention = ".TIFF";
                        break;
                }
            }
            else
            {
                switch (InitParameters.FormatFileOnePageDoc)
                {
                    case 0:
                        extention = ".TIFF";
                        break;
                    case 1:
                        extention = ".TIF";
                        break;
                    case 2:
                        extention = ".PDF";
                        break;
                    case 3:
                        extention = ".JPG";
                        break;
                    case 4:
                        extention = ".GIF";
                        break;
                    case 5:
                        extention = ".PNG";
                        break;
                    case 6:
                        extention = ".BMP";
                        break;
                    default:
                        extention = ".TIFF";
                        break;
                }
            }
            return extention;
        }

        /// <summary>
        /// Обработчик клика на "Сохранить как.."
        /// </summary>
        public bool OnSaveAsButtonClick()
        {
            log.Info("Метод OnSaveAsButtonClick");
            String file = FileName;
            // FileName can come back empty when TempDir is relative and missing, in which case
            // nothing is saved.
            if (String.IsNullOrEmpty(file))
                return false;

            var filter = "Tiff|*.tiff|Tif|*.tif|Pdf|*.pdf"; // все кроме Jpeg, Gif, Png, Bmp

            int indexFilter;

            // Multi-page documents are offered only the TIFF, TIF and PDF filters; single-page
            // documents also get the raster formats appended to the filter string.
            if (_image.Processing.PageCount > 1)
            {
                // если множество стр (файлы Tiff, Tif, Pdf)
                switch (InitParameters.FormatFileMultiPageDoc)
                {
                    case 0: indexFilter = 1; break;
                    case 2: indexFilter = 2; break;
                    default: indexFilter = 1; break;
                }
                
            }
            else
            {
                // если одна стр  (все файлы)
                filter += "|JPEG|*.jpg|GIF|*.gif|PNG|*.png|BMP|*.bmp";

                switch (InitParameters.FormatFileOnePageDoc)
                {
                    case 0: indexFilter = 1; break;
                    case 2: indexFilter = 2; break;
                    default: indexFilter = 1; break;
                }
            }

            file = _form.OpenSaveDialog(filter, "*.tiff", indexFilter, file);
            return (!String.IsNullOrEmpty(file)) && Save(file);
        }

        /// <summary>
        /// Обработчик клика на удалить страницы
        /// </summary>
        /// <param name="askUser">Запросить поддверждение удаления из пакетного режима</param>
        public void OnDeletePagesButtonClick(bool askUser)
        {
            // Asks with dialog message 37 for several selected pages or message 11 with the page
            // number for one; askUser false skips the question and deletes at once.
            log.Info("Метод OnDeletePagesButtonClick");
            DialogResult dr = DialogResult.Yes;
            if (askUser)
            {
                // если несколько  страниц выбиаем этот диалог
                if (_form.SelectedPages.Length > 1)
                    dr = _windowManager.GetDialogMessage(37, null, null);
                else
                    dr = _windowManager.GetDialogMessage(11, CurrentPage.ToString(), null);

            }
            if ((dr == DialogResult.Yes) || (askUser == false))
            {
                ExecuteOperation(Operations.DelPage, null);
            }
        }

        public void OnDeleteBlankPagesButtonclick()
        {
            // Failures are logged and shown as an error message rather than propagated.
            log.Info("Метод OnDeleteBlankPagesButtonclick");
            try
            {
                ExecuteOperation(Operations.DelEmptyPages, null);
            }
            catch (Exception ex)
            {
                log.Error("Ошибка при выполнении команды OnDeleteBlankPagesButtonclick", ex);
                _windowManager.ShowError("Ошибка при выполнении команды \"Удалить пустые страницы\"");
            }
        }

        /// <summary>
        /// Обработчик клика на Вставить
        /// </summary>
        public void OnInsertButtonClick()
        {
            // Each chosen file is loaded into a page source and fed page by page, from last to
            // first. When the dialog's append flag is false, selected is PageCount+1 and the
            // second argument is true, so each page is appended. When it is true, selected is 1
            // and, on a non-empty document, each page is inserted at position 1, and the reverse
            // loop keeps the file's page order.
            log.Info("Метод OnInsertButtonClick");
            try
            {
                bool append;
                string[] files = _form.OpenInsertDialog("Tiff|*.tiff|Pdf|*.pdf", "*.tiff", "", out append);

                if (files != null)
                foreach (var file in files)
                {
                    IImageHandle image = null;
                    using (var img = _library.GetImage(FileMode.FullFeatured, Operations.None, file))
                        image = img.Processing.CreateImageFromFile(file);

                    var proc = image.ToProcessor();
                    image = proc.Detach();
                    proc.GdImage = image.Handle;
                    int cnt = proc.PageCount;
                    int selected = (append) ? 1 : PageCount + 1;

                    for (int i = cnt; i >= 1; i--)
                    {
                        proc.SetCurrentPage(i);
                        ExecuteOperation(Operations.InsertPAges, selected, (selected == PageCount + 1), image);
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("Ошибка при выполнении команды OnInsertButtonClick", ex);
                _windowManager.ShowError("Ошибка при выполнении команды \"Добавть\"");
            }
        }

        /// <summary>
        /// Обработчик клика на Переместить страницы
        /// </summary>
        public void OnMovePagesButtonclick()
        {
            try
            {
                log.Info("Метод OnMovePagesButtonclick");
                // A result of 0 or less means the dialog was cancelled.
                int pageTo = _form.OpenMovePageDialog(PageCount, CurrentPage);
                if (pageTo > 0)
                    ExecuteOperation(Operations.MovePage, pageTo);

            }
            catch (Exception ex)
            {
                log.Error("Ошибка при выполнении команды OnMovePagesButtonclick", ex);
                _windowManager.ShowError("Ошибка при выполнении команды \"Переместить\"");
            }

        }

        public void OnBrightnessContrastButtonClick()
        {
            try
            {
                log.Info("Метод OnBrightnessContrastButtonClick");
                // The dialog previews a clone of the current page that is disposed afterwards;
                // null data means cancelled.
                using (var clone = _image.Processing.ClonePage(CurrentPage))
                {
                    var data = _form.OpenBrightnessContrastDialog(clone, _image.Processing.HasSameColorModel);
                    if (data != null)
                        ExecuteOperation(Operations.ContrastAndBrightness, data);
                }
            }
            catch (Exception ex)
            {
                log.Error("Ошибка при выполнении команды OnBrightnessContrastButtonClick", ex);
                _windowManager.ShowError("Ошибка при выполнении команды \"Яркость и контрастность\"");
            }
        }

        public void OnOptimizeButtonClick()
        {
            try
            {
                log.Info("Метод OnOptimizeButtonClick");
                // The dialog receives the current settings and resolution; null data means
                // cancelled.
                var data = _form.OpenOptimizeDialog(InitParameters, _image.Processing.Resolution);
                if (data != null)
                    ExecuteOperation(Operations.OptimizeSize, data);
            }
            catch (Exception ex)
            {
                log.Error("Ошибка при выполнении команды OnOptimizeButtonClick", ex);
                _windowManager.ShowError("Ошибка при выполнении команды \"Оптипмизировать размер\"");
            }
        }

        /// <summary>
        /// Очистить текущую страницу
        /// </summary>
        public void OnClearPagesButtonclick()
        {
            try
            {
                log.Info("Метод OnClearPagesButtonclick");
                // Runs the page-clearing operation over the selected pages.
                ExecuteOperation(Operations.ErasePage, null);
            }
            catch (Exception ex)
            {
                log.Error("Ошибка при выполнении команды OnClearPagesButtonclick", ex);
                _windowManager.ShowError("Ошибка при выполнении команды \"Очистить страницу\"");
            }
        }

        /// <summary>
        /// Устранить перекос
        /// </summary>
        public void OnDeskewPagesButtonclick()
        {
            try
            {
                log.Info("Метод OnDeskewPagesButtonclick");
                // Runs skew correction over the selected pages.
                ExecuteOperation(Operations.Deskew, null);
            }
            catch (Exception ex)
            {
                log.Error("Ошибка при выполнении команды OnDeskewPagesButtonclick", ex);
                _windowManager.ShowError("Ошибка при выполнении команды \"Устранить перекос\"");
            }
        }

        /// <summary>
        /// Обработчик клика на "Настройки"
        /// </summary>
        public void OnPropertiesButtonClick()
        {
            try
            {
                log.Info("Метод OnPropertiesButtonClick");
                // Lets the form edit the current settings object.
                _form.EditProperties(InitParameters);
            }
            catch (Exception ex)
            {
                log.Error("Ошибка при выполнении команды OnPropertiesButtonClick", ex);
                _windowManager.ShowError("Ошибка при выполнении команды \"Настроить\"");
            }
        }

        /// <summary>
        /// Обработчик клика на "Повернуть направо"
        /// </summary>
        public void OnRotateRightButtonClick()
        {
            // Angles are in degrees: 90 turns right, -90 turns left, 180 turns the page over.
            ExecuteOperation(Operations.RotateRight, 90);
        }

        /// <summary>
        /// Обработчик клика на "Повернуть налево"
        /// </summary>
        public void OnRotateLeftButtonClick()
        {
            ExecuteOperation(Operations.RotateLeft, -90);
        }

        /// <summary>
        /// Обработчик клика на "Перевернуть на 180"
        /// </summary>
        public void OnRotate180ButtonClick()
        {
            ExecuteOperation(Operations.Rotate180, 180);
        }

        /// <summary>
        /// Обработчик клика на "Custom Rotate"
        /// </summary>
        public void OnRotateButtonClick()
        {
            RotateByAngle(_form.OpenRotateDialog());
        }

        /// <summary>
        /// Повернуть изображение на определенный угол
        /// </summary>
        public void RotateByAngle(int angle)
        {
            // An angle of 0 from the dialog is treated as cancelled.
            if (angle != 0)
                ExecuteOperation(Operations.RotateByAngle, angle);
        }

        /// <summary>
        /// Обработчик клика на "Отразить по вертикали"
        /// </summary>
        public void OnFlipHorizontalButtonClick()
        {
            // Flips pass angle 0; the flip direction comes from the operation in
            // ExecuteOnePageOperation.
            ExecuteOperation(Operations.FlipHorisontal, 0);
        }

        /// <summary>
        /// Обработчик клика на "Отразить по горизонтали"
        /// </summary>
        public void OnFlipVerticalButtonClick()
        {
            ExecuteOperation(Operations.FlipVertical, 0);
        }

        public void OnCopyToClipboardButtonClick()
        {
            // Copies the selected pages to the clipboard.
            using (new ViewerLocker(_image, false, true))
                ClipboardManager.PutToClipboard(_image.Processing, _form.SelectedPages);
            SetFormProperties(Operations.Copy);
        }

        public void OnCutToClipboardButtonClick()
        {
            // Copies the selected pages and deletes them without asking, so the deletion is
            // recorded in undo history.
            using (new ViewerLocker(_image, true, true))
            {
                ClipboardManager.PutToClipboard(_image.Processing, _form.SelectedPages);
                OnDeletePagesButtonClick(false);
            }
            SetFormProperties(Operations.Cut);
        }

        public void OnPasteFromClipboardButtonClick()
        {
            // Pastes at the current page and redraws thumbnails from there to the end, since the
            // pasted pages shift the following ones. No undo entry is recorded.
            using (new ViewerLocker(_image, true, true))
            {
                int current = CurrentPage;
                ClipboardManager.GetFromClipboard(_image.Processing, current);
                while (current <= PageCount)
                    UpdateThumbnail(current++);
            }

            _image.UpdatePreview();

            SetFormProperties(Operations.Paste);
        }

        public void OnScanOnePageButtonClick()
        {
            // ScanPages(1) returns null when nothing was scanned. With no image, or a blank new
            // document, the scan becomes a new document; otherwise it is appended.
            log.Info("Метод OnScanOnePageButtonClick");
            using (var scanner = _library.GetScanner(InitParameters))
            {
                var image = scanner.ScanPages(1);

                if (image != null)
                {
                    if (!HasImage || _isNewDoc)
                        NewFromImage(image);
                    else
                        ExecuteOperation(Operations.Scan, image);

                    AutoScanBarCode();
                }
            }
        }

        public void OnRescanOnePageButtonClick()
        {
            // Same routing as a single-page scan, but an existing document gets the current page
            // replaced.
            log.Info("Метод OnRescanOnePageButtonClick");
            using (var scanner = _library.GetScanner(InitParameters))
            {
                var image = scanner.ScanPages(1);

                if (image != null)
                {
                    if (!HasImage || _isNewDoc)
                        NewFromImage(image);
                    else
                        ExecuteOperation(Operations.RescanPage, image);

                    AutoScanBarCode();
                }
            }
        }

        public void OnRescanAllButtonClick()
        {
            log.Info("Метод OnRescanAllButtonClick");
            // Asks for confirmation with dialog message 10; ScanPages(null) scans every page in
            // the feeder.
            if (_windowManager.GetDialogMessage(10, "", "") != DialogResult.Yes)
                return;

            using (var scanner = _library.GetScanner(InitParameters))
            {
                var image = scanner.ScanPages(null);

                if (image != null)
                {
                    if (!HasImage || _isNewDoc)
                        NewFromImage(image);
                    else
                        ExecuteOperation(Operations.RescanDocument, image);

                    AutoScanBarCode();
                }
            }
        }

        public void OnScanAllPageButtonClick()
        {
            log.Info("Метод OnScanAllPageButtonClick");
            using (var scanner = _library.GetScanner(InitParameters))
            {
                // The not-found and not-ready messages are only shown; scanning is still attempted
                // afterwards.
                if (scanner.State == ScanerState.NotFound)
                {
                    _windowManager.GetDialogMessage(35, "", "");
                }
                if (scanner.State == ScanerState.NotReady)
                {
                    _windowManager.GetDialogMessage(36, "", "");
                }
                var image = scanner.ScanPages(null);
                if (image != null)
                {
                    if (!HasImage || _isNewDoc)
                    {
                        NewFromImage(image);
                    }
                    else
                    {
                        // The scanned pages are appended one at a time, selecting page i on the
                        // processor before each Scan operation that receives the handle.
                        IImageProcessing iip = image.ToProcessor();
                        image = iip.Detach();
                        iip.GdImage = image.Handle;

                        int cnt = iip.PageCount;
                        for (int i = 1; i <= cnt; i++)
                        {
                            iip.SetCurrentPage(i);
                            ExecuteOperation(Operations.Scan, image);
                        }
                    }
                    AutoScanBarCode();
                }
            }
        }
        /// <summary>
        /// Метод сканирования пакетов документов. С пустыми страницами между пакетами. 
        /// </summary>
        public void OnScanPacketButtonClick()
        {
            log.Info("Метод OnScanPacketButtonClick");
            using (var scanner = _library.GetScanner(InitParameters))
            {
                List<IImageHandle> images = null;
                // 1 separates packets by barcode, 2 by blank pages, 3 by a fixed page count; any
                // other value leaves images null and scans nothing.
                switch (InitParameters.PacketsSanregim)
                {
                    case 1:
                        images = scanner.ScanPacket(null, false);//алгоритм на основе распознования Штрихкода
                        break;
                    case 2:
                        images = scanner.ScanPacket(null, true);//алгоритм когда распознование пустых страниц
                        break;
                    case 3:
                        images = scanner.ScanPacket(InitParameters.CountPageinDocument, false);//распознование по количеству страниц
                        break;
                }
                if (images != null)
                {
                    // Numdoc advances by Step for each saved document. Starting at 10 with Step 2,
                    // three saved documents give 16, so the dialog reports (16 - 10) / 2 = 3
                    // documents.
                    int count = InitParameters.Numdoc;
                    int totalPages = 0;
                    foreach (IImageHandle image in images)
                    {
                        using (var ip = image.ToProcessor())
                        {
                            if (SaveScanImage(ip))
                            {
                                // Получаем номер документа
                                InitParameters.Numdoc += InitParameters.Step;
                                totalPages += ip.PageCount;
                            }
                        }
                    }

                    SetFormProperties(Operations.PacketScan);
                    _form.ShowPacketScanResultDialog((InitParameters.Numdoc - count) / InitParameters.Step, totalPages);
                }
            }
        }
        /// <summary>
        /// Метод выбирает сканер
        /// </summary>
        public void OnChooseTwainDriverButtonClick()
        {
            log.Info("Метод OnChooseTwainDriverButtonClick");
            using (var scanner = _library.GetScanner(InitParameters))
            {
                // Stores the chosen source name only when the user confirms a selection.
                if (scanner.SelectSource())
                    InitParameters.ScannerName = scanner.SourceName;
            }
        }

        public void ProcessScan()
        {
            // Saves the settings first, may let the user switch profile, and selects a scanner
            // when none is named. It then runs the scan chosen by ScanRegim, reloads the saved
            // settings (replacing the object) and restores the profile name captured at the start.
            log.Info("Начало метода ProcessScan()");
            String profileName = InitParameters.CurrentProfileName;
            IniParametrs.Serializ(InitParameters);

            if (InitParameters.ShowProfilesWindow)
                _form.ChangeProfileDialog(InitParameters.CurrentProfileName);

            if (InitParameters.ScannerName == String.Empty)
            {
                // The protocol setting decides whether the WIA or the TWAIN source chooser is
                // shown.
                if (InitParameters.ScannerProtocol == "WIA")
                {
                    using (var scanner = plaginFactory.GetScannerWIA(InitParameters))
                        if (scanner.SelectSource())
                            InitParameters.ScannerName = scanner.SourceName;
                }
                else
                {
                    using (var scanner = plaginFactory.GetScannerTWAIN(InitParameters))
                        if (scanner.SelectSource())
                            InitParameters.ScannerName = scanner.SourceName;
                }
            }

            if (ScanRegim == 2)
            {
                // Сканировать одну страницу
                OnScanOnePageButtonClick();
            }
            else if (ScanRegim == 1)
            {
                // Сканировать все страницы
                OnScanAllPageButtonClick();
            }
            else if (ScanRegim == 3)
            {
                // Сканировать все страницы как пакеты
                OnScanPacketButtonClick();
                _form.RefreshDocumentTreeList();
            }

            // A profile switched during the scan is remembered so that SaveOnFlags can update that
            // profile later.
            if (InitParameters.CurrentProfileName != profileName)
                lastUsedProfileName = InitParameters.CurrentProfileName;

            // Вытаскиваем настройки
            IniParametrs.DeSerializ(ref _initParameters);

            InitParameters.CurrentProfileName = profileName;

            log.Info("метод ProcessScan() завершен");
        }
        /// <summary>
        /// Получить координаты и размеры области штриход-кода в пикселях
        /// </summary>
        /// <param name="size">Размер изображения в пикселях</param>
        /// <returns>Прямоугольник пикселей штрих-кода</returns>
        public Rectangle GetInitParametersReactangle(Size size)
        {
            // The barcode area is stored as fractions of the image size; for example, BarCodeXF
            // 0.5 on a 2000-pixel-wide image gives X = 1000. Convert.ToInt32 rounds to the nearest
            // integer, with halves going to the even value.
            return new Rectangle(
                                            Convert.ToInt32(InitParameters.BarCodeXF * size.Width),
                                            Convert.ToInt32(InitParameters.BarCodeYF * size.Height),
                                            Convert.ToInt32(InitParameters.BarCodeWidthF * size.Width),
                                            Convert.ToInt32(InitParameters.BarCodeHeightF * size.Height)
                                            );
        }
        /// <summary>
        /// Обработчик сканирования штрих-кода
        /// </summary>
        public void ScanBarCode()
        {
            // Asks before replacing a barcode already found. The search area is the viewer
            // selection when the user has drawn one, and otherwise the page and area from the
            // settings. The result is sent to the form or reported as not found, the selection is
            // cleared and the frame is updated.
            log.Info("ScanBarCode");
            if (HasImage)
            {
                //ШТРИХ-КОД
                if (BarCodeSelectDocument != null)
                {
                    using (var form = new BarCodeAcceptScan(this.FileName))
                    {
                        if (form.ShowDialog() == DialogResult.No)
                            return;
                    }
                }

                BarcodeInfo? barcodeInfo = null;
                // The viewer selection is in client coordinates and is converted to image
                // coordinates for the scan.
                Point topLeft = _image.Viewer.Client2Image(_image.Viewer.SelectedArea.Location);
                Point bottomRight = _image.Viewer.Client2Image(new Point(_image.Viewer.SelectedArea.Right, _image.Viewer.SelectedArea.Bottom));

                if (_barcodeSelectedArea != null)
                {
                    barcodeInfo = ScanBarcode(
                        _image.Processing,
                        _image.Viewer.CurrentPage,
                        Rectangle.FromLTRB(topLeft.X, topLeft.Y, bottomRight.X, bottomRight.Y));

                    _barcodeSelectedArea = null;
                }
                else
                {
                    barcodeInfo = ScanBarcode(
                        _image.Processing,
                        InitParameters.BarcodePageNum,
                        GetInitParametersReactangle(_image.ImageSize)
                        );
                }

                if (barcodeInfo != null)
                {
                    _form.InsertBarCodeValueToAttribute(barcodeInfo.Value);
                }
                else
                {
                    // Штрихкод не распознан. Очистить поля с атрибутами
                    _form.ClearBarCodeAttributes();
                    _windowManager.ShowError((IWin32Window)_form, "Штрих-код не найден.");
                }

                _image.Viewer.SelectedArea = Rectangle.Empty;

                SetBarCodeSelectDocument(barcodeInfo, true);
            }
        }

        #endregion

        #region *** PDF ***

        /// <summary>
        /// True only between OnNewButtonClick and the first scan, which then replaces the blank
        /// document instead of appending to it.
        /// </summary>
        private bool _isNewDoc;
        #endregion

        #region Edit menu
        /// <summary>
        /// Обработчик клика на "Стоп" 
        /// </summary>
        public void OnEscSelectScanArea()
        {
            // Forwards the request to cancel barcode area selection to the form.
            _form.EscSelectBarCodeArea();
        }

        #endregion

        #region Service menu

        /// <summary>
        /// Сохранить отсканированнй документ
        /// </summary>
        private bool SaveScanImage(IImageProcessing processor)
        {
            // Saves one scanned packet as a separate file. The name comes from the packet
            // template, with the folder created if needed and the extension chosen by page count.
            // The form's duplicate check returns 0 to cancel, 1 to overwrite or 2 to rename, and
            // may change fn.
            log.Info("Метод SaveScanImage");
            int numPages = processor.PageCount;
            string fileName = GetScanFileName();
            string fileDir = Path.GetDirectoryName(fileName);
            string fileTitle = Path.GetFileNameWithoutExtension(fileName);
            string fn = "";
            // Пытаемся создать директорию
            try
            {
                if (!Directory.Exists(fileDir))
                    Directory.CreateDirectory(fileDir);
            }
            catch (Exception ex)
            {
                //Сообщение "Невозможно создать папку: " + fileDir + "!"
                log.Error("", ex);
                _windowManager.GetDialogMessage(25, fileDir, "");
                return false;
            }

            // Применяем маску файла
            if (numPages > 1)
            {
                switch (InitParameters.FormatFileMultiPageDoc)
                {
                    case 0: fn = Path.Combine(fileDir, fileTitle + ".TIFF"); break;
                    case 1: fn = Path.Combine(fileDir, fileTitle + ".TIF"); break;
                    case 2: fn = Path.Combine(fileDir, fileTitle + ".PDF"); break;
                }
            }
            else
            {
                switch (InitParameters.FormatFileOnePageDoc)
                {
                    case 0: fn = Path.Combine(fileDir, fileTitle + ".TIFF"); break;
                    case 1: fn = Path.Combine(fileDir, fileTitle + ".TIF"); break;
                    case 2: fn = Path.Combine(fileDir, fileTitle + ".PDF"); break;
                    case 3: fn = Path.Combine(fileDir, fileTitle + ".JPG"); break;
                    case 4: fn = Path.Combine(fileDir, fileTitle + ".GIF"); break;
                    case 5: fn = Path.Combine(fileDir, fileTitle + ".PNG"); break;
                    case 6: fn = Path.Combine(fileDir, fileTitle + ".BMP"); break;
                }
            }

            // Вывод на экран окна с предложением выбора действия
            // 0 - отказ
            // 1 - перезапись файла
            // 2 - переименование файла
            int dlgres = _form.CheckFileDublicate(ref fn);

            if (dlgres != 0)
            {
                // After a failed save, creating and removing a subfolder named "1" tells whether
                // the folder is writable, which selects the message shown.
                if (!processor.Save(fn, InitParameters.Tiffcompression, InitParameters.PdfQuality) || !File.Exists(fn))
                {
                    //Сообщение "Невозможно создать файл: " + fileName + "!"
                    log.Error("Невозможно создать файл: " + fn);
                    try
                    {
                        Directory.CreateDirectory(Path.Combine(fileDir, "1"));
                        Directory.Delete(Path.Combine(fileDir, "1"));
                        _windowManager.GetDialogMessage(26, fn, "");
                        return false;
                    }
                    catch (Exception ex)
                    {
                        log.Error("", ex);
                        _windowManager.GetDialogMessage(26, fn, "Нет прав на запись в директорию: " + fileDir);
                        return false;
                    }
                }
            }
            else
                return false;
            BarcodeInfo? barCode = null;
            // With automatic reading on, the barcode is read from the packet's own processor using
            // the page and area from the settings.
            if (InitParameters.BarcodeScanAuto)
            {
                barCode = ScanBarcode(
                    processor, InitParameters.BarcodePageNum,
                    GetInitParametersReactangle(processor.Size));
            }

            // dlgres 2 tells the protocol that the file was saved under a new name.
            _form.InsertToProtocol(fn, numPages, barCode, dlgres == 2);
            return true;

        }

        /// <summary>
        /// Without a barcode the message is always empty. Success describes identification or
        /// deletion, Error returns the given text, and Cancel returns a fixed not-found text.
        /// </summary>
        public string GetBarCodeOperationCommentMessage(OperationState operationState, OperationType operationType, BarcodeInfo? barcodeInfo, string error)
        {
            if (barcodeInfo == null)
                return string.Empty;
            if (operationState == OperationState.Success)
            {
                switch (operationType)
                {
                    case OperationType.IdentificationBarCode:
                        return @"Распознан штрих-код " + barcodeInfo.Value.Value + @" ( " + barcodeInfo.Value.Type + @" )";
                    case OperationType.DeleteBarCode:
                        return @"Удален штрих-код  " + barcodeInfo.Value.Value + @" ( " + barcodeInfo.Value.Type + @" )";
                    default:
                        return String.Empty;
                }
            }
            if (operationState == OperationState.Error)
                return error;
            if (operationState == OperationState.Cancel)
                return @"Штрих-код не найден/Штрих-код не распознан";
            return String.Empty;
        }

        /// <summary>
        /// True only in batch mode with automatic barcode reading enabled.
        /// </summary>
        public bool IsAutoScanBarCode { get { return (IsBatch && InitParameters.BarcodeScanAuto); } }

        /// <summary>
        /// Lets the processing object check and normalise the value and type; the ref arguments
        /// change only when both results are non-empty.
        /// </summary>
        public bool EditBarcode(ref String barcodeValue, ref String barcodeType)
        {
            string val = barcodeValue;
            string typ = barcodeType;
            _image.Processing.CheckBarcode(ref val, ref typ);
            if (string.IsNullOrEmpty(val) || string.IsNullOrEmpty(typ))
                return false;

            barcodeType = typ;
            barcodeValue = val;
            return true;
        }

        /// <summary>
        /// Reads a barcode after a scan only when automatic reading is enabled.
        /// </summary>
        private void AutoScanBarCode()
        {
            log.Info("Метод AutoScanBarCode: start");
            //ШТРИХ-КОД
            if (_initParameters.BarcodeScanAuto)
                ScanBarCode();

            log.Info("Метод AutoScanBarCode: end");
        }

        /// <summary>
        /// Selects the page on the given processor and scans it. If the area converted to pixels is
        /// empty, the whole page is searched; otherwise the rect argument is passed as given. Only
        /// the first barcode found is returned.
        /// </summary>
        private BarcodeInfo? ScanBarcode(IImageProcessing processor, int page, Rectangle rect)
        {
            log.Info("Метод ScanBarcode");
            processor.CurrentPage = page;
            Rectangle? area = Misc.ImageSizeConverter.MM2Pixel(processor, rect);

            var barCodeData = processor.ScanBarCodes(area.Value.IsEmpty ? (Rectangle?)null : rect);
            log.InfoFormat("Метод ScanBarcode: Найдено штрих-кодов: {0}", barCodeData.Length);
            // Используется только первый найденный штрих-код
            if (barCodeData.Length > 0)
                return barCodeData[0];
            else return null;
        }

        /// <summary>
        /// Обёртка пкроме по умолчанию
        /// </summary>
        private string GetScanFileName()
        {
            // The parameterless form is the packet variant with the fixed ".TIF" suffix.
            return GetScanFileName(true);
        }

        /// <summary>
        /// Возвращает имя файла для отсканированного документа 
        /// </summary>
        /// <returns>Имя файла</returns>
        private string GetScanFileName(bool isPacketScan)
        {
            // A missing TempDir is created when it is an absolute path and stored in full. A
            // relative path shows message 25, switches to the documents folder and returns "" for
            // this call. A failed creation also switches to the documents folder but continues.
            log.Info("Метод GetScanFileName");
            string result = "";
            #region Проверка временного каталога
            if (!Directory.Exists(InitParameters.TempDir))
            {
                try
                {
                    if (Path.IsPathRooted(InitParameters.TempDir))
                    {
                        var newPath = Directory.CreateDirectory(InitParameters.TempDir);
                        InitParameters.TempDir = newPath.FullName;
                    }
                    else
                    {
                        _windowManager.GetDialogMessage(25, InitParameters.TempDir, "");
                        InitParameters.TempDir = FileManager.GetPath(FilePath.MyDocuments);
                        return result = "";
                    }
                }
                catch (Exception ex)
                {
                    log.Error("", ex);
                    InitParameters.TempDir = FileManager.GetPath(FilePath.MyDocuments);
                }
            }
#endregion

            // The template is filled in with the numbering settings and the current date and time.
            string templateValue = FileTemplateCalculate.GetTemplate(
                            InitParameters.Template,
                            InitParameters.Numdoc,
                            InitParameters.Step,
                            InitParameters.Number,
                            DateTime.Now,
                            InitParameters.FormatDate,
                            InitParameters.FormatTime,
                            ".");

            // The packet variant always ends in ".TIF"; the other two pick the extension from the
            // page count through GetCurrentExtention.
            if (isPacketScan)
            {
                // Учитываем шаблон на номер документа в диалоге подтверждения обрабатываем файл BarCodeMode format
                result = Path.Combine(InitParameters.TempDir, templateValue);
                result = result + ".TIF";
            }
            else if (!String.IsNullOrEmpty(InitParameters.DefaultFileName))
            {
                result = Path.Combine(InitParameters.TempDir, InitParameters.DefaultFileName);
               
                result = result + GetCurrentExtention(PageCount); ;
            }
            else
            {
                result = Path.Combine(InitParameters.TempDir, templateValue);
                result = result + GetCurrentExtention(PageCount); ;
            }
            return result;
        }

        #endregion

        #region View Menu

        /// <summary>
        /// Метод обработки зума в просмотрщике
        /// </summary>
        public void OnZoomButtonClick(int percent)
        {
            // Zooms the viewer to the given percentage and refreshes toolbar state.
            _image.Viewer.ZoomTo(percent);
            SetFormProperties(Operations.Zoom);
        }

        #endregion

        #region Other

        /// <summary>
        /// Обработчик клика на "Отменить"
        /// </summary>
        public void OnUndoButtonClick()
        {
            // The history restores the affected pages in the processing object and returns their
            // numbers. Nothing changed means nothing happens; a single changed page becomes
            // current, otherwise the previous page stays current.
            using (new ViewerLocker(_image.Viewer, true))
            {
                int selected = CurrentPage;
                int[] changed;
                if ((changed = _history.Undo(_image.Processing)).Length > 0)
                {
                    IsModified = true;
                    UpdateThumbnail(changed);
                    CurrentPage = (changed.Length == 1) ? changed[0] : selected;
                    _image.UpdatePreview();
                    SetFormProperties(Operations.Undo);
                }
            }
        }

        /// <summary>
        /// Обработчик клика на "Вернуть"
        /// </summary>
        public void OnRedoButtonClick()
        {
            // Mirrors undo, taking the step from the redo side of the history.
            using (new ViewerLocker(_image.Viewer, true))
            {
                int selected = CurrentPage;
                int[] changed;
                if ((changed = _history.Redo(_image.Processing)).Length > 0)
                {
                    IsModified = true;
                    UpdateThumbnail(changed);
                    CurrentPage = (changed.Length == 1) ? changed[0] : selected;
                    _image.UpdatePreview();
                    SetFormProperties(Operations.Redo);
                }
            }
        }

        /// <summary>
        /// Обработчик события загрузки формы
        /// </summary>
        public void OnFormLoad()
        {
            // Reloads the saved settings and applies them to the form. The window handle is set
            // twice, and the IWin32Window handle assigned last is the one kept.
            log.Info("Метод OnFormLoad");
            IniParametrs.DeSerializ(ref _initParameters);
            _form.SetFormParameters(InitParameters);
            InitParameters.WindowHandle = _form.WindowHandle;
            SetFormProperties(Operations.None);
            _initParameters.WindowHandle = ((IWin32Window)_form).Handle;
        }

        /// <summary>
        /// Обработчик события закрытия формы
        /// </summary>
        public void OnFormClose()
        {
            // Takes the form's own settings first, then stores the viewer zoom as "0", "1", "2" or
            // a numeric percentage, which OpenImageFromFile reads back. The document is closed
            // without any save prompt here, and the settings are saved.
            log.Info("Метод OnFormClose");
            _form.GetFormParameters(InitParameters);
            if (HasImage)
            {
                switch (_image.Viewer.ZoomMode)
                {
                    case ZoomMode.All: InitParameters.UserScale = "0"; break;
                    case ZoomMode.Width: InitParameters.UserScale = "1"; break;
                    case ZoomMode.Height: InitParameters.UserScale = "2"; break;
                    default: InitParameters.UserScale = _image.Viewer.Zoom.ToString(); break;
                }
                CloseDocument();
            }
            IniParametrs.Serializ(InitParameters);
        }
        public void FormClosing()
        {
            // Disconnects through the transmitter and assigns back whatever state Done reports,
            // which also updates the form's user-name button.
            log.Info("Метод FormClosing");
            bool flag = ConnectFlag;
            ImageTransmiter.Done(ref flag);
            ConnectFlag = flag;
        }
        public void OnPrint()
        {
            // Prints through the viewer and refreshes toolbar state.
            _image.Viewer.Print("Печать документа");
            SetFormProperties(Operations.Print);
        }

        /// <summary>
        /// Обработчик клика на "Распознать"
        /// </summary>
        public void OnRecognizeButtonClick()
        {
            // Passes the path of the saved file to the recognition call.
            FineReader.Recognize(_fileName);
            SetFormProperties(Operations.Recognize);
        }

        #endregion

        #region Help menu

        /// <summary>
        /// Обработчик клика на "Помощь"
        /// </summary>
        public void OnHelpButtonClick()
        {
            // Batch modes open the extended help file and the rest open the standard one, both
            // looked up in the current directory; a missing file shows message 7.
            log.Info("Метод OnHelpButtonClick");
            var fileName = "";
            if (Mode == WorkModes.BatchImage || Mode == WorkModes.BatchPdf || Mode == WorkModes.BatchImageReadOnly)
                fileName = "FenreMexExt.chm";
            else
                fileName = "FenreMex.chm";

            if (File.Exists(Path.Combine(Environment.CurrentDirectory, fileName)))
                Process.Start(Path.Combine(Environment.CurrentDirectory, fileName));
            else
                _windowManager.GetDialogMessage(7, "", "");
        }

        /// <summary>
        /// Обработчик клика на "Отправить сообщение"
        /// </summary>
        public void OnMessageButtonClick()
        {
            // FileName may be a generated name for an unsaved document; if no such file exists,
            // message 31 is shown and nothing is sent.
            if (!File.Exists(FileName))
            {
                _windowManager.GetDialogMessage(31, "", "");
                return;
            }
            var mailtool = new OutlookMail();
            mailtool.addToOutBox("", "", "", FileName, this);
            SetFormProperties(Operations.SendMail);
        }

        #endregion

        /// <summary>
        /// Сканирование штрихкода из файла по заданным параметрам
        /// </summary>
        /// <param name="fileName">Путь к файлу</param>
        /// <returns>Штрихкод, null если штрихкод не найден</returns>
        public BarcodeInfo? ScanBarcode(string fileName)
        {
            // Uses a processor opened in Fastest mode together with the barcode page and area from
            // the settings. It returns null when the file is missing, cannot be loaded or contains
            // no barcode.
            if (File.Exists(fileName))
            {
                using (var processor = _library.GetProcessorByFileName(FileMode.Fastest, fileName))
                    if (processor != null && processor.LoadImageFromFile(fileName))
                        return ScanBarcode(processor, InitParameters.BarcodePageNum, GetInitParametersReactangle(processor.Size));
            }

            return null;
        }

        /// <summary>
        /// Сохранить в зависимости от выбранных параметров
        /// </summary>
        /// <param name="ShowWindow">Показать диалог выбора формата сохранения</param>
        /// <returns>Успешно ли выполнена операция</returns>
        private bool SaveOnFlags(bool ShowWindow)
        {
            // Non-OLE documents simply save to _fileName. OLE documents take the format and name
            // from the dialog when it is shown, otherwise the stored format and the current file
            // title, and are then written by SaveOle.
            log.Info("Метод SaveOnFlags");
            var notExist = @"\/:*?<>|""";
            var ressave = true;
            var res = string.Empty;
            // Computed before the IsOle check, from _fileName or, if that is null, OleFileName.
            String fileDir = Path.GetDirectoryName(_fileName ?? OleFileName);

            // Обычный документ
            if (!IsOle)
                return Save(_fileName);
            
            if (ShowWindow)
            {
                var data = new SavingParameters { TypeOfFile = (FileType)_initParameters.TypeOfFile, HideSaveDialog = _initParameters.HideSaveToTalbeViaDialog, FileName = OleFileName };
                using (var form = _windowManager.GetChooseFileFormatForm(data, PageCount))
                {
                    if (form.ShowDialog((IWin32Window)_form) != DialogResult.OK)
                        ressave = false;
                    else
                    {
                        res = data.FileName;

                        // Rejects names containing any of the characters \ / : * ? < > | ".
                        if (res.IndexOfAny(notExist.ToArray()) >= 0)
                        {
                            _windowManager.ShowError("Имя файла не должно содержать символов \\/:*?<>|\"");
                            ressave = false;
                        }
                        else
                        {
                            // The chosen format and hide-dialog option are kept in memory and in
                            // the saved settings.
                            TypeOfFile = data.TypeOfFile;
                            _initParameters.TypeOfFile = (int)data.TypeOfFile;
                            _initParameters.HideSaveToTalbeViaDialog = data.HideSaveDialog;

                            // Сохранение НЕ в профили 
                            IniParametrs.Serializ(_initParameters);

                            // Сохраняем параметры в профиль
                            if (!String.IsNullOrEmpty(lastUsedProfileName))
                            {
                                // When a profile was switched during scanning, only its
                                // hide-dialog option is rewritten in its XML file.
                                var file = new ProfileIniParametrs();
                                string filepath = FileManager.GetPath(FilePath.FenreMex);
                                filepath = Path.Combine(filepath, "Profiles");
                                String fileName = Path.Combine(filepath, lastUsedProfileName + ".xml");

                                IniParametrs.DeSerializ(ref file, fileName);
                                file.HideSaveToTalbeViaDialog = _initParameters.HideSaveToTalbeViaDialog;
                                IniParametrs.Serializ(file, fileName);
                            }
                        }
                    }
                }
            }
            else
                TypeOfFile = (FileType)_initParameters.TypeOfFile;


            if (ressave)
            {
                // With no name from the dialog, the title of the current file is used.
                if (String.IsNullOrEmpty(res))
                    res = Path.GetFileNameWithoutExtension(_fileName);

                ressave = SaveOle(TypeOfFile, res, fileDir);
            }

            return ressave;
        }

        #region Аналоги для плагина
        /// <summary>
        /// Удаление всех не нужных для флажка файлов
        /// </summary>
        /// <param name="DelTiff">TIFF</param>
        /// <param name="DelTif">TIF</param>
        /// <param name="DelPdf">PDF</param>
        /// <param name="DelJpeg">JPEG</param>
        /// <param name="DelGif">GIF</param>
        /// <param name="DelPng">PNG</param>
        /// <param name="DelBmp">BMP</param>
        /// <param name="DelFileName">имя файла</param>
        /// <param name="FilePath">путь</param>
        public void DeleteNotUseFiles(bool DelTiff, bool DelTif, bool DelPdf, bool DelJpeg, bool DelGif, bool DelPng, bool DelBmp, string DelFileName, string FilePath)
        {
            // Null path or name is logged and ignored. The processing object's TIFF file is closed
            // first, and then each flagged format's upper-case file variant of the name is
            // deleted; the image must be open because Image is dereferenced.
            log.InfoFormat("Метод DeleteNotUseFiles. path=[{0}], name=[{1}]", FilePath, DelFileName);
            if ((FilePath == null) || (DelFileName == null))
            {
                log.Warn("Метод DeleteNotUseFiles. path or name is null");
                return;
            }
            //закрыли файл если был открыт архивный сканер
            Image.Processing.CloseTiffFile();

            if (DelPdf)
            {
                DelFile(Path.Combine(FilePath, DelFileName + ".PDF"));
            }

            if (DelTiff)
            {
                DelFile(Path.Combine(FilePath, DelFileName + ".TIFF"));
            }

            if (DelTif)
            {
                DelFile(Path.Combine(FilePath, DelFileName + ".TIF"));
            }

            if (DelJpeg)
            {
                DelFile(Path.Combine(FilePath, DelFileName + ".JPG"));
            }

            if (DelGif)
            {
                DelFile(Path.Combine(FilePath, DelFileName + ".GIF"));
            }

            if (DelPng)
            {
                DelFile(Path.Combine(FilePath, DelFileName + ".PNG"));
            }

            if (DelBmp)
            {
                DelFile(Path.Combine(FilePath, DelFileName + ".BMP"));
            }
        }

        /// <summary>
        /// Удаление файла
        /// </summary>
        /// <param name="AFilePath">имя файла с путем</param>
        internal void DelFile(string AFilePath)
        {
            // Clears the read-only attribute before deleting. Errors are logged and swallowed, so
            // one failure does not stop the other deletions.
            try
            {
                log.Info("Метод DelFile");
                if (File.Exists(AFilePath))
                {
                    if ((File.GetAttributes(AFilePath) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    {
                        File.SetAttributes(AFilePath, FileAttributes.Normal);
                    }
                    File.Delete(AFilePath);
                }
            }
            catch (Exception ex)
            {
                log.Error("", ex);
            }
        }
        #endregion
        /// <summary>
        /// Функция записывает файл заданного типа и имени в виде OLE-объекта
        /// </summary>
        /// <param name="typeOfFile">тип файла</param>
        /// <param name="SaveFileName">имя файла</param>
        /// <param name="FilePath">путь к файлу</param>
        private bool SaveOle(FileType typeOfFile, String SaveFileName, String FilePath)
        {
            // AdjustFileName may change both the name and the folder through ref. The extension
            // comes from the file type, for example Tiff gives <name>.TIFF.
            bool result = true;

            log.InfoFormat("Метод SaveOle. path=[{0}], fileName=[{1}]", FilePath, SaveFileName);
            AssistTools.AdjustFileName(ref SaveFileName, ref FilePath);

            string filename = string.Empty;
            switch (typeOfFile)
            {
                case GarroTor.Logic.FileType.Tiff:
                    filename = Path.Combine(FilePath, SaveFileName + ".TIFF");
                    break;
                case GarroTor.Logic.FileType.Tif:
                    filename = Path.Combine(FilePath, SaveFileName + ".TIF");
                    break;
                case GarroTor.Logic.FileType.Pdf:
                    filename = Path.Combine(FilePath, SaveFileName + ".PDF");
                    break;
                case GarroTor.Logic.FileType.Jpg:
                    filename = Path.Combine(FilePath, SaveFileName + ".JPG");
                    break;
                case GarroTor.Logic.FileType.Gif:
                    filename = Path.Combine(FilePath, SaveFileName + ".GIF");
                    break;
                case GarroTor.Logic.FileType.Png:
                    filename = Path.Combine(FilePath, SaveFileName + ".PNG");
                    break;
                case GarroTor.Logic.FileType.Bmp:
                    filename = Path.Combine(FilePath, SaveFileName + ".BMP");
                    break;
            }

            // Every file named <name>.* in the folder is removed first, so after saving as TIFF an
            // older <name>.PDF is gone and only the new format remains.
            ClearDirectory(FilePath, SaveFileName);

            result = Save(filename);
            if (result)
                _fileName = filename;
            
            return result;
        }

        /// <summary>
        /// Очищение папки для сохранения файлов Ole
        /// </summary>
        /// <param name="directoryName"></param>
        /// <param name="fileName"></param>
        private void ClearDirectory(String directoryName, String fileName)
        {
            // Searches the top folder only; files that cannot be deleted are skipped silently.
            String[] filesToDelete = Directory.GetFiles(directoryName, fileName + ".*", SearchOption.TopDirectoryOnly);
            foreach (var file in filesToDelete)
            {
                try
                {
                    File.Delete(file);
                }
                catch(Exception ){ }
            }
        }

        #region Connect / Reconnect
        /// <summary>
        /// Обработчик кнопки подключения
        /// </summary>
        /// <param name="Reconect">Задает вопрос о переподключении</param>
        internal void OnConnection(bool Reconect, string propertiesFileName)
        {
            // Prepares the properties XML with login, password and reconnect flag, disconnects,
            // and reconnects through the transmitter. On success it takes the user name from the
            // connection info, stores the credentials from the XML again in protected form and, on
            // the first connection, adopts the server's default journal and size limit.
            log.Info("Метод OnConnection");
            try
            {
                int outres;
                object connInfo = null;
                string inEncryptData = "";
                string inEncryptLogin = "";
                string inEncryptPassword = "";
                string inStoreOleFile;
                string pathToLibFiles = FileManager.GetPath(FilePath.FenreMex);

                if (!Directory.Exists(pathToLibFiles))
                    Directory.CreateDirectory(pathToLibFiles);

                // The stored OLE file argument is "<properties>_EndOfFile" only when the
                // properties file already exists, and empty otherwise.
                if (File.Exists(Path.Combine(pathToLibFiles, propertiesFileName)))
                {
                    inStoreOleFile = Path.Combine(
                        pathToLibFiles, propertiesFileName + "_EndOfFile");
                }
                else
                {
                    inStoreOleFile = "";
                }

                // Stored credentials are unprotected before being written into the XML; a failure
                // is logged and leaves the value empty.
                if (_initParameters.Login != "")
                {
                    try
                    {
                        inEncryptLogin = ProtectClass.Unprotect(_initParameters.Login);
                    }
                    catch (Exception ex)
                    {
                        inEncryptLogin = "";
                        log.Error(string.Empty, ex);
                    }
                }
                else
                    inEncryptLogin = "";

                if (_initParameters.Password != "")
                {
                    try
                    {
                        inEncryptPassword = ProtectClass.Unprotect(_initParameters.Password);
                    }
                    catch (Exception ex)
                    {
                        inEncryptPassword = "";
                        log.Error(string.Empty, ex);
                    }
                }
                else
                    inEncryptPassword = "";

                #region *** Запись в XML пароля и логина
                try
                {
                    var xmlDoc = new XmlDocument();

                    //Проверка и чтение хмл-файла
                    xmlDoc.Load(Path.Combine(pathToLibFiles, propertiesFileName));

                    // Password, Login and ReconnectFlag are each created under the first
                    // IniParametrs element when missing, and overwritten otherwise.
                    if (xmlDoc.GetElementsByTagName("Password")[0] == null)
                    {
                        XmlNode tempNode = xmlDoc.GetElementsByTagName("IniParametrs").Item(0);
                        XmlElement tempItem = xmlDoc.CreateElement("Password");
                        tempItem.InnerText = inEncryptPassword;
                        tempNode.AppendChild(tempItem);
                    }
                    else
                    {
                        xmlDoc.GetElementsByTagName("Password")[0].InnerText = inEncryptPassword;
                    }

                    if (xmlDoc.GetElementsByTagName("Login")[0] == null)
                    {
                        XmlNode tempNode = xmlDoc.GetElementsByTagName("IniParametrs").Item(0);
                        XmlElement tempItem = xmlDoc.CreateElement("Login");
                        tempItem.InnerText = inEncryptLogin;
                        tempNode.AppendChild(tempItem);
                    }
                    else
                    {
                        xmlDoc.GetElementsByTagName("Login")[0].InnerText = inEncryptLogin;
                    }

                    if (xmlDoc.GetElementsByTagName("ReconnectFlag")[0] == null)
                    {
                        XmlNode tempNode = xmlDoc.GetElementsByTagName("IniParametrs").Item(0);
                        XmlElement tempItem = xmlDoc.CreateElement("ReconnectFlag");
                        tempItem.InnerText = "true";
                        tempNode.AppendChild(tempItem);
                    }
                    else
                    {
                        xmlDoc.GetElementsByTagName("ReconnectFlag")[0].InnerText = "true";
                    }

                    // The flag is "true" on an explicit reconnect or before the first connection,
                    // "false" when auto-connect is on, and "true" in all other cases.
                    if (Reconect || !_initParameters.WasFirstConnect)
                        xmlDoc.GetElementsByTagName("ReconnectFlag")[0].InnerText = "true";
                    else if (_initParameters.AutoConnectFlag)
                        xmlDoc.GetElementsByTagName("ReconnectFlag")[0].InnerText = "false";
                    else xmlDoc.GetElementsByTagName("ReconnectFlag")[0].InnerText = "true";

                    // Errors while editing the XML are logged, and the connection attempt still
                    // goes ahead.
                    xmlDoc.Save(Path.Combine(pathToLibFiles, propertiesFileName));
                }
                catch (Exception ex)
                {
                    log.Error(string.Empty, ex);
                }

                #endregion

                //Отключимся на всякий случай.
                bool flag = ConnectFlag;
                //Отключается от сервера перед повторным подключением.
                ImageTransmiter.Done(ref flag);

                connInfo = "" + new string((char)0, 1024);

                // A non-zero status means the connection failed: the transmitter is shut down
                // again, the state is cleared and the method returns.
                ImageTransmiter.InitLibrary(out outres, out connInfo, inStoreOleFile);
                if (outres != 0)
                {
                    ImageTransmiter.Done(ref flag);
                    ConnectFlag = false;
                    ConnectUserName = "";
                    return;
                }
                ConnectFlag = true;

                //Результирующая берется из connInfo
                {
                    // On success the connection info holds the name of the connected user.
                    String resultString = Convert.ToString(connInfo);
                    ConnectUserName = resultString;
                }

                // Получение паролей
                try
                {
                    // The credentials are read back from the XML after connecting; if reading
                    // fails both become empty.
                    var xmlDoc = new XmlDocument();
                    xmlDoc.Load(Path.Combine(pathToLibFiles, propertiesFileName));
                    inEncryptPassword = xmlDoc.GetElementsByTagName("Password")[0].InnerText;
                    inEncryptLogin = xmlDoc.GetElementsByTagName("Login")[0].InnerText;
                }
                catch (Exception ex)
                {
                    inEncryptPassword = "";
                    inEncryptLogin = "";
                    log.Error(string.Empty, ex);
                }

                //Результирующая берется из inEncryptLogin inEncryptPassword
                {
                    // переписываем инфу о пользователе из xml-файла
                    if (Convert.ToString(inEncryptPassword) != "")
                    {
                        // The values are stored protected in the settings, and empty strings stay
                        // empty.
                        _initParameters.Password = ProtectClass.Protect(Convert.ToString(inEncryptPassword));
                    }
                    else
                    {
                        _initParameters.Password = "";
                    }

                    if (Convert.ToString(inEncryptLogin) != "")
                    {
                        _initParameters.Login = ProtectClass.Protect(Convert.ToString(inEncryptLogin));
                    }
                    else
                    {
                        _initParameters.Login = "";
                    }

                    // On the first successful connection the server's default journal and maximum
                    // file size become the defaults, with dossier mode 3.
                    if (!this._initParameters.WasFirstConnect)
                    {
                        object defJournalName = "";
                        int defJournalId = 0, maxFileSize = 0;
                        ImageTransmiter.GetTalbeviaParametrs(ref defJournalId, ref maxFileSize, ref defJournalName);
                        string journalName = Convert.ToString(defJournalName);
                        this._initParameters.SelectDossierMode = 3;
                        this._initParameters.DefJournalId = defJournalId;
                        this._initParameters.ExportJournalID = defJournalId;
                        this._initParameters.Comments = journalName;
                        this._initParameters.ExportJournalName = journalName;
                        this._initParameters.MaxFileSize = maxFileSize;
                        // A non-zero server limit turns on hard size control (1), which
                        // CheckFileSize distinguishes from soft mode 2.
                        if (this._initParameters.MaxFileSize != 0) { this._initParameters.ControlMaxFileSize = 1; }
                        this._initParameters.WasFirstConnect = true;
                    }
                    // A changed dossier mode clears the previously chosen journal, record and
                    // parameters.
                    if (this._initParameters.LastSelectDossierMode != this._initParameters.SelectDossierMode)
                    {
                        this._initParameters.Comments = "";
                        this._initParameters.DefJournalId = 0;
                        this._initParameters.DefRid = 0;
                        this._initParameters.Parametrs = 0;
                        this._initParameters.LastSelectDossierMode = this._initParameters.SelectDossierMode;
                    }

                }
            }

            catch (Exception ex)
            {
                log.Error(string.Empty, ex);
            }
        }

        /// <summary>
        /// Проверяем данные дела перед отправкой
        /// </summary>
        /// <returns></returns>
        internal bool CheckDossierMode()
        {
            // Mode 3 needs an export journal, mode 2 needs both an export journal and parameters,
            // and mode 1 needs parameters; other modes pass. The mode is sent to the transmitter
            // whatever the result.
            log.Info("Метод CheckDossierMode");
            bool result = true;
            if (_initParameters.SelectDossierMode == 3)
            {
                if (_initParameters.ExportJournalID == 0)
                    result = false;
            }
            else
                if (_initParameters.SelectDossierMode == 2)
                {
                    if ((_initParameters.ExportJournalID == 0) |
                        (_initParameters.Parametrs == 0))
                        result = false;
                }
                else if (_initParameters.SelectDossierMode == 1)
                {
                    if (_initParameters.Parametrs == 0)
                        result = false;
                }
            ImageTransmiter.SetMode(_initParameters.SelectDossierMode);
            return result;
        }

        /// <summary>
        /// Set from the connection info on success and cleared when connecting fails.
        /// </summary>
        public string ConnectUserName { get; private set; }
        #endregion

#region Экспорт DocumentTreeList to Xls

        /// <summary>
        /// Writes the document list to a spreadsheet with a GUID-based name in a per-session
        /// temporary folder and opens it through the process service. Any failure is logged and
        /// reported as an error message.
        /// </summary>
        public void ExportDocumentTreeListToXls()
        {
            try
            {
                string tempDirectoryFull = FileManager.GetPath(FilePath.Temp);
                tempDirectoryFull = Path.Combine(tempDirectoryFull, InitParameters.SessionGuid);
                if (!Directory.Exists(tempDirectoryFull))
                    Directory.CreateDirectory(tempDirectoryFull);
                string fileNameFull = Path.Combine(tempDirectoryFull, Guid.NewGuid() + "Temp.XLS");
                if (File.Exists(fileNameFull))
                    File.Delete(fileNameFull);
                _form.ExportDocumentsToXls(fileNameFull);
                _startProcessService.StartProcess(fileNameFull);
            }
            catch (Exception ex)
            {
                log.Error(string.Empty, ex);
                _windowManager.ShowError("Ошибка при выполнении команды Печать в Excel");
            }
        }

#endregion

        #endregion

        /// <summary>
        /// Static log4net logger from the named repository, typed by the declaring class.
        /// </summary>
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger("FenreMexLogRepository", System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);


    }
}
