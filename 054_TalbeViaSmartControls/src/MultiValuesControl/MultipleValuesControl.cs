/*
 * A WinForms user control that holds an editor of value boxes and a select button, and resolves
 * any unrecognized box text to vocabulary objects. Resolution runs when the editor validates or
 * when Enter is pressed on an unresolved box. It searches the vocabularies with the filter from
 * Init, and opens a recognition dialog whenever the search does not return exactly one match. The
 * validation result is kept in _validated, which the editor reads back through CanLeaveCallback.
 * The clipboard and selection methods pass straight to the editor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Skins;
using DevExpress.XtraEditors;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.AutoSearch;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.FlexibleCard;
using TalbeVia.Client.Core.SmartControl;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces;
using TalbeVia.Common.Client.Interfaces.VisualControlInterfaces.AutoSearch;
using TalbeVia.CommonTypes;
using TalbeVia.GuiBase;
using TalbeVia.SmartControls.AutoSearch;
using TalbeVia.SmartControls.Interfaces.MultiValuesControl;
using TalbeVia.SmartControls.Interfaces.MultiValuesControl.MVEventArgs;

namespace TalbeVia.SmartControls.MultiValuesControl
{
	public class MultipleValuesControl : BaseView
	{
		#region Design

		/// <summary>
		/// Stays null until Init is called; it is passed to the search data source, and its cache
		/// is released after each recognition pass.
		/// </summary>
		private IAutoSearchFilter _autoSearchFilter;
		/// <summary>
		/// Set only by a Validating pass that runs while NeedValidate is true; until then CanLeave
		/// returns false.
		/// </summary>
		private bool _validated;
		private System.ComponentModel.IContainer components;
		protected SimpleButton btnSelectValues;
		protected PanelControl panelControl1;
		private PanelControl panelControl2;
		private MultipleValuesEditor _multipleValuesEditor;
		#endregion

		public MultipleValuesControl()
		{
			InitializeComponent();
			// The editor asks CanLeave, and so reads the latest validation result.
			MultipleValuesEditor.CanLeaveCallback = CanLeave;
			MultipleValuesEditor.TabPress += MultipleValuesEditor_TabPress;
			NeedValidate = true;
			GotFocus += MultipleValuesControl_GotFocus;
		}

		/// <summary>
		/// Defaults to true; when false, Validating neither cancels nor changes _validated.
		/// </summary>
		public bool NeedValidate { get; set; }

		public virtual void Init(IAutoSearchFilter autoSearchFilter)
		{
			_autoSearchFilter = autoSearchFilter;
		}

		public bool IsAnyNotRecognBox()
		{
			return MultipleValuesEditor.GetAllNotRecognBoxes().Any();
		}

		/// <summary>
		/// True at once when no box is unrecognized; otherwise it runs recognition without moving
		/// focus and returns whether every box was resolved.
		/// </summary>
		public bool ValidateData()
		{
			return !IsAnyNotRecognBox() || RecognizeNames(false);
		}
		
		public void CopySelectedToClipboard()
		{
			MultipleValuesEditor.CopySelectedToClipboard();
		}

		public void PasteFromClipboard()
		{
			MultipleValuesEditor.PasteFromClipboard();
		}

		public void DeleteSelected()
		{
			MultipleValuesEditor.DeleteSelected();
		}

		public void CutSelectedToClipboard()
		{
			MultipleValuesEditor.CutSelectedToClipboard();
		}

		public void SelectAll()
		{
			MultipleValuesEditor.SelectAll();
		}

		/// <summary>
		/// Redirected to the inner panel, so the menu belongs to the area around the editor, not to
		/// the button panel.
		/// </summary>
		public override System.Windows.Forms.ContextMenu ContextMenu
		{
			get { return panelControl2.ContextMenu; }
			set { panelControl2.ContextMenu = value; }
		}

		/// <summary>
		/// Disables the control but re-enables the button, and hooks panel clicks so the context
		/// menu can still be shown.
		/// </summary>
		public void DisableEventSetMenu()
		{
			Enabled = false;
			panelControl2.MouseClick += ShowContextMenuForDefaultValuesMode;
			btnSelectValues.Enabled = true;
		}

		public void SetFocusOnReceiver(Guid id)
		{
			// Null when no tagged box has this ID.
			IMultipleValuesTextBox box = GetBoxByUserID(id);
			MultipleValuesEditor.SelectAndFocusOnBox(box);
		}

		#region Protected

        protected SubjectInfo GetSubjectInfoFromMvTextBox(IMultipleValuesTextBox box)
        {
            // Direct cast, so a tag of another type throws InvalidCastException.
            return ((SubjectInfo)(box.TagObject));
        }

        protected virtual TalbeVia.Common.Client.Interfaces.VisualControlInterfaces.NamesRecognition.IVocNamesRecognForm GetVocNamesRecognFormInstance()
        {
        	return WindowManager.GetVocNamesRecognForm();
        }

        protected IMultipleValuesTextBox GetBoxByUserID(Guid id)
        {
            return
                MultipleValuesEditor.BoxesWithTag.FirstOrDefault(
                    x => GetSubjectInfoFromMvTextBox(x).ID == id);
        }

        #endregion
        #region Privates

        private void MultipleValuesEditor_TabPress(object sender, MvTextBoxEventArgs e)
        {
            Form parentForm = FindForm();
            if (parentForm == null) return;
            // Finds the control after this one in tab order, focuses it and then sends a further
            // Tab keystroke.
            Control nextControl = parentForm.GetNextControl(this, true);
            if (nextControl == null) return;

            nextControl.Focus();
            SendKeys.Send("{TAB}");
        }

        void MultipleValuesControl_GotFocus(object sender, EventArgs e)
        {
            _multipleValuesEditor.Focus();
        }

        private void panelControl2_BackColorChanged(object sender, EventArgs e)
        {
            // Uses the skin's window color rather than the panel's new color.
            _multipleValuesEditor.BackColor = WinFormsUtils.GetSkinColor(CommonColors.Window);
        }


		private void multipleValuesEditor1_Validating(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (!NeedValidate) return;
			e.Cancel = !ValidateData();
			_validated = !e.Cancel;
			
			if(e.Cancel)
				MultipleValuesEditor.SelectNotResognizedBoxes();
		}

		private void multipleValuesEditor1_EnterOnUnresolved(object sender, EventArgs e)
		{
			if (!RecognizeNames(true))
				MultipleValuesEditor.SelectNotResognizedBoxes(); 
		}

		private bool CanLeave()
		{
			return _validated;
		}

		/// <summary>
		/// Processes every unrecognized box in turn, and only applies the results after the loop.
		/// exceptValues grows with each resolved ID, so later searches leave it out. For example,
		/// if two boxes both hold "A" and the first resolves to id X, the second box's search
		/// excludes X.
		/// </summary>
		private bool RecognizeNames(bool changeFocus)
		{
			using (var form = GetVocNamesRecognFormInstance())
			{
				var parentForm = ParentForm;
				var dataForRecognition = new Dictionary<IMultipleValuesTextBox, RecognizedObjectData>();
				var exceptValues = new List<KeyValuePair<Guid, string>>();
				var success = true;
				var vocabularies = BusinessObjects.ObjectManager.Instance.Vocabularies;
				var vocabularyNames = VocabularyAutoSearch.GetVocNames(MultipleValuesEditor.AutoSearchEntityNames);

				using (var joinedDataSource = VocabularyAutoSearch.GetDataSource(vocabularyNames, _autoSearchFilter,
				       	AutoSearchMode.Normal, null))
				{
					foreach (var box in MultipleValuesEditor.GetAllNotRecognBoxes())
					{
						var name = box.Value;
						//autoSearch
						var exceptValuesForBox = new List<KeyValuePair<Guid, string>>(exceptValues);
						exceptValuesForBox.AddRange(box.ExceptItems);
						var searchResult = joinedDataSource.Search(name, AutoSearchConfig.Default.MaxItems, exceptValuesForBox);

						IBusinessObject findedObject;

						// Exactly one hit is taken without asking; zero or several hits open the
						// dialog.
						if (searchResult.Count == 1)
						{
							var autoSearchItem = searchResult.First();
							findedObject = vocabularies[autoSearchItem.EntityName][autoSearchItem.Id];
						}
						else
						{
							var diagResult = form.ShowDialog(searchResult, MultipleValuesEditor.AutoSearchEntityNames, name, parentForm);

							if (diagResult != DialogResult.OK)
							{
								// A cancelled dialog marks the pass as failed, but the remaining
								// boxes are still processed.
								success = false;
								continue;
							}

							findedObject = form.Result;
						}

						var fullName = findedObject.Attributes.GetString("Name");
						var id = findedObject.Attributes.GetGuid("ID");
						var autoSearchItemFound = searchResult.FirstOrDefault(i => i.Id == id);
						// An object picked in the dialog that was not among the search hits falls
						// back to its plain name.
						var advancedName = autoSearchItemFound != null ? autoSearchItemFound.AdvancedText : fullName;
						// If the chosen object is one of this box's excluded items, the box is
						// emptied instead of recognized.
						if (box.ExceptItems.Any(el => el.Key == id))
							box.Text = string.Empty;
						else
						{
							dataForRecognition.Add(box, new RecognizedObjectData(findedObject, fullName, advancedName));
							exceptValues.Add(new KeyValuePair<Guid, string>(id, fullName));
						}
					}
				}

				// Runs even when success is false, so the boxes that were resolved are kept.
				if (changeFocus)
					MultipleValuesEditor.RecognizeItemListWithFocusing(dataForRecognition);
				else
					MultipleValuesEditor.RecognizeItemListWithoutChangingFocus(dataForRecognition);

				//clear cache
				if (_autoSearchFilter != null)
					_autoSearchFilter.ReleaseCache();

				return success;
			}
		}

		private void ShowContextMenuForDefaultValuesMode(object sender, EventArgs e)
		{
			var eArg = e as MouseEventArgs;
			// Right-button clicks return before the menu is shown.
			if (eArg.Button.HasFlag(MouseButtons.Right))
				return;

			if (eArg != null && ContextMenu != null)
				ContextMenu.Show(this, eArg.Location);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		/// <summary>
		/// Z-order matters: panelControl1 is added last, so it docks right first, and panelControl2
		/// fills the space that remains.
		/// </summary>
		private void InitializeComponent()
		{
			this.panelControl1 = new PanelControl();
			this.btnSelectValues = new SimpleButton();
			this.panelControl2 = new PanelControl();
			this._multipleValuesEditor = new MultipleValuesEditor();
			((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
			this.panelControl1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.panelControl2)).BeginInit();
			this.panelControl2.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelControl1
			// 
			this.panelControl1.Appearance.BackColor = System.Drawing.Color.Transparent;
			this.panelControl1.Appearance.Options.UseBackColor = true;
			this.panelControl1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.panelControl1.CausesValidation = false;
			this.panelControl1.Controls.Add(this.btnSelectValues);
			this.panelControl1.Dock = DockStyle.Right;
			this.panelControl1.Location = new System.Drawing.Point(453, 0);
			this.panelControl1.Name = "panelControl1";
			this.panelControl1.Size = new System.Drawing.Size(200, 63);
			this.panelControl1.TabIndex = 2;
			this.panelControl1.TabStop = false;
			// 
			// btnSelectValues
			// 
			this.btnSelectValues.CausesValidation = true;
			this.btnSelectValues.Dock = DockStyle.Top;
			this.btnSelectValues.Location = new System.Drawing.Point(0, 0);
			this.btnSelectValues.Name = "btnSelectValues";
			this.btnSelectValues.Size = new System.Drawing.Size(200, 23);
			this.btnSelectValues.TabIndex = 2;
			this.btnSelectValues.Text = "btnSelectValues";
			this.btnSelectValues.TabStop = false;
			// 
			// panelControl2
			// 
			this.panelControl2.Controls.Add(this._multipleValuesEditor);
			this.panelControl2.Dock = DockStyle.Fill;
			this.panelControl2.Location = new System.Drawing.Point(0, 0);
			this.panelControl2.Name = "panelControl2";
			this.panelControl2.Size = new System.Drawing.Size(453, 63);
			this.panelControl2.TabIndex = 3;
			this.panelControl2.TabStop = false;
			this.panelControl2.BackColorChanged += new EventHandler(this.panelControl2_BackColorChanged);
			// 
			// multipleValuesEditor1
			// 
			this._multipleValuesEditor.AutoScroll = true;
			this._multipleValuesEditor.Cursor = Cursors.IBeam;
			this._multipleValuesEditor.Dock = DockStyle.Fill;
			this._multipleValuesEditor.Location = new System.Drawing.Point(2, 2);
			this._multipleValuesEditor.Name = "multipleValuesEditor1";
			this._multipleValuesEditor.Size = new System.Drawing.Size(449, 59);
			this._multipleValuesEditor.TabIndex = 1;
			this._multipleValuesEditor.TabStop = false;
			this._multipleValuesEditor.Validating += new System.ComponentModel.CancelEventHandler(this.multipleValuesEditor1_Validating);
			this._multipleValuesEditor.EnterOnUnresolved += new EventHandler<MvTextBoxEventArgs>(this.multipleValuesEditor1_EnterOnUnresolved);
			// 
			// MultipleValuesControl
			// 
			this.BackColor = System.Drawing.Color.Transparent;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.panelControl2);
			this.Controls.Add(this.panelControl1);
			this.Name = "MultipleValuesControl";
			this.Size = new System.Drawing.Size(653, 63);
			((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
			this.panelControl1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.panelControl2)).EndInit();
			this.panelControl2.ResumeLayout(false);
			this.ResumeLayout(false);
		}

        #endregion
        #region ProperptyEvents

		/// <summary>
		/// Exposes the editor through its interface, for use by derived controls.
		/// </summary>
		protected IMultipleValuesEditor MultipleValuesEditor
		{
			get { return _multipleValuesEditor; }
		}
#endregion
	}
}
