using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Skins;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using Talbevia.Client.CommonTypes;
using TalbeVia.AppCore.AppObjects;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.Common.Interfaces.Exceptions;
using TalbeVia.Common.Interfaces.Faults;
using TalbeVia.Configuration;
using log4net;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.ServiceModel;

namespace TalbeVia.GuiBase
{
    /// <summary>
    /// Static helpers shared by the desktop client; skin state (_activeStyle, _activeSkinName)
    /// lives here process-wide, so every window follows the last SetWindowSkin call.
    /// </summary>
    public static class WinFormsUtils
    {
        #region win32

        /// <summary>
        /// Win32 call that flashes the window caption; bInvert true toggles the flash state once.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool FlashWindow(IntPtr hWnd, bool bInvert);

        #endregion


        /// <summary>
        /// Получает цвет из скина
        /// </summary>
        /// <param name="colorType">Имя цвета (CommonColors.XXX)</param>
        public static Color GetSkinColor(string colorType)
        {
            // Two-step lookup: the CommonColors name is first mapped to a system colour, then that
            // colour is resolved against the active look and feel, so the result changes with the
            // skin.
            var color = CommonColors.GetSystemColor(colorType);
            return LookAndFeelHelper.GetSystemColor(UserLookAndFeel.Default.ActiveLookAndFeel, color);
        }


        /// <summary>
        /// Получает все контролы рекурсивно
        /// </summary>
        public static IEnumerable<Control> GetAllControls(Control control) {
            // Copies the child collection to a list first so the recursion works over a snapshot,
            // not the live ControlCollection.
            return GetAllControls(control.Controls.Cast<Control>().ToList() );
        }

        /// <summary>
        /// Получает все контролы рекурсивно
        /// </summary>
        /// <param name="controls"></param>
        public static IEnumerable<Control> GetAllControls(IEnumerable<Control> controls) {
            // Result is breadth-within-level: the given controls come first, then each one's
            // descendants in order. An empty input gives an empty list.
            var list = new List<Control>();
            list.AddRange(controls);
            // Recursion depth equals the nesting depth of the control tree.
            foreach (var c in controls) {
                list.AddRange(
                    GetAllControls( c.Controls.Cast<Control>().ToList() )
                );
            }
            return list;
        }

        /// <summary>
        /// Получает синхронизирующий контекст из потока
        /// </summary>
        public static SynchronizationContext GetSyncronizationContext()
        {
            // Lookup order: the thread's own context, then the client-wide stored one; only when
            // both are null is a new WinForms context created.
            var context = SynchronizationContext.Current;
            if (context == null)
            {
                context = ClientSynchronizationContext.CurrentContext;
            }

            if (context == null)
            {
                // The new context is both stored client-wide and installed on the calling thread,
                // so later calls on this thread find it through SynchronizationContext.Current.
                ClientSynchronizationContext.CurrentContext = new WindowsFormsSynchronizationContext();
                SynchronizationContext.SetSynchronizationContext(ClientSynchronizationContext.CurrentContext);
                return ClientSynchronizationContext.CurrentContext;
            }

            return context;

        }

        /// <summary>
        /// Id нитки, в которой нужно формировать элементы GUI
        /// </summary>
        public static int GuiThreadID { get; set; }

        /// <summary>
        /// Полностью заменяет контекст синхронизации текущей нитки на WinForms-контекст.
        /// </summary>
        public static void ForceWinFormsContext()
        {
            // Unlike GetSyncronizationContext, this replaces any non-WinForms context on the
            // thread, reusing the stored client context when it is already a WinForms one.
            SynchronizationContext context = null;
            if (!(SynchronizationContext.Current is WindowsFormsSynchronizationContext))
            {
                if (SynchronizationContext.Current != null)
                {
                    _log.WarnFormat("Текущий контекст синхронизации не является WinForms: {0}. Будет заменен на WindowsFormsSynchronizationContext.", SynchronizationContext.Current);
                }

                if (ClientSynchronizationContext.CurrentContext is WindowsFormsSynchronizationContext)
                {
                    context = ClientSynchronizationContext.CurrentContext;
                }
                else
                {
                    context = new WindowsFormsSynchronizationContext();
                }

                SynchronizationContext.SetSynchronizationContext(context);
            }

            // Re-read after the possible replacement, so the stored client context is set to
            // whatever the thread now really has.
            context = SynchronizationContext.Current;
            // The stored client context is overwritten only when it is not already a WinForms
            // context, so an existing one is kept.
            if (!(ClientSynchronizationContext.CurrentContext is WindowsFormsSynchronizationContext))
            {
                ClientSynchronizationContext.CurrentContext = context;
            }
        }

        /// <summary>
        /// Находится ли программа в режиме дизайнера
        /// </summary>
        /// <remarks>
        /// Можно вызывать в конструкторе (когда VisualStudio еще не определила Site)
        /// </remarks>
        public static bool DesignModeRight
        {
            get {
                // Works in constructors, unlike Component.DesignMode, because it does not depend
                // on Site being set.
                return LicenseManager.UsageMode == LicenseUsageMode.Designtime;
            }
        }


        /// <summary>
        /// Загружает библиотеки дополнительных стилей оформления Alreriaа.
        /// </summary>
        public static void LoadBonusSkins()
        {
            try
            {
                var skinFolder = Application.StartupPath;
                // Only files next to the executable matching this mask are loaded; none found
                // means nothing to register.
                var skinLibs = Directory.GetFiles(skinFolder, "DevExpress.BonusSkins*.dll");
                if (skinLibs.Length == 0)
                {
                    return;
                }
                foreach (var skinLib in skinLibs)
                {
                    // Per-file catch so one broken library does not stop the rest from
                    // registering.
                    try
                    {
                        var skinAssembly = Assembly.LoadFile(skinLib);
                        SkinManager.Default.RegisterAssembly(skinAssembly);
                    }
                    catch (Exception ex)
                    {
                        // _log is checked because this may run before the static logger field is
                        // initialised.
                        if (_log != null)
                        {
                            _log.Warn(string.Format("Ошибка загрузки библиотеки дополнительных стилей оформления Alreriaа: {0}", skinLib), ex);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // это общий catch, чтобы не было проблем со 2-м ифом _log != null
                if (_log != null)
                {
                    _log.Warn("Ошибка загрузки библиотек дополнительных стилей оформления Alreriaа.", ex);
                }
            }
        }

        /// <summary>
        /// Skin state read back by RefreshWindowSkin.
        /// </summary>
        private static LookAndFeelStyle _activeStyle;
        private static string _activeSkinName;
        private static readonly ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);


        /// <summary>
        /// Устанавливает стиль и скин для главного окна.
        /// </summary>
        /// <param name="styleName">Стиль приложения.</param>
        /// <param name="skinName">Имя скина приложения.</param>
        public static void SetWindowSkin(string styleName, string skinName)
        {
            if (string.IsNullOrEmpty(styleName))
            {
                SetDefaultWindowSkin();
            }
            else
            {
                // Case-insensitive parse of the style name.
                var style = EnumHelper.Parse<LookAndFeelStyle>(styleName, true);
                SetWindowSkin(style, skinName);
            }
        }

        /// <summary>
        /// Устанавливает стиль и скин для главного окна.
        /// </summary>
        /// <param name="style">Стиль приложения.</param>
        /// <param name="skinName">Имя скина приложения.</param>
        public static void SetWindowSkin(LookAndFeelStyle style, string skinName)
        {
            // An empty skin name falls back to the default skin rather than clearing it.
            if (string.IsNullOrEmpty(skinName))
            {
                SetDefaultWindowSkin();
            }
            else
            {
                UserLookAndFeel.Default.SetStyle(style, false, true, skinName);
                _activeStyle = style;
                // Assigned through the property so SkinChanged fires only when the name actually
                // differs.
                ActiveSkinName = skinName;
            }
        }

        /// <summary>
        /// Устанавливает стандартные стиль и скин для главного окна.
        /// </summary>
        public static void SetDefaultWindowSkin()
        {
            // Default skin; RestoreWindowSkin uses the same name as its config fallback.
            SetWindowSkin(LookAndFeelStyle.Skin, "Office 2010 Silver");
        }

        /// <summary>
        /// Заново применяет к главному окну текущие стиль и скин.
        /// </summary>
        public static void RefreshWindowSkin()
        {
            SetWindowSkin(_activeStyle, ActiveSkinName);
        }

        /// <summary>
        /// Загружает из конфига и устанавливает стиль и скин для главного окна.
        /// </summary>
        public static void RestoreWindowSkin()
        {
            // Reads the user config section "Style", key "SkinName"; the style is read separately
            // in SetWindowSkin(string).
            var skinName = ConfigurationHelper.UserConfig.GetConfigurationString("Style", "SkinName", "Office 2010 Silver");
            SetWindowSkin(skinName);
        }

        /// <summary>
        /// Устанавливает стиль и скин для главного окна.
        /// </summary>
        /// <param name="skinName">Имя скина приложения.</param>
        public static void SetWindowSkin(string skinName)
        {
            var styleName = ConfigurationHelper.UserConfig.GetConfigurationString("Style", "StyleName", ConfigurationConstants.DefaultStyleName);
            SetWindowSkin(styleName, skinName);
        }

        /// <summary>
        /// Возвращает версию приложения.
        /// </summary>
        public static Version AppVersion
        {
            get
            {
                return _appVersion;
            }
        }
        /// <summary>
        /// Computed once at type load; falls back to Application.ProductVersion when the assembly
        /// version cannot be read.
        /// </summary>
        private static readonly Version _appVersion = CommonUtils.GetAssemblyVersion(typeof(WinFormsUtils).Assembly) ?? new Version(Application.ProductVersion);




        #region Ожидание

        /// <summary>
        /// Ожидает определённое условие, обрабатывая сообщения формы в цикле.
        /// </summary>
        /// <param name="exitCondition">Функция, возвращающая признак того, что условие выполняется.</param>
        public static void WaitFor(Func<bool> exitCondition)
        {
            // Blocks the caller while pumping messages, so re-entrant UI events can run inside
            // this loop; exitCondition is checked on each pass.
            while (!exitCondition())
            {
                Application.DoEvents();
                // A 1 ms sleep between pumps keeps the loop from spinning a core at full load.
                Thread.Sleep(1);
                Application.DoEvents();
            }
        }

        /// <summary>
        /// Ожидает определённое условие с таймаутом, обрабатывая сообщения формы в цикле.
        /// </summary>
        /// <param name="exitCondition">Функция, возвращающая признак того, что условие выполняется.</param>
        /// <param name="timeout">Максимальное время ожидания.</param>
        /// <returns><b>True</b> - если условие выполнено</returns>
        public static bool WaitFor(Func<bool> exitCondition, TimeSpan timeout)
        {
            var sw = Stopwatch.StartNew();
            // The timeout is checked only between passes, so a slow exitCondition can overrun it.
            while (!exitCondition() && sw.Elapsed < timeout)
            {
                Application.DoEvents();
                Thread.Sleep(1);
                Application.DoEvents();
            }

            // Checked once more so a condition met right at the timeout still returns true.
            return exitCondition();
        }

        /// <summary>
        /// Ожидает определённое время, обрабатывая сообщения формы в цикле.
        /// </summary>
        public static void Sleep(TimeSpan timeout)
        {
            var sw = Stopwatch.StartNew();
            while (sw.Elapsed < timeout)
            {
                Application.DoEvents();
                Thread.Sleep(1);
                Application.DoEvents();
            }
        }

        #endregion


        /// <summary>
        /// Handler for unhandled UI-thread exceptions. Session-expiry errors are only logged; other
        /// errors show a dialog only when running interactively.
        /// </summary>
        public static void DefaultExceptionHandling(ThreadExceptionEventArgs e)
        {
            // Ошибки недействительной сессии пропускаются без диалогов
            if (e.Exception is InvalidSessionException || e.Exception is FaultException<InvalidSessionFault>)
            {
                _log.Warn("Пропускаем InvalidSessionException", e.Exception);
                return;
            }

            if (SystemInformation.UserInteractive)
            {
                DialogResult result;
                using (var dialog = new ThreadExceptionDialog(e.Exception) {TopMost = true})
                {
                    result = dialog.ShowDialog();
                }

                // Abort in the dialog ends the whole process with exit code 1 after trying to
                // close the windows normally.
                if (result == DialogResult.Abort)
                {
                    System.Windows.Forms.Application.Exit();
                    Environment.Exit(1);
                }
            }
        }

        /// <summary>
        /// Paint handler that blends the editor with the skin background by setting the parent's
        /// and the disabled and read-only back colours; senders that are not BaseEdit are ignored.
        /// </summary>
        public static void TransparentTextEditPaint(object sender, EventArgs e)
        {

            var edit = sender as BaseEdit;
            if (edit == null)
            {
                return;
            }

            var color = GetSkinBackColor();
            edit.Parent.BackColor = color;
            edit.Properties.AppearanceDisabled.BackColor = color;
            edit.Properties.AppearanceReadOnly.BackColor = color;
        }

        public static Color GetSkinBackColor()
        {
            var skin = CommonSkins.GetSkin(UserLookAndFeel.Default.ActiveLookAndFeel);
            var skinButtonName = CommonSkins.SkinButton;
            var buttonParams = skin[skinButtonName];
            // The result is the skin's Control colour.
            return skin.Colors[CommonColors.Control];
        }


        public static Color GetSkinPanelBackColor()
        {
            var skin = CommonSkins.GetSkin(UserLookAndFeel.Default.ActiveLookAndFeel);
            var el = skin[CommonSkins.SkinGroupPanel];
            // Group panels without an image fall back to the general skin back colour.
            if (!el.HasImage) {
                return GetSkinBackColor();
            }
            var bmap = (Bitmap)el.Image.Image;
            // Samples the pixel at (4, 4), inside the panel image, as a representative background
            // colour.
            return bmap.GetPixel(4, 4);
        }


        /// <summary>
        /// Gets the name of the active skin.
        /// </summary>
        /// <value>The name of the active skin.</value>
        public static string ActiveSkinName {
            get { return _activeSkinName; }
            private set {
                if (_activeSkinName != value) {
                    _activeSkinName = value;
                    OnActiveSkinChanged(_activeSkinName);
                }
            }
        }

        private static void OnActiveSkinChanged(string activeSkinName)
        {
            // Copied to a local so the null check and the call see the same handler list.
            var s = SkinChanged;
            if (s != null) {
                s(null, new SkinChangedEventArgs(_activeSkinName));
            }
        }

        /// <summary>
        /// Occurs when the <see cref="ActiveSkinName"/> property is changed.
        /// </summary>
        public static event EventHandler<SkinChangedEventArgs> SkinChanged;

    }
}
