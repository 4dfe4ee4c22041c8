/*
 * Gives a button that drives a TalbeviaTableView sitting beside it under the same parent. When the
 * control is created it finds that table by name and subscribes to its SelectionChanged event.
 * After that, each selection change turns the button on or off through the table's Can* check for
 * the chosen Action. A click can first ask a yes/no question, then runs the matching row operation
 * on the table. ButtonTableEditor gives the designer a drop-down of sibling tables and writes the
 * picked site name into Table, which must be set before the control is created.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using DevExpress.XtraEditors;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces;
using TalbeVia.GuiBase;
using TalbeVia.VisualControls.Interfaces;

namespace TalbeVia.VisualControls
{
	[TalbeViaCategoryAttribute("Простые элементы")]
	[TypeConverter(typeof(ControlConverter))]
	[PropertyTab(typeof(EventsTab), PropertyTabScope.Component)]
	[TalbeViaVisualControlAttribute("Button")]
	[TalbeViaDisplayNameAttribute("Кнопка")]
	[TalbeViaDescriptionAttribute("Элемент для отображения кнопки")]
	public class TalbeViaButton : SimpleButton, IWebView
	{
		#region Поля
		/// <summary>
		/// Set in OnCreateControl and cleared in Dispose. It stays null when no sibling matched,
		/// and then OnClick does nothing for the table.
		/// </summary>
		private TalbeviaTableView _attachedTableView;
		/// <summary>
		/// Its delegate writes an image back into BackgroundImage, so the byte and string setters
		/// below can restore the picture through it.
		/// </summary>
		private readonly ImageConverter imageSaver;
		/// <summary>
		/// Starts as true; nothing in this class reads it except the property.
		/// </summary>
		private bool webVisibility = true;
		#endregion

		#region Конструктор

		public TalbeViaButton()
		{
			imageSaver = new ImageConverter(delegate(Control control, Image image)
			                                                          	{
			                                                          		control.BackgroundImage = image;
			                                                          	});
		}

		#endregion

		#region Свойства
		[Browsable(false)]
		public Control Control
		{
			get { return this; }
		}
		[Browsable(false)]
		public string ControllerType
		{
			get {
				return "";
			}

			set {	}
		}

		[Editor(typeof(ButtonTableEditor), typeof(UITypeEditor))]
		[DisplayName("Таблица")]
		[Category("Основные свойства")]
		public string Table { get; set; }

		[Category("Основные свойства")]
		[DisplayName("Действие")]
		public ButtonAction? Action { get; set; }

		[Category("Основные свойства")]
		[DisplayName("Вопрос подтверждения")]
		public string ConfirmationQuestion { get; set; }

		#endregion

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override Image BackgroundImage
		{
			get
			{
				// Reading this property changes state. Whenever an image is present, a Default or
				// Office2003 style becomes Simple and the back colour becomes transparent, so the
				// image shows through.
				Image image = base.BackgroundImage;
				if (image != null)
				{
					if (ButtonStyle == DevExpress.XtraEditors.Controls.BorderStyles.Default ||
					    ButtonStyle == DevExpress.XtraEditors.Controls.BorderStyles.Office2003)
					{
						ButtonStyle = DevExpress.XtraEditors.Controls.BorderStyles.Simple;
					}
					Appearance.BackColor = Color.Transparent;
					Appearance.Options.UseBackColor = true;
				}
				return image;
			}

			set
			{
				// The base control gets the image first, then imageSaver is told, so what it
				// serializes follows the current picture.
				base.BackgroundImage = value;
				imageSaver.OnSetImage(value);
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public byte[] SaveBackGroundImage
		{
			// Image data in both forms passes only through imageSaver; each setter hands it this
			// control to rebuild the image on.
			get
			{
				return imageSaver.GetBytes();
			}

			set
			{
				imageSaver.SetBytes(this, value);
			}
		}

		public string[] SaveBackGroundImageString
		{
			get
			{
				return imageSaver.GetString();
			}

			set
			{
				imageSaver.SetString(this, value);
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IFlexibleCardView ParentFlexibleCard
		{
			get
			{
				// Starts at the button itself and climbs Parent links. It returns the first
				// control that implements IFlexibleCardView, or null once a control with no parent
				// is reached.
				var cont = (Control)this;
				
				while (!(cont is IFlexibleCardView))
				{
					if (cont.Parent == null)
					{
						return null;
					}
					cont = cont.Parent;
				}
				return cont as IFlexibleCardView;
			}
		}
		public bool WebVisibility
		{
			get { return webVisibility; }
			set { webVisibility = value; }
		}
		#region Доп. методы

		protected override void OnCreateControl()
		{
			base.OnCreateControl();
			// The table is resolved once, when the control is created, by matching Table against
			// the Name of TalbeviaTableView siblings under the same Parent. A table elsewhere on
			// the form, or one renamed later, is not found.
			_attachedTableView = GetAttachedTableView();

			// A starting state is set before the first UpdateStatus call: enabled for Add,
			// disabled for any other action or for no Action. When Action is null, UpdateStatus
			// changes nothing, so the button stays disabled.
			if (_attachedTableView != null)
			{
				if (Action != null)
				{

                    if (Action.Value == ButtonAction.Add)
                    {
                        this.Enabled = true;
                    }
                    else
                    {
                        this.Enabled = false;
                    }
				}
				else
				{
					this.Enabled = false;
				}

				_attachedTableView.SelectionChanged += OnTalbeviaTableViewSelectionChanged;
				UpdateStatus();
			}
		}

		/// <summary>
		/// Unsubscribing here stops the table from holding this button and calling it after
		/// disposal.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			if (disposing)
			{
				if (_attachedTableView != null)
				{
					_attachedTableView.SelectionChanged -= OnTalbeviaTableViewSelectionChanged;
					_attachedTableView = null;
				}
			}
		}

		/// <summary>
		/// Uses Parent without a null check, so it needs the control to already sit in a container.
		/// When several views share the name, the first one in Controls order wins.
		/// </summary>
		private TalbeviaTableView GetAttachedTableView()
		{
			return Parent.Controls
				.OfType<TalbeviaTableView>()
				.FirstOrDefault(ltv => ltv.Name == Table);
		}

		private void OnTalbeviaTableViewSelectionChanged(object sender, EventArgs e)
		{
			UpdateStatus();
		}

		/// <summary>
		/// Needs _attachedTableView to be set; it is only called once the table has been found. An
		/// Action outside the five handled values throws.
		/// </summary>
		private void UpdateStatus()
		{
			if (Action != null)
			{
				switch (Action.Value)
				{
					case ButtonAction.Add:
						Enabled = _attachedTableView.CanAdd();
						break;
					case ButtonAction.Remove:
						Enabled = _attachedTableView.CanDelete();
						break;
					case ButtonAction.MoveUp:
						Enabled = _attachedTableView.CanMoveUp();
						break;
					case ButtonAction.MoveDown:
						Enabled = _attachedTableView.CanMoveDown();
						break;
					case ButtonAction.ViewInfo:
						Enabled = _attachedTableView.CanViewInfo();
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
		}

		protected override void OnClick(EventArgs e)
		{
			// Any answer other than Yes returns before base.OnClick, so Click event handlers do
			// not run either.
			if (!string.IsNullOrWhiteSpace(ConfirmationQuestion))
			{
				var result = ResourceMessageBox.ShowQuestion(this, ConfirmationQuestion, MessageBoxButtons.YesNo);
				if (result != DialogResult.Yes)
				{
					return;
				}
			}

			// With no Action or an empty Table, no table operation runs, but Click is still
			// raised. When both are set but no table was found, the method returns without raising
			// Click.
			if (Action != null && !string.IsNullOrEmpty(Table))
			{
				if (_attachedTableView == null)
				{
					return;
				}

				switch (Action.Value)
				{
					case ButtonAction.Add:
						_attachedTableView.AddRow();
						break;
					case ButtonAction.Remove:
						_attachedTableView.DeleteSelectedRow();
						break;
					case ButtonAction.MoveUp:
						_attachedTableView.MoveSelectedRowUp();
						break;
					case ButtonAction.MoveDown:
						_attachedTableView.MoveSelectedRowDown();
						break;
					case ButtonAction.ViewInfo:
						_attachedTableView.ShowSelectedRowInfo();
						break;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}

			// Click handlers run only after the table operation has finished.
			base.OnClick(e);
		}
		#endregion
	}
	/// <summary>
	/// Design-time editor for the Table property. It shows a borderless list of sibling table views
	/// inside the property grid's drop-down.
	/// </summary>
	public class ButtonTableEditor : UITypeEditor
	{
		private class ChildItem
		{
			private TalbeviaTableView child;
			public ChildItem(TalbeviaTableView value)
			{
				child = value;
			}
			public TalbeviaTableView Child
			{
				get
				{
					return child;
				}
			}


			public override string ToString()
			{
				// The site name is both the text shown in the list and the value EditValue stores
				// in Table.
				return child.Site.Name;
			}
		}

		private class ChildListBox : ListBox
		{
			private IWindowsFormsEditorService editorService;

			/// <summary>
			/// EditValue reads this flag after the drop-down closes, to tell a real choice apart
			/// from a dismissal.
			/// </summary>
			public bool IsItemSelected;

			public ChildListBox(IWindowsFormsEditorService editorService)
			{
				BorderStyle = BorderStyle.None;
				this.editorService = editorService;
			}

			/// <summary>
			/// A click counts as a choice and closes the drop-down right away.
			/// </summary>
			protected override void OnClick(EventArgs e)
			{
				base.OnClick(e);
				IsItemSelected = true;
				if (editorService != null)
				{
					editorService.CloseDropDown();
				}
			}

			protected override void OnMouseMove(MouseEventArgs e)
			{
				base.OnMouseMove(e);
				// Hover moves the selection to the item under the pointer. IndexFromPoint returns
				// -1 over empty space, and then the selection is left as it is.
				int index = IndexFromPoint(e.Location);
				if (index != -1)
				{
					this.SelectedIndex = index;
				}
			}

			protected override void OnPreviewKeyDown(PreviewKeyDownEventArgs e)
			{
				// Escape clears the selection, so SelectedItem is null and EditValue keeps the old
				// value. Enter only marks the current item as chosen.
				if (e.KeyCode == Keys.Escape)
				{
					this.SelectedIndex = -1;
				}
				else if (e.KeyCode == Keys.Enter)
				{
					IsItemSelected = true;
				}
				base.OnPreviewKeyDown(e);
			}
		}

		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			var editorService = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
			// Only TalbeviaTableView controls under the same parent are offered, the same scope
			// GetAttachedTableView searches.
			var parent = (context.Instance as Control).Parent;
			var tableViews = parent.Controls.OfType<TalbeviaTableView>();
			var listBox = new ChildListBox(editorService);

			foreach (var tableView in tableViews)
			{
				var index = listBox.Items.Add(new ChildItem(tableView));
				if (tableView.Equals(value))
				{
					listBox.SelectedIndex = index;
				}
			}

			// Blocks until the drop-down closes, then IsItemSelected and SelectedItem are read.
			editorService.DropDownControl(listBox);

			// The site name of the picked table is stored in Table. Unless an item was clicked or
			// chosen with Enter, the old value is kept.
			return listBox.IsItemSelected && listBox.SelectedItem != null ? ((ChildItem)listBox.SelectedItem).Child.Site.Name : value;
		}

		/// <summary>
		/// Makes the property grid show a drop-down arrow for Table instead of a modal dialog.
		/// </summary>
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}
	}
}
