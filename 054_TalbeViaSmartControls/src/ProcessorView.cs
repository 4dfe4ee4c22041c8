using System;
using System.Windows.Forms;
using log4net;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Data;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.GuiBase;
using TalbeVia.Repository;
using TalbeVia.SmartControls.AsyncLoad;
using TalbeVia.VisualControls.Interfaces;
using DevExpress.XtraBars;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.BandedGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraLayout.Utils;
using DevExpress.Utils;
using TalbeVia.Client.Core;
using TalbeVia.CommonTypes.Utils;
using System.Drawing.Design;
using System.Drawing;
using System.Collections.Generic;
using System.Reflection;
using DevExpress.XtraSpellChecker;

namespace TalbeVia.SmartControls
{
    /// <summary>
    /// This is a base view that loads its displayed object, switches among the data control and the
    /// load, error and "no items" stubs, and reports results through ProcessingCompleted and
    /// ProcessingCanceled.
    /// </summary>
    public class ProcessorView : DragDropView, TalbeVia.SmartControls.Interfaces.IProgressController, TalbeVia.SmartControls.Interfaces.IProgressInformer
    {
        private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        #region загрузка БО

        // Поля 

        private const string NoElements = "lblNoElements";
        /// <summary>
        /// хэндл запроса на чтение, возвращённый EndLoad
        /// </summary>
        private TalbeVia.BusinessObjects.Interfaces.Data.IAsyncResultEx loadRequestHandle;

        /// <summary>
        /// Ссылки на заглушки подсистемы загрузки объекта: выполнения запроса и вывода ошибок
        /// </summary>
        private System.Windows.Forms.Control loadStubref, errorStubref;

        /// <summary>
        /// флаг, истина когда данные загружены и отдаются контролю (обновление кнопок зависит от этого) 
        /// (для устранения неопределённого состояния в подсистеме загрузки данных объекта: по булеву значению IsLoaded нельзя однозначно определить,
        /// загружены данные или это только начало загрузки; в некоторых контролах ((EdocumentControl)) данные ещё загружены,
        /// но функционируют как незагруженные)
        /// </summary>
        private bool isDisplaying;


        /// <summary>
        /// ссылка на контрол заменяемый заглушкой при загрузке данных
        /// </summary>
        protected System.Windows.Forms.Control lblNoElements = null;

        protected List<SpellChecker> spellCheckers;
        // Свойства

        /// <summary>
        /// хэндл текущего запроса с/на чтение, null после убийства запроса
        /// </summary>
        protected TalbeVia.BusinessObjects.Interfaces.Data.IAsyncResultEx LoadRequest
        {
            get
            {
                log.Debug("Свойство LoadRequest, get");
                return loadRequestHandle;
            }
        }

        /// <summary>
        /// истина когда данные загружены и отдаются контролю (обновление кнопок зависит от этого) 
        /// (для устранения неопределённого состояния в подсистеме загрузки данных объекта: по булеву значению IsLoaded нельзя однозначно определить,
        /// загружены данные или это только начало загрузки; в некоторых контролах ((EdocumentControl)) данные ещё загружены,
        /// но функционируют как незагруженные)
        /// </summary>
        protected bool IsDisplaying
        {
            get { return isDisplaying; }
            set { isDisplaying = value; }
        }


        /// <summary>
        /// Возвращает признак того, может ли использоваться выполнение отмены
        /// </summary>
        public virtual bool CanCancel
        {
            // The base view reports that it cannot cancel. Cancel still raises ProcessingCanceled
            // when it is called.
            get { log.Debug("Свойство CanCancel, get"); return false; }
        }

        /// <summary>
        /// подготовленное для передачи в CreateLoadRequest строка вида "SelectAll|WithName|ID"
        /// </summary>
        protected virtual string LoadMode
        {
            get { log.Debug("Свойство LoadMode, get"); return null; }
        }

        /// <summary>
        /// схема загрузки, метод заглушка
        /// </summary>
        protected virtual TalbeVia.BusinessObjects.Base.LoadSchema LoadSchema
        {
            get { return new TalbeVia.BusinessObjects.Base.LoadSchema(TalbeVia.CommonTypes.ServerTypes.GroupAttributes.NONE, null); }
        }

        /// <summary>
        /// Ссылка на заглушку подсистемы загрузки объекта: выполнение запроса
        /// </summary>
        /// <value>The load stub.</value>
        protected Control LoadStub
        {
            get 
            { 
                log.DebugFormat("Свойство LoadStub, get, control={0}", this.Name);
                return this.loadStubref; 
            }
        }


        protected Control ErrorStub
        {
            get 
            { 
                log.Debug("Свойство ErrorStub, get");
                return this.errorStubref; 
            }
        }

        /// <summary>
        /// ссылка на контрол данных объекта
        /// </summary>
        protected virtual Control DataControl
        {
            get 
            { 
                log.Debug("Свойство DataControl, get");
                return null; 
            }
        }

        public bool HasBlank
        {
            get { return hasBlank; }
            set { hasBlank = value; }
        }
        public virtual Control NoElementsStub
        {
            get
            {
                return lblNoElements;
            }
        }

        protected virtual string NoElementsText
        {
            get { return NoElements; }
            // The setter stores nothing. It only sets the label text from the resource found by
            // the given key, and the getter keeps returning the constant.
            set { if (NoElementsStub != null)NoElementsStub.Text = TalbeViaResourceManager.Instance.GetString("FormsGroup", value); }
        }

        /// <summary>
        /// набор данных для отображения не пуст / есть объект для отображения
        /// </summary>
        /// <value><c>true</c> if this instance has data; otherwise, <c>false</c>.</value>
        protected virtual bool HasData
        {
            get
            {
                // Having a displayed object counts as having data. Subclasses override this for
                // lists that can be empty.
                return DisplayedObject != null;
            }
        }
        private bool hasBlank;
        private ObjectListView view;

        /// <summary>
        /// представление для отображения бланков (при изменении отображаемого объекта должен сбрасываться)
        /// </summary>
        public ObjectListView BlankView
        {
            get { return view; }
            set { view = value; }
        }
        #endregion

        #region Удаление БО

        /// <summary>
        /// хэндл запроса на удаление, которое вернул EndDelete
        /// </summary>
        private TalbeVia.BusinessObjects.Interfaces.Data.IAsyncResultEx deleteRequestHandle;

        /// <summary>
        /// хэндл запроса на удаление, которое вернул EndDelete
        /// </summary>
        protected TalbeVia.BusinessObjects.Interfaces.Data.IAsyncResultEx DeleteRequest
        {
            get
            {
                log.Debug("Свойство LoadRequest, get");
                return loadRequestHandle;
            }
        }
        #endregion
        #region Реализация IProgressController

        /// <summary>
        /// Событие вызывается при отмене выполнения
        /// </summary>
        public event ProcessingEventHandler ProcessingCanceled;
        /// <summary>
        /// Событие вызывается при успешном завершении выполнения
        /// </summary>
        public event ProcessingEventHandler ProcessingCompleted;

        /// <summary>
        /// Событие вызывается при успешной загрузке данных объекта
        /// </summary>
        public event EventHandler LoadSucceedCompleted;
        
        private void FireProcessingCanceled(object sender, ProcessingEventArgs e)
        {
            log.Debug("Метод FireProcessingCanceled");
            if (ProcessingCanceled != null)
            {
                ProcessingCanceled(sender, e);
            }
        }

        private void FireProcessingCompleted(object sender, ProcessingEventArgs e)
        {
        	log.Debug("Метод FireProcessingCompleted");
            if( ProcessingCompleted != null )
            {
                ProcessingCompleted( sender, e );
            }
        }

        #endregion

        #region Реализация Control

        // Методы

        protected ProcessorView()
		{
			log.Debug("Конструктор");

            InitializeComponent();
            // The stubs are created after InitializeComponent, each added to Controls docked to
            // fill and hidden until needed.
            errorStubref = CreateStub("lblErrorStub");
            loadStubref = CreateStub("lblLoadingStub");
            lblNoElements = CreateNoElementsStub();
            this.Resize += ProcessorView_Resize;
		}

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Unsubscribing OnLoadFinished stops a request that finishes later from calling
                // into a disposed control.
                if (loadRequestHandle != null)
                {
                    ResetLoadRequestHandle();
                }
            }
            base.Dispose(disposing);
        } 
        
        private void InitializeComponent()
		{
			this.SuspendLayout();
			this.Name = "ProcessorView";
			this.ResumeLayout(false);
		}

		#endregion
		#region Служебка

		// Методы

		/// <summary>
		/// отменяет выполнение и вызывает событие ProcessingCanceled
		/// </summary>
		public virtual void Cancel()
		{
			log.DebugFormat("Метод Cancel"); 
            FireProcessingCanceled(this, new ProcessingEventArgs("Был вызван Cancel") );
		}

		/// <summary>
		/// загружает и отображает данные и обновляет подчинённые сущности в случае успеха
		/// </summary>
        internal virtual void LoadSucceed()
		{
			log.DebugFormat("Метод LoadSucceed");
            try
            {
                // LoadSucceedCompleted is raised before DisplayData, so its handlers run while the
                // load stub is still shown.
                if (LoadSucceedCompleted != null)
                    LoadSucceedCompleted(this, new EventArgs());
                DisplayData();
               

            }
            catch (System.Exception ex)
            {
                // The error is shown and then rethrown. ProcessingCompleted is not raised for a
                // load whose display failed.
                GuiBase.ResourceMessageBox.ShowError(this, ex.Message);
                throw;
            }
            FireProcessingCompleted(this, new ProcessingEventArgs("Был вызван LoadSucceed"));
		}

		/// <summary>
		/// обрабатывает неудачное закрытие запроса на чтение, может быть переопределён в подклассах для более гибкой обработки
		/// </summary>
        protected virtual void LoadFailed(TalbeVia.BusinessObjects.Interfaces.Data.ErrorInfo errors)
		{
			log.DebugFormat("Метод LoadFailed"); 

            // The error stub replaces both the load stub and the data control before listeners are
            // told of the failure.
            this.DisplayErrorStub();
            FireProcessingCanceled(this, new ProcessingEventArgs(errors.ErrorMessage));
		}

		/// <summary>
		/// в зависимости от результатов вызывает LoadSucceed или LoadFailed и обнуляет loadRequestHandle
		/// </summary>
		/// <param name="result">результат EndLoad</param>
		/// <param name="request">ссылка на хэндл от endLoad</param>
        protected virtual void ProcessLoadResults(TalbeVia.BusinessObjects.Interfaces.LoadResults result, TalbeVia.BusinessObjects.Interfaces.Data.IAsyncResultEx request)
		{
            if (request == null)
            {
				log.Debug("Метод ProcessLoadResults"); 
				// The handle is not reset on this path, because the throw happens before the try.
				throw new ArgumentNullException("Нулевая ссылка на интерфейс объекта с расширенной информацией о ходе обработки запроса");
            }
            log.DebugFormat("Метод ProcessLoadResults. Request.ID = {0}", request.UID);
            try
            {
                // Three outcomes are handled: succeeded, failed, and any other value. Any other
                // value throws after being logged.
                if (TalbeVia.BusinessObjects.Interfaces.LoadResultInterpreter.IsSucceed(result))
                {
					log.Debug("в ходе запроса не было ошибок");

                    this.LoadSucceed();
                }
                else if (TalbeVia.BusinessObjects.Interfaces.LoadResultInterpreter.IsFailed(result))
				{
                    log.ErrorFormat("в ходе запроса были ошибки" +
                        ", Request.ID={0}" +
                        ", DisplayedObject: {1}",
                        request.UID, DisplayedObject);
                    // LoadFailed runs once per ErrorInfo. Three errors show the error stub three
                    // times and raise ProcessingCanceled three times. With an empty Errors list,
                    // listeners get no event at all.
                    foreach (ErrorInfo info in request.Errors)
                    {
                        LoadFailed(info);
                    }
				}
                else
                {
                    throw new LoggedException(log, "Неизвестное состояние результата загрузки: {0}", new object[] { result });
                }
            }
            finally
            {
                // The handle is cleared in finally even when LoadSucceed rethrows or the state is
                // unknown. Otherwise the pending check in LoadObjectData would refuse every later
                // load.
                this.ResetLoadRequestHandle();
            }
		}

		/// <summary>
		/// очищает задачу на загрузку, хэндл которой хранится в loadRequestHandle и сбрасывает указатель на него
		/// </summary>
        protected void ResetLoadRequestHandle()
		{
			log.DebugFormat("Метод ResetLoadRequestHandle"); 


            if (loadRequestHandle != null)
            {
                log.DebugFormat("loadRequestHandle.ID = {0}", loadRequestHandle.UID);
                loadRequestHandle.Finished -= new TalbeVia.BusinessObjects.Interfaces.AsyncEventHandler(OnLoadFinished);
                loadRequestHandle = null;
        }
            else
            {
                log.WarnFormat("ResetLoadRequestHandle: loadRequestHandle == null, завершён синхронно(?), DisplayedObject: {0}, this: {1}", DisplayedObject, this);
            }
        }

        /// <summary>
        /// создаёт запрос на чтение, закрытие которого вызовет OnLoadFinished
        /// </summary>
        protected virtual TalbeVia.BusinessObjects.Interfaces.Data.IAsyncResultEx CreateLoadRequest()
		{
			log.Debug("Метод CreateLoadRequest");


            TalbeVia.BusinessObjects.Interfaces.Data.IAsyncResultEx result;
            if (DisplayedObject != null)
            {
                try
                {
                    result = DisplayedObject.BeginLoad(LoadMode);
                }
                catch (Exception ex)
                {
                    // An exception from BeginLoad becomes null, which LoadObjectData reports
                    // through LoadFailed like any other failed request.
                    log.Error("CreateLoadRequest: из DisplayedObject.BeginLoad: ", ex);
                    result = null;
                }
            }
            else
            {
                log.ErrorFormat("CreateLoadRequest: DisplayedObject == null, this: {0}", this);
                return null;
            }
            return result;
		}
        /// <summary>
        /// для асинхронной архитектуры
        /// </summary>
        /// <param name="constraint">The constraint.</param>
        /// <returns></returns>
        protected virtual IAsyncLoadRequest CreateLoadObjectAsyncRequest(IConstraint constraint)
        {
            return new TalbeVia.SmartControls.AsyncLoad.LoadObjectAsync(this.DisplayedObject, this.LoadSchema, constraint);
        }

	    /// <summary>
	    /// Экспериментальный метод. Загружает данные объекта синхронно
	    /// </summary>
	    /// <param name="constraint">The constraint.</param>
	    public override void LoadObjectDataSync(IConstraint constraint)
        {
            // The load stub is shown and painted before the synchronous Load, which blocks until
            // the data is in.
            this.DisplayLoadStub();
            Refresh();
            DisplayedObject.Load(LoadSchema,constraint , true);
            this.HideLoadStub();
        }
        /// <summary>
        /// загружает данные объекта, реагирует на различное состояние запросов
        /// </summary>
        protected virtual void LoadObjectData()
		{
			log.Debug("Метод LoadObjectData");
            DisplayLoadStub();
            // Refresh paints the load stub before the request work starts, so it is visible even
            // if loading blocks this thread.
            this.Refresh();
			IAsyncResultEx loadRequest = LoadRequest;
            // A pending request makes this call return with the load stub already shown. The stub
            // is hidden only when the earlier request completes.
            if( loadRequest != null )
            {
				log.DebugFormat("LoadObjectData pending Request.ID = {0}", loadRequest.UID);
                log.Warn("Невозможно создать запрос, пока не окончен предыдущий");
				return;
            }
            IAsyncResultEx newLoadRequest = CreateLoadRequest();
            if (newLoadRequest == null)
            {
				log.ErrorFormat("LoadObjectData: CreateLoadRequest вернул null, DisplayedObject: {0}", DisplayedObject);
                // A request that could not be created goes through the same failure path as server
                // errors, so the error stub is shown and ProcessingCanceled is raised.
                LoadFailed(new ErrorInfo("Не удалось создать запрос на чтение!"));
                return;
            }
			log.DebugFormat("LoadObjectData created Request.ID = {0}", newLoadRequest.UID);
            // The handle is stored before Execute so that a Finished event raised during or right
            // after Execute finds LoadRequest set with a matching UID. A true result means the
            // handler is subscribed and completion will arrive through OnLoadFinished.
            if ( newLoadRequest.SubscribeIfNotCompleted( new AsyncEventHandler( this.OnLoadFinished ) ) )
            {
                loadRequestHandle = newLoadRequest;
                if ( !newLoadRequest.Executed )
                {
                    newLoadRequest.Execute();
                }
            }
            else
            {
				log.DebugFormat("LoadObjectData: SubscribeIfNotCompleted:false, завершён синхронно(?), Request.ID = {0}, DisplayedObject: {1}", newLoadRequest.UID, DisplayedObject);
                // A false result from SubscribeIfNotCompleted means the request has already
                // finished and no Finished event will follow, so the results are processed here.
                // loadRequestHandle is still null on this path, so the reset in ProcessLoadResults
                // only logs a warning.
                ProcessLoadResults(DisplayedObject.EndLoad(newLoadRequest), newLoadRequest);
            }
		}

		/// <summary>
		/// загружает отображение данных: отображает и настраивает данные, производит обновление интерфейса, 
        /// вызывается в ответ на закрытие запроса на чтение и когда объект не надо загружать
		/// </summary>
        protected virtual void DisplayData()
		{
            System.Boolean hasData = HasData;
            
			log.DebugFormat("DisplayData. hasData={0}", hasData); 
			if( hasData )
			{
				ShowData();
            }
			else
			{
				HideData();
            }
                // The bar buttons are updated after the data or placeholder is in place, since
                // they depend on what is shown. The load stub is hidden last.
                UpdateBarItemsStatus();

                HideLoadStub();
            }

		/// <summary>
		/// обновляет вид для случая при наличии объекта (может переопределяться в зависимости от объекта)
		/// </summary>
		protected virtual void ShowData()
		{
            if (NoElementsStub == null)
            {
                return;
            }
                this.AutoScroll = true;
            NoElementsStub.SendToBack();
            NoElementsStub.Visible = false;
        }

        /// <summary>
		/// обновляет вид для случая при отсутствии объекта (может переопределяться в зависимости от объекта)
		/// </summary>
		public virtual void HideData()
		{
            // With a blank view the data view is kept and the no-elements label is taken out of
            // Controls. The label object stays referenced by lblNoElements, so a later HideData
            // with HasBlank false sets its text and visibility while it is no longer among the
            // Controls.
            if (HasBlank)
            {
                ShowData();
                Controls.Remove(lblNoElements);
                return;
            }
            if (NoElementsStub != null)
            {
                this.AutoScroll = false;
                // Undocked stubs are sized to the whole control here and on every Resize, so they
                // still cover it.
                if (StubsNoDocking)
                {
                    NoElementsStub.Dock = DockStyle.None;
                    ErrorStub.Dock = DockStyle.None;
                    LoadStub.Dock = DockStyle.None;
                    ResizeStubs();
                }
                // NoElementsText is a resource key in the "FormsGroup" group. The base getter
                // always returns "lblNoElements".
                NoElementsStub.Text = TalbeViaResourceManager.Instance.GetString("FormsGroup", NoElementsText);
                NoElementsStub.Visible = true;
                NoElementsStub.BringToFront();
            }


        }


        protected bool StubsNoDocking;
        private void ResizeStubs()
        {
            NoElementsStub.Bounds = new Rectangle(new Point(0, 0), Size);
            ErrorStub.Bounds = new Rectangle(new Point(0, 0), Size);
            LoadStub.Bounds = new Rectangle(new Point(0, 0), Size);
        } 

		/// <summary>
		/// запускает метод LoadObjectData
		/// </summary>
		/// <param name="displayedObject">ссылка на отображаемый объект</param>
		protected override void Connect(IDocumentViewDocument displayedObject)
		{
			base.Connect(displayedObject);

            //если объект загружен вывод, если нет, то загрузка объекта
            if (IsLoaded || DisplayedObject.State == ObjectState.NotExist)
            {
                // Objects already in the requested mode, or NotExist objects, are shown at once.
                // HasData then decides between the data and the "no items" placeholder.
                DisplayData();
            }
            else
            {
                LoadObjectData();
            }
		}
		/// <summary>
		/// coздает для отображения в зависимости от отображаемого объекта новые контролы или меняет в них данные
		/// </summary>
        protected override void ConnectObject(TalbeVia.BusinessObjects.Interfaces.IDocumentViewDocument displayedObject)
        {
            // A disposed control is left untouched, since loads can complete after disposal.
            if ( this.IsDisposed )
            {
                return ;
            }
            base.ConnectObject(displayedObject);
            // base.ConnectObject can replace the displayed object. Continuing would reload and
            // display the new object with the old object's decisions.
            if (displayedObject != DisplayedObject)
            {
                log.Warn("ConnectObject. DisplayedObject изменился в процессе выполнения ConnectObject");
                return;
            }
			bool result = true;
            // An object in the Creating state is always reloaded, whatever IsLoaded reports.
            if (DisplayedObject.State == ObjectState.Creating)
            {
				result = Reload();
            }
			else
			{
				// A NotExist object has nothing to load and is displayed as it is.
				if( ! IsLoaded && DisplayedObject.State != BusinessObjects.Interfaces.ObjectState.NotExist)
                {
					result = Reload();
				}
			}
            // When Reload returned false, DisplayData is left to the load completion. Calling it
            // here would show the placeholder for data that has not arrived yet.
            if (result)
            {
				DisplayData();
            }
		}

		/// <summary>
		/// сбрасывает все связи с объектом или объектами при отсоединении, то есть сбрасывает запрос на чтение
		/// </summary>
		/// <param name="displayedObject">ссылка на отображаемый объект</param>
		protected override void Disconnect(TalbeVia.BusinessObjects.Interfaces.IDocumentViewDocument displayedObject)
		{
			base.Disconnect(displayedObject);
            if (LoadRequest != null)
            {
                ResetLoadRequestHandle();
			}
		}

		/// <summary>
		/// при наличии объекта проверяет его на загрузку
		/// </summary>
        protected virtual bool IsLoaded
		{
            // DisplayedObject must not be null here. With the base LoadMode of null, this asks
            // IsInMode about a null mode.
            get { return DisplayedObject.IsInMode(this.LoadMode); }
		}

        /// <summary>
        /// при создании объекта стабов сам размещает их (руководствуется размерами контрола и организацией отображения контрола)
        /// </summary>
        protected virtual System.Windows.Forms.Control CreateStub(string name)
        {
			log.DebugFormat("Метод CreateLoadStub, name={0}, control={1}", name, this.Name); 
            System.Windows.Forms.Label stub = new System.Windows.Forms.Label( ); 
            stub.Name = name;
            stub.Text = name;
            stub.Dock = DockStyle.Fill;
            stub.TextAlign = ContentAlignment.MiddleCenter;
            stub.TabIndex = 0;

            stub.Visible = false;

			this.Controls.Add( stub );
            return stub;
        }

        protected virtual System.Windows.Forms.Control CreateNoElementsStub()
        {
            log.DebugFormat("Метод CreateNoElementsStub, вход");
            System.Windows.Forms.Label stub = new System.Windows.Forms.Label();
            stub.Name = NoElements;
            stub.Text = NoElements;
            stub.Dock = DockStyle.Fill;
            stub.TextAlign = ContentAlignment.MiddleCenter;
            stub.TabIndex = 0;

            stub.Visible = false;

            this.Controls.Add(stub);
            log.Debug("Метод CreateNoElementsStub, выход");
            return stub;
        }

        /// <summary>
        /// отображение стаба загрузки, может переопределяться для своей логики заглушек
        /// </summary>
        protected virtual void DisplayLoadStub()
        {
            log.DebugFormat("Метод DisplayLoadStub, вход, control={0}, HasBlank={1}", this.Name, HasBlank);
            // A disposed control is left untouched, since loads can complete after disposal.
            if (this.IsDisposed)
            {
                return;
            }
            if (HasBlank)
            {
                if (LoadStub != null)
                {
                    LoadStub.Visible = true;
                    LoadStub.BringToFront();
                }
                Controls.Remove(loadStubref);
                if (BlankView != null)
                {
                    // With a blank view, showing the loading state is handed on to BlankView.
                    BlankView.DisplayLoadStub();
                }

            }
            else
            {
                if (LoadStub != null)
                {
                    LoadStub.Visible = true;
                    LoadStub.BringToFront();
                }

                if (DataControl != null)
                {
                    DataControl.SendToBack();
                    DataControl.Visible = false;
                }
                if (ErrorStub != null)
                {
                    ErrorStub.SendToBack();
                    ErrorStub.Visible = false;
                }
                if (NoElementsStub != null)
                {
                    // During loading the no-elements label shows the loading text. HideData puts
                    // the no-elements text back.
                    NoElementsStub.Text = TalbeViaResourceManager.Instance.GetString("FormsGroup", "lblLoadingStub");
                }


            }
            log.Debug("Метод DisplayLoadStub, выход");
        }

		/// <summary>
        /// убирает стаб загрузки, может переопределяться для своей логики заглушек
		/// </summary>
		protected virtual void HideLoadStub()
		{
            log.DebugFormat("Метод HideLoadStub, вход control={0}", this.Name);

            // A disposed control is left untouched, since loads can complete after disposal.
            if ( this.IsDisposed )
            {
                return;
            }
            if ( DataControl != null )
            {

                DataControl.Visible = true;
                DataControl.BringToFront();
            }
            if  ( LoadStub != null )
            {
                LoadStub.SendToBack();
                LoadStub.Visible = false;
            }
            if (ErrorStub != null)
            {
                ErrorStub.SendToBack();
                ErrorStub.Visible = false;
            }
            log.Debug("Метод HideLoadStub, выход");
		}


        protected virtual void DisplayErrorStub()
        {
            log.Debug("Метод DisplayErrorStub, вход");
            if (ErrorStub != null)
            {
                ErrorStub.BringToFront();
                ErrorStub.Visible = true;
            }
        

            if (LoadStub != null)
            {
                LoadStub.SendToBack();
                LoadStub.Visible = false;
            }

            if (DataControl != null)
            {
                DataControl.SendToBack();
                DataControl.Visible = false;
            }
            

            log.Debug("Метод DisplayErrorStub, выход");
        }
        /// <summary>
        /// принудительно перезагружает все подчинённые объекты и обновляет их в случае успеха
        /// </summary>
		/// <returns>true если данные проинициализированы, false если загрузка данных начата</returns>
		public virtual bool Reload()
		{
            // This returns true only when the data is already loaded and displayed, which is the
            // synchronous new-architecture path. false means display will happen later through
            // ProcessLoadResults. It never returns false for a finished load.
            if (IsNewArchitecture(DisplayedObject))
            {
                // архитектура на элементах
                if (IsAsyncLoadEnabled(DisplayedObject))
                {
					// загрузка на основе фоновых потоков
                    LoadObjectDataAsync(null);
                    return false;
                }
                else
                {
					LoadObjectDataSync(null);
                    // LoadObjectDataSync returns only after Load has finished, so the data can be
                    // displayed directly.
                    DisplayData();
                    return true;
                }
            }
            else
            {
                LoadObjectData();
                return false;
            }
		}
        public override void LoadObjectDataAsync(IConstraint constraint)
        {
            log.Debug("Метод LoadObjectDataAsync");
            DisplayLoadStub();
            Refresh();
            IAsyncResultEx loadRequest = LoadRequest;
            if (loadRequest != null)
            {
                log.DebugFormat("LoadObjectDataAsync pending Request.ID = {0}", loadRequest.UID);
                log.Warn("Невозможно создать запрос, пока не окончен предыдущий");
                return;
            }

            IAsyncLoadRequest newRequest = null;
            if (DisplayedObject != null)
            {
                try
                {
                    newRequest = this.CreateLoadObjectAsyncRequest(constraint);
                }
                catch (System.Exception ex)
                {
                    log.Warn("Не удалось создать запрос на чтение данных. исключение: ", ex);
                    newRequest = null;
                }
            }
            else
            {
                log.Warn("ссылка на отображаемый бизнес объект пуста");
            }
            if (newRequest == null)
            {
                LoadFailed(new ErrorInfo("Не удалось создать запрос на чтение!"));
                return;
            }

            log.DebugFormat("LoadObjectDataAsync created Request.ID = {0}", newRequest.UID);
            // The request object is passed as state and cast back in the callback. This path never
            // sets loadRequestHandle, so the pending check above does not see requests started
            // here, and ProcessLoadResults ends with the null-handle warning.
            newRequest.StartLoad(delegate(object sender, AsyncLoadEventArgs args)
                 {
                     this.ProcessLoadResults(
                         TalbeVia.SmartControls.AsyncLoad.AsyncLoadWrapper.GetLoadResult(args),
                         TalbeVia.CommonTypes.Utils.CommonUtils.Cast<TalbeVia.SmartControls.AsyncLoad.IAsyncLoadRequest>(args.State));
        },
        newRequest);
        }
        /// <summary>
        /// обрабатывает закрытие малого запроса на чтение: вычисляет и сохраняет результат операции, сбрасывает loadRequestHandle, активирует ожидающие вызовы
        /// </summary>
        /// <param name="sender">ссылка на отображаемый бизнес объект</param>
        /// <param name="e">таск данного запроса на чтение</param>
		private void OnLoadFinished( object sender, AsyncEventArgs e )
        {
			log.Debug("Метод OnLoadFinished");
            // After Disconnect or Dispose has reset the handle, a late Finished event ends here
            // without touching the view.
            if (DisplayedObject == null || LoadRequest == null)
            {
                log.Warn("Ссылка на отображаемый бизнес объект пуста или событие вызвал не текущий объект");
				return;
            }
            // Only the request currently stored is processed. A Finished event from an older
            // request is logged and ignored.
            if (e.AsyncResult.UID == LoadRequest.UID)
            {
                ProcessLoadResults(DisplayedObject.EndLoad(LoadRequest), LoadRequest);
            }
            else
            {
                log.Debug("Событие вызвал не текущий объект");
            }
		}

		/// <summary>
		/// обновляет представление набора данных при загрузке или удалении объекта
		/// </summary>
		/// <param name="e">информация о событии</param>
		protected override void StateChanged(StateChangedEventArgs e)
		{
			base.StateChanged(e);
            // A return to the Creating state forces a reload of the data.
            if (DisplayedObject.State == TalbeVia.BusinessObjects.Interfaces.ObjectState.Creating)
            {
                Reload();
            }
		}
        #endregion
        private void ProcessorView_Resize(object sender, EventArgs e)
        {
            // The stubs are resized only when they are not docked. Docked stubs follow the control
            // by themselves.
            if (StubsNoDocking)
            {
                ResizeStubs();

            }    
        }
        #region Удаление БО
        /// <summary>
        /// обрабатывает неудачное закрытие запроса на удаление, может быть переопределён в подклассах для более гибкой обработки
        /// </summary>
        protected virtual void DeleteFailed(TalbeVia.BusinessObjects.Interfaces.Data.ErrorInfo errors)
        {
            log.Debug("Метод LoadFailed");

            // Listeners are notified before the message is shown. DisplayData then hides the load
            // stub left by DeleteObject.
            FireProcessingCanceled(this, new ProcessingEventArgs(errors.ErrorMessage));
            ResourceMessageBox.ShowError(this, "errDelete");
            DisplayData();
        }


        /// <summary>
        /// Обрабатывает удачное закрытие запроса на удаление, может быть переопределён в подклассах для более гибкой обработки
        /// </summary>
        protected virtual void DeleteSucceed()
        {
            // DisplayData comes first so the view is updated before ProcessingCompleted handlers
            // run.
            DisplayData();
            FireProcessingCompleted(this, new ProcessingEventArgs("Был вызван DeleteSucceed"));
        }
        /// <summary>
        /// можно переопределять для различных вариантов удаления
        /// </summary>
        /// <param name="obj">Бизнес-объект, который нужно удалить.</param>
        public virtual void DeleteObject(StorableObject obj)
        {
            log.Debug("Метод DeleteObject");
            DisplayLoadStub();
            Refresh();
            // DeleteRequest returns loadRequestHandle, so a delete is refused while a load request
            // is pending.
            if (DeleteRequest == null)
            {
                TalbeVia.BusinessObjects.Interfaces.Data.IAsyncResultEx newDeleteRequest = CreateDeleteRequest(obj);
                if (newDeleteRequest == null)
                {
                    DeleteFailed(new ErrorInfo("Не удалось создать запрос на удаление!"));
                    return;
                }
                newDeleteRequest.Execute();
                // EndDelete waits for the request to complete. The whole delete therefore runs
                // synchronously on the calling thread, with the load stub shown.
                TalbeVia.BusinessObjects.Interfaces.StoreResult result = this.EndDelete(newDeleteRequest);
                if (result == TalbeVia.BusinessObjects.Interfaces.StoreResult.Succeed)
                {
                    DeleteSucceed();
                    // DeleteSucceed runs before the object is removed from its ContainerList.
                    // DisplayData and ProcessingCompleted handlers therefore still see the object
                    // in the list.
                    obj.ContainerList.RemoveObject(obj);
                }
                else
                {
                    DeleteFailed(new ErrorInfo("Не удалось Удалить данные!"));
                }
                deleteRequestHandle = null;

            }
            else
            {
                log.Warn("Невозможно создать запрос, пока не окончен предыдущий");
            }
            return;
        }


        protected virtual TalbeVia.BusinessObjects.Interfaces.Data.IAsyncResultEx CreateDeleteRequest(StorableObject obj)
        {
            log.Debug("Метод CreateDeleteRequest");
            TalbeVia.BusinessObjects.Interfaces.Data.IAsyncResultEx result;
            if (obj != null)
            {
                try
                {
                    result = obj.BeginDelete();
                }
                catch (Exception ex)
                {
                    log.Warn("Не удалось создать запрос на удаление данных. исключение: ", ex);
                    result = null;
                }
            }
            else
            {
                log.Warn("ссылка на отображаемый бизнес объект пуста");
                return null;
            }
            return result;
        }

        /// <summary>
        /// This waits for the request to complete and maps it to Succeed or Failed by its errors.
        /// </summary>
        public virtual StoreResult EndDelete(TalbeVia.BusinessObjects.Interfaces.Data.IAsyncResultEx request)
        {
            log.Debug("Метод EndDelete, вход");

            AsyncResultExtender.WaitForComplete(request);

            log.Debug("Метод EndDelete, выход");
            // Any error on the request counts as a failed delete. No partial result is reported.
            if (!request.HasErrors)
            {
                return StoreResult.Succeed;
            }
            else
            {
                return StoreResult.Failed;
            }

        }
        #endregion
    }
}
