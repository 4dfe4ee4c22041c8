/*
 * A user control that shows name–value pairs as a read-only two-column tree with icons, and passes
 * the inner tree's focus gain and loss on through its own FocusChanged event. The constructor
 * builds the tree and its columns, then sets column captions from resource strings and attaches
 * the shared small image list. Callers build the tree with AddNode, passing a returned node as the
 * parent of child rows, and later update or remove that node through ChangeNode and DeleteNode.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using DevExpress.XtraTreeList.Nodes;

using TalbeVia.GuiBase;

namespace TalbeVia.SmartControls
{
    /// <summary>
    /// Панель, используемая для вывода информации в виде дерева
    /// </summary>
    public class InformationPanel : UserControl
    {
        /// <summary>
        /// Событие смены фокуса
        /// </summary>
        public event EventHandler FocusChanged; 

        /// <summary>
        /// Основное окно информационной панели
        /// </summary>
        private DevExpress.XtraTreeList.TreeList treeList;

        /// <summary>
        /// Колонка с именем параметра
        /// </summary>
        private DevExpress.XtraTreeList.Columns.TreeListColumn slNameColumn;

        /// <summary>
        /// Колонка со значением параметра
        /// </summary>
        private DevExpress.XtraTreeList.Columns.TreeListColumn slValueColumn;

        /// <summary>
        /// Конструктор
        /// </summary>
        public InformationPanel()
        {
            InitializeComponent();
            // This must run after InitializeComponent, because it reads treeList and its columns,
            // which are null until then.
            LoadResources();

            // Gaining and losing focus both go to one handler, so subscribers get the same event
            // either way and must check the focus state themselves.
            this.treeList.GotFocus += new EventHandler(OnFocusChanged);
            this.treeList.LostFocus += new EventHandler(OnFocusChanged);
        }

        #region Инициализация

        private void InitializeComponent()
        {
            this.treeList = new DevExpress.XtraTreeList.TreeList();
            this.slNameColumn = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            this.slValueColumn = new DevExpress.XtraTreeList.Columns.TreeListColumn();
            ((System.ComponentModel.ISupportInitialize)(this.treeList)).BeginInit();
            this.SuspendLayout();
            // 
            // treeList
            // 
            this.treeList.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Style3D;
            this.treeList.Columns.AddRange(new DevExpress.XtraTreeList.Columns.TreeListColumn[] {
            this.slNameColumn,
            this.slValueColumn});
            this.treeList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.treeList.Location = new System.Drawing.Point(0, 0);
            this.treeList.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Office2003;
            this.treeList.Name = "treeList";
            this.treeList.OptionsBehavior.MoveOnEdit = false;
            this.treeList.OptionsBehavior.ShowEditorOnMouseUp = true;
            this.treeList.OptionsView.ShowHorzLines = false;
            this.treeList.OptionsView.ShowIndicator = false;
            this.treeList.OptionsView.ShowVertLines = false;
            this.treeList.Size = new System.Drawing.Size(232, 288);
            this.treeList.TabIndex = 0;
            // 
            // slNameColumn
            // 
            this.slNameColumn.Caption = "slNameColumn";
            this.slNameColumn.FieldName = "nameColumn";
            this.slNameColumn.Name = "slNameColumn";
            this.slNameColumn.OptionsColumn.AllowFocus = false;
            this.slNameColumn.OptionsColumn.AllowMove = false;
            this.slNameColumn.OptionsColumn.AllowMoveToCustomizationForm = false;
            this.slNameColumn.OptionsColumn.ReadOnly = true;
            this.slNameColumn.OptionsColumn.ShowInCustomizationForm = false;
            this.slNameColumn.VisibleIndex = 0;
            this.slNameColumn.Width = 125;
            // 
            // slValueColumn
            // 
            this.slValueColumn.Caption = "slValueColumn";
            this.slValueColumn.FieldName = "valueColumn";
            this.slValueColumn.Name = "slValueColumn";
            this.slValueColumn.OptionsColumn.AllowFocus = false;
            this.slValueColumn.OptionsColumn.AllowMove = false;
            this.slValueColumn.OptionsColumn.AllowMoveToCustomizationForm = false;
            this.slValueColumn.OptionsColumn.ReadOnly = true;
            this.slValueColumn.OptionsColumn.ShowInCustomizationForm = false;
            this.slValueColumn.VisibleIndex = 1;
            // 
            // InformationPanel
            // 
            this.Controls.Add(this.treeList);
            this.Name = "InformationPanel";
            this.Size = new System.Drawing.Size(232, 288);
            ((System.ComponentModel.ISupportInitialize)(this.treeList)).EndInit();
            this.ResumeLayout(false);

        }

        private void LoadResources()
        {
            this.treeList.SelectImageList = ImageManager.Instance.SmallImages;

            foreach (DevExpress.XtraTreeList.Columns.TreeListColumn column in treeList.Columns)
            {
                // The column's Name is both the key in "FormsGroup" and the fallback text, so with
                // no matching resource the caption stays, for example, "slNameColumn".
                column.Caption = TalbeViaResourceManager.Instance.GetString("FormsGroup", column.Name, column.Name);
            }
        }

        #endregion

        #region Методы работы с деревом

        /// <summary>
        /// Добавляет новую пару имя-значение в InformationPanel
        /// </summary>
        /// <param name="nodeName">Имя параметра</param>
        /// <param name="nodeValue">Значение параметра</param>
        /// <param name="parent">Родительский узел</param>
        /// <param name="imageName">Название картинки</param>
        /// <returns>Добавленный TreeNode</returns>
        public TreeListNode AddNode(String nodeName, String nodeValue, TreeListNode parent, String imageName)
        {
            // The array order follows the column order: nodeName fills the name column and
            // nodeValue fills the value column.
            TreeListNode node = treeList.AppendNode(new object[] { nodeName, nodeValue }, parent);
            node.ImageIndex = ImageManager.Instance["BusinessObjectsGroup", imageName];
            // Giving the selected state the same index keeps the icon unchanged when the node is
            // focused.
            node.SelectImageIndex = node.ImageIndex;
            return node;
        }

        /// <summary>
        /// Изменеет значение выбранного параметра
        /// </summary>
        /// <param name="node">Изменяемый узел</param>
        /// <param name="newValue">Новое значение параметра</param>
        public void ChangeNode(TreeListNode node, String newValue)
        {
            // A null node is ignored, and only the value cell changes while the name stays as it
            // was.
            if (node != null)
            {
                node.SetValue(slValueColumn, newValue);
            }
        }

        /// <summary>
        /// Удаляет выбранный параметр
        /// </summary>
        /// <param name="node">Удаляемый узел</param>
        public void DeleteNode(TreeListNode node)
        {
            treeList.DeleteNode(node);
        }

        #endregion

        #region Обработка событий

        /// <summary>
        /// Обработчик события потеря/получение фокуса
        /// </summary>
        /// <param name="sender">Элемент</param>
        /// <param name="e">Параметры события</param>
        private void OnFocusChanged(object sender, EventArgs e)
        {
            if (FocusChanged != null)
            {
                // The sender passed on is the inner tree list, not this panel.
                FocusChanged(sender, e);
            }
        }

        #endregion
    }
}
