/*
 * Keeps a WinForms form's size, position and maximized state in the user configuration, and raises
 * OnLoad and OnSave so subscribers can persist their own settings under the same node. The
 * constructor hooks the form's Closing and Deactivate events, and each of them triggers a full
 * save. Loading happens when OnFormInitialized is called: layout first, then the OnLoad broadcast.
 * OnRemove unhooks the form events.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

using log4net;

using TalbeVia.Common.Client.Interfaces;
namespace TalbeVia.GuiBase.Providers
{
    /// <summary>
    /// Класс - провайдер общих возможностей формы
    /// </summary>
    public class PersistenceProvider : IPersistenceProvider, IInitializableProvider
    {
        private readonly Form winForm;

        /// <summary>
        /// Null when the form does not implement IPersistentForm.
        /// </summary>
        private readonly IPersistentForm pForm;

        /// <summary>
        /// Set only when pForm is null, so exactly one of pForm and configName supplies the node
        /// name.
        /// </summary>
        private readonly string configName;

        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        public event EventHandler<PersistenceEventArgs> OnLoad;

        public event EventHandler<PersistenceEventArgs> OnSave;

        public PersistenceProvider(System.Windows.Forms.Form parentForm)
        {
            if (parentForm == null)
                throw new ArgumentNullException("parentForm");

            winForm = parentForm;
            pForm = winForm as IPersistentForm;
            if (pForm == null)
            {
                // For example, a form of class MainForm uses the node "MAINFORM".
                configName = parentForm.GetType().Name.ToUpper();
            }

            // Hooks are attached during construction, so a deactivation can save settings before
            // OnFormInitialized has loaded them.
            SubscribeFormEvents();
        }

        public string ConfigurationNode
        {
            get 
            { 
                // For an IPersistentForm the node is read from the form on every access.
                return configName ?? pForm.ConfigurationNode;
            }
        }

        /// <summary>
        /// Загрузка размеров и позиции формы.
        /// </summary>
        protected virtual void LoadFormLayout(ConfigurationHelper config)
        {
            log.Debug("Метод LoadFormLayout, вход");
            // The current size is the default, so missing keys leave the form unchanged.
            int width = config.GetConfigurationInt(ConfigurationNode, "Width", winForm.Width);
            int height = config.GetConfigurationInt(ConfigurationNode, "Height", winForm.Height);
            // A stored size below the minimum is ignored. With MinimumSize 400x300, a stored width
            // of 350 is skipped and a height of 500 is applied.
            if (width >= winForm.MinimumSize.Width)
            {
                winForm.Width = width;
            }

            if (height >= winForm.MinimumSize.Height)
            {
                winForm.Height = height;
            }


            int posLeft = config.GetConfigurationInt(ConfigurationNode, "Left", winForm.Left);
            int posTop = config.GetConfigurationInt(ConfigurationNode, "Top", winForm.Top);
            Rectangle r = Screen.PrimaryScreen.Bounds;
            // A position of (0,0) counts as unsaved. Otherwise the position is applied if the
            // top-left or top-right corner lies on the primary screen. On a 1920x1080 screen, with
            // a form 800 wide, Left -500 and Top 100 pass because the right corner is at 300.
            if (((posLeft != 0) || (posTop != 0)) &&
                (r.Contains(posLeft, posTop) || r.Contains(posLeft + winForm.Width, posTop)))
            {
                winForm.Left = posLeft;
                winForm.Top = posTop;
                // Manual start position is needed for the form to show at the stored Left and Top.
                winForm.StartPosition = FormStartPosition.Manual;
            }
            else
            {
                winForm.StartPosition = FormStartPosition.WindowsDefaultLocation;
            }
            bool isMax = config.GetConfigurationBool(ConfigurationNode, "IsMaximized", winForm.WindowState == FormWindowState.Maximized);
            // Only Maximized or Normal results, so a minimized state is never restored.
            winForm.WindowState = isMax ? FormWindowState.Maximized : FormWindowState.Normal;
            log.Debug("Метод LoadFormLayout, выход");
        }

        /// <summary>
        /// Загрузка состояния формы
        /// </summary>
        protected virtual void LoadFormSettings(ConfigurationHelper config)
        {
            log.Debug("Метод LoadFormSettings, вход");
            LoadFormLayout(config);
            // Subscribers run after the layout is applied, and only if any are attached.
            if (OnLoad != null)
            {
                log.Debug("Рассылка события OnLoad");
                PersistenceEventArgs eventArgs = new PersistenceEventArgs
                {
                    Configuration = config,
                    ConfigurationName = ConfigurationNode
                };
                OnLoad(this, eventArgs);
            }
            log.Debug("Метод LoadFormSettings, выход");
        }

        /// <summary>
        /// Сохранение размеров и положения формы.
        /// </summary>
        protected virtual void SaveFormLayout(ConfigurationHelper config)
        {
            log.Debug("Метод SaveFormLayout, вход");
            // Fixed-border forms store neither bounds nor IsMaximized, but SaveFormSettings still
            // raises OnSave for them.
            if (IsFixedSize(winForm.FormBorderStyle))
            {
                return;
            }
            if(winForm.WindowState == FormWindowState.Normal)
            {
                SaveFormBounds(config, winForm.Bounds);
            }
            else
            {
                // When maximized or minimized, RestoreBounds gives the normal-state rectangle, so
                // the stored size is the one a normal window would have.
                SaveFormBounds(config, winForm.RestoreBounds);
            }

            config.SetConfigurationBool(ConfigurationNode, "IsMaximized", winForm.WindowState == FormWindowState.Maximized);
            log.Debug("Метод SaveFormLayout, выход");
        }

        /// <summary>
        /// Uses the same four keys that LoadFormLayout reads.
        /// </summary>
        protected virtual void SaveFormBounds(ConfigurationHelper config, Rectangle bounds)
        {
            config.SetConfigurationInt(ConfigurationNode, "Left", bounds.Left);
            config.SetConfigurationInt(ConfigurationNode, "Top", bounds.Top);
            config.SetConfigurationInt(ConfigurationNode, "Height", bounds.Height);
            config.SetConfigurationInt(ConfigurationNode, "Width", bounds.Width);
        }


        /// <summary>
        /// Сохранение состояния формы
        /// </summary>
        protected virtual void SaveFormSettings(ConfigurationHelper config)
        {
            log.Debug("Метод SaveFormSettings, вход");
            SaveFormLayout(config);

            if (OnSave != null)
            {
                log.Debug("Рассылка события OnSave");
                PersistenceEventArgs eventArgs = new PersistenceEventArgs
                                                     {
                                                         Configuration = config,
                                                         ConfigurationName = ConfigurationNode
                                                     };
                OnSave(this, eventArgs);
            }
            
            log.Debug("Метод SaveFormSettings, выход");
        }

        /// <summary>
        /// Сохранение состояния формы перед закрытием
        /// </summary>
        protected virtual void FormClosingHandler(object sender, CancelEventArgs e)
        {
            log.Debug("Метод FormClosingHandler, вход");
            // After this save, Deactivate is detached so it triggers no further save, while
            // Closing stays hooked.
            SaveFormSettings(ConfigurationHelper.UserConfig);
            winForm.Deactivate -= FormDeactivateHandler;
            log.Debug("Метод FormClosingHandler, выход");
        }

        /// <summary>
        ///  Сохранение состояния формы при деактивации
        /// </summary>
        protected virtual void FormDeactivateHandler(object sender, EventArgs e)
        {
            log.Debug("Метод FormDeactivateHandler, вход");
            // Every deactivation saves the layout and broadcasts OnSave.
            SaveFormSettings(ConfigurationHelper.UserConfig);
            log.Debug("Метод FormDeactivateHandler, выход");
        }

        private void SubscribeFormEvents()
        {
            log.Debug("SubscribeFormEvents, вход");
            
            winForm.Closing += FormClosingHandler;
            winForm.Deactivate += FormDeactivateHandler;

            log.Debug("SubscribeFormEvents, выход");
        }

        private void UnSubscribeFormEvents()
        {
            log.Debug(" UnsubscribeFormEvents, вход");
            winForm.Closing -= FormClosingHandler;
            winForm.Deactivate -= FormDeactivateHandler;
            log.Debug("UnsubscribeFormEvents, выход");
        }

        /// <summary>
        /// Only these four border styles count as fixed; None and the sizable styles are saved.
        /// </summary>
        private bool IsFixedSize(FormBorderStyle border)
        {
            return border == FormBorderStyle.Fixed3D || border == FormBorderStyle.FixedDialog ||
                   border == FormBorderStyle.FixedSingle || border == FormBorderStyle.FixedToolWindow;
        }

        #region IInitializableProvider

        bool IInitializableProvider.InitializeOnce
        {
            get
            {
                return true;
            }
        }

        void IInitializableProvider.OnFormInitialized()
        {
            log.Debug("Метод InitializeForm, вход");
            // Reads from the user configuration, the same one the Closing and Deactivate handlers
            // write to.
            LoadFormSettings(ConfigurationHelper.UserConfig);
            log.Debug("Метод InitializeForm, выход");
        }

        void IInitializableProvider.OnCollectionChanged()
        {
        }

        void IInitializableProvider.OnRemove()
        {
            // Detaches both form handlers that the constructor attached.
            UnSubscribeFormEvents();
        }

        #endregion
    }
}
