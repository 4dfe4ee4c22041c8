namespace TalbeVia.SmartControls
{
    using DevExpress.XtraGrid;

    /// <summary>
    /// Таблица файлов.
    /// </summary>
    public sealed partial class FilesTable
    {
        /// <summary>
        /// Требуется переменная конструктора.
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Панель для таблицы.
        /// </summary>
        private System.Windows.Forms.Panel pnlHolder;

        /// <summary>
        /// Грид для отображения файлов.
        /// </summary>
        private ObjectListGridView gridViewFiles;

        /// <summary>
        /// Грид для отображения файлов.
        /// </summary>
        private System.Windows.Forms.ListView listViewFiles;

        /// <summary>
        /// ColumnHeader имени.
        /// </summary>
        private System.Windows.Forms.ColumnHeader colHeaderName;

        private System.Windows.Forms.Label lblNoFiles;

        private GridLevelNode gridLevelNode1;

        /// <summary>
        /// Освободить все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">
        /// истинно, если управляемый ресурс должен быть удален; иначе ложно.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                UnSubscribe();

                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Код, автоматически созданный конструктором компонентов

        /// <summary>
        /// Обязательный метод для поддержки конструктора - не изменяйте
        /// содержимое данного метода при помощи редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.gridLevelNode1 = new GridLevelNode();
            this.pnlHolder = new System.Windows.Forms.Panel();
            this.lblNoFiles = new System.Windows.Forms.Label();
            this.gridViewFiles = new TalbeVia.SmartControls.ObjectListGridView();
            this.listViewFiles = new System.Windows.Forms.ListView();
            this.colHeaderName = new System.Windows.Forms.ColumnHeader();
            this.pnlHolder.SuspendLayout();
            this.SuspendLayout();
            this.lblNoElements.Size = new System.Drawing.Size(432, 272);
            this.pnlHolder.Controls.Add(this.lblNoFiles);
            this.pnlHolder.Controls.Add(this.gridViewFiles);
            this.pnlHolder.Controls.Add(this.listViewFiles);
            this.pnlHolder.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlHolder.Location = new System.Drawing.Point(0, 0);
            this.pnlHolder.Name = "pnlHolder";
            this.pnlHolder.Size = new System.Drawing.Size(432, 272);
            this.pnlHolder.TabIndex = 1;
            this.pnlHolder.Visible = false;

            this.gridLevelNode1.RelationName = "Level1";

            this.lblNoFiles.BackColor = System.Drawing.Color.Transparent;
            this.lblNoFiles.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lblNoFiles.Location = new System.Drawing.Point(0, 0);
            this.lblNoFiles.Name = "lblNoFiles";
            this.lblNoFiles.Size = new System.Drawing.Size(432, 272);
            this.lblNoFiles.TabIndex = 102;
            this.lblNoFiles.Text = "lblNoFiles";
            this.lblNoFiles.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

            this.gridViewFiles.AllowCustomizeColumns = true;
            this.gridViewFiles.AllowDrop = true;
            this.gridViewFiles.AllowFiltering = true;
            this.gridViewFiles.AllowFindPanel = true;
            this.gridViewFiles.AllowGrouping = true;
            this.gridViewFiles.AllowMultipleSelection = true;
            this.gridViewFiles.AllowSelectGroupRow = true;
            this.gridViewFiles.AllowSorting = true;
            this.gridViewFiles.BlankView = null;
            this.gridViewFiles.ColumnSettingsConfigNodeName = null;
            this.gridViewFiles.ConfigurationNode = null;
            this.gridViewFiles.ConfigurationNodePrefix = null;
            this.gridViewFiles.CurrentLoadModeName = "DefaultAttributesClient";
            this.gridViewFiles.CurrentSchemaName = null;
            this.gridViewFiles.DelaySelection = false;
            this.gridViewFiles.DisabledGroupBox = false;
            this.gridViewFiles.DisplayedObject = null;
            this.gridViewFiles.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridViewFiles.Editable = false;
            this.gridViewFiles.ExtensionColumn = "Extension";
            this.gridViewFiles.FileMode = true;
            this.gridViewFiles.HasBlank = true;
            this.gridViewFiles.Location = new System.Drawing.Point(0, 0);
            this.gridViewFiles.Name = "gridViewFiles";
            this.gridViewFiles.NameColumn = "Name";
            this.gridViewFiles.NeedApplyFilters = true;
            this.gridViewFiles.NeedRestoreFocus = true;
            this.gridViewFiles.ObjectType = null;
            this.gridViewFiles.RowFilter = "";
            this.gridViewFiles.ShowDeletedInstructions = true;
            this.gridViewFiles.ShowLogicalDeleted = false;
            this.gridViewFiles.Size = new System.Drawing.Size(432, 272);
            this.gridViewFiles.StatusBarVisible = true;
            this.gridViewFiles.TabIndex = 100;
            this.gridViewFiles.UseFilterParameterPanel = false;
            this.listViewFiles.Alignment = System.Windows.Forms.ListViewAlignment.SnapToGrid;
            this.listViewFiles.AllowDrop = true;
            this.listViewFiles.Columns.AddRange(new[] { this.colHeaderName });
            this.listViewFiles.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listViewFiles.HideSelection = false;
            this.listViewFiles.Location = new System.Drawing.Point(0, 0);
            this.listViewFiles.Name = "listViewFiles";
            this.listViewFiles.ShowItemToolTips = true;
            this.listViewFiles.Size = new System.Drawing.Size(432, 272);
            this.listViewFiles.TabIndex = 101;
            this.listViewFiles.UseCompatibleStateImageBehavior = false;

            this.Controls.Add(this.pnlHolder);
            this.HasBlank = true;
            this.Name = "FilesTable";
            this.Size = new System.Drawing.Size(432, 272);
            this.Controls.SetChildIndex(this.lblNoElements, 0);
            this.Controls.SetChildIndex(this.pnlHolder, 0);
            this.pnlHolder.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
