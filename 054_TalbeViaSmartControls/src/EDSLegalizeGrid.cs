/*
 * A user control lists the electronic signature held in DisplayedObject as a grid of at most one
 * row, showing the check result, certificate number, date, signer, key ID, a certificate button
 * and the issuer. InitializeBars must run first: it wires the popup menu to the bar manager.
 * DisplayData then builds the cell editors, sets column captions from resources, turns
 * DisplayedObject into Table and binds it, and RefreshData later rebuilds and rebinds only the
 * table. When the grid has no rows, a label is laid over its empty area on first paint and on each
 * resize. Enter, a double click on a cell, or the popup menu item opens the signature details
 * window.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Localization;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Base;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.GuiBase;
using TalbeVia.Repository;
using TalbeVia.SmartControls;
using TalbeVia.SmartControls.Interfaces;
using TalbeVia.Security.Client;

namespace TalbeVia.SmartControls
{
   /// <summary>
   /// Список подписей (электронно-цифровых), поставленных на объект просмотра с элементом управления "Электронная подпись".
   /// </summary>
   public class EDSLegalizeGrid : BaseView
   {
      /// <summary>
      /// Logger for the constructor's entry and exit traces and for the warning raised when the
      /// horizontal scroll bar cannot be read.
      /// </summary>
      private static readonly log4net.ILog
         log = log4net.LogManager.GetLogger(
             System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

      // --- Popup меню --------------------------------
      private const string LinkedPopupMenu = "popupMenuLinked";
      /// <summary>
      /// Resource key for the popup menu item's caption, looked up in the "PopupMenuGroup" resource
      /// group.
      /// </summary>
      private const string ViewContext = "contextEDSView";

      /// <summary>
      /// Right-click menu for the grid; it has no bar manager until InitializeBars assigns one.
      /// </summary>
      private DevExpress.XtraBars.PopupMenu popupMenu;
      /// <summary>
      /// The menu's only item; clicking it opens the signature details.
      /// </summary>
      private BarButtonItem barButtonLegalizeSignatureView;

      private Panel _panelGrid;
      private DevExpress.XtraGrid.GridControl grid;
      private DevExpress.XtraGrid.Views.Grid.GridView gridView;
      private GridColumn colCheckSign;
      private GridColumn colCertificateNumber;
      private GridColumn colLegalizeDate;
      private GridColumn colSigned;
      private Panel panel3;
      private Label lblLegalizeSignature;
      private GridColumn colKeyID;
      /// <summary>
      /// This column has no FieldName, so it is unbound; its only content is the certificate button
      /// set up in InitializeRepositoryItems.
      /// </summary>
      private GridColumn colCertificate;
      private GridColumn colIssuer;


      // --- Свойства --------------------------------------------------------------------------
      /// <summary>
      /// Отображаемый объект.
      /// </summary>
      public FullSignatureInfo DisplayedObject { get; set; }

      /// <summary>
      /// Таблица списка подписей, запоняемая данными из DisplayedObject.
      /// </summary>
      public DataTable Table { get; private set; }

      /// <summary>
      /// Exposes the inner grid view so callers can reach its options and columns.
      /// </summary>
      public DevExpress.XtraGrid.Views.Grid.GridView Grid
      {
         get { return gridView; }
      }

      /// <summary>
      /// Passed unchanged to the signature details window by OpenDetails.
      /// </summary>
      public bool IsInternal { get; set; }


      // --- Загрузка --------------------------------------------------------------------------
      /// <summary>
      /// Конструктор.
      /// </summary>
      public EDSLegalizeGrid()
      {
         log.Debug("EDSLegalizeGrid вход");

         InitializeComponent();

         #region .Настройка грида (после инициализации)
         // Grouping is turned off here and its menu items are hidden in gridView_PopupMenuShowing,
         // so the grid shows no group rows.
         gridView.OptionsCustomization.AllowGroup = false;
         gridView.OptionsView.ShowGroupPanel = false;

         gridView.OptionsCustomization.AllowFilter = false;

         // This overrides the designer's Editable = false so the certificate button can be
         // pressed; every other column is made read-only in InitializeRepositoryItems.
         gridView.OptionsBehavior.Editable = true;
         #endregion

         log.Debug("EDSLegalizeGrid выход");
      }

      protected override void Dispose(bool disposing)
      {
         base.Dispose(disposing);
      }

      /// <summary>
      /// Создание панели команд для GUI просмотра.
      /// </summary>
      /// <param name="manager">Безопасный контейнер для панелей команд GUI.</param>
      public override void InitializeBars(IBarManagerSafe manager)
      {
         // The base call comes first; the menu is then bound to manager.Manager and registered on
         // the grid through the inherited Manager.
         base.InitializeBars(manager);

         // Всплывающее меню
         popupMenu.Manager = manager.Manager;
         // popupMenu_BeforePopup decides on each right click whether the menu appears at all.
         popupMenu.BeforePopup += new CancelEventHandler(popupMenu_BeforePopup);

         barButtonLegalizeSignatureView.Caption =
             TalbeViaResourceManager.Instance.GetString("PopupMenuGroup", ViewContext);
         barButtonLegalizeSignatureView.ItemClick += (s, e) =>
         {
            OpenDetails();
         };

         // Right-clicking the grid now opens popupMenu, unless BeforePopup cancels it.
         Manager.SetBarPopupMenu(grid, popupMenu);
      }


      // --- Обработчики событий ---------------------------------------------------------------
      /// <summary>
      /// Первоначальное заполнение таблицы данными из DisplayedObject.
      /// </summary>
      public void DisplayData()
      {
         // DisplayedObject must already be set, because the certificate button's Enabled flag is
         // fixed from it here; this step throws if the OBJECTESIGN metadata is missing.
         InitializeRepositoryItems();

         ApplySchemaVisibleColumns();

         // With no object, the columns are still set up but no data source is bound.
         if (null == DisplayedObject)
            return;
         
         // Создание Table со списком подписей.
         TransformLegalizeSignatures();
         
         // Binding replaces any earlier data source with the newly built table.
         gridView.GridControl.DataSource = Table;
      }

      /// <summary>
      /// Заполняет коллекцию Table данными о подписях, хранящихся в свойстве 
      /// DisplayedObject.ObjectSignature.Legalize
      /// </summary>
      private void TransformLegalizeSignatures()
      {
         // Создание таблицы.
         DataTable table = new DataTable();

         // Column names match the FieldName of the designer columns, and CheckSign is int so its
         // values match the image combo items' values.
         table.Columns.Add("CheckSign", typeof(int));
         table.Columns.Add("CertificateNumber", typeof(string));
         table.Columns.Add("LegalizeDate", typeof(DateTime));
         table.Columns.Add("SignerName", typeof(string));
         table.Columns.Add("KeyID", typeof(string));
         table.Columns.Add("CertificateIssuer", typeof(string));

         // Заполнение таблицы.
         if (null != DisplayedObject)
         {
             // A row is added only when there is a signature length or a certificate; otherwise
             // the table stays empty and the grid shows the stub label.
             if (DisplayedObject.SignatureLength > 0 || DisplayedObject.Certificate != null)
            {
               DataRow row = table.NewRow();

               // Cast to int to match the item values parsed from the enum's IntValue in
               // InitializeRepositoryItems.
               row["CheckSign"] = (int)DisplayedObject.CheckResult;

               row["LegalizeDate"] = DisplayedObject.SignDate;

               // KeyID is shown as hex text; when null the cell stays empty.
               if (null != DisplayedObject.KeyID)
                  row["KeyID"] = StringUtils.ToHexString(DisplayedObject.KeyID);

               if (null != DisplayedObject.CertificateNumber)
                  row["CertificateNumber"] = StringUtils.ToHexString(DisplayedObject.CertificateNumber);

                // The signer name is resolved from the SID as of the sign date and comes from the
                // user's "Name" attribute; the certificate subject is used only when there is no
                // SID.
                string signerName = null;
                if (!string.IsNullOrEmpty(DisplayedObject.SID))
                {
                    var user = SignCheckHelper.GetUserBySID(DisplayedObject.SID, DisplayedObject.SignDate,
                        Context);
                    signerName = user.Attributes.GetString("Name");
                }
               
               if (null != DisplayedObject.Certificate)
               {
                  if (null == DisplayedObject.CertificateNumber) //при чтении подписей, не учитывая только SID,т.к. CertificateNumber должен прийти с сервера
                     row["CertificateNumber"] =
                         DisplayedObject.Certificate.SerialNumber;

                  // Если мы не знаем пользователя, то берём из сертификата.
                  if (null == signerName)
                     signerName = DisplayedObject.Certificate.GetNameInfo(X509NameType.SimpleName, false);

                   // The issuer's simple name (forIssuer = true), unlike the subject's simple name
                   // used above for the signer.
                   row["CertificateIssuer"] = DisplayedObject.Certificate.GetNameInfo(X509NameType.SimpleName, true);
               }

               // Written whether the name came from the user record, the certificate or neither.
               row["SignerName"] = signerName;

               table.Rows.Add(row);
            }
         }

         // Each call replaces Table with a new instance, so the grid must be rebound afterwards.
         Table = table;
      }

      /// <summary>
      /// Rebuilds and rebinds only the table; the editors are not recreated, so the certificate
      /// button's Enabled state still reflects DisplayedObject as it was at the last DisplayData.
      /// </summary>
      public void RefreshData()
      {
         if (DisplayedObject != null)
         {
            TransformLegalizeSignatures();
            gridView.GridControl.DataSource = Table;
         }
      }

      /// <summary>
      /// Применение настроек видимости колонок.
      /// </summary>
      protected void ApplySchemaVisibleColumns()
      {
         // Заготавливаем заголовки колонок.
         for (int i = gridView.Columns.Count - 1; i >= 0; i--)
         {
            // Each caption is looked up in "FormsGroup" under the column's Name, for example
            // "colCheckSign".
            gridView.Columns[i].Caption =
               TalbeViaResourceManager.Instance.GetString("FormsGroup", gridView.Columns[i].Name);
         }

         // In DisplayData this runs before binding, so the widths are fitted to the captions and
         // to any data bound earlier.
         gridView.BestFitColumns();
      }

      /// <summary>
      /// Настройка редакторов для ячеек.
      /// </summary>
      private void InitializeRepositoryItems()
      {
         // Editor for the unbound certificate column; with text editing disabled, only its glyph
         // button does anything.
         RepositoryItemButtonEdit ribCertificate = new RepositoryItemButtonEdit();

         ribCertificate.AutoHeight = false;
         ribCertificate.TextEditStyle = TextEditStyles.DisableTextEditor;

         var imageCertificate = TalbeViaResourceManager.Instance.GetImage("FormsGroup", "Certificate",
                                                                       16);
         TalbeViaResourceManager.Instance.GetString("FormsGroup", colCertificate.Name);

         ribCertificate.Buttons.Clear();
         ribCertificate.Buttons.AddRange(new EditorButton[] {
            new EditorButton(ButtonPredefines.Glyph, imageCertificate, null)
                                       {
                                          // The button is enabled only if a certificate exists at
                                          // the moment the editor is built.
                                          Enabled = DisplayedObject != null &&
                                             DisplayedObject.Certificate != null
                                       },
         });
         // A press opens the certificate viewer for DisplayedObject.Certificate.
         ribCertificate.ButtonClick += OpenCert_ButtonClick;

         // ShowAlways draws the button without the cell first entering edit mode.
         colCertificate.ShowButtonMode = DevExpress.XtraGrid.Views.Base.ShowButtonModeEnum.ShowAlways;
         colCertificate.Width = 60;
         colCertificate.ColumnEdit = ribCertificate;
         colCertificate.OptionsColumn.AllowEdit = true;

         // CheckSign
         RepositoryItemImageComboBox riImageComboBox = new RepositoryItemImageComboBox();
         riImageComboBox.BeginInit();
         riImageComboBox.AutoHeight = false;
         riImageComboBox.GlyphAlignment = HorzAlignment.Center;

         // Check-result values and icons come from the repository metadata, and each missing piece
         // below throws.
         IEntity legalizeEntity = SessionContext.CurrentContext.RepositoryManager.GetEntity("OBJECTESIGN");

         if (legalizeEntity == null)
            throw new Exception("Не найдена сущность 'OBJECTESIGN'!");

         IAttribute checkSignAttr = legalizeEntity.GetAttribute("CheckSign");

         if (checkSignAttr == null)
            throw new Exception("Не найден реквизит 'CheckSign'!");

         if (checkSignAttr.EnumValues == null)
            throw new Exception("Отсутсвует коллекция возможных значений у реквизита 'CheckSign'!");

         // Each enum value becomes an item with StringValue as text, int.Parse(IntValue) as its
         // value, and the image stored under StringValue plus "Ico"; a value "X" uses the key
         // "XIco". An IntValue that is not a number throws a FormatException.
         foreach (EnumValue visEnum in checkSignAttr.EnumValues.Values)
         {
            int hostorySignedImage = ImageManager.Instance[
               "FormsGroup", visEnum.StringValue.ToString() + "Ico"];

            ImageComboBoxItem descr = new ImageComboBoxItem(
               visEnum.StringValue,
               int.Parse(visEnum.IntValue),
               hostorySignedImage);

            riImageComboBox.Items.Add(descr);
         }

         // The image indexes above refer to this list, so both come from ImageManager.Instance.
         riImageComboBox.SmallImages = ImageManager.Instance.SmallImageList;
         riImageComboBox.EndInit();

         colCheckSign.ColumnEdit = riImageComboBox;

         gridView.OptionsBehavior.Editable = true;

         // Все колонки, кроме колонки сертификата, должны быть не активны для рёдуктирования.
         foreach (GridColumn var in gridView.Columns)
         {
            // Only the certificate column stays editable, so its button can be clicked; all other
            // cells are read-only.
            if (var!= colCertificate)
               var.OptionsColumn.AllowEdit = false;
         }
      }

      /// <summary>
      /// Created on first need and reused afterwards; it is a child of the grid control.
      /// </summary>
      private Label gridStub;

      private void ShowGridStub()
      {
         // When rows exist, only hide the stub if it has already been created.
         if (gridView.RowCount > 0)
         {
            if (null != gridStub)
               gridStub.Visible = false;

            return;
         }

         if (null == gridStub)
         {
            gridStub = new Label()
                          {
                             Text = TalbeViaResourceManager.Instance.GetString(
                             "FormsGroup", "NoLegalizeSignature"),
                             TextAlign = ContentAlignment.MiddleCenter,
                             BackColor = Color.Transparent,
                          };
            grid.Controls.Add(gridStub);
         }

         // The stub covers the client area from the top of the empty-rows region down to just
         // above the horizontal scroll bar. For example, y = 0, h = 400, headerz = 20 and a
         // 17-pixel scroll bar give a label at top 20 with height 363.
         GridViewInfo vi = (GridViewInfo)gridView.GetViewInfo();
         int x = vi.ClientBounds.Left;
         int y = vi.ClientBounds.Top;
         int w = vi.ClientBounds.Width;
         int h = vi.ClientBounds.Height;
         int headerz = vi.ViewRects.EmptyRows.Top;

         // The scroll bar height is read through the grid's accessibility interface; if that
         // fails, the failure is logged and 17 pixels is used.
         ScrollBarBase hScroll = null;
         try
         {
            hScroll = ((DevExpress.Accessibility.IAccessibleGrid)gridView).HScroll;
         }
         catch (Exception ex)
         {
            log.Warn("Исключение при попытке получить ScrollBarBase", ex);
         }
         int heigthScrollBar = 17;
         if (hScroll != null)
            heigthScrollBar = hScroll.Height;
         gridStub.Location = new Point(x, headerz + y);
         gridStub.Height = h - headerz - heigthScrollBar;
         gridStub.Width = w;

         gridStub.Visible = true;
         gridStub.BringToFront();

      }

      /// <summary>
      /// Removes the group-box and group-by-column entries from the grid's built-in menu, to match
      /// AllowGroup = false.
      /// </summary>
      private void gridView_PopupMenuShowing(object sender, PopupMenuShowingEventArgs e)
      {
         if (e.Menu != null)
         {
            foreach (DevExpress.Utils.Menu.DXMenuItem var in e.Menu.Items)
            {
               if (var.Tag is GridStringId)
               {
                  GridStringId id = (GridStringId)var.Tag;
                  switch (id)
                  {
                     // Прячем группировку.
                     case GridStringId.MenuColumnGroupBox:
                     case GridStringId.MenuColumnGroupByThisColumn:
                        var.Visible = false;
                        break;
                  }
               }
            }
         }
      }

      /// <summary>
      /// Handles SizeChanged, VisibleChanged and Resize, so the stub follows every size or
      /// visibility change.
      /// </summary>
      private void grid_Resize(object sender, System.EventArgs e)
      {
         ShowGridStub();
      }

      private void grid_Paint(object sender, PaintEventArgs e)
      {
         // После первой же отрисовки выводим заглушку.
         ShowGridStub();
         // Unsubscribing limits this handler to the first paint, when the view info has valid
         // bounds; later updates come from the resize handlers.
         grid.Paint -= grid_Paint;
      }

      /// <summary>
      /// '\r' is the Enter key.
      /// </summary>
      private void gridView_KeyPress(object sender, KeyPressEventArgs e)
      {
         // Если нажат Enter, то открываем выбранный в гриде документ.
         if (e.KeyChar == '\r')
         {
            OpenDetails();
            e.Handled = true;
         }
      }

      private void gridView_DoubleClick(object sender, System.EventArgs e)
      {
         DevExpress.Utils.DXMouseEventArgs ea = e as DevExpress.Utils.DXMouseEventArgs;
         // Hit-tests the double-click point, so only double clicks on a row cell open the details.
         GridHitInfo info = gridView.CalcHitInfo(ea.Location);

         // Если двойной щелчёк по ячейке, то также отрываем выбранный документ, 
         // с данным случаем можно не заморачиваться, т.к. DevExpress на диблклики строки,
         // если щелчок по ячейке и ячейка неактивна (To disable row editing, set GridOptionsBehavior.Editable to false.)
         if (info.InRowCell)
         {
            OpenDetails();
         }
      }

      private void popupMenu_BeforePopup(object sender, CancelEventArgs e)
      {
         Point posMouse = grid.PointToClient(Cursor.Position);
         // Cursor.Position is in screen coordinates and is converted to grid client coordinates
         // first. The menu is cancelled outside rows, row cells and the empty-row area, and on
         // group rows.
         GridHitInfo info = gridView.CalcHitInfo(posMouse);
         // Если не наведено на строку, и не наведено на ячейку и не на пустую строку грида
         // и если заголовок группы, то, то не отображаем меню.
         if ((!info.InRow && !info.InRowCell && info.HitTest != GridHitTest.EmptyRow) || gridView.IsGroupRow(info.RowHandle))
            e.Cancel = true;

         // The item is enabled only when the focused row is a data row, so in the empty area the
         // menu shows a disabled item.
         barButtonLegalizeSignatureView.Enabled = gridView.IsDataRow(gridView.FocusedRowHandle);
      }

      /// <summary>
      /// Открытие сертификата подписи.
      /// </summary>
      private void OpenCert_ButtonClick(object sender, ButtonPressedEventArgs e)
      {
         if (DisplayedObject != null && DisplayedObject.Certificate != null)
         {
            // The viewer receives the certificate's raw bytes, with this control as the owner
            // window.
            WindowManager.ShowCertificate(DisplayedObject.Certificate.RawData, new WindowInfo(this));
         }
      }

      /// <summary>
      /// Открытие подробной информации о подписи.
      /// </summary>
      private void OpenDetails()
      {
         // The whole DisplayedObject is shown, whichever row is focused, since the table holds at
         // most one row.
         WindowManager.ShowSignatureInfo(DisplayedObject, IsInternal);
      }

      #region Designer
      /// <summary>
      /// Layout: panel3 holds the heading label and is docked at the top, and the grid fills the
      /// rest. The grid's resize and paint events and the view's menu, key and double-click events
      /// are wired here.
      /// </summary>
      private void InitializeComponent()
      {
         popupMenu = new DevExpress.XtraBars.PopupMenu();
         barButtonLegalizeSignatureView = new BarButtonItem();
         _panelGrid = new Panel();
         grid = new DevExpress.XtraGrid.GridControl();
         gridView = new DevExpress.XtraGrid.Views.Grid.GridView();
         colCheckSign = new GridColumn();
         colCertificateNumber = new GridColumn();
         colLegalizeDate = new GridColumn();
         colSigned = new GridColumn();
         colKeyID = new GridColumn();
         colCertificate = new GridColumn();
         colIssuer = new GridColumn();
         panel3 = new Panel();
         lblLegalizeSignature = new Label();
         _panelGrid.SuspendLayout();
         ((ISupportInitialize)grid).BeginInit();
         ((ISupportInitialize)gridView).BeginInit();
         panel3.SuspendLayout();
         SuspendLayout();
         // 
         // barButtonLegalizeSignatureView
         // 
         barButtonLegalizeSignatureView.Caption = "barButtonLegalizeSignatureView";
         barButtonLegalizeSignatureView.Id = 0;
         barButtonLegalizeSignatureView.Name = "barButtonLegalizeSignatureView";
         // 
         // popupMenu
         // 
         popupMenu.ItemLinks.Add(barButtonLegalizeSignatureView);
         // 
         // _panelGrid
         // 
         _panelGrid.Controls.Add(grid);
         _panelGrid.Controls.Add(panel3);
         _panelGrid.Dock = DockStyle.Fill;
         _panelGrid.Location = new Point(0, 0);
         _panelGrid.Name = "_panelGrid";
         _panelGrid.Size = new Size(657, 421);
         _panelGrid.TabIndex = 1;
         // 
         // grid
         // 
         grid.Cursor = Cursors.Default;
         grid.Dock = DockStyle.Fill;
         grid.Location = new Point(0, 19);
         grid.MainView = gridView;
         grid.Name = "grid";
         grid.Size = new Size(657, 402);
         grid.TabIndex = 1;
         grid.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] { gridView });
         grid.SizeChanged += new EventHandler(grid_Resize);
         grid.VisibleChanged += new EventHandler(grid_Resize);
         grid.Paint += new PaintEventHandler(grid_Paint);
         grid.Resize += new EventHandler(grid_Resize);
         // 
         // gridView
         // 
         gridView.Appearance.HorzLine.BackColor = SystemColors.ControlLight;
         gridView.Appearance.VertLine.BackColor = SystemColors.ControlLight;
         gridView.Columns.AddRange(new GridColumn[] {
            colCheckSign,
            colCertificateNumber,
            colLegalizeDate,
            colSigned,
            colKeyID,
            colCertificate,
            colIssuer});
         gridView.FocusRectStyle = DrawFocusRectStyle.RowFocus;
         gridView.GridControl = grid;
         gridView.GroupPanelText = "GroupPanelText";
         gridView.Name = "gridView";
         gridView.OptionsBehavior.AutoExpandAllGroups = true;
         gridView.OptionsBehavior.Editable = false;
         gridView.OptionsNavigation.AutoMoveRowFocus = false;
         gridView.OptionsSelection.EnableAppearanceFocusedCell = false;
         gridView.OptionsSelection.EnableAppearanceHideSelection = false;
         gridView.OptionsView.ShowIndicator = false;
         gridView.PopupMenuShowing += new PopupMenuShowingEventHandler(gridView_PopupMenuShowing);
         gridView.KeyPress += new KeyPressEventHandler(gridView_KeyPress);
         gridView.DoubleClick += new EventHandler(gridView_DoubleClick);
         // 
         // colCheckSign
         // 
         colCheckSign.Caption = "colCheckSign";
         colCheckSign.FieldName = "CheckSign";
         colCheckSign.Name = "colCheckSign";
         colCheckSign.Visible = true;
         colCheckSign.VisibleIndex = 0;
         // 
         // colCertificateNumber
         // 
         colCertificateNumber.Caption = "colCertificateNumber";
         colCertificateNumber.FieldName = "CertificateNumber";
         colCertificateNumber.Name = "colCertificateNumber";
         colCertificateNumber.Visible = true;
         colCertificateNumber.VisibleIndex = 1;
         // 
         // colLegalizeDate
         // 
         colLegalizeDate.Caption = "colLegalizeDate";
         colLegalizeDate.DisplayFormat.FormatString = "dd.MM.yyyy HH:mm:ss";
         colLegalizeDate.DisplayFormat.FormatType = FormatType.DateTime;
         colLegalizeDate.FieldName = "LegalizeDate";
         colLegalizeDate.Name = "colLegalizeDate";
         colLegalizeDate.Visible = true;
         colLegalizeDate.VisibleIndex = 2;
         // 
         // colSigned
         // 
         colSigned.Caption = "colSigned";
         colSigned.FieldName = "SignerName";
         colSigned.Name = "colSigned";
         colSigned.Visible = true;
         colSigned.VisibleIndex = 3;
         // 
         // colKeyID
         // 
         colKeyID.Caption = "colKeyID";
         colKeyID.FieldName = "KeyID";
         colKeyID.Name = "colKeyID";
         colKeyID.Visible = true;
         colKeyID.VisibleIndex = 4;
         // 
         // colCertificate
         // 
         colCertificate.Caption = "colCertificate";
         colCertificate.Name = "colCertificate";
         colCertificate.Visible = true;
         colCertificate.VisibleIndex = 5;
         // 
         // colIssuer
         // 
         colIssuer.Caption = "colIssuer";
         colIssuer.FieldName = "CertificateIssuer";
         colIssuer.Name = "colIssuer";
         colIssuer.Visible = true;
         colIssuer.VisibleIndex = 6;
         // 
         // panel3
         // 
         panel3.Controls.Add(lblLegalizeSignature);
         panel3.Dock = DockStyle.Top;
         panel3.Location = new Point(0, 0);
         panel3.Name = "panel3";
         panel3.Size = new Size(657, 19);
         panel3.TabIndex = 50;
         // 
         // lblLegalizeSignature
         // 
         lblLegalizeSignature.AutoSize = true;
         lblLegalizeSignature.Location = new Point(6, 3);
         lblLegalizeSignature.Name = "lblLegalizeSignature";
         lblLegalizeSignature.Size = new Size(101, 13);
         lblLegalizeSignature.TabIndex = 33;
         lblLegalizeSignature.Text = "lblLegalizeSignature";
         // 
         // EDSLegalizeGrid
         // 
         AutoValidate = AutoValidate.EnableAllowFocusChange;
         Controls.Add(_panelGrid);
         Name = "EDSLegalizeGrid";
         Size = new Size(657, 421);
         _panelGrid.ResumeLayout(false);
         ((ISupportInitialize)grid).EndInit();
         ((ISupportInitialize)gridView).EndInit();
         panel3.ResumeLayout(false);
         panel3.PerformLayout();
         ResumeLayout(false);
      }
      #endregion
   }
}
