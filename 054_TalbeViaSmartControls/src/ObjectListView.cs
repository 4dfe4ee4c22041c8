using System;
using System.Windows.Forms;
using log4net;
using System.Reflection;
using TalbeVia.SmartControls.Interfaces;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Repository;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.GuiBase;
using System.Collections.Generic;

namespace TalbeVia.SmartControls
{

    /// <summary>
    /// Представление, работающее с карточкой-списком
    /// </summary>
	public class ObjectListView : ProcessorView, ISelectionSource, IView
	{
		private static readonly ILog log=LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Возвращает строковое значение ключа сброса таймера обновления
		/// </summary>
		protected virtual string ListSelectionChangedKey { get { return "ListSelectionChanged"; } }
		
		/// <summary>
		/// Событие, возникающее при изменении выбранного объекта
		/// </summary>
		public virtual event EventHandler SelectedObjectChanged;

		/// <summary>
		/// Событие, возникающее при активации элемента в отображаемом списке
		/// </summary>
		public event EventHandler ItemActivate;

		private TimeSpan delayTimeout;

		/// <summary>
		/// Конструктор
		/// </summary>
        public ObjectListView()
        {
            log.Debug("Конструктор");
            // The "DelayedLoad" app setting is in milliseconds. With the default of 500 the delay
            // is 0.5 seconds.
            delayTimeout = TimeSpan.FromMilliseconds(ConfigurationHelper.GetAppSettingsInt("DelayedLoad", 500));
        }

		/// <summary>
		/// Генерирует событие SelectedObjectChanged
		/// </summary>
		public virtual void FireSelectedObjectChanged()
		{
			log.Debug("Метод FireSelectedObjectChanged, вход");
			if (IsDisposed)
				return;

			// Both branches use the same key, so immediate and delayed notifications go through
			// one path. Only the timeout differs: the configured delay or zero.
			if (DelaySelection)
				Blocker.KeyedAction(ListSelectionChangedKey, delayTimeout, OnDelayedSelection);
			else
				Blocker.KeyedAction(ListSelectionChangedKey, TimeSpan.Zero, OnDelayedSelection);
			log.Debug("Метод FireSelectedObjectChanged, выход");
		}
		/// <summary>
		/// Генерирует событие ItemActivate
		/// </summary>
		public virtual void FireItemActivate()
		{
			try
			{
				// Activation with nothing selected is ignored, even when handlers are attached.
				if (ItemActivate != null && SelectedObject != null)
					ItemActivate(this, EventArgs.Empty);
			}
			catch (Exception ex)
			{
				// Handler exceptions are logged and shown to the user; they are not passed on to
				// the caller.
				log.Error("FireItemActivate", ex);
				ResourceMessageBox.ShowError(this,ex.Message);
			}
		}

        /// <summary>
        /// Возвращает элемент управления, представляющий данные
        /// </summary>
        protected sealed override Control DataControl
        {
            get
            {
                // When Count is 0 or -1, the placeholder is returned instead of the list control.
                if (!HasData) return NoElementsStub;
                return ListDataControl;
            }
        }

        /// <summary>
        /// Возвращает список-элемент управления, отображающий список объектов
        /// </summary>
        protected virtual Control ListDataControl { get { return null; } }

        /// <summary>
        /// Возвращает выбранный объект
        /// </summary>
        public virtual IDocumentViewDocument SelectedObject 
		{
			get { return null; }
		}

		/// <summary>
		/// Возвращает список, отображающий список объектов
		/// </summary>
		public virtual IRuntimeObjectList DisplayedList
		{
			get 
			{
				return CanDisplayObject(DisplayedObject) ? DisplayedObject as IRuntimeObjectList : null;
			}
		}

        /// <summary>
        /// Проверяет, возможно ли отобразить объект
        /// </summary>
        /// <param name="objectToDisplay">отображаемый объект</param>
        /// <returns>объект является списком</returns>
        public override bool CanDisplayObject(IDocumentViewDocument objectToDisplay)
        {
            log.Debug("Метод CanDisplayObject");
            // Null is accepted so that the view can be cleared without showing another object.
            if (objectToDisplay == null) return true;
            if (objectToDisplay is IObjectList) return true;
            return false;
        }

		/// <summary>
		/// Возвращает количество записей в коллекции отображаемого объекта
		/// </summary>
		public virtual int Count
		{
			get 
			{
				IRuntimeObjectList list=DisplayedList;
				// -1 means no list is displayed, which is kept apart from 0 for an empty list.
				// HasData is false in both cases.
				return list == null ? -1 : list.Count;
			}
		}

		/// <summary>
		/// Возвращает количество выбранных записей в коллекции отображаемого объекта
		/// </summary>
        public virtual int SelectedCount
        {
            get
            {
                IViewableObject[] fullSelection = FullSelection;
                if (fullSelection != null)
                    return fullSelection.Length;
                return 0;
            }
        }

        /// <summary>
        /// Возвращает признак наличия данных в коллекции отображаемого объекта
        /// </summary>
        protected override bool HasData
        {
            get { return Count > 0; }
        }

        /// <summary>
        /// Возвращает признак того, что редактор информации об объекте загружен
        /// </summary>
        protected override bool IsLoaded
        {
            get
            {
                IRuntimeObjectList list = DisplayedList;
                return base.IsLoaded && list != null && !(list.Count < 0);
            }
        }

        /// <summary>
        /// Возвращает признак того, что данные отображаются
        /// </summary>
        protected virtual bool DataDisplayed
        {
            get
            {
                if (!HasData || !Visible) return false;
                if (NoElementsStub != null && NoElementsStub.Visible) return false;
                if (LoadStub != null && LoadStub.Visible) return false;
                if (DataControl != null && !DataControl.Visible) return false;
                return true;
            }
        }

        /// <summary>
        /// Включает или выключает задержку обновления выбранного объекта
        /// </summary>
        public bool DelaySelection 
        { 
            get { return delaySelection; } 
            set { delaySelection=value; }
        }

		private bool delaySelection=true;

		/// <summary>
		/// Возвращает массив всех выбранных записей
		/// </summary>
		public virtual IViewableObject[] FullSelection 
		{
			// The array always holds one element, even when SelectedObject is null. So
			// SelectedCount returns 1 here unless this property is overridden.
			get { return new IViewableObject[] { SelectedObject as IViewableObject }; }
		}

		#region ProcessorView Members

        /// <summary>
        /// Возвращает имя режима загрузки представления
        /// </summary>
        protected override string LoadMode
        {
            get { return "List"; }
        }

		#endregion

		#region Dispaly

		/// <summary>
		/// Отображает данные
		/// </summary>
		protected override void ShowData()
		{
			log.Debug("Метод ShowData, вход");
			base.ShowData();
			if (ListDataControl != null) {
				ListDataControl.Visible=true;
				// BringToFront puts the list above the stubs that share its parent.
				ListDataControl.BringToFront();
			}
			log.Debug("Метод ShowData, выход");
		}

		/// <summary>
		/// Закрывает данные
		/// </summary>
		public override void HideData()
		{
			log.Debug("Метод HideData, вход");
			base.HideData();
			// When a blank view is present, hiding redisplays the list so that the list control
			// stays visible.
			if (HasBlank) ShowData(); 
			else if (ListDataControl != null) {
				ListDataControl.SendToBack();
				ListDataControl.Visible=false;
			}
			log.Debug("Метод HideData, выход");
		}
		#endregion

        /// <summary>
        /// Отображает надпись о загрузке
        /// </summary>
        protected override void DisplayLoadStub()
        {
            if (HasBlank)
            {
                log.DebugFormat("Метод ObjectListView.DisplayLoadStub, вход, control={0}", Name);
                ShowData();
                if (BlankView != null)
                {
                    if (BlankView is ObjectListGridView) (BlankView as ObjectListGridView).DisplayLoadStub();
                    else
                    {
                        // The placeholder is sized to the blank view's client area so that it
                        // covers it.
                        NoElementsStub.Width = BlankView.ClientRectangle.Width;
                        NoElementsStub.Height = BlankView.ClientRectangle.Height;
                        NoElementsStub.BackColor = System.Drawing.Color.Transparent;
                        NoElementsStub.Visible = true;
                        BlankView.Controls.Add(NoElementsStub);
                        BlankView.Text = "TEXT";
                    }
                }
            }
            else
            {
                base.DisplayLoadStub();
                // The stub and the list are hidden so that the load stub from the base class is
                // the only one shown.
                if (NoElementsStub != null)
                {
                    NoElementsStub.SendToBack();
                    NoElementsStub.Visible = false;
                }
                if (ListDataControl != null)
                {
                    ListDataControl.SendToBack();
                    ListDataControl.Visible = false;
                }
            }
        }

        #region Delayed Selection Events

		/// <summary>
		/// Вызывает событие OnSelectedObjectChanged
		/// </summary>
		private void OnDelayedSelection()
		{
            // With a delay, the control can be disposed between scheduling and this callback, so
            // the check is repeated here.
            if (IsDisposed)
				return;
            
            // Bar items are refreshed before subscribers are notified.
            UpdateBarItemsStatus();
			OnSelectedObjectChanged();
		}

		/// <summary>
		/// Срабатывает при обновлении выбранного объекта
		/// </summary>
		protected virtual void OnSelectedObjectChanged()
		{
			if (IsDisposed)
				return;
			// The handler is copied to a local so that an unsubscribe between the null check and
			// the call cannot leave a null delegate.
			var e =SelectedObjectChanged;
			if (e != null)
				e(this, EventArgs.Empty);
		}

		#endregion

        /// <summary>
        /// Отображает список
        /// </summary>
        public void ShowGrid() {
            ShowData();
        }

        #region Переопределения методов базового класса

        protected override void EndChanging()
        {
            base.EndChanging();
            // Redisplay only when data exists but is not on screen, so an already displayed list
            // is not rebuilt.
            if (HasData && !DataDisplayed)
                DisplayData();
        }
        protected override void ObjectChanged(IList<IDataMember> members)
        {
            UpdateBarItemsStatus();

            // IsDisplaying prevents starting a second display while one is already running.
            if (!DataDisplayed && !IsDisplaying)
                DisplayData();
        }
		
        #endregion

    }
}
