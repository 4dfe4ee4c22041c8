/*
 * Shows the file objects held by a business object's attribute as a small-icon list, one item per
 * object, labelled with its name plus the lowercased extension and given an icon picked by
 * extension. Setting Value clears the list. When the value has data and the attribute is an
 * IChild, it refills the list from the bound business object's container under the attribute's
 * name, then sizes the list to fit its items. Focus changes on the inner list are raised again as
 * FileGotFocus and FileLostFocus, and gaining focus also selects an item. Edit mode turns the
 * list's Enabled state on or off, and only linked, reference or child attributes pass
 * CanDisplayAttribute.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.Design;

using DevExpress.XtraEditors.DXErrorProvider;
using DevExpress.XtraEditors.Controls;
using TalbeVia.Repository;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.GuiBase;
using TalbeVia.VisualControls.Utils;
using TalbeVia.VisualControls.Interfaces;

namespace TalbeVia.VisualControls
{

	/// <summary>
    /// Предназначен для отображения Файлов
	/// </summary>
    [TalbeViaCategoryAttribute("Простые элементы")]
    [TalbeViaVisualControlAttribute("FileList")]
    [PropertyTab(typeof(EventsTab), PropertyTabScope.Component)]
    [TalbeViaDisplayName("Список файлов")]
    [TalbeViaDescription("Элемент для отображения файлов")]
	[TypeConverter(typeof(ControlConverter))]
    public class TalbeViaFileList : TalbeViaBaseAttributeView
	{
        /// <summary>
        /// Возникает при получении фокуса файлом, включётым в реквизит
        /// </summary>
		public event EventHandler FileGotFocus;
        /// <summary>
        /// Возникает при потере фокуса файлом, включённым в реквизит
        /// </summary>
        public event EventHandler FileLostFocus;

		/// <summary>
		/// Backing store for Filter; this class only reads and writes it through that property.
		/// </summary>
		private IConstraint variantsFilter = null;
		/// <summary>
		/// Backing store for SourceChild.
		/// </summary>
		private IChild source = null;


		private AttributeColumnCollection attributeColumns = new AttributeColumnCollection();
		private AttributeRowCollection attributeRows = new AttributeRowCollection();
        private Dictionary<Guid, AttributeValue> dctVariants = new Dictionary<Guid, AttributeValue>();
        private List<Guid> listIDs = new List<Guid>();
		/// <summary>
		/// Last value given to Value; the getter returns it exactly as stored.
		/// </summary>
		private AttributeValue _value;
		private System.ComponentModel.IContainer components;
		private ListView listViewFiles;

        #region [ Конструкторы и деструкторы ]

        #region public TalbeViaFileList()

        /// <summary>
        /// Конструктор
        /// </summary>
        public TalbeViaFileList()
        {
            // Must run before the lines below, because it creates listViewFiles, which they use.
            InitializeComponent();

            // The list draws its icons from the shared image list, so the indexes that
            // FillListFiles gets from ImageManager refer to images in this list.
            listViewFiles.SmallImageList = ImageManager.Instance.SmallImageList;

            listViewFiles.ItemActivate += new EventHandler(FilesActivate);
            // Focus changes on the inner list are passed on through this control's own
            // FileGotFocus and FileLostFocus events.
            listViewFiles.GotFocus += new EventHandler(FilesGotFocus);
            listViewFiles.LostFocus += new EventHandler(FilesLostFocus);
        }

        #endregion

        #endregion


        #region [ Обработчики событий списка файлов ]

        /// <summary>
        /// Rebuilds the list from dataTable; ext and name are the attribute keys that hold the
        /// extension and base name. For example, Name "report" and Extension "PDF" give the label
        /// "report.pdf", while the icon lookup uses the extension as read ("PDF"). A null dataTable
        /// leaves the list empty.
        /// </summary>
        public void FillListFiles(IObjectList dataTable, string ext, string name)
        {
            // BeginUpdate and EndUpdate stop repainting while items are rebuilt; Clear also
            // removes any columns.
            listViewFiles.BeginUpdate();
            listViewFiles.Clear();
            if (dataTable != null)
            {
                ListViewItem newItem;
                string sExt;
                string fileName;
                foreach (IBusinessObject businessObject in dataTable)
                {
                    // The "as" casts give null for values that are not strings. With an empty
                    // extension the dot is left out, so a file "notes" with no extension is shown
                    // as "notes".
                    sExt = businessObject.Attributes[ext] as string;
                    fileName = businessObject.Attributes[name] as string;
                    if (!String.IsNullOrEmpty(sExt))
                    {
                        fileName += '.' + sExt.ToLower();
                    }
                    newItem = listViewFiles.Items.Add(fileName, ImageManager.Instance["FileGroup", sExt]);
                    // The Tag keeps the source business object, so code that reads the item can
                    // get back to it.
                    newItem.Tag = businessObject;
                }
            }
            listViewFiles.EndUpdate();
        }

        /// <summary>
        /// Задает размер списка в соответствии с количеством файлов
        /// </summary>
        public void ResizeFilesList(int maxHeight)
        {
            // maxHeight works as a lower bound. Each item's bottom edge (Y + Height) can raise it.
            // For example, with maxHeight 0 and item bottoms of 18 and 36, the height becomes 36.
            // Scrollable is false, so this sizing is what makes every item visible.
            int itemsHeight = 0;
            Rectangle itemRect;
            for (int index = 0; index < listViewFiles.Items.Count; index++)
            {
                itemRect = listViewFiles.GetItemRect(index);
                itemsHeight = itemRect.Height + itemRect.Y;
                if (maxHeight < itemsHeight)
                {
                    maxHeight = itemsHeight;
                }
            }

            listViewFiles.Height = maxHeight;
            // The host control gets the same height, so the list is never cut off by its parent.
            this.Height = maxHeight;
        }

        public bool IsNotEmpty()
        {
            return listViewFiles.Items.Count > 0;
        }

        private void FilesActivate(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The subscriber is told first, and then an item is selected. HideSelection is false, so
        /// the highlight stays after focus leaves.
        /// </summary>
        private void FilesGotFocus(object sender, EventArgs e)
        {
            if (FileGotFocus != null)
                FileGotFocus(sender, e);
            if (listViewFiles.FocusedItem != null)
            {
                listViewFiles.FocusedItem.Selected = true;
            }
            else
            {
                // With nothing focused, the first item is selected; an empty list selects nothing.
                if (listViewFiles.Items.Count > 0)
                {
                    listViewFiles.Items[0].Selected = true;
                }
            }
        }

        private void FilesLostFocus(object sender, EventArgs e)
        {
            if (FileLostFocus != null)
                FileLostFocus(sender, e);
        }


        /// <summary>
        /// Adds file on a new line with a leading space. Both branches put "\n " in front, so ""
        /// then "a" then "b" gives "\n a\n b".
        /// </summary>
        private string AddLooserFile(string allFiles, string file)
        {
            if (allFiles == "")
            {
                allFiles = "\n " + file;
            }
            else
            {
                allFiles = allFiles + "\n " + file;
            }
            return allFiles;
        }


        #endregion


        #region [ Свойства ]


        #region public TalbeVia.Repository.IConstraint Filter

		/// <summary>
		/// Фильтр
		/// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[Category("Основные свойства")]
        [ReadOnly(true)]
		[DisplayName("Фильтр")]
		public TalbeVia.Repository.IConstraint Filter
		{
			get
			{
				return variantsFilter;
			}
			set
			{
				variantsFilter = value;
			}
		}
		#endregion

		#region public TalbeVia.Repository.IChild SourceChild

		/// <summary>
		/// Список объектов, список которых заполняет реквизит
		/// </summary>
		[DisplayName("Список объектов")]
		[Category("Основные свойства")]
		[Editor(typeof(TypeEditors.ChildEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public TalbeVia.Repository.IChild SourceChild
		{
			get
			{
				return source;
			}
			set
			{
				source = value;
			}

		}
		#endregion

		#endregion

		#region [ Переопределяемые методы и св-ва ]

		#region public override TalbeVia.VisualControls.Interfaces.AttributeValue Value

		/// <summary>
		/// Возвращает и задает значение элемента
		/// </summary>
		public override AttributeValue Value
		{
			get
			{
				return this._value;
			}
			set
			{
				// The list is cleared before any refill, so a null PhysicalValue or a non-IChild
				// attribute leaves it empty.
				this._value = value;
                this.listViewFiles.Items.Clear();
                if (value.PhysicalValue != null && this.Attribute is IChild)
                {
                    // Reads the object list stored under the attribute's name from the bound
                    // business object, which is cast to IObjectListContainer, using the
                    // "Extension" and "Name" attributes of each object.
                    this.FillListFiles(((IObjectListContainer)this.BusinessObject)[this.Attribute.Name], "Extension", "Name");
                    // Passing 0 sets no minimum, so the height fits the items exactly.
                    this.ResizeFilesList(0);
                }
			}
		}

		#endregion

		#region public override TalbeVia.Repository.IDataMember Attribute

		/// <summary>
		/// Возвращает и задает значение атрибута
		/// </summary>
        [AttributeEditorParameters(new Type[] 
        {typeof(LinkedAttribute),   
        typeof(ReferenceAttribute), 
        typeof(Many2ManyChild)}, 
        null, null, 
        new TalbeVia.Repository.ObjectCategory[] 
        {TalbeVia.Repository.ObjectCategory.Files})]
        public override IDataMember Attribute
        {
            // Hands straight through to the base. The editor parameters above limit the designer's
            // choice to linked, reference and many-to-many child attributes of the Files category.
            get
            {
                return base.Attribute;
            }
            set
            {
                base.Attribute = value;
            }
        }
		#endregion

		#region public override TalbeVia.VisualControls.Interfaces.IAttributeControllerFactory ControllerType

		/// <summary>
		/// The getter always returns the current factory's AttributeViewController; the setter
		/// ignores its value.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public override TalbeVia.VisualControls.Interfaces.IAttributeControllerFactory ControllerType
		{
			get
			{ return TalbeVia.VisualControls.Utils.ControllerFactory.Current.AttributeViewController; }
			set
			{ 
			}
		}
		#endregion

		#region public bool TabStop

		/// <summary>
		/// Получает или устанавливает значение, по которому система определяет, может ли пользователь установить фокус на элемент управления, используя клавишу Tab.
		/// </summary>
		[DefaultValue(true)]
		public bool TabStop
		{
			get 
			{
				return listViewFiles.TabStop;
			}
			set
			{
				// The inner list and this control are set together, so Tab behaves the same for
				// both; the getter reports the list's setting.
				listViewFiles.TabStop = value;
				base.TabStop = value;
			}
		}		
		#endregion
		#endregion

		#region [ Методы реализации механизма редактирования ]

		/// <summary>
		/// In read-only mode the list is disabled, so its items cannot be selected.
		/// </summary>
		protected override void ChangeEditMode(bool edit)
		{
			listViewFiles.Enabled = edit;
		}

		protected override bool CanDisplayAttribute(IDataMember attr)
		{
			if (attr == null) 
				return false;
			// Null is rejected without a message; any other attribute type outside these three
			// shows an error before returning false.
			bool can = attr is ILinkedAttribute || attr is IReferenceAttribute || attr is IChild;
			if (!can)
				ResourceMessageBox.ShowError(this,
				"Неверно задано значение свойства Attribute" + Environment.NewLine +
                "Элемент управления 'Список' предназначен для работы со Ссылочными и Связанными реквизитами"
				);
			return can;
		}
		#endregion

		#region [ Dispose ]

		#region protected override void Dispose( bool disposing )
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only the designer's components container is disposed here; the base handles the
			// rest.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		#endregion

		#endregion

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.listViewFiles = new System.Windows.Forms.ListView();
			this.SuspendLayout();
			// 
			// listViewFiles
			// 
			this.listViewFiles.Alignment = System.Windows.Forms.ListViewAlignment.SnapToGrid;
			this.listViewFiles.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.listViewFiles.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.listViewFiles.FullRowSelect = true;
			this.listViewFiles.GridLines = true;
			this.listViewFiles.HideSelection = false;
			this.listViewFiles.LabelWrap = false;
			this.listViewFiles.Location = new System.Drawing.Point(0, 0);
			this.listViewFiles.Name = "listViewFiles";
			this.listViewFiles.Scrollable = false;
			this.listViewFiles.Size = new System.Drawing.Size(268, 26);
			this.listViewFiles.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.listViewFiles.TabIndex = 13;
			this.listViewFiles.View = System.Windows.Forms.View.SmallIcon;
			// 
			// TalbeViaFileList
			// 
            this.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.Appearance.Options.UseBackColor = true;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.listViewFiles);
			this.Size = new System.Drawing.Size(272, 32);
			this.Name = "TalbeViaFileList";
			this.ResumeLayout(false);

		}
		#endregion
	}
}
