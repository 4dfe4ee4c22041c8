/*
 * Builds the main scanning window and acts as the view side of a presenter: the constructor
 * registers imaging licences, creates two image viewers from a plug-in factory and hands them to a
 * FormPresenter, which then drives the form through the public methods here. Those methods read
 * and write rows of the document tree list, write document state changes to the database through
 * the table adapters' OLE DB connections, and set ribbon buttons and panels from a properties
 * object the presenter supplies. The rest open modal dialogs (insert files, brightness, optimize,
 * rotate, move page, settings) and return the user's choices, with null or 0 meaning the dialog
 * was not confirmed. The constructor's order matters: the viewers must exist before the presenter
 * is created, and the presenter before the viewer is initialised with its parameters.
 */
using System;
using System.ComponentModel;
using System.Configuration;
using System.Data;
using System.Data.OleDb;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CustomControls;
using CustomControls.Controls;
using CustomControls.OS;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraSplashScreen;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using GdPicture10;
using FenreMex;
using GarroTor.Data;
using GarroTor.Logic;
using GarroTor.Logic.Utils.Logging;
using GarroTor.Logic.Interface;
using GarroTor.Services;
using GarroTor.Logic.API;
using GarroTor.Logic.Exceptions;

namespace GarroTor
{
	public partial class MainForm : RibbonForm, IMainForm, IMessageFilter, GarroTor.Logic.Interface.IForm
	{
		ProgressBarFrm ProgressFrm = new ProgressBarFrm();
		/// <summary>
		/// Background for both viewers, read from the WorkingPanelBackgoundColor app setting with
		/// the colour ARGB(255, 53, 73, 106) passed to the parser as the default.
		/// </summary>
		private readonly Color _backgroundColor = ColorParser.Parse(
			ConfigurationManager.AppSettings["WorkingPanelBackgoundColor"],
			Color.FromArgb(255, 53, 73, 106));

		/// <summary>
		/// regim equal to 1 puts the presenter in batch mode, and any other value leaves it off.
		/// Parametrs is only stored here for later use.
		/// </summary>
		public MainForm(int regim, bool IsOle, string Parametrs)
		{
			log.Info("Конcтруктор MainForm: Start");

			// Both keys are registered before any viewer control is created, so the imaging
			// library is licensed when InitViewEngine asks the factory for controls.
			GdPicture10.LicenseManager GdLicenseManager = new GdPicture10.LicenseManager();
			GdLicenseManager.RegisterKEY("YOUR-GDPICTURE-LICENSE-KEY-1");
			GdLicenseManager.RegisterKEY("YOUR-GDPICTURE-LICENSE-KEY-2");

			plaginFactory = new NetImagePlaginFactory();

			InitializeComponent();
			// Must run after InitializeComponent because it adds the viewers to clientPanel and
			// NavigatorGroupControl, and before the presenter, which takes its imaging library
			// from MainGdView and MainGdViewSmall.
			InitViewEngine();

			log.Info("Создание FormPresenter: Start");
			_formParameters = Parametrs;
			
            _presenter = new FormPresenter(
				this,
				plaginFactory.GetImaginLibrary(MainGdView, MainGdViewSmall),
                GarroTor.Logic.Interface.FileMode.FullFeatured,
				plaginFactory,
				new WindowManager(),
                new StartProcessService())
				{
					IsOle = IsOle,
					IsBatch = regim == 1,
					IsViewer = false
				};

			log.Info("Создание FormPresenter: End");

			// In non-batch modes the barcode value editor gets no context menu.
			if (!_presenter.IsBatch)
			{
				this.MainbarManager.SetPopupContextMenu(this.BarCodeValueTE, null);
			}

			ribbon.SetPopupContextMenu(clientPanel, MainPopupMenu);

			// Runs last because it needs the presenter's InitParameters, which exist only once the
			// presenter is built.
			plaginFactory.InitializeViewer(MainGdView, _presenter.InitParameters);

			log.Info("Конструктор MainForm: End");
		}

		/// <summary>
		/// Creates the large viewer (client area) and the small navigator viewer from the plug-in
		/// factory and sets each up as the designer would. Each gets the same sequence: BeginInit
		/// if supported, add to its parent, set Name, apply resources by that name, dock to fill,
		/// restore ActiveX state if it is an AxHost, then EndInit.
		/// </summary>
		private void InitViewEngine()
		{
			var controlRes = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			
			log.Info("Создание контролов для просмотра изображения: Start");
			MainGdView = plaginFactory.GetViewer();
			MainGdViewSmall = plaginFactory.GetViewer();

			log.Info("Инициализация контролов для просмотра изображения: Start");

			var x = MainGdView as System.ComponentModel.ISupportInitialize;
			if (x != null)
				x.BeginInit();

			// 
			// MainGdView
			// 
			this.clientPanel.Controls.Add(MainGdView);
			// Name must be set before ApplyResources and the OcxState lookup, because both use it
			// as the resource key, e.g. "MainGdView.OcxState".
			MainGdView.Name = "MainGdView";
			controlRes.ApplyResources(MainGdView, MainGdView.Name);
			MainGdView.Visible = true;
			MainGdView.Dock = DockStyle.Fill;
			var axx = MainGdView as AxHost;
			if (axx != null)
				axx.OcxState = ((System.Windows.Forms.AxHost.State)(controlRes.GetObject(axx.Name + ".OcxState")));
			
			// Only the main viewer gets the key-up handler; the small viewer has none.
			MainGdView.KeyUp += MainGdView_KeyUpControl;

			if (x != null)
				x.EndInit();

			x = MainGdViewSmall as System.ComponentModel.ISupportInitialize;
			if (x != null)
				x.BeginInit();
			// 
			// MainGdViewSmall
			// 
			this.NavigatorGroupControl.Controls.Add(MainGdViewSmall);
			MainGdViewSmall.Name = "MainGdViewSmall";
			controlRes.ApplyResources(MainGdViewSmall, MainGdViewSmall.Name);
			MainGdViewSmall.Visible = true;
			MainGdViewSmall.Dock = DockStyle.Fill;
			axx = MainGdViewSmall as AxHost;
			if (axx != null)
				axx.OcxState = ((System.Windows.Forms.AxHost.State)(controlRes.GetObject(axx.Name + ".OcxState")));

			// Only the small viewer gets the factory's extra resource step.
			plaginFactory.ApplyResources(controlRes, MainGdViewSmall);

			if (x != null)
				x.EndInit();

			MainGdView.BackColor = _backgroundColor;
			MainGdViewSmall.BackColor = _backgroundColor;

			log.Info("Создание контролов для просмотра изображения: End");
		}

		public int PageCount 
		{
			get
			{
				return _presenter.PageCount;
			}
		}
		
		public int CurrentPage 
		{ 
			get
			{
				return this.CurrentGDPage;
			}
			set
			{
				this.CurrentGDPage = value;
			}
		}

		/// <summary>
		/// Scans every top-level node and returns the index of the last one whose file name equals
		/// AfileName and whose state is not "3". It never stops early, so with matches at rows 1
		/// and 4 (both not state 3) it returns 4; with no match it returns -1.
		/// </summary>
		public int GetRowByFileName(string AfileName)
		{
			log.Info("Метод GetRowByFileName");

			int ARow = -1;
			for (int i = 0; i <= (DocumentTreeList.Nodes.Count - 1); i++)
			{
				string s = FunctionsClass.GetCurrentFileNameNode(i, DocumentTreeList);

				if (AfileName == s)
				{
					if (this.GetStateNode(i) != "3")
					{
						ARow = i;
					}
				}
			}
			return ARow;
		}

		public void SetFileNameText(string AValue)
		{
			log.Info("Метод SetFileNameText");
			
			string prefix = "";

			// The three batch modes share one title prefix; every other mode uses the plain
			// scanning prefix.
			if (_presenter.Mode == WorkModes.BatchImage
				|| _presenter.Mode == WorkModes.BatchPdf
				|| _presenter.Mode == WorkModes.BatchImageReadOnly)
			{
				prefix = "TalbeVia: Пакетное сканирование документов";
			}
			else
			{
				prefix = "TalbeVia: Сканирование документов";
			}
			
			// An empty value gives just the prefix, so the title never ends in a dangling " - ".
			if (AValue != "")
			{
				Text = prefix + " - " + AValue;
			}
			else
			{
				Text = prefix;
			}
		}

		public void SetUserNameStatusBar(string AValue)
		{
			log.Info("Метод SetUserNameStatusBar");

			if (AValue != "")
			{
				UserNameTextBarBtn.Caption = "Пользователь: " + AValue;
			}
			else
			{
				// An empty user name is shown as "not connected to TalbeVia".
				UserNameTextBarBtn.Caption = "Подключение к системе TalbeVia отсутствует";
			}
		}
		public void SetUserNameBarBtnOptions(bool AValue)
		{
			log.Info("Метод SetUserNameBarBtnOptions");

			// false shows the connect caption, true shows the re-register caption.
			if (!AValue)
			{
				ConnectionBttnItem.Caption = "Подключение";
			}
			else
			{
				ConnectionBttnItem.Caption = "Перерегистрироваться";
			}
		}

		public bool GetConnectStatus()
		{
			log.Info("Метод GetConnectStatus");

			bool AValue = _presenter.ConnectFlag;

			return AValue;
		}

		/// <summary>
		/// Gives the properties form the presenter's init parameters and image transmitter. The
		/// transmitter is cast to the concrete Transmitter type, so a presenter holding any other
		/// implementation throws here.
		/// </summary>
		public void SetAfterConnectProperties(GarroTor.PropertiesForm PropForm)
		{
			log.Info("Метод SetAfterConnectProperties");

			PropForm.ImageIniParametrs = _presenter.InitParameters;
			PropForm.ImageIniParametrs.Comments = _presenter.InitParameters.Comments;
			PropForm.ImageIniParametrs.DefJournalId = _presenter.InitParameters.DefJournalId;
			PropForm.ImageIniParametrs.DefRid = _presenter.InitParameters.DefRid;
			PropForm.ImageIniParametrs.Parametrs = _presenter.InitParameters.Parametrs;
			PropForm.ImageIniParametrs.LastSelectDossierMode = _presenter.InitParameters.LastSelectDossierMode;
			PropForm.ImageIniParametrs.SelectDossierMode = _presenter.InitParameters.SelectDossierMode;
			PropForm.ImgTransmiter = (Transmitter)_presenter.ImageTransmiter;
		}

		/// <summary>
		/// Writes a state change for the document at tree row Row: updates its DOCUMENT record,
		/// then appends an Operations log row. StateOp equal to 1 writes StateId as the new state,
		/// and any other value rewrites the row's current state. Any exception, including a
		/// non-numeric id or state, is logged and swallowed, so callers get no failure signal, and
		/// if the UPDATE fails the INSERT is skipped.
		/// </summary>
		public void SetStateRowNode(string StateId, int Row, int StateOp, string Comments)
		{
			try
			{
				log.Info("Метод SetStateRowNode");

				// get document ID from the current row
				TreeListColumn column = DocumentTreeList.Columns.ColumnByFieldName("id");
				object Fr = DocumentTreeList.Nodes[Row].GetValue(column);
				string frombd = Fr.ToString();

				// Get document State
				string StateFile = GetStateNode(Row);

				string s = "";

				if (StateOp == 1)
				{
					s = StateId;
				}
				else
				{
					s = StateFile;
				}

				// Nothing is written for a row whose id is empty, e.g. a document not yet saved to
				// the database.
				if (frombd != "")
				{
					string FileExtention = "";
					// Format 0 maps to .DOCX, 1 to .RTF and 2 to .PDF; any other value stores an
					// empty extension.
					if (ImageIniParametrs.RecognizedFileFormat == 1)
					{
						FileExtention = ".RTF";
					}
					if (ImageIniParametrs.RecognizedFileFormat == 0)
					{
						FileExtention = ".DOCX";
					}
					if (ImageIniParametrs.RecognizedFileFormat == 2)
					{
						FileExtention = ".PDF";
					}

					// Opens the adapter's connection only when it is closed or broken, and closes
					// it again after the command.
					if (documentTableAdapter.Connection.State == ConnectionState.Closed | documentTableAdapter.Connection.State == ConnectionState.Broken)
					{
						documentTableAdapter.Connection.Open();
					}
					// OLE DB binds parameters by position, not name, so the Add calls below must
					// stay in the same order as the placeholders in the SQL.
					OleDbCommand StateCom = new OleDbCommand("UPDATE DOCUMENT SET StateID = @SID, RecognizeExtention = @RE WHERE id = @ID", documentTableAdapter.Connection);
					StateCom.Parameters.Add("@SID", OleDbType.Integer).Value = Convert.ToInt32(s);
					StateCom.Parameters.Add("@RE", OleDbType.WChar).Value = FileExtention;
					StateCom.Parameters.Add("@ID", OleDbType.Integer).Value = Convert.ToInt32(frombd);
					StateCom.ExecuteScalar();
					if (documentTableAdapter.Connection.State == ConnectionState.Open)
					{
						documentTableAdapter.Connection.Close();
					}

					if (operationsTableAdapter.Connection.State == ConnectionState.Closed | operationsTableAdapter.Connection.State == ConnectionState.Broken)
					{
						operationsTableAdapter.Connection.Open();
					}

					string CommandText = "";
					// The log row takes StateId as OperTypeID and StateOp as its StateID, plus the
					// Windows user name of the current process as the executor.
					CommandText = "INSERT INTO Operations (DocumentID, OperTypeID,StateID,Comments,ExecutorName) values (@DID, @OT, @SID, @C, @EN)";
					OleDbCommand Insrt = new OleDbCommand(CommandText, operationsTableAdapter.Connection);
					Insrt.Parameters.Add("@DID", OleDbType.Integer).Value = Convert.ToInt32(frombd);
					Insrt.Parameters.Add("@OT", OleDbType.Integer).Value = Convert.ToInt32(StateId);
					Insrt.Parameters.Add("@SID", OleDbType.Integer).Value = StateOp;
					Insrt.Parameters.Add("@C", OleDbType.WChar).Value = Comments;
					Insrt.Parameters.Add("@EN", OleDbType.WChar).Value = Environment.UserName;
					Insrt.ExecuteScalar();
					if (operationsTableAdapter.Connection.State == ConnectionState.Open)
					{
						operationsTableAdapter.Connection.Close();
					}
				}
			}
			catch (Exception e)
			{
				log.Error("", e);
			}
		}

		/// <summary>
		/// Same path rule as GetRecognizeFileNameNode, but Arow indexes the current selection
		/// rather than all nodes. With FilePath "C:\Scan", FileName "doc1" and extension ".PDF" it
		/// tries C:\Scan\doc1.PDF, and if that file is missing it returns C:\Scan\doc1_R.PDF
		/// without checking that one exists.
		/// </summary>
		public string GetRecognizeFileName(int Arow)
		{
			log.Info("Метод GetRecognizeFileName");
			string FilePathName = "";

			TreeListColumn fileNameColumn = DocumentTreeList.Columns.ColumnByFieldName("FileName");
			TreeListColumn filePathColumn = DocumentTreeList.Columns.ColumnByFieldName("FilePath");
			TreeListColumn extentionColumn = DocumentTreeList.Columns.ColumnByFieldName("RecognizeExtention");

			object s = DocumentTreeList.Selection[Arow].GetValue(fileNameColumn);
			string FileName = s.ToString();
			object p = DocumentTreeList.Selection[Arow].GetValue(filePathColumn);
			string Path = p.ToString();
			object e = DocumentTreeList.Selection[Arow].GetValue(extentionColumn);
			string extention = e.ToString();

			FilePathName = System.IO.Path.Combine(Path, FileName + extention);
			if (!File.Exists(FilePathName))
			{
				FilePathName = System.IO.Path.Combine(Path, FileName + "_R" + extention);
			}

			return FilePathName;
		}

		/// <summary>
		/// Builds the recognised-output path for top-level node Arow. It tries
		/// "&lt;FileName&gt;&lt;ext&gt;" in FilePath first, then falls back to
		/// "&lt;FileName&gt;_R&lt;ext&gt;".
		/// </summary>
		public string GetRecognizeFileNameNode(int Arow)
		{
			log.Info("Метод GetRecognizeFileNameNode");

			string FilePathName = "";

			TreeListColumn fileNameColumn = DocumentTreeList.Columns.ColumnByFieldName("FileName");
			TreeListColumn filePathColumn = DocumentTreeList.Columns.ColumnByFieldName("FilePath");
			TreeListColumn extentionColumn = DocumentTreeList.Columns.ColumnByFieldName("RecognizeExtention");

			object s = DocumentTreeList.Nodes[Arow].GetValue(fileNameColumn);
			string FileName = s.ToString();
			object p = DocumentTreeList.Nodes[Arow].GetValue(filePathColumn);
			string Path = p.ToString();
			object e = DocumentTreeList.Nodes[Arow].GetValue(extentionColumn);
			string extention = e.ToString();

			FilePathName = System.IO.Path.Combine(Path, FileName + extention);
			if (!File.Exists(FilePathName))
			{
				FilePathName = System.IO.Path.Combine(Path, FileName + "_R" + extention);
			}
			return FilePathName;
		}

		/// <summary>
		/// Returns the StateID cell as a string, e.g. "3"; GetRowByFileName compares against that
		/// form. A null cell throws.
		/// </summary>
		public string GetStateNode(int Arow)
		{
			log.Info("Метод GetStateNode");
			TreeListColumn stateColumn = DocumentTreeList.Columns.ColumnByFieldName("StateID");

			object s = DocumentTreeList.Nodes[Arow].GetValue(stateColumn);
			return s.ToString();
		}

		public void ConnectionToTalbeVia(bool Reconect)
		{
			log.Info("Метод ConnectionToTalbeVia");
			// Connection settings are named by the fixed file "GarroTor.xml"; Reconect is passed
			// through so the presenter can tell a first connect from a re-register.
			_presenter.OnConnection(Reconect, "GarroTor.xml");
		}

		public void AboutProgramClick()
		{
			log.Info("Метод AboutProgramClick");

			AboutProgram NewForm = new AboutProgram();
			NewForm.ShowDialog();
		}

		/// <summary>
		/// Applies one presenter-built snapshot of visibility and enabled flags to the ribbon,
		/// panels and status bar. Several items follow others rather than props, so the order of
		/// assignments matters when changing it.
		/// </summary>
		public void SetControlsProperties(MainFormControlProperties props)
		{
			log.Info("Метод SetControlsProperties");

			ScanerPropertiesCheckItem.Checked = props.ScanerPropertiesChecked;
			EditPageGp.Visible = props.EditPageGroupVisible;
			ToolsPageGp.Visible = props.ToolsPageGroupVisible;
			PagePageGp.Visible = props.PagePageGpVisible;
			RotatePageGp.Visible = props.RotatePageGroupVisible;
			// The navigator panel's visibility is taken from props only in PDF mode; otherwise it
			// keeps its current state.
			if (props.IsPDFRegim)
			{
				NavigatordockPanel.Visibility = props.NavigatordockPanelVisibility;
			}
			DocumentPageGp.Visible = props.DocumentPageGpVisible;

			Savebtn.Visibility = props.SavebtnVisible ? BarItemVisibility.Always : BarItemVisibility.Never; 
			SaveAsTiffButtonItem.Visibility = BarItemVisibility.Never;
			SaveAsPDFButtonItem.Visibility = BarItemVisibility.Never;
			ScanBBtn.Visibility = props.ScanBBtnVisible ?
				BarItemVisibility.Always : BarItemVisibility.Never;
			// Both scan-page buttons follow the main scan button's visibility; the batch-scan
			// button uses its own value only when scanning is visible and is hidden otherwise.
			ScanOnePageBtn.Visibility = ScanBBtn.Visibility;
			ScanAllPagesButtonItem.Visibility = ScanBBtn.Visibility;
			PacketScanBtn.Visibility = ScanBBtn.Visibility != BarItemVisibility.Never ? props.PacketScanBtnVisibility : ScanBBtn.Visibility;
			SaveAsButtonItem.Visibility = props.SaveAsButtonItemVisibility;

			NavigatorBBtn.Visibility = props.NavigatorBBtnVisibility;
			ResolutionCaptionLbl.Visible = ResolutionValueLbl.Visible = props.ResolutionCaptionLblVisible;

			SaveAsTiffButtonItem.Visibility = props.SaveAsTiffButtonItemVisibility;
			SaveAsPDFButtonItem.Visibility = props.SaveAsPDFButtonItemVisibility;

			ScanButtonItem.Enabled = props.ScanButtonItemEnable;
			ScanOnePageBtn.Enabled = props.ScanOnePageBtnEnable;
			ScanAllPagesButtonItem.Enabled = props.ScanAllPagesButtonItemEnable;
			ReScanDocumentButtonItem.Enabled = props.ReScanDocumentButtonItemEnable;
			ReScanOnePageButtonItem.Enabled = props.ReScanOnePageButtonItemEnable;
			Savebtn.Enabled = props.SavebtnEnable;
			OpenBBtn.Enabled = props.OpenbtnEnable;
			NewBBtn.Enabled = props.NewbtnEnable;
			PrintBBtn.Enabled = props.PrintBBtnEnable;
			MessageBBtn.Enabled = props.MessageBBtnEnable;

			SaveAsTiffButtonItem.Enabled = props.SaveAsTiffButtonItemEnable;
			SaveAsPDFButtonItem.Enabled = props.SaveAsPDFButtonItemEnable;

			RecognizeButtnItem.Enabled = props.RecognizeButtnItemEnable;
			UndoButtonItem.Enabled = props.UndoButtonItemEnable;
			RedoBBtn.Enabled = props.RedoBBtnEnable;
			CutBBtn.Enabled = props.CutBBtnEnable;
			CopyBBtn.Enabled = props.CopyBBtnEnable;
			PasteBBtn.Enabled = props.PasteBBtnEnable;
			
			ZoomInButtonItem.Enabled = props.ZoomInButtonItemEnable;
			ZoomOutButtonItem.Enabled = props.ZoomOutButtonItemEnable;
			ZoomBBtn.Enabled = props.ZoomBBtnEnable;
			btnSubItemZoom.Enabled = props.ZoomBBtnEnable;
			if (_presenter.Image != null 
				&& _presenter.Image.Viewer != null)
			{
				// The zoom combo's first three items stand for fit-all, fit-width and fit-height;
				// any other mode shows the numeric zoom as text, e.g. 150 becomes "150 %".
				switch (_presenter.Image.Viewer.ZoomMode)
				{
					case GarroTor.Logic.Interface.ZoomMode.All:
						ZoomBBtn.EditValue =
							ZoomRepositoryComboBox.Items[0];
						break;
					case GarroTor.Logic.Interface.ZoomMode.Width:
						ZoomBBtn.EditValue =
							ZoomRepositoryComboBox.Items[1];
						break;
					case GarroTor.Logic.Interface.ZoomMode.Height:
						ZoomBBtn.EditValue =
							ZoomRepositoryComboBox.Items[2];
						break;
					default:
						ZoomBBtn.EditValue = _presenter.Image.Viewer.Zoom + " %";
						break;
				}
			}

			FitToViewerBBtn.Enabled = props.FitToViewerBBtnEnable;
			FitToWidthButtonItem.Enabled = props.FitToWidthButtonItemEnable;
			FitToHeightButtonItem.Enabled = props.FitToHeightButtonItemEnable;
			HandCheckItem.Enabled = props.HandCheckItemEnable;
			AreaZoomingCheckItem.Enabled = props.AreaZoomingCheckItemEnable;
			UnSkewBttn.Enabled = props.UnSkewBttnEnable;
			ClearBttn.Enabled = props.ClearBttnEnable;
			BrightnesBttn.Enabled = props.BrightnesBttnEnable;
			OptimizeSizeBttn.Enabled = props.OptimizeSizeBttnEnable;
			SwapPageBBtnItem.Enabled = props.SwapPageBBtnItemEnable;
			MergeDocumentsBBtnItem.Enabled = props.MergeDocumentsBBtnItemEnable;
			DelBBtn.Enabled = props.DelBBtnEnable;
			// Page delete and empty-page delete are enabled exactly when document delete is.
			DelPageBBtn.Enabled = DelBBtn.Enabled;
			DeleteEmptyPagesButtonItem.Enabled = DelBBtn.Enabled;
			
			MainPage.Visible = props.MainPageVisible;
			// The quick-access toolbar is shown above the ribbon only while the main page is
			// visible.
			ribbon.ToolbarLocation = props.MainPageVisible
				? RibbonQuickAccessToolbarLocation.Above
				: RibbonQuickAccessToolbarLocation.Hidden;
			
			// Show/Hide Viewer Status Bar
			viewModeStatusBar.Visible = props.ViewerStatusBarVisible;

			RotateRihgtBBtn.Enabled = props.RotateRihgtBBtnEnable;
			RotateLeftButtonItem.Enabled = props.RotateLeftButtonItemEnable;
			RotateByAngl.Enabled = props.RotateByAngl;
			Rotate180AngleButtonItem.Enabled = props.Rotate180AngleButtonItemEnable;
			RepresentBttnItem.Enabled = props.RepresentBttnItemEnable;
			RepresentVertBttn.Enabled = props.RepresentVertBttnEnable;
			RepresentHorisontal.Enabled = props.RepresentHorisontalEnable;
			
			PropertiesBtn.Enabled = props.PropertiesBtnEnable;
			TopMostCheckItm.Visibility = props.TopMostCheckItmVisibility;

			HelpBttnItem.Enabled = props.HelpBttnItemEnable;
			HelpBttnItem.Visibility = props.HelpBttnItemVisibility;

			AboutProgramBtnItem.Visibility = props.AboutProgramBtnItemVisibility;
			AboutProgramBtnItem.Enabled = props.AboutProgramBtnItemEnable;
			FirstButtonItem.Enabled = props.FirstButtonItemEnable;
			PreviewButtonItem.Enabled = props.PreviewButtonItemEnable;
			SetCurPageButtonItem.Enabled = props.SetCurPageButtonItemEnable;
			NextButtonItem.Enabled = props.NextButtonItemEnable;
			LastButtonItem.Enabled = props.LastButtonItemEnable;
			PreviewPageBbtn.Enabled = props.PreviewPageBbtnEnable;
			NavigatorBBtn.Enabled = props.NavigatorBBtnEnable;
			ZoomButtonItem.Enabled = props.ZoomButtonItemEnable;
			SaveAsButtonItem.Enabled = props.SaveAsButtonItemEnable;
			
			this.ControldockPanel.Visibility = props.ControldockPanelVisibility;
			this.ControlBBtn.Visibility = props.ControlBBtnVisibility;
			this.ConnectionBttnItem.Visibility = props.ConnectionButtonItemVisibility;
			this.UserNameTextBarBtn.Visibility = props.UserNameTextBarBtnVisibility;

			SelectBarCodeCheckItem.Enabled = props.SelectBarcodeAreaEnable;
			ScanBarCodeBtn.Enabled = props.ScanBarcodeEnable;
		}
		
		public void ShowPacketScanResultDialog(int fileCount, int pageCount)
		{
			// A batch run that produced no pages shows no summary dialog.
			if (pageCount > 0)
			{
				FinishPacketScanForm frm = new FinishPacketScanForm();
				frm.FileCount = fileCount;
				frm.PageCount = pageCount;
				frm.ShowDialog();
			}
		}

		/// <summary>
		/// Closes the presenter's document and resets the thumbnail list to empty with 120×120
		/// image size.
		/// </summary>
		public void CloseDocument()
		{
			log.Info("Метод CloseDocument");

			// Закрываем существующий документ
			_presenter.CloseDocument();
			// Очищаем все превюшки
			ImgList.ImageSize = new Size(120, 120);
			this.PreviewLW.Items.Clear();
			ImgList.Images.Clear();
		}

		/// <summary>
		/// Returns the chosen file paths, or null if the dialog was cancelled. insertTop is always
		/// assigned and is true only when the user confirmed with the "first place" option
		/// selected.
		/// </summary>
		public string[] OpenInsertDialog(string filter, string defaultExt, string initDirectory, out bool insertTop)
		{
			log.Info("Метод OpenInsertDialog");
			FormOpenFileDialog fileForm = new FormOpenFileDialog
			{
				StartLocation = AddonWindowLocation.Right,
				DefaultViewMode = FolderViewMode.Thumbnails
			};
			fileForm.OpenDialog.DefaultExt = defaultExt;
			fileForm.OpenDialog.AddExtension = true;
			fileForm.OpenDialog.Multiselect = true;
			fileForm.OpenDialog.CheckFileExists = true;
			fileForm.OpenDialog.CheckPathExists = true;
			fileForm.OpenDialog.InitialDirectory = initDirectory;
			fileForm.OpenDialog.Filter = filter;
			fileForm.OpenDialog.ValidateNames = true;
			fileForm.OpenDialog.Title = "Открыть файл";

			insertTop = false;
			
			if (fileForm.ShowDialog() == DialogResult.OK)
			{
				insertTop = fileForm.RbFirstPlaceChecked;
				return fileForm.OpenDialog.FileNames;
			}

			return null;
		}

		/// <summary>
		/// Returns the dialog's brightness and contrast data, or null on cancel; the image is
		/// handed to the dialog by its handle.
		/// </summary>
		public BrightnessContrastData OpenBrightnessContrastDialog(IImageHandle image, bool enableApplyToAll)
		{
			log.Info("Метод OpenBrightnessContrastDialog");

			BrightnessAndContrastFrm frm = new BrightnessAndContrastFrm(enableApplyToAll);
			frm.m_CurrentImage = image.Handle;

			if (frm.ShowDialog() == DialogResult.OK)
			{
				return frm.Data;
			}

			return null;
		}

		/// <summary>
		/// Returns the chosen resolution, colour model and apply-to-all flag, or null on cancel.
		/// The size check is on when ControlMaxFileSize is nonzero, and the dialog is shown the
		/// current file size divided by 1024 next to MaxFileSize.
		/// </summary>
		public OptimizeData OpenOptimizeDialog(IniParametrs parameters, SizeF resolution)
		{
			log.Info("Метод OpenOptimizeDialog");

			OptimizeSizeFrm frm = new OptimizeSizeFrm();
			frm.CheckMaxFileSize = parameters.ControlMaxFileSize != 0;
			frm.ImageSize = _presenter.GetCurFileSize()/1024;
			frm.MaxSize = parameters.MaxFileSize;
			frm.Resolution = resolution;

			if (frm.ShowDialog() != DialogResult.OK)
			{
				return null;
			}

			return new OptimizeData
			{
				Commit2AllPages = frm.CommitToAllPages,
				Resolution = frm.Resolution,
				ColorModel = frm.ColorModel
			};
		}

		/// <summary>
		/// Returns the saved angle, or 0 on cancel, so a caller sees cancel and a zero angle the
		/// same way.
		/// </summary>
		public int OpenRotateDialog()
		{
			using (var frm = new RotateImageForm(_presenter))
			{
				if (frm.ShowDialog() != DialogResult.OK)
					return 0;
				return frm.SavedAngle;
			}
		}

		/// <summary>
		/// Pages are numbered 1 to total, so the 0 returned on cancel is never a valid target.
		/// </summary>
		public int OpenMovePageDialog(int total, int current)
		{
			MovePageFrm frm = new MovePageFrm();
			frm.MinPage = 1;
			frm.MaxPage = total;
			frm.CurPage = current;

			if (frm.ShowDialog() != DialogResult.OK)
			{
				return 0;
			}

			return frm.MoveToPage;
		}

		/// <summary>
		/// Stores the window's current size and position in parameters and serializes them before
		/// the dialog opens. The dialog works on a clone, so edits reach the presenter only through
		/// the UpdateParameners callback. BatchFlag is true for the same three batch modes as the
		/// title.
		/// </summary>
		public void EditProperties(IniParametrs parameters)
		{
			using (var NewForm = new PropertiesForm(this, plaginFactory, UpdateParameners))
			{
				log.Info("Настройки программы");

				parameters.Sizeheight = this.Height;
				parameters.Sizewidth = this.Width;
				parameters.Locationx = this.Location.X;
				parameters.Locationy = this.Location.Y;
				IniParametrs.Serializ(parameters);
				NewForm.ImageIniParametrs = (IniParametrs)Cloner.Clone(parameters);
				NewForm.ImgTransmiter = (Transmitter)_presenter.ImageTransmiter;

				if (_presenter.Mode == GarroTor.WorkModes.BatchImage
					|| _presenter.Mode == GarroTor.WorkModes.BatchPdf
					|| _presenter.Mode == GarroTor.WorkModes.BatchImageReadOnly)
				{
					NewForm.BatchFlag = true;
				}
				else
				{
					NewForm.BatchFlag = false;
				}

				// The dialog gets this window's handle as well as the form reference.
				NewForm.Hnd = this.Handle;
				NewForm.ShowDialog();
			}
		}

		/// <summary>
		/// Settings-dialog callback: clones the values again so the presenter keeps its own copy,
		/// separate from the object the dialog goes on editing.
		/// </summary>
		private void UpdateParameners(IniParametrs parameters)
		{
			log.Info("Обновление настроек программы");
			parameters = (IniParametrs)Cloner.Clone(parameters);

			_presenter.UpdateParameters(parameters);
		}

		/// <summary>
		/// Maps the command-line text to a console mode by substring, taking the first match in
		/// this order: ScanOnOpen 1, ScanSimplex 2, ScanDuplex 3, Scan_ 4, BatchMode 6, otherwise
		/// 5. For "Scan_Color " the mode is 4 and the profile is "Color". Parametrs must not be
		/// null.
		/// </summary>
		private void ParseParametrs(string Parametrs, out int ConsoleRegim, out String ProfileName)
		{
			ConsoleRegim = 5;
			ProfileName = "";
			if (Parametrs.Contains("ScanOnOpen"))
			{
				ConsoleRegim = 1;
			}
			else if (Parametrs.Contains("ScanSimplex"))
			{
				ConsoleRegim = 2;
			}
			else if (Parametrs.Contains("ScanDuplex"))
			{
				ConsoleRegim = 3;
			}
			else if (Parametrs.Contains("Scan_"))
			{
				ConsoleRegim = 4;
				ProfileName = Parametrs.Replace("Scan_", "").Trim();
			}
			else if (Parametrs.Contains("BatchMode"))
			{
				ConsoleRegim = 6;
			}
		}

		/// <summary>
		/// After the presenter handles the settings, the tree list is reloaded and the
		/// scanner-options check box is re-read from the settings.
		/// </summary>
		private void PropertiesBtn_ItemClick(object sender, ItemClickEventArgs e)
		{
			_presenter.OnPropertiesButtonClick();
			RefreshDocumentTreeList();
			SynchronizeFormItemsWithProperties();
			log.Info("Успешно");
		}

		private void SynchronizeFormItemsWithProperties()
		{
			ScanerPropertiesCheckItem.Checked = ImageIniParametrs.ShowScannerOptions;
		}

		protected void OnRowUpdatedDocument(object sender, OleDbRowUpdatedEventArgs args)
		{
			try
			{
				if (args.StatementType == StatementType.Insert)
				{
					OleDbCommand cmd = new OleDbCommand("SELECT @@IDENTITY", this.documentTableAdapter.Connection);

					this.IdentityId = (int)cmd.ExecuteScalar();
				}
			}
			catch(Exception err)
			{
				log.Error("", err);
			}
		}

	}
}
