/*
 * Shows a list of package items that carry errors in a read-only DevExpress grid and reports which
 * one the user double-clicks. The constructor order matters: InitializeComponent creates the grid,
 * DataTableStructBuilding creates the table, and DataGridViewInitialization builds the grid's
 * columns from that table. BindErrorCardsTable refills the bound table and keeps the list. A
 * double-click looks the card up again by its hidden ID, sets SelectedCardID and SelectedCard,
 * then raises SelectedCardChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using DevExpress.XtraBars.Docking;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Grid;

using TalbeVia.Designer.DataLayer;
using TalbeVia.Designer.Host.CardPackageHandler;
using TalbeVia.GuiBase;

using DevExpress.XtraEditors.Repository;

namespace TalbeVia.Designer.Host.Controls
{
	public class ErrorPanelControl : UserControl
	{
		/// <summary>
		/// Set by the double-click handler before SelectedCardChanged is raised, so subscribers can
		/// read both properties.
		/// </summary>
		public Guid SelectedCardID { get; set; }
		public PackageItem SelectedCard { get; set; }

		public delegate void SelectedCardEventHandler();

		public event SelectedCardEventHandler SelectedCardChanged;

		private const string ERRORCOLUMNNAME = "errorText";
		private DataTable _dt;
		/// <summary>
		/// Holds the list passed to BindErrorCardsTable, so the double-click handler can map a
		/// row's ID back to its PackageItem.
		/// </summary>
		private List<PackageItem> _errorCards;

		private System.ComponentModel.IContainer components;
		private DevExpress.XtraGrid.GridControl dgvErrorCards;
		private DevExpress.XtraGrid.Views.Grid.GridView gridView1;

		public ErrorPanelControl()
		{
			InitializeComponent();
			DataTableStructBuilding();
			DataGridViewInitialization();

			dgvErrorCards.DataSource = _dt;
		}

		private void DataTableStructBuilding()
		{
			_dt = new DataTable();
			// The column order here must match the order of values in BindErrorCardsTable and the
			// column indexes 0 to 4 used in DataGridViewInitialization.
			_dt.Columns.AddRange(new[] { new DataColumn("errorImage"), new DataColumn("cardName"), new DataColumn("version"), new DataColumn(ERRORCOLUMNNAME), new DataColumn("ID") });
		}

		public void BindErrorCardsTable(List<PackageItem> errorCards)
		{
			// Clear removes only the rows and keeps the columns, so the grid's column setup
			// survives a rebind.
			this._dt.Clear();
			this._errorCards = errorCards;
			foreach (PackageItem card in errorCards)
			{
				// The first value is null, so the image column shows the check editor's grayed
				// picture, which is the error bitmap.
				this._dt.Rows.Add(
					null,
					card.Card.EntityName,
					card.Card.AssemblyVersion.ToString(),
					card.ErrorMessage,
					card.Card.ID);
			}
		}

		private void dgvErrorCards_DoubleClick(object sender, EventArgs e)
		{
			Guid findedCardId;
			var gv = dgvErrorCards.MainView as GridView;
			var rowsIndex = gv.GetSelectedRows();
			// The handler acts only when exactly one row is selected.
			if (rowsIndex.Length == 0 || rowsIndex.Length > 1)
				return;

			// GetDataRow maps the grid row handle to the underlying DataRow of _dt.
			var row = this.gridView1.GetDataRow(rowsIndex[0]);
			var cardIdstr = row["ID"].ToString();
			
			findedCardId = new Guid(cardIdstr);
			this.SelectedCardID = findedCardId;
			
			// The lookup uses the list from the most recent bind, matching on the card ID parsed
			// above.
			this.SelectedCard = _errorCards.Where((card) => card.Card.ID == findedCardId).First();
			SelectedCardChanged();
		}

		private void DataGridViewInitialization()
		{
			var view = dgvErrorCards.MainView as GridView;
			// PopulateColumns creates one grid column per table column, in table order, which is
			// why the indexes below line up with DataTableStructBuilding.
			view.PopulateColumns(_dt);
			view.OptionsSelection.EnableAppearanceFocusedCell = false;
			view.FocusRectStyle = DevExpress.XtraGrid.Views.Grid.DrawFocusRectStyle.CellFocus;
			view.Columns[0].Caption = " ";
			view.Columns[1].Caption = TalbeViaResourceManager.Instance.GetString("FormsGroup", "colCardName");
			view.Columns[2].Caption = TalbeViaResourceManager.Instance.GetString("FormsGroup", "colCardVersion");
			view.Columns[3].Caption = TalbeViaResourceManager.Instance.GetString("FormsGroup", "colCardError");
			view.Columns[4].Name = TalbeViaResourceManager.Instance.GetString("FormsGroup", "colCardId");

			view.Columns[0].FieldName = "errorImage";
			view.Columns[1].FieldName = "cardName";
			view.Columns[2].FieldName = "version";
			view.Columns[3].FieldName = ERRORCOLUMNNAME;
			view.Columns[4].FieldName = "ID";

			view.OptionsView.RowAutoHeight = true;

			view.BestFitColumns();

			view.Columns[4].Visible = false;

			view.OptionsBehavior.Editable = false;

			view.OptionsView.ShowGroupPanel = false;
			view.GroupPanelText = string.Empty;

			// A user-defined check style lets the editor draw a picture instead of a checkbox.
			var rep = dgvErrorCards.RepositoryItems.Add("CheckEdit") as RepositoryItemCheckEdit;
			rep.PictureGrayed = TalbeViaResourceManager.Instance.GetBitmap("FormsGroup", "ErrorCard", new Size(16, 16));
			rep.CheckStyle = DevExpress.XtraEditors.Controls.CheckStyles.UserDefined;
			gridView1.Columns["errorImage"].ColumnEdit = rep;

			// Grouping and moving are turned off for every column, so the column order stays
			// fixed.
			view.Columns[0].OptionsColumn.AllowGroup = DevExpress.Utils.DefaultBoolean.False;
			view.Columns[0].OptionsColumn.AllowMove = false;
			view.Columns[1].OptionsColumn.AllowGroup = DevExpress.Utils.DefaultBoolean.False;
			view.Columns[1].OptionsColumn.AllowMove = false;
			view.Columns[2].OptionsColumn.AllowGroup = DevExpress.Utils.DefaultBoolean.False;
			view.Columns[2].OptionsColumn.AllowMove = false;
			view.Columns[3].OptionsColumn.AllowGroup = DevExpress.Utils.DefaultBoolean.False;
			view.Columns[3].OptionsColumn.AllowMove = false;
			view.Columns[4].OptionsColumn.AllowGroup = DevExpress.Utils.DefaultBoolean.False;
			view.Columns[4].OptionsColumn.AllowMove = false;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.dgvErrorCards = new DevExpress.XtraGrid.GridControl();
			this.gridView1 = new DevExpress.XtraGrid.Views.Grid.GridView();
			((System.ComponentModel.ISupportInitialize)(this.dgvErrorCards)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.gridView1)).BeginInit();
			this.SuspendLayout();
			// 
			// dgvErrorCards
			// 
			this.dgvErrorCards.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dgvErrorCards.Location = new System.Drawing.Point(0, 0);
			this.dgvErrorCards.MainView = this.gridView1;
			this.dgvErrorCards.Name = "dgvErrorCards";
			this.dgvErrorCards.Size = new System.Drawing.Size(707, 217);
			this.dgvErrorCards.TabIndex = 0;
			this.dgvErrorCards.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
			this.gridView1});
			this.dgvErrorCards.DoubleClick += new System.EventHandler(this.dgvErrorCards_DoubleClick);
			// 
			// gridView1
			// 
			this.gridView1.GridControl = this.dgvErrorCards;
			this.gridView1.Name = "gridView1";
			// 
			// ErrorPanelControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.dgvErrorCards);
			this.Name = "DockPanelView";
			this.Size = new System.Drawing.Size(707, 217);
			((System.ComponentModel.ISupportInitialize)(this.dgvErrorCards)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.gridView1)).EndInit();
			this.ResumeLayout(false);
		}
	}
}
