// Stand-in for the DevExpress library: shortcuts, image collections, tool tips and mouse arguments.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils
{
	/// <summary>A key combination of a command.</summary>
	public class KeyShortcut
	{
		public static readonly KeyShortcut Empty = new KeyShortcut(Keys.None);

		public KeyShortcut() : this(Keys.None) { }
		public KeyShortcut(Keys key) { Key = key; }

		public Keys Key { get; }
		public bool IsExist { get { return Key != Keys.None; } }

		public override string ToString() { return IsExist ? new KeysConverter().ConvertToString(Key) : string.Empty; }

		public override bool Equals(object obj) { var other = obj as KeyShortcut; return other != null && other.Key == Key; }
		public override int GetHashCode() { return (int)Key; }

		public static bool operator ==(KeyShortcut a, KeyShortcut b) { return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b); }
		public static bool operator !=(KeyShortcut a, KeyShortcut b) { return !(a == b); }
	}

	/// <summary>A list of images for buttons and items.</summary>
	public class ImageCollection : Component, ISupportInitialize
	{
		private readonly ImageList _list = new ImageList { ColorDepth = ColorDepth.Depth32Bit };

		public ImageCollection() { }
		public ImageCollection(IContainer container) { container?.Add(this); }

		public ImageList.ImageCollection Images { get { return _list.Images; } }

		internal ImageList ImageList { get { return _list; } }
		public Size ImageSize { get { return _list.ImageSize; } set { _list.ImageSize = value; } }
		public Color TransparentColor { get { return _list.TransparentColor; } set { _list.TransparentColor = value; } }
		/// <summary>
		/// Setting ImageStream in this stub puts nothing into Images. The DevExpress collection
		/// loads its images from the stream.
		/// </summary>
		public ImageCollectionStreamer ImageStream { get; set; }

		public void AddImage(Image image) { _list.Images.Add(image); }
		public void AddImage(Image image, string name) { _list.Images.Add(name, image); }

		void ISupportInitialize.BeginInit() { }
		void ISupportInitialize.EndInit() { }
	}

	/// <summary>Serialized images of an image collection (resources only).</summary>
	[Serializable]
	public class ImageCollectionStreamer
	{
	}

	/// <summary>Shows tool tips for the controls that use it.</summary>
	public class ToolTipController : Component
	{
		private readonly ToolTip _toolTip = new ToolTip();

		public ToolTipController() { }
		public ToolTipController(IContainer container) { container?.Add(this); }

		public event ToolTipControllerGetActiveObjectInfoEventHandler GetActiveObjectInfo;


		public bool Active { get { return _toolTip.Active; } set { _toolTip.Active = value; } }
		public int InitialDelay { get { return _toolTip.InitialDelay; } set { _toolTip.InitialDelay = value; } }
		public int AutoPopDelay { get { return _toolTip.AutoPopDelay; } set { _toolTip.AutoPopDelay = value; } }

		public void SetToolTip(Control control, string text) { _toolTip.SetToolTip(control, text); }


		/// <summary>Shows the tips of a control: on hover the handlers are asked for the tip of the mouse point.</summary>
		internal void Attach(Control control)
		{
			control.MouseHover += (s, e) => ShowTipFor(control, control.PointToClient(Cursor.Position));
			control.MouseLeave += (s, e) => _toolTip.Hide(control);
		}

		private void ShowTipFor(Control control, Point point)
		{
			var e = new ToolTipControllerGetActiveObjectInfoEventArgs(control, point);
			GetActiveObjectInfo?.Invoke(this, e);
			if (e.Info != null) _toolTip.Show(e.Info.Text, control, point.X, point.Y + 20, _toolTip.AutoPopDelay);
		}
	}

	public class ToolTipControlInfo
	{
		public ToolTipControlInfo(object obj, string text) { Object = obj; Text = text; }
		public object Object { get; }
		public string Text { get; set; }
	}

	public class ToolTipControllerGetActiveObjectInfoEventArgs : EventArgs
	{
		public ToolTipControllerGetActiveObjectInfoEventArgs(Control control, Point controlMousePosition) { SelectedControl = control; ControlMousePosition = controlMousePosition; }
		public Control SelectedControl { get; }
		public Point ControlMousePosition { get; }
		public ToolTipControlInfo Info { get; set; }
	}
	public delegate void ToolTipControllerGetActiveObjectInfoEventHandler(object sender, ToolTipControllerGetActiveObjectInfoEventArgs e);

	public enum ToolTipIconType { None, Application, Asterisk, Error, Exclamation, Hand, Information, Question, Warning }

	public class BaseToolTipItem
	{
	}

	public class ToolTipItem : BaseToolTipItem
	{
		public int LeftIndent { get; set; }
		public string Text { get; set; }
		public Image Image { get; set; }
	}

	public class ToolTipTitleItem : ToolTipItem
	{
	}

	/// <summary>A tool tip of several items.</summary>
	public class SuperToolTip
	{
		public List<BaseToolTipItem> Items { get; } = new List<BaseToolTipItem>();
	}

	/// <summary>The plain tool tips of the controls.</summary>
	internal static class ToolTips
	{
		private static readonly ToolTip Shared = new ToolTip();

		public static string Get(Control control) { return Shared.GetToolTip(control); }

		public static void Set(Control control, string text) { Shared.SetToolTip(control, text); }
	}

	/// <summary>Mouse arguments that a handler can mark handled.</summary>
	public class DXMouseEventArgs : MouseEventArgs
	{
		public DXMouseEventArgs(MouseButtons buttons, int clicks, int x, int y, int delta) : base(buttons, clicks, x, y, delta) { }
		public bool Handled { get; set; }

	}
}
