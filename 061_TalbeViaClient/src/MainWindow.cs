/*
 * Restores the main window's position, size and maximised state from the user settings (defaults
 * 50, 50, 1024×700) and writes them back when the window closes. The title shows the current
 * session user, set just before the window is shown.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.Configuration;
using TalbeVia.GuiBase;

namespace TalbeVia.Client
{
	/// <summary>
	/// Главное окно клиента. Размер и положение берутся из настроек пользователя (MAINFORM) и
	/// сохраняются при закрытии. Окно показывается после InitializeMainForm или, если showOnLoad,
	/// сразу при создании.
	/// </summary>
	public class MainWindow : Form
	{
		private readonly bool _showOnLoad;

		public MainWindow(bool showOnLoad)
		{
			_showOnLoad = showOnLoad;
			// Manual placement makes the window keep the saved location instead of a system-chosen
			// one.
			StartPosition = FormStartPosition.Manual;
			var config = ConfigurationHelper.UserConfig;
			Bounds = new Rectangle(
				config.GetConfigurationInt(ConfigurationConstants.MainForm, ConfigurationConstants.Left, 50),
				config.GetConfigurationInt(ConfigurationConstants.MainForm, ConfigurationConstants.Top, 50),
				config.GetConfigurationInt(ConfigurationConstants.MainForm, ConfigurationConstants.Width, 1024),
				config.GetConfigurationInt(ConfigurationConstants.MainForm, ConfigurationConstants.Height, 700));
			// Maximising after setting Bounds keeps the saved rectangle as the size to restore to.
			if (config.GetConfigurationBool(ConfigurationConstants.MainForm, ConfigurationConstants.IsMaximized, false))
				WindowState = FormWindowState.Maximized;
		}

		/// <summary>
		/// Заголовок с именем пользователя текущей сессии; затем окно показывается.
		/// </summary>
		public void InitializeMainForm()
		{
			var user = SessionContext.CurrentContext.ObjectManager.CurrentUser;
			Text = string.Format("{0} - {1}", Application.ProductName, user);
			Show();
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			if (_showOnLoad)
				Show();
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			var config = ConfigurationHelper.UserConfig;
			config.SetConfigurationBool(ConfigurationConstants.MainForm, ConfigurationConstants.IsMaximized, WindowState == FormWindowState.Maximized);
			// When the window is maximised or minimised, Bounds is not the normal rectangle.
			// RestoreBounds holds it instead, so a maximised window saves its earlier 1024×700
			// size, not the screen size.
			Rectangle bounds = WindowState == FormWindowState.Normal ? Bounds : RestoreBounds;
			config.SetConfigurationInt(ConfigurationConstants.MainForm, ConfigurationConstants.Left, bounds.Left);
			config.SetConfigurationInt(ConfigurationConstants.MainForm, ConfigurationConstants.Top, bounds.Top);
			config.SetConfigurationInt(ConfigurationConstants.MainForm, ConfigurationConstants.Width, bounds.Width);
			config.SetConfigurationInt(ConfigurationConstants.MainForm, ConfigurationConstants.Height, bounds.Height);
			config.SaveSettings();
			base.OnFormClosed(e);
		}
	}
}
