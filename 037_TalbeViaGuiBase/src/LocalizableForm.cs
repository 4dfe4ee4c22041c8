using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Forms;
using TalbeVia.GuiBase.Interfaces;
using TalbeVia.GuiBase.Providers;

namespace TalbeVia.GuiBase
{
    /// <summary>
    /// Базовая форма TalbeVia: хранит коллекцию провайдеров формы (в том числе провайдер локализации),
    /// инициализирует их при загрузке формы и освобождает вместе с формой.
    /// </summary>
    public class LocalizableForm : Form, ILocalizableForm, IServiceProviderManagement
    {
        private readonly ServiceProviderCollection _providers = new ServiceProviderCollection();
        private bool _initialized;

        public LocalizableForm()
        {
            _providers.Add<ILocalizationProvider>(ProviderInitOrder.Localization, new LocalizationProvider(this));
        }

        /// <summary>
        /// Провайдеры формы; наследники добавляют сюда свои.
        /// </summary>
        protected ServiceProviderCollection Providers
        {
            get { return _providers; }
        }

        /// <summary>
        /// Провайдер формы указанного типа; GuiException, если его нет.
        /// </summary>
        public T GetProvider<T>() where T : class
        {
            return ProviderUtils.GetProvider<T>(this);
        }

        #region ILocalizableForm

        /// <summary>
        /// Контейнер компонентов формы (поле components, которое заводит дизайнер форм), ресурсы
        /// которых тоже локализуются; null, если у формы его нет.
        /// </summary>
        public virtual IContainer ComponentContainer
        {
            get
            {
                var field = GetType().GetField("components", BindingFlags.Instance | BindingFlags.NonPublic);
                return field == null ? null : field.GetValue(this) as IContainer;
            }
        }

        public virtual ElementPosition TalbeviaInCaption
        {
            get { return ElementPosition.None; }
        }

        public virtual string CaptionObjectName
        {
            get { return null; }
        }

        public virtual bool ReadOnly
        {
            get { return false; }
        }

        public virtual string CaptionObjectType
        {
            get { return null; }
        }

        /// <summary>
        /// Явный заголовок окна; если пуст, заголовок строится из ресурсов.
        /// </summary>
        public virtual string Caption
        {
            get { return null; }
        }

        #endregion

        #region IServiceProviderManagement

        public object GetService(Type serviceType)
        {
            return _providers.GetService(serviceType);
        }

        public bool ExistsService(Type type)
        {
            return _providers.ExistsService(type);
        }

        public T GetServiceReference<T>() where T : class
        {
            return _providers.GetServiceReference<T>();
        }

        public T GetService<T>() where T : class
        {
            return _providers.GetService<T>();
        }

        #endregion

        /// <summary>
        /// Провайдеры инициализируются, когда форма уже построена, перед её показом.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            InitializeForm();
            base.OnLoad(e);
        }

        /// <summary>
        /// Инициализирует провайдеры формы (один раз); наследник вызывает его сразу после
        /// InitializeComponent, если форма нужна готовой ещё до показа.
        /// </summary>
        protected void InitializeForm()
        {
            if (_initialized)
                return;
            _initialized = true;
            _providers.OnFormInitialized();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _providers.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
