/*
 * A WinForms tab that shows a file object's general properties: its type caption, file name, icon
 * and attributes, with the attributes handed to an embedded FilePropGeneral control. DisplayData
 * fills the controls from DisplayedFile, and ObjectChanged repaints them. Edits follow BeginEdit,
 * then ValidateControl, HasChanges and ApplyChanges, then EndEdit. The file name is edited here
 * only for DocumentFile objects, and every other edit step is passed on to the embedded control.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonConstants;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.GuiBase;
using TalbeVia.GuiBase.Interfaces;
using TalbeVia.Repository;
using TalbeVia.SmartControls.Interfaces;
using log4net;

namespace TalbeVia.SmartControls
{
	/// <summary>
	/// Закладка общих свойств файла
	/// </summary>
	public class FilePropGeneralTab : ProcessorView
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		/// <summary>
		/// Holds the last result of DisplayedFile, so the cast is redone only when DisplayedObject
		/// changes.
		/// </summary>
		private IFileSource _displayedFile;
		private TextEdit txtName;
		private PanelControl pnlHolder;
		private PictureBox imgType;
		private FilePropGeneral fileProperties;
		private Label lblObjectType;

		/// <summary>
		/// Режим загрузки данных
		/// </summary>
		protected override string LoadMode
		{
			// Asks the loader for all attributes, which the embedded attribute control needs.
			get { return "AllAttributes"; }
		}

		/// <summary>
		/// Схема загрузки дочерних объектов отображаемого объекта
		/// </summary>
		protected override LoadSchema LoadSchema
		{
			get
			{
				LoadSchema ret;
				// Folders of the Common class also load their subfolders, creation time and
				// creator.
				if (InstructionFolder.IsFolderOfClass(DisplayedObject, InstructionConstants.FolderClass.Common))
				{
					ret = new LoadSchema("INSTRUCTIONFOLDER", GroupAttributes.ForceExecution, "SUBFOLDERS", "CreateDateTime", "Creator");
				}
				else
				{
					// Objects of any other kind load without child collections.
					ret = new LoadSchema(GroupAttributes.ForceExecution);
				}
				return ret;
			}
		}

		/// <summary>
		/// Основной визуальный контрол, отображающий данные
		/// </summary>
		protected override Control DataControl
		{
			get { return pnlHolder; }
		}

		private IFileSource DisplayedFile
		{
			get
			{
				// The cast is cached while DisplayedObject stays the same object; while DisplayedObject is not an IFileSource
				// it is tried again on each read.
				if (!ReferenceEquals(_displayedFile, DisplayedObject))
				{
					_displayedFile = DisplayedObject as IFileSource;
				}
				return _displayedFile;
			}
		}

		/// <summary>
		/// Конструктор
		/// </summary>
		public FilePropGeneralTab()
		{
			log.Debug("Конструктор, вход");
			InitializeComponent();
			// The tab starts with no object, so DisplayData skips filling until one is set.
			DisplayedObject = null;
			// Custom paint handler so the read-only name box draws with a transparent look.
			txtName.Paint += WinFormsUtils.TransparentTextEditPaint;
			log.Debug("Конструктор, выход");
		}

		/// <summary>
		/// Отображение данных объекта
		/// </summary>
		protected override void DisplayData()
		{
			log.Debug("Метод DisplayData, вход");
			if (DisplayedFile != null)
			{
				// The caption comes from the repository entity for the object's type, not from the
				// file itself.
				lblObjectType.Text = SessionContext.CurrentContext.RepositoryManager.GetEntity(DisplayedFile.ObjectType).Caption;

				txtName.Text = DisplayedFile.FileName;

				System.Drawing.Icon icon = FileIconExtractor.GetLargeIcon(DisplayedFile.Extension);
				// With no icon for the extension, the earlier image stays in place.
				if (icon != null)
				{
					imgType.Image = icon.ToBitmap();
				}

				// Attributes are set before the object, so the embedded control has them when the
				// object arrives.
				fileProperties.CollectionAttribute = DisplayedFile.Attributes;
				fileProperties.DisplayedObject = DisplayedObject;
			}
			base.DisplayData();
			log.Debug("Метод DisplayData, выход");
		}

		/// <summary>
		/// Произошли изменения в объекте, обработать изменения
		/// </summary>
		/// <param name="members">Измененные атрибуты</param>
		protected override void ObjectChanged(IList<IDataMember> members)
		{
			base.ObjectChanged(members);
			// Repaints only when no display is already under way, so DisplayData is not nested
			// inside itself.
			if (!IsDisplaying)
				DisplayData();
		}

		/// <summary>
		/// Перевод визуального контрола в состояние редактирования
		/// </summary>
		public override void BeginEdit()
		{
			DocumentFile file = DisplayedObject as DocumentFile;
			if (file != null)
			{
				// The name box stays read-only unless the file grants the right to rename it.
				txtName.Properties.ReadOnly = !file.CheckChangeNameRight();
			}
			// BeginEdit can come before any DisplayData has handed the object to the embedded
			// control.
			if (fileProperties.DisplayedObject == null)
				fileProperties.DisplayedObject = DisplayedObject;
			fileProperties.BeginEdit();
		}

		/// <summary>
		/// Завершить редактирование
		/// </summary>
		public override void EndEdit()
		{
			if (DisplayedObject is DocumentFile)
			{
				// Leaving edit mode always locks the name again, whatever the rename right was.
				txtName.Properties.ReadOnly = true;
			}
			if (fileProperties.DisplayedObject == null)
				fileProperties.DisplayedObject = DisplayedObject;
			fileProperties.EndEdit();
		}

		public override bool ValidateControl()
		{
			// A name that is empty or only whitespace is rejected, for example "   " trims to
			// empty; other file kinds skip this check.
			if (DisplayedObject is DocumentFile && txtName.Text.Trim() == string.Empty)
			{
				ResourceMessageBox.Show(this, "errNoFileName", "captionWarning", MessageBoxButtons.OK,
										MessageBoxIcon.Warning);
				txtName.Focus();
				return false;
			}
			return true;
		}

		public override bool HasChanges()
		{
			return DisplayedFile.FileName != txtName.Text || fileProperties.HasChanges();
		}

		public override void ApplyChanges()
		{
			if (DisplayedObject is DocumentFile)
			{
				// Only a DocumentFile gets its name written back, matching the files whose name
				// box BeginEdit can unlock.
				DisplayedFile.FileName = txtName.Text;
			}
			fileProperties.ApplyChanges();
		}

		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.txtName = new DevExpress.XtraEditors.TextEdit();
			this.pnlHolder = new DevExpress.XtraEditors.PanelControl();
			this.fileProperties = new TalbeVia.SmartControls.FilePropGeneral();
			this.lblObjectType = new System.Windows.Forms.Label();
			this.imgType = new System.Windows.Forms.PictureBox();
			((System.ComponentModel.ISupportInitialize)(this.txtName.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pnlHolder)).BeginInit();
			this.pnlHolder.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.imgType)).BeginInit();
			this.SuspendLayout();
			//
			// lblNoElements
			//
			this.lblNoElements.Size = new System.Drawing.Size(512, 472);
			//
			// txtName
			//
			this.txtName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.txtName.Location = new System.Drawing.Point(42, 22);
			this.txtName.Name = "txtName";
			this.txtName.Properties.ReadOnly = true;
			this.txtName.Size = new System.Drawing.Size(464, 20);
			this.txtName.TabIndex = 2;
			//
			// pnlHolder
			//
			this.pnlHolder.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
			this.pnlHolder.Controls.Add(this.fileProperties);
			this.pnlHolder.Controls.Add(this.lblObjectType);
			this.pnlHolder.Controls.Add(this.imgType);
			this.pnlHolder.Controls.Add(this.txtName);
			this.pnlHolder.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlHolder.Location = new System.Drawing.Point(0, 0);
			this.pnlHolder.Name = "pnlHolder";
			this.pnlHolder.Size = new System.Drawing.Size(512, 472);
			this.pnlHolder.TabIndex = 1;
			this.pnlHolder.Visible = false;
			//
			// fileProperties
			//
			this.fileProperties.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.fileProperties.BlankView = null;
			this.fileProperties.DisplayedObject = null;
			this.fileProperties.HasBlank = false;
			this.fileProperties.Location = new System.Drawing.Point(0, 48);
			this.fileProperties.Name = "fileProperties";
			this.fileProperties.Size = new System.Drawing.Size(512, 424);
			this.fileProperties.TabIndex = 37;
			//
			// lblObjectType
			//
			this.lblObjectType.Location = new System.Drawing.Point(44, 6);
			this.lblObjectType.Name = "lblObjectType";
			this.lblObjectType.Size = new System.Drawing.Size(120, 13);
			this.lblObjectType.TabIndex = 36;
			this.lblObjectType.Text = "lblObjectType";
			//
			// imgType
			//
			this.imgType.Location = new System.Drawing.Point(6, 6);
			this.imgType.Name = "imgType";
			this.imgType.Size = new System.Drawing.Size(32, 32);
			this.imgType.TabIndex = 20;
			this.imgType.TabStop = false;
			//
			// FilePropGeneralTab
			//
			this.Controls.Add(this.pnlHolder);
			this.Name = "FilePropGeneralTab";
			this.Size = new System.Drawing.Size(512, 472);
			this.Controls.SetChildIndex(this.lblNoElements, 0);
			this.Controls.SetChildIndex(this.pnlHolder, 0);
			((System.ComponentModel.ISupportInitialize)(this.txtName.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pnlHolder)).EndInit();
			this.pnlHolder.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.imgType)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			// The object is cleared after the base dispose, and only on an explicit dispose, not
			// from a finalizer.
			if (disposing)
			{
				log.Debug("Dispose");
				DisplayedObject = null;
				log.Debug("Dispose, return");
			}
		}
	}
}
