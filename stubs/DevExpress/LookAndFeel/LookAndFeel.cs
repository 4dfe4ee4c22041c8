// Stand-in for the DevExpress library: look-and-feel settings (no skins are drawn).
using System;
using System.ComponentModel;

namespace DevExpress.LookAndFeel
{
	public enum LookAndFeelStyle { Flat, UltraFlat, Style3D, Office2003, Skin }

	/// <summary>Style and skin name of a control, or of the whole program (Default).</summary>
	public class UserLookAndFeel
	{
		private LookAndFeelStyle _style = LookAndFeelStyle.Skin;
		private string _skinName = "DevExpress Style";
		private bool _useDefault = true;

		public static UserLookAndFeel Default { get; } = new UserLookAndFeel();

		public event EventHandler StyleChanged;

		public LookAndFeelStyle Style { get { return _style; } set { _style = value; OnStyleChanged(); } }
		public string SkinName { get { return _skinName; } set { _skinName = value; OnStyleChanged(); } }
		public bool UseDefaultLookAndFeel { get { return _useDefault; } set { _useDefault = value; OnStyleChanged(); } }

		/// <summary>The settings in force: this one, or Default when UseDefaultLookAndFeel.</summary>
		public UserLookAndFeel ActiveLookAndFeel { get { return UseDefaultLookAndFeel && this != Default ? Default : this; } }
		public string ActiveSkinName { get { return ActiveLookAndFeel.SkinName; } }

		public void SetSkinStyle(string skinName) { SetStyle(LookAndFeelStyle.Skin, false, false, skinName); }

		public void SetStyle(LookAndFeelStyle style, bool useWindowsXPTheme, bool useDefaultLookAndFeel, string skinName)
		{
			_style = style; _useDefault = useDefaultLookAndFeel; _skinName = skinName;
			OnStyleChanged();
		}

		public void Assign(UserLookAndFeel source)
		{
			_style = source._style; _skinName = source._skinName; _useDefault = source._useDefault;
			OnStyleChanged();
		}

		protected void OnStyleChanged() { StyleChanged?.Invoke(this, EventArgs.Empty); }
	}

	/// <summary>Component that holds the program-wide look and feel.</summary>
	public class DefaultLookAndFeel : Component
	{
		public DefaultLookAndFeel() { }
		public DefaultLookAndFeel(IContainer container) { container?.Add(this); }

		public UserLookAndFeel LookAndFeel { get { return UserLookAndFeel.Default; } }
	}
}
