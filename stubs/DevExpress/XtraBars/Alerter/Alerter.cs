// Stand-in for the DevExpress library: pop-up alert windows in the corner of the screen.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraBars.Alerter
{
	/// <summary>Subject, text and image of an alert.</summary>
	public class AlertInfo
	{
		public AlertInfo(string caption, string text) : this(caption, text, null) { }
		public AlertInfo(string caption, string text, Image image) { Caption = caption; Text = text; Image = image; }
		public string Caption { get; set; }
		public string Text { get; set; }
		public Image Image { get; set; }
		public object Tag { get; set; }
	}

	/// <summary>A button of an alert window.</summary>
	public class AlertButton
	{
		public AlertButton() { }
		public AlertButton(Image image) { Image = image; }
		internal AlertButton(bool predefined) { Predefined = predefined; }

		public string Name { get; set; }
		public string Hint { get; set; }
		public Image Image { get; set; }
		public bool Predefined { get; }
		public Rectangle Bounds { get; internal set; }
	}

	public class AlertButtonCollection : CollectionBase
	{
		public AlertButton CloseButton { get; } = new AlertButton(true) { Name = "Close" };
		public AlertButton this[int index] { get { return (AlertButton)List[index]; } }
		public int Add(AlertButton button) { return List.Add(button); }
	}

	/// <summary>The window of one alert: caption, text, image, a close button and the custom buttons.</summary>
	public class AlertForm : Form
	{
		private readonly ToolTip _toolTip = new ToolTip();

		public AlertForm(AlertControl owner, AlertInfo info)
		{
			Owner2 = owner;
			Info = info;
			FormBorderStyle = FormBorderStyle.None;
			ShowInTaskbar = false;
			TopMost = true;
			StartPosition = FormStartPosition.Manual;
			Size = new Size(350, 110);
			var area = Screen.PrimaryScreen.WorkingArea;
			// Every alert opens at the same spot in the corner of the primary screen's working
			// area, so alerts shown together overlap. DevExpress stacks them one above another.
			Location = new Point(area.Right - Width - 4, area.Bottom - Height - 4);
			// The close button is added even when ShowCloseButton is false, and no pin button is
			// added whatever ShowPinButton says. DevExpress shows or hides each button by these
			// flags.
			Buttons.Add(Buttons.CloseButton);
			foreach (AlertButton b in owner.Buttons) Buttons.Add(b);
			SetStyle(ControlStyles.ResizeRedraw | ControlStyles.OptimizedDoubleBuffer, true);
		}

		public AlertControl Owner2 { get; }
		public AlertInfo Info { get; }
		public AlertButtonCollection Buttons { get; } = new AlertButtonCollection();

		public double OpacityLevel { get { return Opacity; } set { Opacity = value; } }

		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);
			Buttons.CloseButton.Bounds = new Rectangle(Width - 18, 2, 16, 16);
			int x = 4;
			foreach (AlertButton b in Buttons)
			{
				if (b.Predefined) continue;
				b.Bounds = new Rectangle(x, Height - 22, 20, 20);
				x += 22;
			}
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			e.Graphics.FillRectangle(SystemBrushes.Info, ClientRectangle);
			e.Graphics.DrawRectangle(SystemPens.ControlDark, 0, 0, Width - 1, Height - 1);
			int textLeft = 6;
			if (Info.Image != null) { e.Graphics.DrawImage(Info.Image, 6, 24, 32, 32); textLeft = 44; }
			// Only the Font of AppearanceCaption and AppearanceText is used, and the text is
			// painted in the system info colour. DevExpress also applies the appearances' colours
			// and the hot-tracked text appearance.
			var captionFont = Owner2.AppearanceCaption.Font ?? new Font(Font, FontStyle.Bold);
			TextRenderer.DrawText(e.Graphics, Info.Caption, captionFont, new Rectangle(textLeft, 22, Width - textLeft - 6, 18), SystemColors.InfoText, TextFormatFlags.EndEllipsis);
			TextRenderer.DrawText(e.Graphics, Info.Text, Owner2.AppearanceText.Font ?? Font, new Rectangle(textLeft, 42, Width - textLeft - 6, Height - 66), SystemColors.InfoText, TextFormatFlags.WordBreak | TextFormatFlags.EndEllipsis);
			TextRenderer.DrawText(e.Graphics, "×", Font, Buttons.CloseButton.Bounds, SystemColors.InfoText);
			foreach (AlertButton b in Buttons)
				if (!b.Predefined && b.Image != null) e.Graphics.DrawImage(b.Image, b.Bounds);
			base.OnPaint(e);
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			var button = Buttons.Cast<AlertButton>().FirstOrDefault(b => b.Bounds.Contains(e.Location));
			_toolTip.SetToolTip(this, button?.Hint);
		}

		protected override void OnMouseClick(MouseEventArgs e)
		{
			var button = Buttons.Cast<AlertButton>().FirstOrDefault(b => b.Bounds.Contains(e.Location));
			if (button == Buttons.CloseButton) { Close(); return; }
			if (button != null) { Owner2.RaiseButtonClick(new AlertButtonClickEventArgs(button, Info, this)); return; }
			base.OnMouseClick(e);
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			if (Owner2.AutoFormDelay > 0)
			{
				var timer = new Timer { Interval = Owner2.AutoFormDelay };
				timer.Tick += (s, a) => { timer.Dispose(); if (!IsDisposed && !Bounds.Contains(Cursor.Position)) Close(); else if (!IsDisposed) timer.Start(); };
				timer.Start();
			}
		}

		protected override bool ShowWithoutActivation { get { return true; } }
	}

	public class AlertFormEventArgs : EventArgs
	{
		public AlertFormEventArgs(AlertForm alertForm) { AlertForm = alertForm; }
		public AlertForm AlertForm { get; }
	}
	public delegate void AlertFormEventHandler(object sender, AlertFormEventArgs e);

	public class AlertClickEventArgs : EventArgs
	{
		public AlertClickEventArgs(AlertInfo info, AlertForm alertForm) { Info = info; AlertForm = alertForm; }
		public AlertInfo Info { get; }
		public AlertForm AlertForm { get; }
	}
	public delegate void AlertClickEventHandler(object sender, AlertClickEventArgs e);

	public class AlertButtonClickEventArgs : AlertClickEventArgs
	{
		public AlertButtonClickEventArgs(AlertButton button, AlertInfo info, AlertForm alertForm) : base(info, alertForm) { Button = button; }
		public AlertButton Button { get; }
		public string ButtonName { get { return Button.Name; } }
	}
	public delegate void AlertButtonClickEventHandler(object sender, AlertButtonClickEventArgs e);

	/// <summary>Shows alert windows; raises BeforeFormShow, AlertClick and ButtonClick.</summary>
	public class AlertControl : Component
	{
		public AlertControl() { }
		public AlertControl(IContainer container) { container?.Add(this); }

		public event AlertFormEventHandler BeforeFormShow;
		public event AlertClickEventHandler AlertClick;
		public event AlertButtonClickEventHandler ButtonClick;

		public AppearanceObject AppearanceCaption { get; } = new AppearanceObject();
		public AppearanceObject AppearanceText { get; } = new AppearanceObject();
		public AppearanceObject AppearanceHotTrackedText { get; } = new AppearanceObject();
		public AlertButtonCollection Buttons { get; } = new AlertButtonCollection();
		public int AutoFormDelay { get; set; } = 7000;
		public bool AllowHotTrack { get; set; } = true;
		public bool ShowPinButton { get; set; } = true;
		public bool ShowCloseButton { get; set; } = true;

		public void Show(Form owner, AlertInfo info)
		{
			var form = new AlertForm(this, info);
			form.MouseClick += (s, e) => { if (!form.Buttons.Cast<AlertButton>().Any(b => b.Bounds.Contains(e.Location))) RaiseAlertClick(info, form); };
			BeforeFormShow?.Invoke(this, new AlertFormEventArgs(form));
			form.Show();
		}

		public void Show(Form owner, string caption, string text) { Show(owner, new AlertInfo(caption, text)); }
		public void Show(Form owner, string caption, string text, Image image) { Show(owner, new AlertInfo(caption, text, image)); }

		protected void RaiseAlertClick(AlertInfo info, AlertForm form) { AlertClick?.Invoke(this, new AlertClickEventArgs(info, form)); }

		internal void RaiseButtonClick(AlertButtonClickEventArgs e) { ButtonClick?.Invoke(this, e); }
	}
}
