/*
 * Localizes a Windows Forms form that is reached through an ILocalizableForm. The constructor
 * accepts only objects that are also a Form. Loading applies the loader's form resources and then
 * the resources of any component container. It then sets the window caption and icon and raises
 * OnLoadResources with the same loader. The form-initialized hook loads once through
 * EnsureLocalization unless SuspendLocalization was called first, while a direct LoadResources
 * call reloads every time. The caption is the explicit caption if set, else one built from the
 * object type and name, else a resource keyed by "caption" plus the form name.
 */
using System;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces.Exceptions;
using TalbeVia.GuiBase.Interfaces;
using log4net;
using MethodBase = System.Reflection.MethodBase;

namespace TalbeVia.GuiBase.Providers
{
    public class LocalizationProvider : ILocalizationProvider,IInitializableProvider
    {
        public const string TalbeViaResourceName = "TalbeVia";
        private const string CaptionResourcePrefix = "caption";
        private const string NoNameResourceName = "NoName";
        private const string ReadOnlyResourceName = "ReadOnly";
        private const string WindowCaptionFormatResourceName = "WindowCaptionFormat";
        private const string TalbeViaSuffixDelimiter = " - ";
        private const string TalbeViaPrefixDelimiter = ": ";
        private const string IconResoucePrefix = "icon";
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Read once when the type is initialized and shared by every instance; it is the product
        /// name placed before or after captions.
        /// </summary>
        private static readonly string TalbeViaSuffix = ResourceLoader.GetFormString(TalbeViaResourceName);
        private readonly Form winForm;
        private readonly ILocalizableForm form;
        private bool localizationDone;
        private bool localizationSuspended;

        public LocalizationProvider(ILocalizableForm form)
        {
            this.form = form;
            if(form == null)
            {
                throw new ArgumentNullException("form");
            }
            // The provider sets Text and Icon, so the wrapped object must be a Form; otherwise a
            // GuiException is thrown.
            winForm = form as Form;
            if (winForm == null)
            {
                throw new GuiException(log, "Класс {0} должен быть унаследован от {1}", form.GetType().FullName, typeof(Form).FullName);
            }
        }

        public event EventHandler<LocalizationEventArgs> OnLoadResources;

        bool IInitializableProvider.InitializeOnce { get { return false; } }

        public void LoadIcon()
        {
            // The icon is only set when the window shows a control box; the key is "icon" plus the
            // form's Name in the "FormsGroup" group.
            if (winForm.ControlBox)
            {
                winForm.Icon = TalbeViaResourceManager.Instance.GetIcon("FormsGroup", IconResoucePrefix + winForm.Name);
            }
        }

        public void LoadCaption()
        {
            if (!string.IsNullOrEmpty(form.Caption))
            {
                winForm.Text = form.Caption;
            }
            else if (!string.IsNullOrEmpty(form.CaptionObjectType))
            {
                // Each template lookup also passes the current window text to GetFormString.
                var noName = ResourceLoader.GetFormString(NoNameResourceName, winForm.Text);
                var canOnlyRead = ResourceLoader.GetFormString(ReadOnlyResourceName, winForm.Text);
                var recordTemplate = ResourceLoader.GetFormString(WindowCaptionFormatResourceName, winForm.Text);
                var name = !string.IsNullOrEmpty(form.CaptionObjectName) ? form.CaptionObjectName : noName;
                var notice = form.ReadOnly ? canOnlyRead : string.Empty;
                var pos = form.TalbeviaInCaption;
                // For Suffix the product name is joined to the object type inside the template.
                // For example, type "Invoice" becomes "Invoice " plus the suffix, so BuildCaption
                // is not used here. Other positions build the template first and then pass it
                // through BuildCaption.
                if (pos == ElementPosition.Suffix)
                {
                    winForm.Text = string.Format(recordTemplate, name, form.CaptionObjectType + " " + TalbeViaSuffix, notice);
                }
                else
                {
                    winForm.Text = BuildCaption(string.Format(recordTemplate, name, form.CaptionObjectType, notice));
                }
            }
            else if (!string.IsNullOrEmpty(winForm.Text))
            {
                // Only reached when there is no explicit caption and no object type. An empty
                // window text leaves the caption untouched.
                winForm.Text = BuildCaption(ResourceLoader.GetFormString(CaptionResourcePrefix + winForm.Name, winForm.Text));
            }
        }

        #region Resource loading

        public void LoadResources()
        {
            LoadResources(CreateResourceLoader());
            // The flag is set only after loading returns, so a throwing load leaves it false and a
            // later EnsureLocalization tries again.
            localizationDone = true;
        }

        public void EnsureLocalization()
        {
            if (!localizationDone)
            {
                LoadResources();
            }
        }

        public void SuspendLocalization()
        {
            // Form initialization then skips loading; a later EnsureLocalization still loads.
            localizationSuspended = true;
        }

        #endregion Resource loading

        /// <summary>
        /// If SuspendLocalization ran before this hook, nothing loads here and localizationDone
        /// stays false.
        /// </summary>
        void IInitializableProvider.OnFormInitialized()
        {
            if (!localizationSuspended)
            {
                EnsureLocalization();
            }
        }

        void IInitializableProvider.OnCollectionChanged()
        {
        }

        void IInitializableProvider.OnRemove()
        {
        }
        
        /// <summary>
        /// An overridable factory, so a subclass can supply its own IResourceLoader to both loading
        /// steps.
        /// </summary>
        protected virtual IResourceLoader CreateResourceLoader()
        {
            return ResourceLoader.CreateLoader();
        }

        /// <summary>
        /// Caption and icon are computed after the loader has run, so they read the Text and Name
        /// it left behind. The event comes last, so handlers see a fully localized form and can
        /// reuse the same loader.
        /// </summary>
        protected virtual void LoadResources(IResourceLoader loader)
        {
            loader.LoadFormResources(winForm);
            if (form.ComponentContainer != null)
            {
                loader.LoadComponentsResources(form.ComponentContainer.Components);
            }
            LoadCaption();
            LoadIcon();
            // With no subscribers, no event arguments are created.
            if (OnLoadResources != null)
            {
                var eventArgs = new LocalizationEventArgs { Resources = loader };
                OnLoadResources(this, eventArgs);
            }
        }

        private string BuildCaption(string mainText)
        {
            var sb = new StringBuilder(256);
            // With mainText "Settings", Suffix gives "Settings - " plus the suffix, and Prefix
            // gives the suffix plus ": Settings". Any other position returns the text unchanged.
            switch (form.TalbeviaInCaption)
            {
                case ElementPosition.Suffix:
                    sb.Append(mainText);
                    sb.Append(TalbeViaSuffixDelimiter);
                    sb.Append(TalbeViaSuffix);
                    return sb.ToString();
                case ElementPosition.Prefix:
                    sb.Append(TalbeViaSuffix);
                    sb.Append(TalbeViaPrefixDelimiter);
                    sb.Append(mainText);
                    return sb.ToString();
                default:
                    return mainText;
            }
        }
    }
}
