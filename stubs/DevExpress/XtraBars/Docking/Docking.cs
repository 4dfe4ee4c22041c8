// Stand-in for the DevExpress library: dock panels docked to a side of the form, shown or hidden.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraBars.Docking
{
	public enum DockingStyle { Float, Top, Bottom, Left, Right, Fill }
	public enum DockVisibility { Visible, Hidden, AutoHide }

	/// <summary>The client area of a dock panel.</summary>
	public class ControlContainer : Panel
	{
		public ControlContainer() { Dock = DockStyle.Fill; }
	}

	/// <summary>Panel with a caption, docked to a side; Visibility shows or hides it.</summary>
	public class DockPanel : Panel
	{
		private DockingStyle _dock = DockingStyle.Left;
		private DockVisibility _visibility = DockVisibility.Visible;
		private readonly Label _caption = new Label { Dock = DockStyle.Top, Height = 20, TextAlign = ContentAlignment.MiddleLeft, BackColor = SystemColors.ActiveCaption, ForeColor = SystemColors.ActiveCaptionText };
		private ControlContainer _container;

		public DockPanel()
		{
			Controls.Add(_caption);
			Appearance.Changed += (s, e) => Appearance.ApplyTo(this);
		}

		public DockManager DockManager { get; internal set; }
		public Guid ID { get; set; } = Guid.NewGuid();
		public Size OriginalSize { get; set; }
		public AppearanceObject Appearance { get; } = new AppearanceObject();

		public ControlContainer ControlContainer
		{
			get
			{
				if (_container == null) foreach (Control c in Controls) if (c is ControlContainer) _container = (ControlContainer)c;
				if (_container == null) { _container = new ControlContainer(); Controls.Add(_container); _container.BringToFront(); }
				return _container;
			}
		}

		public override string Text { get { return _caption.Text; } set { _caption.Text = value; } }

		public new DockingStyle Dock
		{
			get { return _dock; }
			set
			{
				_dock = value;
				// Float falls to DockStyle.None here, so the panel stays inside the form at its
				// own bounds; the library moves a floating panel into a window of its own.
				base.Dock = value == DockingStyle.Top ? DockStyle.Top : value == DockingStyle.Bottom ? DockStyle.Bottom : value == DockingStyle.Right ? DockStyle.Right : value == DockingStyle.Fill ? DockStyle.Fill : value == DockingStyle.Left ? DockStyle.Left : DockStyle.None;
			}
		}

		public DockVisibility Visibility
		{
			get { return _visibility; }
			set
			{
				if (_visibility == value) return;
				_visibility = value;
				// AutoHide leaves the panel fully shown here; the library collapses an auto-hidden
				// panel to a tab along the form's edge and slides it out on demand.
				Visible = value != DockVisibility.Hidden;
			}
		}

		public new void Show() { Visibility = DockVisibility.Visible; }

		public void HideImmediately() { Visibility = DockVisibility.Hidden; }

		public new void Hide() { Visibility = DockVisibility.Hidden; }

		protected override void OnControlAdded(ControlEventArgs e)
		{
			base.OnControlAdded(e);
			if (e.Control is ControlContainer) e.Control.BringToFront();
		}
	}

	public class DockPanelCollection : CollectionBase
	{
		private readonly DockManager _manager;

		internal DockPanelCollection(DockManager manager) { _manager = manager; }

		public DockPanel this[int index] { get { return (DockPanel)List[index]; } }
		public int Add(DockPanel panel) { return List.Add(panel); }
		public void AddRange(DockPanel[] panels) { foreach (var p in panels) List.Add(p); }

		protected override void OnInsertComplete(int index, object value) { ((DockPanel)value).DockManager = _manager; _manager.Attach((DockPanel)value); }
	}

	/// <summary>Puts its panels on the form, docked to their sides.</summary>
	public class DockManager : Component, ISupportInitialize
	{
		private Control _form;

		public DockManager() { RootPanels = new DockPanelCollection(this); }
		public DockManager(IContainer container) : this() { container?.Add(this); }
		public DockManager(ContainerControl form) : this() { Form = form; }

		public DockPanelCollection RootPanels { get; }
		public List<string> TopZIndexControls { get; } = new List<string>();

		public Control Form
		{
			get { return _form; }
			set { _form = value; foreach (DockPanel p in RootPanels) Attach(p); }
		}

		/// <summary>A new panel docked to a side of the form.</summary>
		public DockPanel AddPanel(DockingStyle dock)
		{
			var panel = new DockPanel { Dock = dock, Size = new Size(200, 200) };
			RootPanels.Add(panel);
			return panel;
		}

		internal void Attach(DockPanel panel)
		{
			if (_form != null && panel.Parent == null) { _form.Controls.Add(panel); panel.SendToBack(); }
		}

		void ISupportInitialize.BeginInit() { }
		void ISupportInitialize.EndInit() { }
	}
}
