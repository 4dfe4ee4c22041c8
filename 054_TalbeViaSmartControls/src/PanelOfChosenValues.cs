/*
 * Provides a WinForms user control made of three nested DevExpress split containers. Sp1 puts the
 * detail grid and its caption in its second panel, below Sp2. Sp2 splits the treeList1 tree from
 * Sp3, and Sp3 shows either the list grid with the toggle button or the value tree. Arrow images
 * are looked up by enum-name key, so they only appear after LoadButtonsImage has stored them.
 * Resize handlers stretch each top-docked grid or tree to the control's client height minus the
 * bottom-docked caption box, and focus changes in treeList1 are passed on through
 * OnTreeFocusedNodeChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraGrid.Columns;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Client.CommonTypes;
using TalbeVia.Common.Client.Plugins;
using DevExpress.XtraTreeList.Columns;


namespace TalbeVia.SmartControls
{
    public class PanelOfChosenValues : UserControl
    {
        /// <summary>
        /// SetDisplayMode changes panels only for MailingReceviers; any other mode is only stored
        /// in this field.
        /// </summary>
        private TypesReceiver displayMode = TypesReceiver.MailingReceviers;

        private System.ComponentModel.IContainer components = null;
        public DevExpress.XtraEditors.SplitContainerControl Sp1;
        public DevExpress.XtraEditors.SplitContainerControl Sp2;
        public DevExpress.XtraEditors.SplitContainerControl Sp3;
        public DevExpress.XtraTreeList.TreeList treeList1;
        public DevExpress.XtraTreeList.TreeList treeListValues;
        private DevExpress.XtraEditors.SimpleButton btnLeftRigth;
        private System.Windows.Forms.ImageList ImagesButtonsUpDown;
        private System.Windows.Forms.ImageList ImagesButtonsLeftRight;
        private DevExpress.XtraEditors.TextEdit txtValueList;
        public DevExpress.XtraGrid.Views.Grid.GridView gridView1;
        private DevExpress.XtraEditors.TextEdit txtTree;
        private DevExpress.XtraEditors.TextEdit txtValueTree;
        public DevExpress.XtraGrid.GridControl gridDetail;
        private DevExpress.XtraEditors.TextEdit txtDetails;
        public DevExpress.XtraGrid.GridControl gridView;
        public DevExpress.XtraGrid.Views.Grid.GridView gridView2;
        private DevExpress.XtraTreeList.Columns.TreeListColumn treeListColumn1;

        public delegate void OnTreeFocusedNodeChangedHandler(object sender, DevExpress.XtraTreeList.FocusedNodeChangedEventArgs e);
        public event OnTreeFocusedNodeChangedHandler OnTreeFocusedNodeChanged;

        public delegate void OnTreeValueFocusedNodeChangedHandler(object sender, DevExpress.XtraTreeList.FocusedNodeChangedEventArgs e);
        public event OnTreeValueFocusedNodeChangedHandler OnTreeValueFocusedNodeChanged;

        public PanelOfChosenValues()
        {
            // Every child control field stays null until this call creates it.
            InitializeComponent();
        }

        /// <summary>
        /// For MailingReceviers it shows the tree, hides the detail grid and switches Sp3 to the
        /// list. It then sets the left arrow again, but only if that image has already been loaded.
        /// </summary>
        protected virtual void SetDisplayMode(TypesReceiver mode)
        {
           
            displayMode = mode;

            if (displayMode == TypesReceiver.MailingReceviers)
            {
                VisaiblePanelTree = true;
                VisablePanelDetail = false;
                SetListVeiw();
                btnLeftRigth.Visible = true;
                
                if (ImagesButtonsLeftRight.Images.ContainsKey(PanelOfChosenValuesButtons.ButtonLeft.ToString()))
                    btnLeftRigth.ImageIndex = ImagesButtonsLeftRight.Images.IndexOfKey(PanelOfChosenValuesButtons.ButtonLeft.ToString());
                    

            }
        }

        public TypesReceiver DisplayMode
        {
            get { return displayMode; }
            set { SetDisplayMode(value); }
        }

        /// <summary>
        /// Reads true only when Sp2 shows both panels. Setting true shows both panels with the left
        /// arrow; setting false leaves only Panel2 (Sp3) with the right arrow. IndexOfKey returns
        /// -1 for a key that has not been loaded, which leaves the button without an image.
        /// </summary>
        public bool VisaiblePanelTree
        {
            get
            {
                if (this.Sp2.PanelVisibility == DevExpress.XtraEditors.SplitPanelVisibility.Both) return true;
                else
                    return false;
            }
            set
            {
                if (value)
                    this.btnLeftRigth.ImageIndex = ImagesButtonsLeftRight.Images.IndexOfKey(PanelOfChosenValuesButtons.ButtonLeft.ToString());
                else
                    this.btnLeftRigth.ImageIndex = ImagesButtonsLeftRight.Images.IndexOfKey(PanelOfChosenValuesButtons.ButtonRight.ToString());
                if (this.Sp2 != null)
                    this.Sp2.PanelVisibility = value == true ? DevExpress.XtraEditors.SplitPanelVisibility.Both : DevExpress.XtraEditors.SplitPanelVisibility.Panel2;
            }
        }

        /// <summary>
        /// Removing any image under the same key first means the image added here is the one a
        /// later IndexOfKey lookup finds.
        /// </summary>
        private void AddImage(ImageList list, string key, Image image)
        {
            if (list.Images.ContainsKey(key))
                list.Images.RemoveByKey(key);
            list.Images.Add(key, image);
        }

        public virtual void SetListVeiw()
        {
            // Shows only the grid, its caption box and the toggle button, and hides the value
            // tree.
            this.Sp3.PanelVisibility = DevExpress.XtraEditors.SplitPanelVisibility.Panel1;
        }

       
        // установить панель с деревом 

        public virtual void SetListTree()
        {
            // Shows only the value tree and hides the list grid and the toggle button.
            this.Sp3.PanelVisibility = DevExpress.XtraEditors.SplitPanelVisibility.Panel2;
        }

        /// <summary>
        /// загрузка картинки для кнопок
        /// </summary>
        /// <param name="button"></param>
        /// <param name="image"></param>
        public virtual void LoadButtonsImage(PanelOfChosenValuesButtons button, Image image)
        {
            // The enum name is the key that VisaiblePanelTree and SetDisplayMode look up later.
            string key = button.ToString();
            // Left and right arrows go into the 7x30 list that the button draws from; every other
            // button goes into the 30x7 list.
            if ((button == PanelOfChosenValuesButtons.ButtonLeft) || (button == PanelOfChosenValuesButtons.ButtonRight))
            {
                AddImage(ImagesButtonsLeftRight, key, image);
            }
            else
            {
                AddImage(ImagesButtonsUpDown, key, image);
            }

        }
        /// <summary>
        /// Видимость редактора свойств
        /// </summary>
        public virtual bool VisablePanelDetail
        {
            get 
            {
                if (this.Sp1.PanelVisibility == DevExpress.XtraEditors.SplitPanelVisibility.Both) return true;
                else
                    return false;

            }
            // False leaves only Panel1 (the Sp2 area) and hides the detail grid and its caption.
            set
            {
                if (this.Sp1 != null)
                    this.Sp1.PanelVisibility = value == true ? DevExpress.XtraEditors.SplitPanelVisibility.Both : DevExpress.XtraEditors.SplitPanelVisibility.Panel1;
            }
        }

        

        private void btnLeftRigth_Click(object sender, EventArgs e)
        {
            // Goes through the property setter, so the arrow image flips along with the panel.
            this.VisaiblePanelTree = !this.VisaiblePanelTree;
        }

       

        

        private void txtValueList_ClientSizeChanged(object sender, EventArgs e)
        {
            
        }

        private void gridView_Click(object sender, EventArgs e)
        {
            

        }

        private void gridView_ClientSizeChanged(object sender, EventArgs e)
        {
            // Uses the whole control's height, not the panel's. At the designer size of 522 minus
            // the 22-pixel caption, both the grid and treeList1 get 500.
            gridView.Height = ClientRectangle.Height - txtValueList.Height;
            treeList1.Height = this.ClientRectangle.Height - txtTree.Height;
        }

        private void treeList1_ClientSizeChanged(object sender, EventArgs e)
        {
            treeList1.Height = this.ClientRectangle.Height - txtTree.Height;
        }

        private void treeListValues_ClientSizeChanged(object sender, EventArgs e)
        {
            treeListValues.Height = this.ClientRectangle.Height - txtValueTree.Height;
        }

        private void gridDetail_ClientSizeChanged(object sender, EventArgs e)
        {
            
        }

        private void Sp1_Panel1_ClientSizeChanged(object sender, EventArgs e)
        {
            
        }

        private void Sp1_ClientSizeChanged(object sender, EventArgs e)
        {
            // Fills Sp1's second panel above txtDetails. With the designer panel height of 130,
            // minus 22, that gives 108.
            this.gridDetail.Height = this.Sp1.Panel2.Height - txtDetails.Height;
        }

        private void treeList1_FocusedNodeChanged(object sender, DevExpress.XtraTreeList.FocusedNodeChangedEventArgs e)
        {
            // Raised with this control as sender, and only when a handler is attached.
            if (OnTreeFocusedNodeChanged != null) OnTreeFocusedNodeChanged(this, e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                // The container owns both ImageLists; the base Dispose handles the child controls.
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// All BeginInit and SuspendLayout calls run before any property is set, and the matching
        /// EndInit and ResumeLayout calls run at the end. This keeps the nested splitters and
        /// docked controls from laying out while they are half configured.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.Sp1 = new DevExpress.XtraEditors.SplitContainerControl();
            this.Sp2 = new DevExpress.XtraEditors.SplitContainerControl();
            this.txtTree = new DevExpress.XtraEditors.TextEdit();
            this.treeList1 = new DevExpress.XtraTreeList.TreeList();
            this.treeListColumn1 = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.Sp3 = new DevExpress.XtraEditors.SplitContainerControl();
            this.txtValueList = new DevExpress.XtraEditors.TextEdit();
            this.btnLeftRigth = new DevExpress.XtraEditors.SimpleButton();
            this.ImagesButtonsLeftRight = new System.Windows.Forms.ImageList(this.components);
            this.gridView = new DevExpress.XtraGrid.GridControl();
            this.gridView1 = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.txtValueTree = new DevExpress.XtraEditors.TextEdit();
            this.treeListValues = new DevExpress.XtraTreeList.TreeList();
            this.gridDetail = new DevExpress.XtraGrid.GridControl();
            this.gridView2 = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.txtDetails = new DevExpress.XtraEditors.TextEdit();
            this.ImagesButtonsUpDown = new System.Windows.Forms.ImageList(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.Sp1)).BeginInit();
            this.Sp1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.Sp2)).BeginInit();
            this.Sp2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtTree.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.treeList1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.Sp3)).BeginInit();
            this.Sp3.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.txtValueList.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtValueTree.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.treeListValues)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridDetail)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDetails.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // Sp1
            // 
            this.Sp1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Sp1.Horizontal = false;
            this.Sp1.Location = new System.Drawing.Point(0, 0);
            this.Sp1.Name = "Sp1";
            this.Sp1.Panel1.Controls.Add(this.Sp2);
            this.Sp1.Panel1.Text = "splitContainerControl1_Panel1";
            this.Sp1.Panel2.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Style3D;
            this.Sp1.Panel2.Controls.Add(this.gridDetail);
            this.Sp1.Panel2.Controls.Add(this.txtDetails);
            this.Sp1.Panel2.Text = "splitContainerControl1_Panel2";
            this.Sp1.Size = new System.Drawing.Size(539, 522);
            this.Sp1.SplitterPosition = 384;
            this.Sp1.TabIndex = 0;
            this.Sp1.Text = "splitContainerControl1";
            this.Sp1.ClientSizeChanged += new System.EventHandler(this.Sp1_ClientSizeChanged);
            // 
            // Sp2
            // 
            this.Sp2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Sp2.Location = new System.Drawing.Point(0, 0);
            this.Sp2.Name = "Sp2";
            this.Sp2.Panel1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.Sp2.Panel1.Controls.Add(this.txtTree);
            this.Sp2.Panel1.Controls.Add(this.treeList1);
            this.Sp2.Panel1.ShowCaption = true;
            this.Sp2.Panel1.Text = "splitContainerControl1_Panel1";
            this.Sp2.Panel2.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.Sp2.Panel2.Controls.Add(this.Sp3);
            this.Sp2.Panel2.Text = "splitContainerControl1_Panel2";
            this.Sp2.Size = new System.Drawing.Size(531, 376);
            this.Sp2.TabIndex = 0;
            this.Sp2.Text = "splitContainerControl1";
            // 
            // txtTree
            // 
            this.txtTree.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.txtTree.Enabled = false;
            this.txtTree.Location = new System.Drawing.Point(0, 354);
            this.txtTree.Name = "txtTree";
            this.txtTree.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Style3D;
            this.txtTree.Size = new System.Drawing.Size(100, 22);
            this.txtTree.TabIndex = 1;
            // 
            // treeList1
            // 
            this.treeList1.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            this.treeListColumn1});
            this.treeList1.Dock = System.Windows.Forms.DockStyle.Top;
            this.treeList1.Location = new System.Drawing.Point(0, 0);
            this.treeList1.Name = "treeList1";
            this.treeList1.Size = new System.Drawing.Size(100, 385);
            this.treeList1.TabIndex = 0;
            this.treeList1.ClientSizeChanged += new System.EventHandler(this.treeList1_ClientSizeChanged);
            this.treeList1.FocusedNodeChanged += new DevExpress.XtraTreeList.FocusedNodeChangedEventHandler(this.treeList1_FocusedNodeChanged);
            // 
            // treeListColumn1
            // 
            this.treeListColumn1.Caption = "Подразделения";
            this.treeListColumn1.FieldName = "Подразделения";
            this.treeListColumn1.Name = "treeListColumn1";
            this.treeListColumn1.VisibleIndex = 0;
            // 
            // Sp3
            // 
            this.Sp3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Sp3.Location = new System.Drawing.Point(0, 0);
            this.Sp3.Name = "Sp3";
            this.Sp3.Panel1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.Sp3.Panel1.Controls.Add(this.txtValueList);
            this.Sp3.Panel1.Controls.Add(this.btnLeftRigth);
            this.Sp3.Panel1.Controls.Add(this.gridView);
            this.Sp3.Panel1.Text = "splitContainerControl1_Panel1";
            this.Sp3.Panel2.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.HotFlat;
            this.Sp3.Panel2.Controls.Add(this.txtValueTree);
            this.Sp3.Panel2.Controls.Add(this.treeListValues);
            this.Sp3.Panel2.Text = "splitContainerControl1_Panel2";
            this.Sp3.Size = new System.Drawing.Size(427, 376);
            this.Sp3.SplitterPosition = 285;
            this.Sp3.TabIndex = 0;
            this.Sp3.Text = "splitContainerControl1";
            // 
            // txtValueList
            // 
            this.txtValueList.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.txtValueList.Enabled = false;
            this.txtValueList.Location = new System.Drawing.Point(0, 354);
            this.txtValueList.Name = "txtValueList";
            this.txtValueList.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Style3D;
            this.txtValueList.Size = new System.Drawing.Size(285, 22);
            this.txtValueList.TabIndex = 4;
            this.txtValueList.ClientSizeChanged += new System.EventHandler(this.txtValueList_ClientSizeChanged);
            // 
            // btnLeftRigth
            // 
            this.btnLeftRigth.ImageList = this.ImagesButtonsLeftRight;
            this.btnLeftRigth.Location = new System.Drawing.Point(2, 184);
            this.btnLeftRigth.Name = "btnLeftRigth";
            this.btnLeftRigth.Size = new System.Drawing.Size(8, 32);
            this.btnLeftRigth.TabIndex = 1;
            this.btnLeftRigth.Click += new System.EventHandler(this.btnLeftRigth_Click);
            // 
            // ImagesButtonsLeftRight
            // 
            this.ImagesButtonsLeftRight.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.ImagesButtonsLeftRight.ImageSize = new System.Drawing.Size(7, 30);
            this.ImagesButtonsLeftRight.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // gridView
            // 
            this.gridView.Dock = System.Windows.Forms.DockStyle.Top;
            this.gridView.EmbeddedNavigator.Name = "";
            this.gridView.Location = new System.Drawing.Point(0, 0);
            this.gridView.MainView = this.gridView1;
            this.gridView.Name = "gridView";
            this.gridView.Size = new System.Drawing.Size(285, 385);
            this.gridView.TabIndex = 3;
            this.gridView.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridView1});
            this.gridView.ClientSizeChanged += new System.EventHandler(this.gridView_ClientSizeChanged);
            this.gridView.Click += new System.EventHandler(this.gridView_Click);
            // 
            // gridView1
            // 
            this.gridView1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Style3D;
            this.gridView1.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.RowFocus;
            this.gridView1.GridControl = this.gridView;
            this.gridView1.GroupPanelText = "Для группировки перетащите сюда заголоаок столбза";
            this.gridView1.Name = "gridView1";
            this.gridView1.OptionsBehavior.AutoExpandAllGroups = true;
            this.gridView1.OptionsBehavior.Editable = false;
            this.gridView1.OptionsNavigation.AutoMoveRowFocus = false;
            this.gridView1.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.gridView1.OptionsSelection.MultiSelect = true;
            this.gridView1.ViewCaption = "jjjjjjjjjjjjjjj";
            // 
            // txtValueTree
            // 
            this.txtValueTree.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.txtValueTree.Enabled = false;
            this.txtValueTree.Location = new System.Drawing.Point(0, 350);
            this.txtValueTree.Name = "txtValueTree";
            this.txtValueTree.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Style3D;
            this.txtValueTree.Size = new System.Drawing.Size(134, 22);
            this.txtValueTree.TabIndex = 5;
            // 
            // treeListValues
            // 
            this.treeListValues.Dock = System.Windows.Forms.DockStyle.Top;
            this.treeListValues.Location = new System.Drawing.Point(0, 0);
            this.treeListValues.Name = "treeListValues";
            this.treeListValues.Size = new System.Drawing.Size(134, 371);
            this.treeListValues.TabIndex = 1;
            this.treeListValues.ClientSizeChanged += new System.EventHandler(this.treeListValues_ClientSizeChanged);
            // 
            // gridDetail
            // 
            this.gridDetail.Dock = System.Windows.Forms.DockStyle.Top;
            this.gridDetail.EmbeddedNavigator.Name = "";
            this.gridDetail.Location = new System.Drawing.Point(0, 0);
            this.gridDetail.MainView = this.gridView2;
            this.gridDetail.Name = "gridDetail";
            this.gridDetail.Size = new System.Drawing.Size(535, 102);
            this.gridDetail.TabIndex = 7;
            this.gridDetail.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridView2});
            this.gridDetail.ClientSizeChanged += new System.EventHandler(this.gridDetail_ClientSizeChanged);
            // 
            // gridView2
            // 
            this.gridView2.GridControl = this.gridDetail;
            this.gridView2.Name = "gridView2";
            // 
            // txtDetails
            // 
            this.txtDetails.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.txtDetails.Enabled = false;
            this.txtDetails.Location = new System.Drawing.Point(0, 108);
            this.txtDetails.Name = "txtDetails";
            this.txtDetails.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Style3D;
            this.txtDetails.Size = new System.Drawing.Size(535, 22);
            this.txtDetails.TabIndex = 6;
            // 
            // ImagesButtonsUpDown
            // 
            this.ImagesButtonsUpDown.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.ImagesButtonsUpDown.ImageSize = new System.Drawing.Size(30, 7);
            this.ImagesButtonsUpDown.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // PanelOfChosenValues
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.Sp1);
            this.Name = "PanelOfChosenValues";
            this.Size = new System.Drawing.Size(539, 522);
            ((System.ComponentModel.ISupportInitialize)(this.Sp1)).EndInit();
            this.Sp1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.Sp2)).EndInit();
            this.Sp2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.txtTree.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.treeList1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.Sp3)).EndInit();
            this.Sp3.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.txtValueList.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtValueTree.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.treeListValues)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridDetail)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.txtDetails.Properties)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
