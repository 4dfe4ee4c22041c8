/*
 * Runs a batch compilation of cards and shows its progress in a WinForms dialog. Init pairs each
 * card with its XML, sorts the rows by name, fills the list view and then calls ProcessCards,
 * which builds one card at a time through ICardManager.BuildAndSaveToServer on the UI thread.
 * Between steps it pumps messages with Application.DoEvents, so clicks on the single action button
 * run nested inside the loop. That button cycles through Stop, Continue and Exit; Stop sets
 * _isCancelled, which the loop checks before each card. Closing the form mid-run asks for
 * confirmation and raises OnExit, and WereCompilationErrors reports whether any card failed.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using TalbeVia.FlexibleCardConverter.BusinessLogic;
using TalbeVia.GuiBase;
using TalbeVia.Designer.DataLayer;
using log4net;
using System.Windows.Forms;

namespace TalbeVia.SmartForms
{
	public class FlexibleCardConverterForm : LocalizableForm
	{
		private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
		private IList<CardEntry> _cards;
		private string _failedCardsDirectory;
		private ICardManager _cardManager;
		private string _statusStringConnecting;
		private string _statusStringInProgress;
		private string _statusStringComplete;
		private bool _isCancelled = false;
		private List<ProcessCard> _processCards;
		private bool _processingStarted;
		private bool _processingFinished;
		private readonly Dictionary<ButtonActions, string> buttonActionStrings = new Dictionary<ButtonActions, string>();
		private readonly Dictionary<ProcessStages, string> processStageStrings = new Dictionary<ProcessStages, string>();
		private readonly Dictionary<ProcessResults, string> processResultStrings = new Dictionary<ProcessResults, string>();
		/// <summary>
		/// Index -1 leaves an unprocessed row without an icon; 0 and 1 refer to the GreenTick and
		/// Cancelled icons, in the order FillGrid adds them to the image list.
		/// </summary>
		private readonly Dictionary<ProcessResults, int> processResultImageIndex = new Dictionary<ProcessResults, int>
		{
			{ProcessResults.UnProcessed, -1},
			{ProcessResults.Success, 0},
			{ProcessResults.Error, 1},
		};

		#region Сложные объекты
		private ButtonActions _buttonAction;

		/// <summary>
		/// Casts of these values index ListViewItem.SubItems, so the order must match the columns
		/// added in InitializeComponent. SubItems[0] is the item's own text under the icon column,
		/// which puts Time at 1 to match the first SubItems.Add in FillGrid.
		/// </summary>
		private enum GridColumns
		{
			StatusIcon,
			Time,
			Action,
			CardName,
			StatusMessage,
		}

		private enum ProcessResults
		{
			UnProcessed = 0,
			Success,
			Error
		}

		private enum ProcessStages
		{
			Awaiting = 0,
			Processing,
			Cancelled,
			Complete,
		}

		public enum ButtonActions
		{
			Stop=0,
			Continue,
			Exit
		}

		#endregion
		/// <summary>
		/// LoadStringResources must run before the ButtonAction assignment, because the setter
		/// looks up buttonActionStrings and an empty dictionary would throw KeyNotFoundException.
		/// </summary>
		public FlexibleCardConverterForm()
		{
			InitializeComponent();
			InitializeForm();
			LoadStringResources();
			SetStatusString(_statusStringConnecting);
			log.Info("Инициализация пользовательского интерфейса для компиляции карточек");
			ButtonAction = ButtonActions.Exit;
		}

		public bool WereCompilationErrors { get; private set; }

		/// <summary>
		/// The setter also relabels btnAction, so the button text always names the action a click
		/// will perform.
		/// </summary>
		private ButtonActions ButtonAction
		{
			get { return _buttonAction; }
			set
			{
				_buttonAction = value;
				btnAction.Text = buttonActionStrings[_buttonAction];
			}
		}

		private bool CardsPresent
		{
			get { return _cards.Count > 0; }
		}

		/// <summary>
		/// _processCards is only built when Init finds cards, and _processingFinished is only set
		/// when the loop reaches its end. A paused or empty run therefore never counts as complete.
		/// </summary>
		private bool IsProcessingComplete
		{
			get
			{
				return _processCards != null && _processingFinished;
			}
		}


		/// <summary>
		/// Runs the whole compilation before returning, so the caller gets control back only after
		/// the last card or a Stop. xmlCards is read by the same index as сards, so it must be at
		/// least as long and in the same order.
		/// </summary>
		public void Init(IList<CardEntry> сards, string[] xmlCards, string failedCardsDirectory, ICardManager cardManager)
		{
			_cards = сards;
			_failedCardsDirectory = failedCardsDirectory;
			_cardManager = cardManager;
			if (CardsPresent)
			{
				cardsListView.GridLines = true;
				ButtonAction = ButtonActions.Stop;

				FillProcessCards(xmlCards);
				FillGrid();

				// Setting Maximum to 0 first clamps Value to 0, so the bar starts empty before the
				// real maximum (the card count) is applied.
				progressBar.Maximum = 0;
				progressBar.Maximum = _processCards.Count;
				progressBar.Step = 1;

				SetStatusString(string.Format(_statusStringInProgress, 0, _processCards.Count));
				WereCompilationErrors = false;

				ProcessCards();
			}
			else
			{
				cardsListView.GridLines = false;
				cardsListView.Columns.Clear();
				// With no cards, one full-width column (10 pixels narrower than the list) replaces
				// the grid columns to hold the message line.
				cardsListView.Columns.Add(string.Empty, string.Empty, cardsListView.Width - 10);
				cardsListView.Items.Add(TalbeViaResourceManager.Instance.GetString("FormsGroup", "noCardsToCompile"));
				ButtonAction = ButtonActions.Exit;
			}
		}

		public void SetStatusString(string statusText)
		{
			lblStatus.Text = statusText;
			// The label would not repaint while the UI thread is busy in ProcessCards without this
			// message pump.
			Application.DoEvents();
		}

		#region Init

		private void FillProcessCards(string[] xmlCards)
		{
			_processCards = new List<ProcessCard>();

			for (int i = 0; i < _cards.Count; i++)
			{
				var card = _cards[i];
				var processCard = new ProcessCard
				{
					CardName = card.DisplayLabel,
					ProcessTime = null,
					ProcessResult = ProcessResults.UnProcessed,
					ProcessStage = ProcessStages.Awaiting,
					CardXml = xmlCards[i]
				};
				_processCards.Add(processCard);
			}

			// Sorting happens after the XML is paired with each card, so every card keeps its own
			// XML. FillGrid adds rows in this sorted order, which lets ProcessCards use the same
			// index i for _processCards and cardsListView.Items.
			_processCards = _processCards.OrderBy(x => x.CardName).ToList();
		}

		private void FillGrid()
		{
			var imageList = new ImageList();

			imageList.Images.Add(TalbeViaResourceManager.Instance.GetIcon("FormsGroup", "GreenTick"));
			imageList.Images.Add(TalbeViaResourceManager.Instance.GetIcon("FormsGroup", "Cancelled"));
			
			cardsListView.SmallImageList = imageList;

			foreach (var card in _processCards)
			{
				var item = new ListViewItem(string.Empty, processResultImageIndex[card.ProcessResult]);

				// ProcessTime is null at this point, and a null Nullable<DateTime> gives an empty
				// string, so the time cell starts blank.
				item.SubItems.Add(card.ProcessTime.ToString());
				item.SubItems.Add(processStageStrings[card.ProcessStage]);
				item.SubItems.Add(card.CardName);
				item.SubItems.Add(processResultStrings[card.ProcessResult]);

				cardsListView.Items.Add(item);
			}
		}

		#endregion

		#region Обработка списка карточек

		/// <summary>
		/// The loop always starts at index 0, and the success counter is a local variable. A run
		/// resumed through Continue therefore rebuilds and recounts every card, including the ones
		/// already done.
		/// </summary>
		public void ProcessCards()
		{
			int successfullyProcessedCards = 0;

			for (int i = 0; i < _processCards.Count; i++)
			{
				//prevent freezing on cancelling
				if (_isCancelled)
				{
					// Returning here skips setting _processingFinished, so IsProcessingComplete
					// stays false and the button keeps the Continue label set by the Stop handler.
					return;
				}
				_processingStarted = true;

				cardsListView.Items[i].SubItems[(int)GridColumns.Action].Text = processStageStrings[ProcessStages.Processing];
				SetStatusString(string.Format(_statusStringInProgress, i + 1, _processCards.Count));

				log.InfoFormat("Начинаем компиляцию карточки\"{0}\"", _processCards[i].CardName);
				string errors;
				// Each card is sent on its own as a one-element array, so a failure marks only its
				// own row; errors receives the failure text used in the warning log.
				bool isProcessSuccessful = _cardManager.BuildAndSaveToServer(new []{ _processCards[i].CardXml }, Options.NeedSaveCardsToServer, _failedCardsDirectory, out errors);

				if (isProcessSuccessful)
				{
					successfullyProcessedCards++;
					cardsListView.Items[i].ImageIndex = processResultImageIndex[ProcessResults.Success];
					cardsListView.Items[i].SubItems[(int)GridColumns.Action].Text = processStageStrings[ProcessStages.Complete];
					cardsListView.Items[i].SubItems[(int)GridColumns.StatusMessage].Text = processResultStrings[ProcessResults.Success];
					log.InfoFormat("Результат перекомпиляции карточки \"{0}\": {1}", _processCards[i].CardName, processResultStrings[ProcessResults.Success]);
				}
				else
				{
					// This flag is only ever set to true inside the loop; only Init resets it.
					WereCompilationErrors = true;
					cardsListView.Items[i].ImageIndex = processResultImageIndex[ProcessResults.Error];
					cardsListView.Items[i].SubItems[(int)GridColumns.Action].Text = processStageStrings[ProcessStages.Cancelled];
					cardsListView.Items[i].SubItems[(int)GridColumns.StatusMessage].Text = processResultStrings[ProcessResults.Error];
					
					log.WarnFormat("Результат перекомпиляции карточки \"{0}\": {1}", _processCards[i].CardName, processResultStrings[ProcessResults.Error]);
					log.WarnFormat("Ошибки: {0}", string.Join(",", errors));
				}

				cardsListView.Items[i].SubItems[(int)GridColumns.Time].Text = GetTimeString(DateTime.Now);
				progressBar.PerformStep();
				// A Stop click is handled inside this call, so the card currently being built
				// always finishes and gets its row updated before the flag is checked.
				Application.DoEvents();
			}

			_processingFinished = true;
			SetStatusString(string.Format(_statusStringComplete, successfullyProcessedCards, _processCards.Count));
			ButtonAction = ButtonActions.Exit;
			// Flashes the taskbar entry so the user notices completion if the window is in the
			// background.
			WinFormsUtils.FlashWindow(Handle, true);
		}

		#endregion

		/// <summary>
		/// Pads to two digits: 7 gives "07", while 12 stays "12".
		/// </summary>
		private string AddLeadingZero(int value)
		{
			if (value >= 10)
				return value.ToString();
			else
				return "0" + value.ToString();
		}

		/// <summary>
		/// Builds a 24-hour HH:mm:ss string from the parts; 9:05:03 gives "09:05:03".
		/// </summary>
		private string GetTimeString(DateTime dateTime)
		{
			return AddLeadingZero(dateTime.Hour) + ":" + AddLeadingZero(dateTime.Minute) + ":" + AddLeadingZero(dateTime.Second);
		}

		private void LoadStringResources()
		{
			_statusStringConnecting = TalbeViaResourceManager.Instance.GetString("FormsGroup", "lblCardCompilationStatusConnecting");
			_statusStringInProgress = TalbeViaResourceManager.Instance.GetString("FormsGroup", "lblCardCompilationStatusInProgress");
			_statusStringComplete = TalbeViaResourceManager.Instance.GetString("FormsGroup", "lblCardCompilationStatusComplete");

			buttonActionStrings[ButtonActions.Stop] = TalbeViaResourceManager.Instance.GetString("FormsGroup", "btnStop2");
			buttonActionStrings[ButtonActions.Continue] = TalbeViaResourceManager.Instance.GetString("FormsGroup", "btnLaunch");
			buttonActionStrings[ButtonActions.Exit] = TalbeViaResourceManager.Instance.GetString("FormsGroup", "btnClose");

			processStageStrings[ProcessStages.Awaiting] = TalbeViaResourceManager.Instance.GetString("FormsGroup", "awaiting");
			processStageStrings[ProcessStages.Processing] = TalbeViaResourceManager.Instance.GetString("FormsGroup", "processing");
			processStageStrings[ProcessStages.Cancelled] = TalbeViaResourceManager.Instance.GetString("FormsGroup", "cancelled2");
			processStageStrings[ProcessStages.Complete] = TalbeViaResourceManager.Instance.GetString("FormsGroup", "colExecute");

			processResultStrings[ProcessResults.UnProcessed] = string.Empty;
			processResultStrings[ProcessResults.Success] = TalbeViaResourceManager.Instance.GetString("FormsGroup", "btnOK");
			processResultStrings[ProcessResults.Error] = TalbeViaResourceManager.Instance.GetString("FormsGroup", "captionError");
		}

		#region Button event handlers

		/// <summary>
		/// While a run is active this handler runs re-entrantly from the loop's DoEvents, so Stop
		/// only sets a flag and leaves the loop to stop itself.
		/// </summary>
		private void btnAction_Click(object sender, EventArgs e)
		{
			switch (ButtonAction)
			{
				case ButtonActions.Stop:
					_isCancelled = true;
					// If the loop has already finished when Stop is clicked, the button skips
					// Continue and goes straight to Exit.
					ButtonAction = IsProcessingComplete ? ButtonActions.Exit : ButtonActions.Continue;
					log.Info("Приостановка процесса компиляции карточек");
					break;
				case ButtonActions.Continue:
					_isCancelled = false;
					ButtonAction = ButtonActions.Stop;
					log.Info("Возобновление процесса компиляции карточек");
					// Continue restarts the loop from the first card and blocks this handler until
					// the run ends or is stopped again.
					ProcessCards();
					break;
				case ButtonActions.Exit:
					Close();
					break;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		#endregion

		private void FlexibleCardConverterForm_Shown(object sender, EventArgs e)
		{
			Application.DoEvents();
		}

		/// <summary>
		/// A finished run closes without raising OnExit. With no cards, or before any card has
		/// started, OnExit is raised at once. In the middle of a run the user is asked: Yes sets
		/// _isCancelled and raises OnExit, No cancels the close.
		/// </summary>
		private void FlexibleCardConverterForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			log.Info("Запрос на закрытие окна пользовательского интерфейса");
			if (IsProcessingComplete)
			{
				return;
			}

			if (_processCards == null || !_processingStarted)
			{
				//the last operation was cancelled so closing form
				RaiseOnExit();
			}
			else if (ResourceMessageBox.ShowQuestion(this, "qstStopCompilaton", "captionQuestionFlexibleCardConverter", MessageBoxButtons.YesNo)
				     == DialogResult.Yes)
			{
				_isCancelled = true;
				log.Info("Прекращаем работу пользовательского интерфейса");
				RaiseOnExit();
			}
			else
			{
				e.Cancel = true;
				log.Info("Продолжаем работу");
			}
		}

		private void btnShowLog_Click(object sender, EventArgs e)
		{
			ShowLog();
		}

		#region Открытие log файла
		private string GetLogFileDirectory()
		{
			return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
		}

		/// <summary>
		/// Takes the value attribute of the first "file" element in the log4net config section,
		/// falling back to FlexibleCardConverter.log. Path.Combine returns an absolute configured
		/// path unchanged and joins a relative one to the assembly directory.
		/// </summary>
		private string GetLogFileFullPath()
		{
			XmlElement log4netConfig = ConfigurationManager.GetSection("log4net") as XmlElement;
			string logFileName = string.Empty;
			if (log4netConfig != null)
			{
				XmlNodeList fileNodes = log4netConfig.GetElementsByTagName("file");
				if (fileNodes.Count > 0 && fileNodes[0].Attributes != null && fileNodes[0].Attributes["value"] != null)
				{
					logFileName = fileNodes[0].Attributes["value"].Value;
				}
			}
			if (string.IsNullOrEmpty(logFileName))
			{
				logFileName = "FlexibleCardConverter.log";
			}

			return Path.Combine(GetLogFileDirectory(), logFileName);
		}

		private void ShowLog()
		{
			// Explorer's /select switch opens the folder with the file highlighted; quotes are
			// stripped from the path so the single pair added here keeps the argument intact.
			System.Diagnostics.Process.Start("explorer.exe", "/select,\"" + GetLogFileFullPath().Replace("\"", string.Empty) + "\"");
		}

		private void cardsListView_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			ShowLog();
		}
		#endregion

		#region OnExit event
		
		public event Action OnExit;

		/// <summary>
		/// Generate OnExit event
		/// </summary>
		private void RaiseOnExit()
		{
			// Copying the delegate to a local means a handler removed between the null check and
			// the call cannot cause a NullReferenceException.
			var tmp = OnExit;
			if (tmp != null)
				tmp();
		}
		#endregion

		#region Класс ProcessCard

		/// <summary>
		/// Holds a card's name and XML plus the initial time, stage and result that FillGrid
		/// displays. The loop writes results straight into the list view and does not update these
		/// properties.
		/// </summary>
		private class ProcessCard
		{
			public DateTime? ProcessTime { get; set; }

			public ProcessStages ProcessStage { get; set; }

			public string CardName { get; set; }

			public ProcessResults ProcessResult { get; set; }

			public string CardXml { get; set; }
		}
		#endregion

		#region Windows Form Designer generated code

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Label lblStatus;
		private TalbeVia.GuiBase.ListViewEx cardsListView;
		private System.Windows.Forms.ProgressBar progressBar;
		private System.Windows.Forms.Button btnShowLog;
		private System.Windows.Forms.Button btnAction;
		private System.Windows.Forms.ColumnHeader columnHeaderProcessed;
		private System.Windows.Forms.ColumnHeader columnTime;
		private System.Windows.Forms.ColumnHeader columnAction;
		private System.Windows.Forms.ColumnHeader columnName;
		private System.Windows.Forms.ColumnHeader columnResult;

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// The columns added to cardsListView here must stay in the same order as the GridColumns
		/// enum.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblStatus = new System.Windows.Forms.Label();
			this.cardsListView = new TalbeVia.GuiBase.ListViewEx();
			this.columnHeaderProcessed = new System.Windows.Forms.ColumnHeader();
			this.columnTime = new System.Windows.Forms.ColumnHeader();
			this.columnAction = new System.Windows.Forms.ColumnHeader();
			this.columnName = new System.Windows.Forms.ColumnHeader();
			this.columnResult = new System.Windows.Forms.ColumnHeader();
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.btnShowLog = new System.Windows.Forms.Button();
			this.btnAction = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblStatus
			// 
			this.lblStatus.AutoSize = true;
			this.lblStatus.Location = new System.Drawing.Point(12, 9);
			this.lblStatus.Name = "lblStatus";
			this.lblStatus.Size = new System.Drawing.Size(173, 13);
			this.lblStatus.TabIndex = 0;
			this.lblStatus.Text = "Выполняется перекомпиляция...";
			// 
			// cardsListView
			// 
			this.cardsListView.Activation = System.Windows.Forms.ItemActivation.TwoClick;
			this.cardsListView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
			| System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.cardsListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
			this.columnHeaderProcessed,
			this.columnTime,
			this.columnAction,
			this.columnName,
			this.columnResult});
			this.cardsListView.GridLines = true;
			this.cardsListView.Location = new System.Drawing.Point(13, 52);
			this.cardsListView.Name = "cardsListView";
			this.cardsListView.ShowItemToolTips = true;
			this.cardsListView.Size = new System.Drawing.Size(356, 160);
			this.cardsListView.TabIndex = 1;
			this.cardsListView.UseCompatibleStateImageBehavior = false;
			this.cardsListView.View = System.Windows.Forms.View.Details;
			this.cardsListView.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.cardsListView_MouseDoubleClick);
			// 
			// columnHeaderProcessed
			// 
			this.columnHeaderProcessed.Text = "";
			this.columnHeaderProcessed.Width = 20;
			// 
			// columnTime
			// 
			this.columnTime.Text = "Время";
			// 
			// columnAction
			// 
			this.columnAction.Text = "Действие";
			this.columnAction.Width = 81;
			// 
			// columnName
			// 
			this.columnName.Text = "Имя карточки";
			this.columnName.Width = 99;
			// 
			// columnResult
			// 
			this.columnResult.Text = "Результат";
			this.columnResult.Width = 68;
			// 
			// progressBar
			// 
			this.progressBar.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
			| System.Windows.Forms.AnchorStyles.Right)));
			this.progressBar.Location = new System.Drawing.Point(13, 33);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new System.Drawing.Size(356, 10);
			this.progressBar.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
			this.progressBar.TabIndex = 2;
			// 
			// btnShowLog
			// 
			this.btnShowLog.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.btnShowLog.Location = new System.Drawing.Point(12, 222);
			this.btnShowLog.Name = "btnShowLog";
			this.btnShowLog.Size = new System.Drawing.Size(119, 27);
			this.btnShowLog.TabIndex = 3;
			this.btnShowLog.Text = "Посмотреть log";
			this.btnShowLog.UseVisualStyleBackColor = true;
			this.btnShowLog.Click += new System.EventHandler(this.btnShowLog_Click);
			// 
			// btnAction
			// 
			this.btnAction.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnAction.Location = new System.Drawing.Point(261, 222);
			this.btnAction.Name = "btnAction";
			this.btnAction.Size = new System.Drawing.Size(108, 27);
			this.btnAction.TabIndex = 4;
			this.btnAction.Text = "Остановить";
			this.btnAction.UseVisualStyleBackColor = true;
			this.btnAction.Click += new System.EventHandler(this.btnAction_Click);
			// 
			// FlexibleCardConverterForm
			// 
			this.ClientSize = new System.Drawing.Size(381, 254);
			this.Controls.Add(this.btnAction);
			this.Controls.Add(this.btnShowLog);
			this.Controls.Add(this.progressBar);
			this.Controls.Add(this.cardsListView);
			this.Controls.Add(this.lblStatus);
			this.MinimumSize = new System.Drawing.Size(397, 293);
			this.Name = "FlexibleCardConverterForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Text";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FlexibleCardConverterForm_FormClosing);
			this.Shown += new System.EventHandler(this.FlexibleCardConverterForm_Shown);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
