/*
 * A user control for picking a folder or journal in a FolderTree, with a combo box that shows the
 * card type tied to the focused node. InitData or InitDataAccordingRights must be called after
 * construction. They fill the combo from the CARDS vocabulary, subscribe to the tree's focus
 * changes and set the initial selection. On each focus change the combo is either locked to the
 * node's card, unlocked for free choice, or cleared to a blank first item. The event is then
 * passed on to this control's own FocusedNodeChanged subscribers, and CardType reads the chosen
 * card id back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraTreeList;
using DevExpress.XtraEditors.Controls;
using TalbeVia.BusinessObjects;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.GuiBase;
using TalbeVia.VisualControls;
using DevExpress.XtraEditors;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Utils;
using System.Linq;

namespace TalbeVia.SmartControls
{
    public class SelectDocumentType : LocalizableControl
	{      
        private System.ComponentModel.IContainer components;
        private Label lblDocumentType;
        private ComboBoxEdit comboBoxDocType;
        private FolderTree folderTree;
        private TalbeViaButton btnCreateFolder;

        /// <summary>
        /// Passes the tree's selection straight through.
        /// </summary>
        public IBusinessObject SelectedObject
        {
            get { return folderTree.SelectedObject; }
        }

        public int CardType
        {
            get
            {
                try
                {
                    // If nothing is selected, or the blank string placeholder is selected, the
                    // cast gives null and reading Id throws. The catch turns that, or any
                    // conversion failure, into 0.
                    return Convert.ToInt32(GuidHelper.GetSearchValue((comboBoxDocType.SelectedItem as ComboInfo).Id));
                }
                catch
                {
                    return 0;
                }
            }
        }
        /// <summary>
        /// Raised from OnFocusChanged only after the combo has been updated, so handlers reading
        /// CardType see the new state.
        /// </summary>
        public event FocusedNodeChangedEventHandler FocusedNodeChanged;

		public SelectDocumentType()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}
        public void InitData(Guid selectedID)
        {
            // The card list is filled before subscribing and before setting SelectedID, so any
            // focus change raised by setting SelectedID reaches OnFocusChanged with the combo
            // already populated.
            FillCardTypes();
            folderTree.FocusedNodeChanged += OnFocusChanged;
            folderTree.ShowJournals = true;
            folderTree.ShowDocumentFolders = false;
            folderTree.SelectedID = selectedID;
            btnCreateFolder.Visible = false;
        }
        public void InitDataAccordingRights(Guid selectedID, Dictionary<string, int[]> rights)
        {
            InitData(selectedID);
            // The rights filtering runs after InitData, so it works on the tree as InitData
            // configured it.
            folderTree.FilterClosedJournals();
            folderTree.CheckElementsRights(rights);
        }
        private void FillCardTypes()
        {
            IObjectList list = VocabulariesLists.Instance["CARDS"];
            SetVariants(FillFromObjectList(list));
            comboBoxDocType.SelectedIndex = 1;
        }

        /// <summary>
        /// Builds ComboInfo pairs from the list's ID and Name columns. It returns null when the
        /// content is missing or either column is absent.
        /// </summary>
        private ArrayList FillFromObjectList(IObjectList list)
        {
            ArrayList al = new ArrayList();
            DataTable values = list._GetContent();
            if (values == null)
            {
                return null;
            }

            string idColumnName = "ID";
            string nameColumnName = "Name";

            if (!values.Columns.Contains(idColumnName) || !values.Columns.Contains(nameColumnName))
            {
                return null;
            }

            foreach (DataRow row in values.Rows)
            {
                // Rows whose ID equals the decimal 100 are left out. Equals on a boxed value also
                // compares the type, so an int 100 would be kept.
                if (!row[idColumnName].Equals(100m))
                {
                    al.Add(new ComboInfo(row[idColumnName], row[nameColumnName]));
                }
            }
            return al;
        }

        /// <summary>
        /// Устанавливает варианты для выбора.
        /// </summary>
        /// <param name="variants">Коллекция объектов вида ComboInfo</param>
        public void SetVariants(ArrayList variants)
        {
            // Batching the change lets the list redraw once. Clear also drops any blank
            // placeholder added earlier.
            comboBoxDocType.Properties.Items.BeginUpdate();           
            comboBoxDocType.Properties.Items.Clear();
            // Every element is cast to ComboInfo, so variants must hold only ComboInfo objects.
            foreach (ComboInfo ci in variants)            
            {
                comboBoxDocType.Properties.Items.Add(ci);
            }

            comboBoxDocType.Properties.Items.EndUpdate();
        }

        #region Обработчик события FocusedNodeChanged

        private void OnFocusChanged(object sender, FocusedNodeChangedEventArgs e)
        {
            // A missing node, or a node without a Tag, gets the blank, locked state.
            if (folderTree.FocusedNode == null || folderTree.FocusedNode.Tag == null)
            {
                DisabledEditMode();
            }
            else
            {
                // This removes the blank placeholder added by DisabledEditMode and moves the
                // selection to the first real card, if one remains.
                if (comboBoxDocType.Properties.Items.Contains(string.Empty))
                {
                    comboBoxDocType.Properties.Items.Remove(string.Empty);
                    if (comboBoxDocType.Properties.Items.Count != 0)
                    {
                        comboBoxDocType.SelectedIndex = 0;
                    }
                }

                if (folderTree.FocusedNode.Tag is VocabularyListItem)
                {
                    VocabularyListItem vli = folderTree.FocusedNode.Tag as VocabularyListItem;
                    // Fetches the business object behind the node by its list name and ID.
                    IBusinessObject item = VocabulariesLists.Instance[vli.ListName][vli.ID];
                    
                    if (item.Attributes.Contains("CardID"))
                    {
                        object val = item.Attributes["CardID"];
                        try
                        {
                            // Each combo Id is converted to a Guid and then to an int, and
                            // compared with the card id. For example, CardID 5 selects the item
                            // whose Id converts to 5 and locks the combo. If nothing matches, the
                            // selection is left as it was.
                            int cardId = CommonUtils.ConvertTo<int>(val);
                            foreach (object comboItem in comboBoxDocType.Properties.Items)
                            {
                                if (GuidHelper.ConvertToInt(GuidHelper.GetGuid((comboItem as ComboInfo).Id)) == cardId)
                                {
                                    comboBoxDocType.SelectedItem = comboItem;
                                    ChangeEditMode(false);
                                    break;
                                }
                            }
                        }
                        catch
                        {
                            // если это не так то не надо ничего делать
                        }                                                           
                    }
                    else if (vli.ListName == "DEPARTMENTS")
                    {
                        // если это подразделение но у него нет карточки то отенить для выбора возможность                   
                        DisabledEditMode();
                    }
                    else
                    {
                        // A list item with no CardID, outside DEPARTMENTS, lets the user choose
                        // any card type.
                        ChangeEditMode(true);
                    }
                }
                else
                {
                    // Tags of any other type get the blank, locked state.
                    DisabledEditMode();
                }
            }

            if (FocusedNodeChanged != null)
            {
                FocusedNodeChanged(sender, e);
            }            
        }
                
        /// <summary>
        /// Устанавливает нужный режим для выбора карточки
        /// </summary>
        private void DisabledEditMode()
        {
            // Locks the combo and keeps exactly one blank entry at index 0, then selects it, so
            // CardType returns 0.
            ChangeEditMode(false);
            if (!comboBoxDocType.Properties.Items.Contains(string.Empty))
            {
                comboBoxDocType.Properties.Items.Insert(0, string.Empty);
            }
            comboBoxDocType.SelectedIndex = 0;
        }

        /// <summary>
        /// Включает/выключает возможность выбора карточки
        /// </summary>
        /// <param name="edit">Включает выбор карточки если установлен в True и выключает если в False</param>
        private void ChangeEditMode(bool edit)
        {
            // Buttons[0] is the combo drop-down button added in InitializeComponent. When the
            // combo is editable, its text part is hidden so a value can only be picked from the
            // list. When it is locked, the standard text box is shown but read-only.
            comboBoxDocType.Properties.ReadOnly = !edit;
            comboBoxDocType.BackColor = edit ? SystemColors.Window : SystemColors.Control;
            comboBoxDocType.Properties.Buttons[0].Enabled = edit;
            comboBoxDocType.Properties.TextEditStyle = edit ? TextEditStyles.HideTextEditor : TextEditStyles.Standard;
        }

        #endregion Обработчик события FocusedNodeChanged
        private void btnCreateFolder_Click(object sender, EventArgs e)
        {
            // Reachable only if the button is made visible again, since InitData hides it.
            folderTree.CreateDocumentFolder();
        }

        protected override void Dispose(bool disposing)
        {
            // components is never assigned in InitializeComponent, so it can stay null here.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Класс ComboInfo

        /// <summary>
        /// Pairs a raw ID with a display name. ToString supplies the text the combo shows, which is
        /// empty when the name is null.
        /// </summary>
        private class ComboInfo
        {
            private object _name;
            private object _id;
            public ComboInfo(object id, object name)
            {
                _id = id;
                _name = name;
            }
            public object Name
            {
                get { return _name; }
            }
            public object Id
            {
                get { return _id; }
            }
            public override string ToString()
            {
                if (Name == null)
                    return string.Empty;
                return Name.ToString();
            }
        }
        #endregion   

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblDocumentType = new System.Windows.Forms.Label();
            this.comboBoxDocType = new DevExpress.XtraEditors.ComboBoxEdit();
            this.btnCreateFolder = new TalbeVia.VisualControls.TalbeViaButton();
            this.folderTree = new TalbeVia.SmartControls.FolderTree();
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxDocType.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // lblDocumentType
            // 
            this.lblDocumentType.AutoSize = true;
            this.lblDocumentType.Location = new System.Drawing.Point(10, 10);
            this.lblDocumentType.Name = "lblDocumentType";
            this.lblDocumentType.Size = new System.Drawing.Size(90, 13);
            this.lblDocumentType.TabIndex = 7;
            this.lblDocumentType.Text = "lblDocumentType";
            // 
            // comboBoxDocType
            // 
            this.comboBoxDocType.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboBoxDocType.EditValue = "";
            this.comboBoxDocType.Location = new System.Drawing.Point(106, 6);
            this.comboBoxDocType.Name = "comboBoxDocType";
            this.comboBoxDocType.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Style3D;
            this.comboBoxDocType.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.comboBoxDocType.Properties.ButtonsStyle = DevExpress.XtraEditors.Controls.BorderStyles.Style3D;
            this.comboBoxDocType.Properties.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Style3D;
            this.comboBoxDocType.Properties.LookAndFeel.UseDefaultLookAndFeel = false;
            this.comboBoxDocType.Size = new System.Drawing.Size(250, 22);
            this.comboBoxDocType.TabIndex = 9;
            // 
            // btnCreateFolder
            // 
            this.btnCreateFolder.Action = null;
            this.btnCreateFolder.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnCreateFolder.ConfirmationQuestion = null;
            this.btnCreateFolder.ControllerType = "";
            this.btnCreateFolder.Location = new System.Drawing.Point(10, 417);
            this.btnCreateFolder.Name = "btnCreateFolder";
            this.btnCreateFolder.SaveBackGroundImageString = null;
            this.btnCreateFolder.Size = new System.Drawing.Size(93, 23);
            this.btnCreateFolder.TabIndex = 10;
            this.btnCreateFolder.Table = null;
            this.btnCreateFolder.Text = "btnCreateFolder";
            this.btnCreateFolder.WebVisibility = true;
            this.btnCreateFolder.Click += new System.EventHandler(this.btnCreateFolder_Click);
            // 
            // folderTree
            // 
            this.folderTree.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.folderTree.BlankView = null;
            this.folderTree.DelaySelection = true;
            this.folderTree.DisplayedObject = null;
            this.folderTree.HasBlank = false;
            this.folderTree.Location = new System.Drawing.Point(10, 34);
            this.folderTree.Name = "folderTree";
            this.folderTree.NodeContentView = null;
            this.folderTree.ShowArchive = false;
            this.folderTree.ShowArchiveSearchFolder = false;
            this.folderTree.ShowConsolidatedJournals = false;
            this.folderTree.ShowDocumentFolders = false;
            this.folderTree.ShowJournals = false;
            this.folderTree.ShowRoot = true;
            this.folderTree.ShowSearchFolders = false;
            this.folderTree.Size = new System.Drawing.Size(346, 376);
            this.folderTree.TabIndex = 8;
            // 
            // SelectDocumentType
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblDocumentType);
            this.Controls.Add(this.comboBoxDocType);
            this.Controls.Add(this.folderTree);
            this.Controls.Add(this.btnCreateFolder);
            this.Name = "SelectDocumentType";
            this.Size = new System.Drawing.Size(367, 447);
            ((System.ComponentModel.ISupportInitialize)(this.comboBoxDocType.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
	}
}
