/*
 * Main window of a form designer that edits one card at a time on a design surface. Opening a card
 * from the server, from a file, as a new card or from the error grid assigns _loader and then
 * calls CreateDesigner, which builds a DesignerHost over the shared service container, wires the
 * code editors to CodeParts and shows the tabs for the card's view type. DestroyDesigner reverses
 * each of those steps, and a non-null _loader is the signal every menu and save prompt reads to
 * tell whether a card is open. Any action that would replace the open card first goes through the
 * save prompt. Batch compilation reuses the same fields to open, build and save a list of cards
 * one after another, then fills a docked error grid with the cards that failed.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Security.Permissions;
using System.Xml;
using System.Text;

using DevExpress.XtraEditors;

using TalbeVia.GuiBase;

using TalbeVia.VisualControls;
using TalbeVia.VisualControls.Interfaces;
using TalbeVia.FlexibleCard.Base;
using TalbeVia.Common.Interfaces;
using log4net;
using TalbeVia.SmartForms;
using TalbeVia.BusinessObjects;
using TalbeVia.Designer.DataLayer;
using TalbeVia.Designer.Host;
using TalbeVia.Designer.Host.Controls;
using System.ComponentModel.Design.Serialization;
using TalbeVia.Designer.Host.Exceptions;
using System.Threading;
using TalbeVia.Designer.Host.CardPackageHandler;
using System.Linq;

namespace TalbeVia.Designer.Forms
{
    public class MainForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// One logger per class, resolved through reflection on the declaring type of the current
        /// method.
        /// </summary>
        private static ILog _log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Current design surface, or null when no card is open. It is created in CreateDesigner
        /// and CreateDesignerWithoutUI and disposed in DestroyDesigner.
        /// </summary>
        DesignerHost _host;
        /// <summary>
        /// Loader of the open card. UpdateMenu, PromptSaveToServer and the Deselecting handler
        /// treat null as "no card open". CreateDesigner reads this field rather than its parameter,
        /// so callers assign it before calling.
        /// </summary>
        LDDesignerLoader _loader;

        /// <summary>
        /// Keystroke filter installed application-wide in CreateDesigner and removed in
        /// DestroyDesigner.
        /// </summary>
        KeystrokeMessageFilter _filter;

        /// <summary>
        /// The services shared between the WFC control on the left
        /// and the Designer Host.
        /// </summary>
        readonly ServiceContainer _hostingServiceContainer;

        /// <summary>
        /// Created once in the constructor and kept for the life of the form; Update(view type)
        /// reloads its tools for each card, and Update(Undefined) clears them.
        /// </summary>
        ToolManager _toolManager;

        /// <summary>
        /// Панель с сообщением об ошибке
        /// </summary>
        private DevExpress.XtraBars.Docking.DockPanel _panel;
        /// <summary>
        /// Контрол с гридом карточек
        /// </summary>
        private ErrorPanelControl _errorPanelControl;
        /// <summary>
        /// Менеджер карточек
        /// </summary>
        private CardPackageManager _cardManager;

        #region Основные компоненты формы

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Only the design tab stays in the control permanently. HideTabs removes the other four
        /// pages and ShowTabs adds back the set that matches the card's view type.
        /// </summary>
        private System.Windows.Forms.TabControl mainTabControl;
        private System.Windows.Forms.TabPage tabDesign;
        private System.Windows.Forms.TabPage tabXML;
        private System.Windows.Forms.TabPage tabCS;
        private System.Windows.Forms.TabPage tabASP;

        private Splitter splitter1;
        
        #endregion Основные компоненты формы

        /// <summary>
        /// Used by OpenFromFile; its filter limits the choice to XML files.
        /// </summary>
        private System.Windows.Forms.OpenFileDialog openFileDialog;
        /// <summary>
        /// Receives _host.View in CreateDesigner, docked to fill.
        /// </summary>
        private DevExpress.XtraEditors.PanelControl panDesign;
        /// <summary>
        /// Its tree is filled with the entity's attributes when a card opens and cleared on
        /// teardown. Dragging a leaf starts a toolbox drop onto the design surface.
        /// </summary>
        private RepositoryPane repositoryPane;
        /// <summary>
        /// Its property grid is registered as a service for every host and is given a
        /// PropertyGridSite while a card is open.
        /// </summary>
        private PropertyControlPane propertyControlPane;
        private DevExpress.XtraEditors.PanelControl panXML;
        private DevExpress.XtraEditors.PanelControl panASP;
        private TextBox txtASP;
        private DevExpress.XtraEditors.PanelControl panCS;

        private ToolStrip mainToolStrip;
        private ToolStripButton btnNew;
        private ToolStripButton btnOpenFromServer;
        private ToolStripButton btnSaveToServer;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripButton btnOpenFromFile;
        private ToolStripButton btnSaveToFile;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripButton btnBuild;
        
        private MenuStrip mainMenuStrip;
        private ToolStripMenuItem miForm;
        private ToolStripMenuItem miFromCreate;
        private ToolStripMenuItem miFormCreateNew;
        private ToolStripMenuItem miFormCreateBasedOnCurrent;
        private ToolStripMenuItem miFormOpen;
        private ToolStripMenuItem miFormSave;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripMenuItem miFormOpenFromFile;
        private ToolStripMenuItem miFormSaveToFile;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripMenuItem miFormExit;
        private ToolStripMenuItem miEdit;
        private ToolStripMenuItem miEditSelectAll;
        private ToolStripMenuItem miEditDelete;
        private ToolStripMenuItem miView;
        private ToolStripMenuItem miViewConstructor;
        private ToolStripMenuItem miViewCode;
        private ToolStripMenuItem miViewXML;
        private ToolStripMenuItem miViewCodeEditor;
        private ToolStripSeparator toolStripSeparator5;
        private ToolStripMenuItem miFormat;
        private ToolStripMenuItem miFormatShowGrid;
        private ToolStripMenuItem miFormatAttachToGrid;
        private ToolStripMenuItem miBuild;
        private ToolStripSeparator toolStripSeparator6;
        private ToolStripMenuItem miEditCancel;
        private ToolStripMenuItem miEditRepeat;
        private ToolStripSeparator toolStripSeparator7;
        private ToolStripMenuItem miEditCut;
        private ToolStripMenuItem miEditCopy;
        private ToolStripMenuItem miEditPaste;
        private ToolStripSeparator toolStripSeparator8;
        private ToolStripMenuItem miFormatElementOrder;
        private ToolStripMenuItem miFormatAlign;
        private ToolStripMenuItem miFormatAlignLeft;
        private ToolStripMenuItem miFormatAlignMiddle;
        private ToolStripMenuItem miFormatAlignRight;
        private ToolStripSeparator toolStripSeparator9;
        private ToolStripMenuItem miFormatAlignTop;
        private ToolStripMenuItem miFormatAlignCenter;
        private ToolStripMenuItem miFormatAlignButtom;
        private ToolStripSeparator toolStripSeparator10;
        private ToolStripMenuItem miFormatAlignGrid;
        private ToolStripSeparator toolStripSeparator11;
        private ToolStripMenuItem miFormatHorizontalSpacing;
        private ToolStripMenuItem miFormatVerticalSpacing;
        private ToolStripSeparator toolStripSeparator12;
        private ToolStripMenuItem miFormatByElementSize;
        private ToolStripMenuItem miFormatByElementWidth;
        private ToolStripMenuItem miFormatByElementHeight;
        private ToolStripSeparator toolStripSeparator13;
        private ToolStripMenuItem miFormatOnFront;
        private ToolStripMenuItem miFormatOnBack;
        private ToolStripSeparator toolStripSeparator14;
        private ToolStripMenuItem miFormatByGrid;
        private ToolStripMenuItem toolStripMenuItem1;
        private ToolStripMenuItem miFormCardManage;
        private ToolStripSeparator toolStripSeparator15;
        private ToolStripMenuItem miFormDelete;
        private ToolStripButton btnBasedOnCurrent;
        private ToolStripButton btnCardManage;
        private ToolStripSeparator toolStripSeparator16;
        private ToolStripMenuItem miViewASP;
        private ToolStripMenuItem miFormClose;
        private ToolStripContainer toolStripContainer;
        private SplitContainer splitContainer1;
        /// <summary>
        /// Parent of the two batch-compilation items; their Tag strings "all" and "active" choose
        /// the card set in miPackageHandler_Click.
        /// </summary>
        private ToolStripMenuItem miPackageHandler;
        private ToolStripMenuItem miPackageHandlerAll;
        private ToolStripMenuItem miPackageHandlerActive;
        /// <summary>
        /// Read-only editor refreshed from CodeParts.XML on tab changes and on XmlCodeChanged.
        /// </summary>
        private CodeEditorControl txtXML;
        /// <summary>
        /// Read-only editor refreshed from CodeParts.CS on tab changes and on CSCodeChanged.
        /// </summary>
        private CodeEditorControl txtCS;
        private TabPage tabEditor;
        /// <summary>
        /// The only editable code view. Its text is pushed into CodeParts.UserCode on every change
        /// and invalidates the loader.
        /// </summary>
        private CodeEditorControl txtUserCode;
        /// <summary>
        /// Enabled only while a card is open, because its handler calls into _host.
        /// </summary>
        private ToolStripMenuItem miFormProperties;

        /// <param name="authenticationLogger">Контроллер аутентификации.</param>
        public MainForm(TalbeVia.Designer.Interfaces.IAuthenticationLogger authenticationLogger)
        {
            // Runs first because every control used below, including the property grid, the tool
            // strip panel and the tab control, is created here.
            InitializeComponent();
            authenticationLogger.SetSplashMessage(TalbeViaResourceManager.Instance.GetString("FormsGroup", "lblDesignerLoading"));

            // Tools are shown in the top panel of the container on the design tab.
            _toolManager = new ToolManager(this.toolStripContainer.TopToolStripPanel);

            // Every DesignerHost created later is built over this one container, so all hosts
            // share the same property grid, tool manager and tab control. The services are
            // registered once and never replaced.
            _hostingServiceContainer = new ServiceContainer();
            _hostingServiceContainer.AddService(typeof(PropertyGrid), this.propertyControlPane.propertyGrid);
            _hostingServiceContainer.AddService(typeof(ToolManager), _toolManager);
            _hostingServiceContainer.AddService(typeof(TabControl), mainTabControl);

            // ItemDrag on the repository tree is the only way shown to add a component from a
            // repository node.
            repositoryPane.tree.ItemDrag += new ItemDragEventHandler(OnTreeMouseDown);

            #region Создание грида ошибочных карточек

            // Docking manager bound to this form; it is kept only through the panel it creates.
            DevExpress.XtraBars.Docking.DockManager _dockManager = new DevExpress.XtraBars.Docking.DockManager(this);

            // The error panel is docked at the bottom and hidden at once. It is shown only when a
            // batch run leaves error cards.
            _panel = _dockManager.AddPanel(DevExpress.XtraBars.Docking.DockingStyle.Bottom);
            _panel.Text = TalbeViaResourceManager.Instance.GetString("FormsGroup", "panelErrorCaption");
            _panel.HideImmediately();

            _errorPanelControl = new ErrorPanelControl { Dock = DockStyle.Fill };
            _panel.ControlContainer.Controls.Add(_errorPanelControl);

            // Choosing a row in the error grid reopens that card in the designer.
            _errorPanelControl.SelectedCardChanged += LoadCardFromErrorPanel;

            #endregion Создание грида ошибочных карточек

            // Sets the global visual-controls factory before any card is loaded.
            VisualControlsFactory.Factory = new SimpleVisualControlsFactory();
        }

        /// <summary>
        /// No card is open at load, so the code tabs are removed and every card-dependent command
        /// is disabled.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            HideTabs();
            // Runs after HideTabs because the View items are enabled from the set of tab pages
            // currently present.
            UpdateMenu();
        }

        /// <summary>
        /// Disposes the host if one is still open, plus the component container if one was
        /// assigned.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // DestroyDesigner sets _host to null after disposing it, so a host is disposed
                // only once through this path.
                if (_host != null)
                {
                    _host.Dispose();
                }
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Closing is cancelled when the save prompt returns Cancel; Yes saves first and closes
        /// even if the save reports an error, but stays open when the user code is invalid.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Returns No without a dialog when no card is open or nothing is unsaved, so closing
            // then proceeds silently.
            DialogResult result = PromptSaveToServer();
            switch (result)
            {
                // SaveToServer reports its own failures in a message box and returns normally, so
                // only a UserCodeException stops the close.
                case DialogResult.Yes:
                    try
                    {
                        SaveToServer();
                    }
                    catch (UserCodeException ex)
                    {
                        MessageBox.Show(ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        e.Cancel = true;
                        break;
                    }
                    // Tears down the host, the keystroke filter and the CodeParts subscriptions
                    // before the base class raises Closing.
                    DestroyDesigner();
                    base.OnClosing(e);
                    break;
                case DialogResult.No:
                    DestroyDesigner();
                    base.OnClosing(e);
                    break;
                // Cancel, including closing the prompt window, keeps the form open.
                default:
                    e.Cancel = true;
                    break;
            }
        }
        #region Managing Designer and Loader

        /// <summary>
        /// Builds a host for the card and either finishes the UI setup or tears everything down if
        /// the load produced nothing usable.
        /// </summary>
        private void CreateDesigner(LDDesignerLoader loader)
        {
            _host = new DesignerHost(_hostingServiceContainer);
            // The document is loaded before any validation, so a failed load still leaves a host
            // for DestroyDesigner to dispose.
            _host.LoadDocument(loader);

            // Each edit of the user-code editor goes through UserCodeChanged, which invalidates
            // the loader and updates CodeParts.UserCode.
            this.txtUserCode.TextChanged += (o, e) => UserCodeChanged();
            // The three CodeParts events keep the editors in step with the generated parts;
            // DestroyDesigner unsubscribes all three.
            CodeParts.UserCodeChanged += UserCodePartChanged;
            CodeParts.XmlCodeChanged += XmlPartChanged;
            CodeParts.CSCodeChanged += CSPartChanged;

            // Reads _loader, not the parameter. A missing entry, a blank entity name (for example
            // "  " trims to empty) or a host without a root component aborts, leaving the form in
            // the no-card state with _loader null.
            if (_loader._cardEntry == null || _loader._cardEntry.EntityName.Trim() == string.Empty || _host.RootComponent == null)
            {
                DestroyDesigner();
                return;
            }
            // Gives the property grid a site backed by the host, so the grid can resolve designer
            // services.
            this.propertyControlPane.propertyGrid.Site = new PropertyGridSite(_host, this);
            this.repositoryPane.FillPaneAttributes(_loader._cardEntry.EntityName);
            // Loads the tools allowed for this card's view type.
            this._toolManager.Update(_loader._cardEntry.ViewType);
            
            // The design view fills the design panel, and the design tab is brought to the front.
            _host.View.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panDesign.Controls.Add(_host.View);
            this.mainTabControl.SelectedTab = this.tabDesign;

            // Focus goes to the design surface so keystrokes reach it at once.
            _host.View.Select();

            // Registered application-wide, so the host receives keystrokes from the whole message
            // loop until DestroyDesigner removes it.
            _filter = new KeystrokeMessageFilter(_host);
            System.Windows.Forms.Application.AddMessageFilter(_filter);

            // Must run before UpdateMenu, because the View items are enabled only for tab pages
            // that are present.
            ShowTabs(_loader._cardEntry.ViewType);

            UpdateMenu();
        }

        /// <summary>
        /// Batch variant of CreateDesigner: it loads the card into a new host with no view, filter,
        /// tabs or event wiring. Load errors come back through errors instead of being thrown.
        /// </summary>
        private void CreateDesignerWithoutUI(LDDesignerLoader loader, out string errors)
        {
            // Stays empty when LoadDocument succeeds; on failure it holds the exception's Source,
            // not its message.
            string exception = string.Empty;
            try
            {
                _host = new DesignerHost(_hostingServiceContainer);
                _host.LoadDocument(loader);
                // Reached only when LoadDocument did not throw.
                _loader = loader;

            }
            catch (Exception ex)
            {
                // The full exception goes to the log; only its Source reaches the caller.
                _log.Error(ex.Message, ex);
                exception = ex.Source;

            }
            // Assigned before the check below, so the caller sees this value even if the check
            // throws.
            errors = exception;
            // A card that fails the check goes through the full DestroyDesigner, which sets
            // _loader to null. The batch loop reads that null as a failed load.
            if (_loader._cardEntry.EntityName.Trim() == string.Empty || loader._cardEntry == null || _host.RootComponent == null)
            {
                DestroyDesigner();
            }
        }

        /// <summary>
        /// Returns the UI to the no-card state. It always returns true, so the false branches at
        /// its callers never run.
        /// </summary>
        private bool DestroyDesigner()
        {
            // Clears the shared user code so the next card does not start with this card's text.
            CodeParts.UserCode = string.Empty;
            CodeParts.UserCodeChanged -= UserCodePartChanged;
            CodeParts.XmlCodeChanged -= XmlPartChanged;
            CodeParts.CSCodeChanged -= CSPartChanged;

            // Clearing the loader here makes the UpdateMenu call at the end disable every
            // card-dependent command.
            _loader = null;

            System.Windows.Forms.Application.RemoveMessageFilter(_filter);
            _filter = null;
            this.propertyControlPane.propertyGrid.Site = null;
            this.repositoryPane.Clear();
            // Empties the toolbox by switching to the Undefined view type.
            this._toolManager.Update(CardEntry.TypeOfView.Undefined);
            // A failure while disposing the host is logged and swallowed so the rest of the
            // teardown still runs.
            try
            {
                if (_host != null)
                {
                    _host.Dispose();
                }
            }
            catch
            {
                _log.Error("Не освободились ресурсы при уничтожении дезайнера главного окна");
            }

            _host = null;
            // HideTabs selects the design tab, which raises Deselecting. _loader is already null
            // by then, so no flush is attempted.
            HideTabs();
            UpdateMenu();

            return true;
        }

        /// <summary>
        /// Drops the batch loop's references between cards, with no UI work and no host disposal.
        /// </summary>
        private void DestroyDesignerWithoutUI()
        {
            CodeParts.UserCode = string.Empty;
            // _loader is already null when DestroyDesigner ran during a failed load, and then
            // nothing else is cleared.
            if (_loader == null)
            {
                return;
            }
            _loader = null;
            _filter = null;
            _host = null;
        }

        #endregion Managing Designer and Loader

        #region UI Utilities

        /// <summary>
        /// ReadWrite and ReadOnly cards get the C#, XML and code-editor tabs, and Web cards get the
        /// ASP, XML and code-editor tabs. Any other view type adds nothing, leaving only the design
        /// tab. The order of the Add calls sets the tab order.
        /// </summary>
        private void ShowTabs(CardEntry.TypeOfView viewType)
        {
            switch (viewType)
            {
                case CardEntry.TypeOfView.ReadWrite:
                case CardEntry.TypeOfView.ReadOnly:
                    this.mainTabControl.TabPages.Add(this.tabCS);
                    this.mainTabControl.TabPages.Add(this.tabXML);
                    this.mainTabControl.TabPages.Add(this.tabEditor);
                    break;
                case CardEntry.TypeOfView.Web:
                    this.mainTabControl.TabPages.Add(this.tabASP);
                    this.mainTabControl.TabPages.Add(this.tabXML);
                    this.mainTabControl.TabPages.Add(this.tabEditor);
                    break;
            };
        }

        /// <summary>
        /// Removes every tab except design. Pages that are not present are ignored, so it can run
        /// at any time.
        /// </summary>
        private void HideTabs()
        {
            // Switching to design first means the selection never falls on a page that is about to
            // be removed. It also raises Deselecting on the current tab.
            this.mainTabControl.SelectedTab = this.tabDesign;
            this.mainTabControl.TabPages.Remove(this.tabCS);
            this.mainTabControl.TabPages.Remove(this.tabASP);
            this.mainTabControl.TabPages.Remove(this.tabXML);
            this.mainTabControl.TabPages.Remove(this.tabEditor);
        }

        private void UpdateMenu()
        {
            UpdateMenu(mainTabControl.SelectedTab);
        }

        /// <summary>
        /// Sets command availability from two inputs: whether a card is open, and which page is
        /// selected.
        /// </summary>
        private void UpdateMenu(TabPage page)
        {
            // With a card open, file, build and properties commands are always on. Edit and Format
            // depend on the design tab being the given page.
            if (_loader != null)
            {
                this.miFormCreateBasedOnCurrent.Enabled = true;
                this.miFormSave.Enabled = true;
                this.miFormSaveToFile.Enabled = true;
                this.miFormClose.Enabled = true;
                this.miBuild.Enabled = true;
                miFormProperties.Enabled = true;

                this.btnBasedOnCurrent.Enabled = true;
                this.btnSaveToServer.Enabled = true;
                this.btnSaveToFile.Enabled = true;
                this.btnBuild.Enabled = true;

                // Edit and Format commands act on the design surface, so they are disabled on the
                // code tabs.
                if (this.tabDesign.Equals(page))
                {
                    this.miEdit.Enabled = true;
                    this.miEditCopy.Enabled = true;
                    this.miEditPaste.Enabled = true;
                    this.miFormat.Enabled = true;
                }
                else
                {
                    this.miEdit.Enabled = false;
                    this.miEditCopy.Enabled = false;
                    this.miEditPaste.Enabled = false;
                    this.miFormat.Enabled = false;
                }

                // Each View item follows whether its page is currently in the tab control, which
                // ShowTabs decides per view type.
                this.miViewCode.Enabled = this.mainTabControl.TabPages.Contains(tabCS);
                this.miViewASP.Enabled = this.mainTabControl.TabPages.Contains(tabASP);
                this.miViewXML.Enabled = this.mainTabControl.TabPages.Contains(tabXML);
                this.miViewConstructor.Enabled = this.mainTabControl.TabPages.Contains(tabEditor);
            }
            else
            {
                // With no card open, every command that needs _loader or _host is switched off.
                this.miFormCreateBasedOnCurrent.Enabled = false;
                this.miFormSave.Enabled = false;
                this.miFormSaveToFile.Enabled = false;
                this.miFormProperties.Enabled = false;
                this.miFormDelete.Enabled = false;
                this.miFormClose.Enabled = false;

                this.miEdit.Enabled = false;
                this.miFormat.Enabled = false;
                this.miBuild.Enabled = false;

                this.btnBasedOnCurrent.Enabled = false;
                this.btnSaveToServer.Enabled = false;
                this.btnSaveToFile.Enabled = false;
                this.btnBuild.Enabled = false;

                this.miViewCode.Enabled = false;
                this.miViewASP.Enabled = false;
                this.miViewXML.Enabled = false;
                this.miViewConstructor.Enabled = false;
            }
        }
        #endregion UI Utilities

        #region Core Functions

        /// <summary>
        /// The save prompt and teardown run before the type dialog, so cancelling that dialog
        /// leaves no card open.
        /// </summary>
        private void New()
        {
            if (!PromptSaveAndDestroyDesigner())
            {
                return;
            }

            // The user picks the card type and view for the new form.
            SelectFlexibleCardTypeForm dlg = new SelectFlexibleCardTypeForm();
            if (dlg.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            // Assigned before CreateDesigner because CreateDesigner validates through the field.
            _loader = new LDDesignerLoader(dlg.SelectedCard);

            CreateDesigner(_loader);
            // _host is null here if CreateDesigner rejected the card, and then no defaults are
            // applied.
            if (_host != null)
            {
                _host.SetupDefaultPropertyValues();
            }
        }

        /// <summary>
        /// Reachable only with a card open, since the command is enabled only then. The dialog
        /// starts from the current card's entry.
        /// </summary>
        private void NewFromCurrent()
        {
            SelectFlexibleCardTypeForm dlg = new SelectFlexibleCardTypeForm(((LDDesignerLoader)_host.Loader)._cardEntry);
            if (dlg.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            // Same object type and same view type means a new version of the current card; the
            // user must confirm with Yes to go on.
            if (dlg.SelectedCard.ObjectTypeID == ((LDDesignerLoader)_host.Loader)._cardEntry.ObjectTypeID && dlg.SelectedCard.ViewType == (_host.Loader as LDDesignerLoader)._cardEntry.ViewType)
            {
                string caption = Application.ProductName + " : " + TalbeVia.Designer.Host.Properties.Resources.ProductName;
                if (DialogResult.Yes != MessageBox.Show(
                                            string.Format("Вы не изменили тип и интерфейс ГРК. Будет создана новая версия ГРК типа \"{0}\"" + "\n" +
                                                           "c типом интерфейса \"{1}\". Продолжить?",
                                                           dlg.SelectedCard.EntityName, dlg.SelectedCard.ViewTypeString),
                                            caption, 
                                            MessageBoxButtons.YesNo,
                                            MessageBoxIcon.Question))
                {
                    return;
                }
            }

            // Writes the current design into the chosen card first. A false result aborts and
            // keeps the current design open.
            if (!_loader.SaveToCard(dlg.SelectedCard, true))
            {
                return;
            }

            if (!DestroyDesigner())
            {
                return;
            }

            // The chosen card is reopened from scratch through a fresh loader.
            _loader = new LDDesignerLoader(dlg.SelectedCard);

            CreateDesigner(_loader);
        }

        /// <summary>
        /// After the prompt the previous card is already destroyed, so cancelling the selection
        /// dialog leaves no card open.
        /// </summary>
        private void OpenFromServer()
        {
            if (!PromptSaveAndDestroyDesigner())
            {
                return;
            }

            // Card picker; its SelectedCard supplies the entry for the new loader.
            EntityTree _Entity_tree = new EntityTree(false, null);

            if ((_Entity_tree.ShowDialog() != DialogResult.OK))
            {
                return;
            }

            _loader = new LDDesignerLoader(_Entity_tree.SelectedCard);
            CreateDesigner(_loader);
        }

        /// <summary>
        /// Builds and saves the open card, then reports success or the returned error text. A
        /// UserCodeException is not caught here; every caller catches it.
        /// </summary>
        private void SaveToServer()
        {
            System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
            string erorr;
            // The error text is filled through the out parameter and shown only when the call
            // returns false.
            if (_loader.BuildAndSaveToServer(true,out erorr))
            {
                MessageBox.Show(TalbeViaResourceManager.Instance.GetString("MessagesGroup", "txtCardServerSaveSuccessful"), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                MessageBox.Show(string.Format(TalbeViaResourceManager.Instance.GetString("MessagesGroup", "txtCardServerSaveError"), erorr), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

            System.Windows.Forms.Cursor.Current = Cursors.Default;
        }

        /// <summary>
        /// As with OpenFromServer, the current card is gone before the file dialog opens.
        /// </summary>
        private void OpenFromFile()
        {
            if (!PromptSaveAndDestroyDesigner())
            {
                return;
            }

            if (openFileDialog.ShowDialog(this) == DialogResult.OK)
            {
                _loader = new LDDesignerLoader(openFileDialog.FileName);

                CreateDesigner(_loader);
            }
        }

        /// <summary>
        /// Saves under the card's display label; a non-empty error string is shown to the user.
        /// </summary>
        private void SaveToFile()
        {
            string error;
            // A UserCodeException from here propagates to miFormSaveToFile_Click.
            _loader.SaveToFile(true, _loader._cardEntry.DisplayLabel, out error);

            if (!string.IsNullOrEmpty(error))
            {
                MessageBox.Show(error, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }


        /// <summary>
        /// Opens the card management dialog, passing the open card's entry when a host exists and
        /// null otherwise.
        /// </summary>
        private void ManageGRK()
        {
            CardEntry _entry = null;
            if (this._host != null)
            {
                _entry = _loader._cardEntry;
            }

            EntityTree _viewentity = new EntityTree(true, _entry);
            _viewentity.ShowDialog();

        }

        /// <summary>
        /// Asks for a DLL path and builds the card there, showing the error text on failure.
        /// </summary>
        private void Build()
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.DefaultExt = "dll";
            dlg.Filter = "Class Library|*.dll";

            if (dlg.ShowDialog() == DialogResult.OK)
            {
                string error;
                if (_loader.Build(dlg.FileName, out error))
                {
                    MessageBox.Show(TalbeViaResourceManager.Instance.GetString("MessagesGroup", "textCardBuildSuccessful"), Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    MessageBox.Show(TalbeViaResourceManager.Instance.GetString("MessagesGroup", "textCardBuildError") + System.Environment.NewLine + error,
                                     Application.ProductName, 
                                     MessageBoxButtons.OK, 
                                     MessageBoxIcon.Hand);
                }
            }

            // Refreshes the property grid even when the save dialog was cancelled.
            this.propertyControlPane.propertyGrid.Refresh();
        }
        #endregion Core Functions

        #region Event Handlers

        /// <summary>
        /// Leaving the design or code-editor tab flushes the designer into CodeParts. Invalid user
        /// code cancels the switch, so the user stays where the fault can be fixed.
        /// </summary>
        private void mainTabControl_Deselecting(object sender, TabControlCancelEventArgs e)
        {
            if (e.TabPage.Equals(this.tabDesign)
                || e.TabPage.Equals(this.tabEditor)
                || e.TabPage.Equals(this.tabEditor))
            {
                if (_loader != null)
                {
                    try
                    {
                        // Runs only with a card open; without one there is nothing to flush.
                        _loader.Flush();
                    }
                    catch (UserCodeException ex)
                    {
                        MessageBox.Show(ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        e.Cancel = true;
                    }
                }
            }

            // Runs even when the switch was cancelled, so all three editors always show the latest
            // CodeParts text.
            this.txtUserCode.Text = CodeParts.UserCode;
            this.txtXML.Text = CodeParts.XML;
            this.txtCS.Text = CodeParts.CS;
        }

        /// <summary>
        /// Menus are recomputed for the page just selected.
        /// </summary>
        private void mainTabControl_Selected(object sender, TabControlEventArgs e)
        {
            UpdateMenu(e.TabPage);
        }

        /// <summary>
        /// Starts a toolbox drag for a leaf node of the repository tree; nodes with children and
        /// nodes that map to no known tool are ignored.
        /// </summary>
        private void OnTreeMouseDown(object sender, System.Windows.Forms.ItemDragEventArgs e)
        {
            TreeNode clickedItem = e.Item as TreeNode;
            if (clickedItem == null || clickedItem.Nodes.Count != 0)
            {
                return;
            }

            // ToolMapper turns the node into a control type name; null means no control is bound
            // to the node.
            ToolMapper mapper = new ToolMapper(clickedItem);
            string typeName = mapper.ControlTypeName();
            if (typeName == null)
            {
                return;
            }
            ToolboxItem tool = _toolManager.GetToolByTypeFullName(typeName);
            if (tool == null)
            {
                return;
            }

            // The mapper's ComponentAdding handler is attached only for the duration of
            // BeginDragDrop, so only a component added by this drag reaches it. This expects _host
            // to be set.
            _host.ComponentAdding += new ComponentEventHandler(mapper.host_ComponentAdding);
            try
            {
                _toolManager.BeginDragDrop(tool);
            }
            finally
            {

                // A new delegate over the same target and method compares equal, so this removes
                // the handler added above, even when the drag throws.
                _host.ComponentAdding -= new ComponentEventHandler(mapper.host_ComponentAdding);
            }

        }

        /// <summary>
        /// Routes a standard designer command to the host's menu command service. If the host
        /// offers no such service, the command is dropped.
        /// </summary>
        private void InvokeMenuCommandService(CommandID commandID)
        {
            IMenuCommandService cmdSvc = ((IServiceProvider)_host).GetService(typeof(IMenuCommandService)) as IMenuCommandService;
            if (cmdSvc != null)
            {
                cmdSvc.GlobalInvoke(commandID);
            }
        }

        private void miFormCreateNew_Click(object sender, EventArgs e)
        {
            New();
        }

        private void miFormCreateBasedOnCurrent_Click(object sender, EventArgs e)
        {
            NewFromCurrent();
        }

        private void miFormOpen_Click(object sender, EventArgs e)
        {
            OpenFromServer();
        }

        /// <summary>
        /// Invalid user code is reported here; other save errors are shown inside SaveToServer.
        /// </summary>
        private void miFormSave_Click(object sender, EventArgs e)
        {
            try
            {
                SaveToServer();
            }
            catch (UserCodeException ex)
            {
                MessageBox.Show(ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        private void miFormOpenFromFile_Click(object sender, EventArgs e)
        {
            OpenFromFile();
        }

        private void miFormSaveToFile_Click(object sender, EventArgs e)
        {
            try
            {
                SaveToFile();
            }
            catch (UserCodeException ex)
            {
                MessageBox.Show(ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// The result is not needed: a Cancel simply keeps the card open.
        /// </summary>
        private void miFormClose_Click(object sender, EventArgs e)
        {
            PromptSaveAndDestroyDesigner();
        }

        private void miFormCardManage_Click(object sender, EventArgs e)
        {
            ManageGRK();
        }

        /// <summary>
        /// PromptSaveAndDestroyDesigner leaves _loader null, so the prompt inside OnClosing then
        /// returns No and the form closes without asking again.
        /// </summary>
        private void miFormExit_Click(object sender, EventArgs e)
        {
            if (PromptSaveAndDestroyDesigner())
            {
                Close();
            }
        }

        /// <summary>
        /// Maps each Edit item to a standard command and sends it to the host, but only while the
        /// design tab is selected.
        /// </summary>
        private void miEditChoice(object sender, EventArgs e)
        {
            ToolStripMenuItem itm = sender as ToolStripMenuItem;
            if (!this.mainTabControl.SelectedTab.Equals(this.tabDesign))
            {
                return;
            }

            // F1Help serves as the "nothing matched" marker: an item not listed below keeps it and
            // no command is sent. For example, miEditCopy becomes Copy and is invoked.
            CommandID command = StandardCommands.F1Help;
            if (itm == null)
            {
                return;
            }
            if (itm.Equals(miEditCancel))
            {
                command = StandardCommands.Undo;
            }
            else if (itm.Equals(miEditRepeat))
            {
                command = StandardCommands.Redo;
            }
            else if (itm.Equals(miEditCut))
            {
                command = StandardCommands.Cut;
            }
            else if (itm.Equals(miEditCopy))
            {
                command = StandardCommands.Copy;
            }
            else if (itm.Equals(miEditPaste))
            {
                command = StandardCommands.Paste;
            }
            else if (itm.Equals(miEditDelete))
            {
                command = StandardCommands.Delete;
            }
            else if (itm.Equals(miEditSelectAll))
            {
                command = StandardCommands.SelectAll;
            }
            if (command != StandardCommands.F1Help)
            {
                InvokeMenuCommandService(command);
            }
        }

        /// <summary>
        /// Switches to the page stored in the item's Tag; items without a TabPage Tag do nothing.
        /// </summary>
        private void miViewChoice(object sender, EventArgs e)
        {
            ToolStripMenuItem item = sender as ToolStripMenuItem;
            if (item == null)
            {
                return;
            }
            TabPage page = item.Tag as TabPage;
            if (page == null)
            {
                return;
            }
            this.mainTabControl.SelectedTab = page;
        }

        /// <summary>
        /// Same sentinel pattern as miEditChoice, over the Format items. There is no tab check
        /// here, because UpdateMenu disables Format away from the design tab.
        /// </summary>
        private void miFormatAlignChoice(object sender, EventArgs e)
        {
            CommandID id = StandardCommands.F1Help;
            ToolStripMenuItem item = sender as ToolStripMenuItem;
            if (item == null)
            {
                return;
            }
            if (item.Equals(miFormatShowGrid))
            {
                id = StandardCommands.ShowGrid;
            }
            else if (item.Equals(miFormatAttachToGrid))
            {
                id = StandardCommands.SnapToGrid;
            }
            else if (item.Equals(miFormatAlignLeft))
            {
                id = StandardCommands.AlignLeft;
            }
            else if (item.Equals(miFormatAlignMiddle))
            {
                id = StandardCommands.AlignHorizontalCenters;
            }
            else if (item.Equals(miFormatAlignRight))
            {
                id = StandardCommands.AlignRight;
            }
            else if (item.Equals(miFormatAlignTop))
            {
                id = StandardCommands.AlignTop;
            }
            else if (item.Equals(miFormatAlignCenter))
            {
                id = StandardCommands.AlignVerticalCenters;
            }
            else if (item.Equals(miFormatAlignButtom))
            {
                id = StandardCommands.AlignBottom;
            }
            else if (item.Equals(miFormatAlignGrid))
            {
                id = StandardCommands.AlignToGrid;
            }
            else if (item.Equals(miFormatHorizontalSpacing))
            {
                id = StandardCommands.CenterHorizontally;
            }
            else if (item.Equals(miFormatVerticalSpacing))
            {
                id = StandardCommands.CenterVertically;
            }
            else if (item.Equals(miFormatByElementSize))
            {
                id = StandardCommands.SizeToControl;
            }
            else if (item.Equals(miFormatByElementWidth))
            {
                id = StandardCommands.SizeToControlWidth;
            }
            else if (item.Equals(miFormatByElementHeight))
            {
                id = StandardCommands.SizeToControlHeight;
            }
            else if (item.Equals(miFormatByGrid))
            {
                id = StandardCommands.SizeToGrid;
            }
            else if (item.Equals(miFormatOnFront))
            {
                id = StandardCommands.BringToFront;
            }
            else if (item.Equals(miFormatOnBack))
            {
                id = StandardCommands.SendToBack;
            }
            else if (item.Equals(miFormatElementOrder))
            {
                id = StandardCommands.TabOrder;
            }
            // Only a matched item reaches the command service.
            if (id != StandardCommands.F1Help)
            {
                InvokeMenuCommandService(id);
            }
        }

        private void miBuild_Click(object sender, EventArgs e)
        {
            try
            {
                Build();
            }
            catch (UserCodeException ex)
            {
                MessageBox.Show(ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
        }

        /// <summary>
        /// Batch compilation: it picks a card set, opens, builds and saves each card without UI,
        /// and lists the failures in the error panel.
        /// </summary>
        private void miPackageHandler_Click(object sender, EventArgs e)
        {
            // The open card is handled first. Yes saves it (invalid user code aborts the run),
            // Cancel aborts, and No discards unsaved changes.
            if (this._loader != null)
            {
                DialogResult dr = PromptSaveToServer();
                if (dr == DialogResult.Yes)
                {
                    try
                    {
                        SaveToServer();
                    }
                    catch (UserCodeException ex)
                    {
                        MessageBox.Show(ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        return;
                    }
                }
                else
                {
                    if (dr == DialogResult.Cancel)
                    {
                        return;
                    }
                }
            }

            // Each run replaces the manager. Its ErrorCards are read after the run, and
            // LoadCardFromErrorPanel looks cards up in the same instance.
            _cardManager = new CardPackageManager();
            IList<PackageItem> proceedCards;
            // The "all" tag takes every card; any other tag takes the active cards.
            if (((ToolStripItem)sender).Tag.ToString() == "all")
            {
                proceedCards = _cardManager.AllCards;
            }
            else
            {
                proceedCards = _cardManager.ActiveCards.Where(packageItem => packageItem.Card.ClientVersion == Assembly.GetExecutingAssembly().GetName().Version).ToList();
            }

            // An empty set stops the run before the current designer is destroyed.
            if (proceedCards.Count == 0)
            {
                MessageBox.Show(TalbeViaResourceManager.Instance.GetString("MessagesGroup", "errNoCards"));
                return;
            }

            // The wait form lists every card before processing starts and shows the count.
            WaitForm _wait_form = new WaitForm();
            _wait_form.UploadCards(proceedCards);
            _wait_form.AddText(string.Format(TalbeViaResourceManager.Instance.GetString("FormsGroup", "lblWait"), proceedCards.Count));

            //фиктивный поток
            SynchronizationContext syncContext = WinFormsUtils.GetSyncronizationContext();

            // The open card is torn down so the loop can reuse _loader and _host for each card.
            this.DestroyDesigner();

            // The loop is posted instead of run inline, so control reaches ShowDialog below and
            // the wait form is on screen while the loop runs.
            syncContext.Post(param =>
            {
                foreach (PackageItem curPackageItem in proceedCards)
                {
                    // Cancel is checked before each card. The remaining cards stay untouched, and
                    // the completion text is still added.
                    if (_wait_form.IsCanceled)
                    {
                        break;
                    }

                    curPackageItem.SetStatus(Status.Proceed);
                    _wait_form.EditRow(curPackageItem);

                    // Assigned before the call, because CreateDesignerWithoutUI validates through
                    // the field and clears it on failure.
                    _loader = new LDDesignerLoader(curPackageItem.Card);
                    string openException = string.Empty;
                    // An exception that escapes the load marks the card, using whatever error text
                    // was written before the throw.
                    try
                    {
                        CreateDesignerWithoutUI(_loader, out openException);
                    }
                    catch
                    {
                        MarkErrorCard(curPackageItem, _wait_form, openException);
                    }
                    // Skips cards already marked above. A null _loader (the card was rejected) or
                    // non-empty load text marks the card once.
                    if (curPackageItem.Status != Status.Error && (_loader == null || !string.IsNullOrEmpty(openException)))
                    {
                        MarkErrorCard(curPackageItem, _wait_form, openException);
                    }

                    if (curPackageItem.Status != Status.Error)
                    {
                        string saveException;
                        // Only the error text decides failure; the boolean result is not used.
                        _loader.BuildAndSaveToServer(true, out saveException);

                        if (!string.IsNullOrEmpty(saveException))
                        {
                            MarkErrorCard(curPackageItem, _wait_form, saveException);
                        }
                        // A card that built and saved cleanly is marked Compiled and its row is
                        // refreshed.
                        if (curPackageItem.Status != Status.Error)
                        {
                            curPackageItem.SetStatus(Status.Compiled);
                            _wait_form.EditRow(curPackageItem);
                        }
                        // Only references are dropped here, ready for the next card.
                        this.DestroyDesignerWithoutUI();
                        // Pumps messages between cards so the wait form repaints and its cancel
                        // can be noticed.
                        System.Windows.Forms.Application.DoEvents();
                    }
                }

                // Reached after the last card or after a cancel; the exit button text changes to
                // signal the end.
                _wait_form.AddText(TalbeViaResourceManager.Instance.GetString("MessagesGroup", "infoCardProcessingCompite"));
                _wait_form.ChangeExitButtonText();
            }, null);

            // Modal; it returns when the user closes the wait form.
            _wait_form.ShowDialog();
            // Clears whatever the last processed card left in the fields and restores the no-card
            // UI.
            this.DestroyDesigner();

            // The error panel is bound and shown only if at least one card failed.
            List<PackageItem> errorCards = _cardManager.ErrorCards;
            if (errorCards.Count > 0)
            {
                _errorPanelControl.BindErrorCardsTable(errorCards);
                _panel.Show();
            }
        }

        /// <summary>
        /// Records a failed card: it logs the card's entity name, display label and error text,
        /// sets the Error status, refreshes its row and stores the text for the error grid. A null
        /// card or form is ignored.
        /// </summary>
        private void MarkErrorCard(PackageItem errorCard, WaitForm waitForm, string ex)
        {
            if (errorCard == null || waitForm == null)
            {
                return;
            }

            _log.Error(string.Format("Не удалось открыть карту {0}, {1}" + "\n" + "{2}",
                                     errorCard.Card.EntityName,
                                     errorCard.Card.DisplayLabel,
                                     ex));

            // The Error status is what later checks in the batch loop test to skip further work on
            // this card.
            errorCard.SetStatus(Status.Error);
            waitForm.EditRow(errorCard);
            errorCard.ErrorMessage = ex;
        }

        /// <summary>
        /// Загружает карту с ошибками.
        /// </summary>
        private void LoadCardFromErrorPanel()
        {
            //если не получится разрушить дезайнер то загружать карту не надо
            if (!PromptSaveAndDestroyDesigner())
            {
                // Cancel or invalid user code in the save prompt keeps the current card and leaves
                // the selection unused.
                return;
            }
            
            // The id comes from the grid row and is resolved against the manager of the last batch
            // run.
            Guid selectedCardId = _errorPanelControl.SelectedCardID;
            PackageItem errorCard;

            // A lookup that throws is reported as a format error and nothing is loaded.
            try
            {
                errorCard = _cardManager.FindCard(selectedCardId);
            }
            catch
            {
                MessageBox.Show(TalbeViaResourceManager.Instance.GetString("MessagesGroup", "errWrongFormat"));
                return;
            }

            if (errorCard == null)
            {
                MessageBox.Show(TalbeViaResourceManager.Instance.GetString("MessagesGroup", "errCardNotFound"));
                return;
            }

            // The failed card opens through the normal CreateDesigner path, so it gets the full
            // designer UI.
            CardEntry loadedCard = errorCard.Card;
            _loader = new LDDesignerLoader(loadedCard);
            CreateDesigner(_loader);
        }

        /// <summary>
        /// Offers to save unsaved changes before the designer is destroyed; Cancel or invalid user
        /// code keeps the current card open.
        /// </summary>
        private bool PromptSaveAndDestroyDesigner()
        {
            DialogResult result = PromptSaveToServer();
            // Cancel leaves everything as it is.
            if (result == DialogResult.Cancel)
            {
                return false;
            }
            // Only invalid user code stops the flow here. A save that fails for other reasons is
            // reported by SaveToServer, and the card is still destroyed.
            if (result == DialogResult.Yes)
            {
                try
                {
                    SaveToServer();
                }
                catch (UserCodeException ex)
                {
                    MessageBox.Show(ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return false;
                }
            }
            // No, or a completed save, continues to teardown; this is always true.
            return DestroyDesigner();
        }

        /// <summary>
        /// Asks Yes/No/Cancel only when a card is open and unsaved; otherwise it answers No without
        /// a dialog. Closing the box with the window button yields Cancel.
        /// </summary>
        private DialogResult PromptSaveToServer()
        {
            if (_loader != null && _loader.IsUnsaved)
            {
                return MessageBox.Show(
                    TalbeViaResourceManager.Instance.GetString("MessagesGroup", "txtSaveCardChanges"),
                    TalbeVia.Designer.Host.Properties.Resources.ProductName,
                    MessageBoxButtons.YesNoCancel,
                    MessageBoxIcon.Question);
            }

            return DialogResult.No;
        }

        /// <summary>
        /// Invalidates the loader before storing the text, so the open card counts as changed after
        /// any edit in the code editor.
        /// </summary>
        private void UserCodeChanged()
        {
            if (_loader != null)
            {
                _loader.Invalidate();
            }

            CodeParts.UserCode = this.txtUserCode.Text;
        }

        /// <summary>
        /// Mirrors CodeParts.UserCode into the editor when the shared value changes.
        /// </summary>
        private void UserCodePartChanged()
        {
            this.txtUserCode.Text = CodeParts.UserCode;
        }

        /// <summary>
        /// Mirrors CodeParts.XML into the read-only XML view.
        /// </summary>
        private void XmlPartChanged()
        {
            this.txtXML.Text = CodeParts.XML;
        }

        /// <summary>
        /// Mirrors CodeParts.CS into the read-only C# view.
        /// </summary>
        private void CSPartChanged()
        {
            this.txtCS.Text = CodeParts.CS;
        }

        /// <summary>
        /// Requires an open host; the menu item is enabled only while a card is loaded.
        /// </summary>
        private void miFormProperties_Click(object sender, EventArgs e)
        {
            _host.SelectCard();
        }

        #endregion Event Handlers

        #region Designer generated code

        /// <summary>
        /// This method is required for Windows Forms designer support.
        /// It can not be modified by hand.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
            this.mainTabControl = new System.Windows.Forms.TabControl();
            this.tabDesign = new System.Windows.Forms.TabPage();
            this.toolStripContainer = new System.Windows.Forms.ToolStripContainer();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.panDesign = new DevExpress.XtraEditors.PanelControl();
            this.propertyControlPane = new TalbeVia.Designer.Host.Controls.PropertyControlPane();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.repositoryPane = new TalbeVia.Designer.Host.Controls.RepositoryPane();
            this.tabCS = new System.Windows.Forms.TabPage();
            this.panCS = new DevExpress.XtraEditors.PanelControl();
            this.txtCS = new TalbeVia.Designer.Host.Controls.CodeEditorControl();
            this.tabASP = new System.Windows.Forms.TabPage();
            this.panASP = new DevExpress.XtraEditors.PanelControl();
            this.txtASP = new System.Windows.Forms.TextBox();
            this.tabXML = new System.Windows.Forms.TabPage();
            this.panXML = new DevExpress.XtraEditors.PanelControl();
            this.txtXML = new TalbeVia.Designer.Host.Controls.CodeEditorControl();
            this.tabEditor = new System.Windows.Forms.TabPage();
            this.txtUserCode = new TalbeVia.Designer.Host.Controls.CodeEditorControl();
            this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.mainToolStrip = new System.Windows.Forms.ToolStrip();
            this.btnNew = new System.Windows.Forms.ToolStripButton();
            this.btnBasedOnCurrent = new System.Windows.Forms.ToolStripButton();
            this.btnOpenFromServer = new System.Windows.Forms.ToolStripButton();
            this.btnSaveToServer = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.btnOpenFromFile = new System.Windows.Forms.ToolStripButton();
            this.btnSaveToFile = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.btnCardManage = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator16 = new System.Windows.Forms.ToolStripSeparator();
            this.btnBuild = new System.Windows.Forms.ToolStripButton();
            this.miFormCreateNew = new System.Windows.Forms.ToolStripMenuItem();
            this.miFormCreateBasedOnCurrent = new System.Windows.Forms.ToolStripMenuItem();
            this.miFormOpen = new System.Windows.Forms.ToolStripMenuItem();
            this.miFormSave = new System.Windows.Forms.ToolStripMenuItem();
            this.miFormOpenFromFile = new System.Windows.Forms.ToolStripMenuItem();
            this.miFormSaveToFile = new System.Windows.Forms.ToolStripMenuItem();
            this.miFormCardManage = new System.Windows.Forms.ToolStripMenuItem();
            this.miBuild = new System.Windows.Forms.ToolStripMenuItem();
            this.mainMenuStrip = new System.Windows.Forms.MenuStrip();
            this.miForm = new System.Windows.Forms.ToolStripMenuItem();
            this.miFromCreate = new System.Windows.Forms.ToolStripMenuItem();
            this.miFormDelete = new System.Windows.Forms.ToolStripMenuItem();
            this.miFormClose = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripSeparator15 = new System.Windows.Forms.ToolStripSeparator();
            this.miFormExit = new System.Windows.Forms.ToolStripMenuItem();
            this.miEdit = new System.Windows.Forms.ToolStripMenuItem();
            this.miEditCancel = new System.Windows.Forms.ToolStripMenuItem();
            this.miEditRepeat = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator6 = new System.Windows.Forms.ToolStripSeparator();
            this.miEditCut = new System.Windows.Forms.ToolStripMenuItem();
            this.miEditCopy = new System.Windows.Forms.ToolStripMenuItem();
            this.miEditPaste = new System.Windows.Forms.ToolStripMenuItem();
            this.miEditDelete = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator7 = new System.Windows.Forms.ToolStripSeparator();
            this.miEditSelectAll = new System.Windows.Forms.ToolStripMenuItem();
            this.miView = new System.Windows.Forms.ToolStripMenuItem();
            this.miViewConstructor = new System.Windows.Forms.ToolStripMenuItem();
            this.miViewCode = new System.Windows.Forms.ToolStripMenuItem();
            this.miViewASP = new System.Windows.Forms.ToolStripMenuItem();
            this.miViewXML = new System.Windows.Forms.ToolStripMenuItem();
            this.miViewCodeEditor = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator5 = new System.Windows.Forms.ToolStripSeparator();
            this.miFormat = new System.Windows.Forms.ToolStripMenuItem();
            this.miFormatShowGrid = new System.Windows.Forms.ToolStripMenuItem();
            this.miFormatAttachToGrid = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator8 = new System.Windows.Forms.ToolStripSeparator();
            this.miFormatAlign = new System.Windows.Forms.ToolStripMenuItem();
            this.miFormatAlignLeft = new System.Windows.Forms.ToolStripMenuItem();
            this.miFormatAlignMiddle = new System.Windows.Forms.ToolStripMenuItem();
            this.miFormatAlignRight = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator9 = new System.Windows.Forms.ToolStripSeparator();
            this.miFormatAlignTop = new System.Windows.Forms.ToolStripMenuItem();
            this.miFormatAlignCenter = new System.Windows.Forms.ToolStripMenuItem();
            this.miFormatAlignButtom = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator10 = new System.Windows.Forms.ToolStripSeparator();
            this.miFormatAlignGrid = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator11 = new System.Windows.Forms.ToolStripSeparator();
            this.miFormatHorizontalSpacing = new System.Windows.Forms.ToolStripMenuItem();
            this.miFormatVerticalSpacing = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator12 = new System.Windows.Forms.ToolStripSeparator();
            this.miFormatByElementSize = new System.Windows.Forms.ToolStripMenuItem();
            this.miFormatByElementWidth = new System.Windows.Forms.ToolStripMenuItem();
            this.miFormatByElementHeight = new System.Windows.Forms.ToolStripMenuItem();
            this.miFormatByGrid = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator13 = new System.Windows.Forms.ToolStripSeparator();
            this.miFormatOnFront = new System.Windows.Forms.ToolStripMenuItem();
            this.miFormatOnBack = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator14 = new System.Windows.Forms.ToolStripSeparator();
            this.miFormatElementOrder = new System.Windows.Forms.ToolStripMenuItem();
            this.miPackageHandler = new System.Windows.Forms.ToolStripMenuItem();
            this.miPackageHandlerAll = new System.Windows.Forms.ToolStripMenuItem();
            this.miPackageHandlerActive = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.miFormProperties = new System.Windows.Forms.ToolStripMenuItem();
            this.mainTabControl.SuspendLayout();
            this.tabDesign.SuspendLayout();
            this.toolStripContainer.ContentPanel.SuspendLayout();
            this.toolStripContainer.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panDesign)).BeginInit();
            this.tabCS.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panCS)).BeginInit();
            this.panCS.SuspendLayout();
            this.tabASP.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panASP)).BeginInit();
            this.panASP.SuspendLayout();
            this.tabXML.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panXML)).BeginInit();
            this.panXML.SuspendLayout();
            this.tabEditor.SuspendLayout();
            this.mainToolStrip.SuspendLayout();
            this.mainMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainTabControl
            // 
            this.mainTabControl.Controls.Add(this.tabDesign);
            this.mainTabControl.Controls.Add(this.tabCS);
            this.mainTabControl.Controls.Add(this.tabASP);
            this.mainTabControl.Controls.Add(this.tabXML);
            this.mainTabControl.Controls.Add(this.tabEditor);
            this.mainTabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mainTabControl.Font = new System.Drawing.Font("Franklin Gothic Medium", 14F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.mainTabControl.ItemSize = new System.Drawing.Size(150, 0);
            this.mainTabControl.Location = new System.Drawing.Point(0, 49);
            this.mainTabControl.Name = "mainTabControl";
            this.mainTabControl.SelectedIndex = 0;
            this.mainTabControl.Size = new System.Drawing.Size(888, 447);
            this.mainTabControl.SizeMode = System.Windows.Forms.TabSizeMode.Fixed;
            this.mainTabControl.TabIndex = 0;
            this.mainTabControl.TabStop = false;
            this.mainTabControl.Selected += new System.Windows.Forms.TabControlEventHandler(this.mainTabControl_Selected);
            this.mainTabControl.Deselecting += new System.Windows.Forms.TabControlCancelEventHandler(this.mainTabControl_Deselecting);
            // 
            // tabDesign
            // 
            this.tabDesign.Controls.Add(this.toolStripContainer);
            this.tabDesign.Controls.Add(this.splitter1);
            this.tabDesign.Controls.Add(this.repositoryPane);
            this.tabDesign.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabDesign.Location = new System.Drawing.Point(4, 33);
            this.tabDesign.Name = "tabDesign";
            this.tabDesign.Padding = new System.Windows.Forms.Padding(0, 2, 0, 0);
            this.tabDesign.Size = new System.Drawing.Size(880, 410);
            this.tabDesign.TabIndex = 0;
            this.tabDesign.Text = "Конструктор";
            this.tabDesign.UseVisualStyleBackColor = true;
            // 
            // toolStripContainer
            // 
            // 
            // toolStripContainer.BottomToolStripPanel
            // 
            this.toolStripContainer.BottomToolStripPanelVisible = false;
            // 
            // toolStripContainer.ContentPanel
            // 
            this.toolStripContainer.ContentPanel.Controls.Add(this.splitContainer1);
            this.toolStripContainer.ContentPanel.Size = new System.Drawing.Size(677, 383);
            this.toolStripContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.toolStripContainer.LeftToolStripPanelVisible = false;
            this.toolStripContainer.Location = new System.Drawing.Point(203, 2);
            this.toolStripContainer.Name = "toolStripContainer";
            this.toolStripContainer.RightToolStripPanelVisible = false;
            this.toolStripContainer.Size = new System.Drawing.Size(677, 408);
            this.toolStripContainer.TabIndex = 26;
            this.toolStripContainer.Text = "toolStripContainer";
            // 
            // toolStripContainer.TopToolStripPanel
            // 
            this.toolStripContainer.TopToolStripPanel.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.panDesign);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.propertyControlPane);
            this.splitContainer1.Size = new System.Drawing.Size(677, 383);
            this.splitContainer1.SplitterDistance = 504;
            this.splitContainer1.TabIndex = 20;
            // 
            // panDesign
            // 
            this.panDesign.Appearance.BackColor = System.Drawing.SystemColors.Window;
            this.panDesign.Appearance.Options.UseBackColor = true;
            this.panDesign.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.HotFlat;
            this.panDesign.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panDesign.Location = new System.Drawing.Point(0, 0);
            this.panDesign.Name = "panDesign";
            this.panDesign.Size = new System.Drawing.Size(504, 383);
            this.panDesign.TabIndex = 19;
            // 
            // propertyControlPane
            // 
            this.propertyControlPane.Dock = System.Windows.Forms.DockStyle.Fill;
            this.propertyControlPane.Location = new System.Drawing.Point(0, 0);
            this.propertyControlPane.Name = "propertyControlPane";
            this.propertyControlPane.Size = new System.Drawing.Size(169, 383);
            this.propertyControlPane.TabIndex = 22;
            // 
            // splitter1
            // 
            this.splitter1.Location = new System.Drawing.Point(200, 2);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(3, 408);
            this.splitter1.TabIndex = 10;
            this.splitter1.TabStop = false;
            // 
            // repositoryPane
            // 
            this.repositoryPane.Dock = System.Windows.Forms.DockStyle.Left;
            this.repositoryPane.Location = new System.Drawing.Point(0, 2);
            this.repositoryPane.Name = "repositoryPane";
            this.repositoryPane.Size = new System.Drawing.Size(200, 408);
            this.repositoryPane.TabIndex = 21;
            // 
            // tabCS
            // 
            this.tabCS.Controls.Add(this.panCS);
            this.tabCS.Font = new System.Drawing.Font("Courier New", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.tabCS.Location = new System.Drawing.Point(4, 33);
            this.tabCS.Name = "tabCS";
            this.tabCS.Size = new System.Drawing.Size(880, 410);
            this.tabCS.TabIndex = 2;
            this.tabCS.Text = "Код C#";
            this.tabCS.UseVisualStyleBackColor = true;
            // 
            // panCS
            // 
            this.panCS.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.HotFlat;
            this.panCS.Controls.Add(this.txtCS);
            this.panCS.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panCS.Location = new System.Drawing.Point(0, 0);
            this.panCS.Name = "panCS";
            this.panCS.Size = new System.Drawing.Size(880, 410);
            this.panCS.TabIndex = 0;
            // 
            // txtCS
            // 
            this.txtCS.CaretPosition = 0;
            this.txtCS.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtCS.Language = TalbeVia.Designer.Host.Controls.CodeLanguage.CSharp;
            this.txtCS.Location = new System.Drawing.Point(2, 2);
            this.txtCS.Name = "txtCS";
            this.txtCS.ReadOnly = true;
            this.txtCS.Size = new System.Drawing.Size(876, 406);
            this.txtCS.TabIndex = 0;
            // 
            // tabASP
            // 
            this.tabASP.Controls.Add(this.panASP);
            this.tabASP.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabASP.Location = new System.Drawing.Point(4, 33);
            this.tabASP.Name = "tabASP";
            this.tabASP.Size = new System.Drawing.Size(880, 410);
            this.tabASP.TabIndex = 3;
            this.tabASP.Text = "Код ASP";
            this.tabASP.UseVisualStyleBackColor = true;
            // 
            // panASP
            // 
            this.panASP.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.HotFlat;
            this.panASP.Controls.Add(this.txtASP);
            this.panASP.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panASP.Location = new System.Drawing.Point(0, 0);
            this.panASP.Name = "panASP";
            this.panASP.Size = new System.Drawing.Size(880, 410);
            this.panASP.TabIndex = 0;
            // 
            // txtASP
            // 
            this.txtASP.BackColor = System.Drawing.SystemColors.Window;
            this.txtASP.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtASP.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtASP.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtASP.ForeColor = System.Drawing.SystemColors.WindowText;
            this.txtASP.Location = new System.Drawing.Point(2, 2);
            this.txtASP.Multiline = true;
            this.txtASP.Name = "txtASP";
            this.txtASP.ReadOnly = true;
            this.txtASP.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.txtASP.Size = new System.Drawing.Size(876, 406);
            this.txtASP.TabIndex = 0;
            this.txtASP.WordWrap = false;
            // 
            // tabXML
            // 
            this.tabXML.Controls.Add(this.panXML);
            this.tabXML.Font = new System.Drawing.Font("Courier New", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabXML.Location = new System.Drawing.Point(4, 33);
            this.tabXML.Name = "tabXML";
            this.tabXML.Size = new System.Drawing.Size(880, 410);
            this.tabXML.TabIndex = 4;
            this.tabXML.Text = "Код XML";
            this.tabXML.UseVisualStyleBackColor = true;
            // 
            // panXML
            // 
            this.panXML.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.HotFlat;
            this.panXML.Controls.Add(this.txtXML);
            this.panXML.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panXML.Location = new System.Drawing.Point(0, 0);
            this.panXML.Name = "panXML";
            this.panXML.Size = new System.Drawing.Size(880, 410);
            this.panXML.TabIndex = 0;
            // 
            // txtXML
            // 
            this.txtXML.CaretPosition = 0;
            this.txtXML.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtXML.Language = TalbeVia.Designer.Host.Controls.CodeLanguage.Xml;
            this.txtXML.Location = new System.Drawing.Point(2, 2);
            this.txtXML.Name = "txtXML";
            this.txtXML.ReadOnly = true;
            this.txtXML.Size = new System.Drawing.Size(876, 406);
            this.txtXML.TabIndex = 0;
            // 
            // tabEditor
            // 
            this.tabEditor.Controls.Add(this.txtUserCode);
            this.tabEditor.Location = new System.Drawing.Point(4, 33);
            this.tabEditor.Name = "tabEditor";
            this.tabEditor.Padding = new System.Windows.Forms.Padding(3);
            this.tabEditor.Size = new System.Drawing.Size(880, 410);
            this.tabEditor.TabIndex = 6;
            this.tabEditor.Text = "Редактор кода";
            this.tabEditor.UseVisualStyleBackColor = true;
            // 
            // txtUserCode
            // 
            this.txtUserCode.CaretPosition = 0;
            this.txtUserCode.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtUserCode.Language = TalbeVia.Designer.Host.Controls.CodeLanguage.CSharp;
            this.txtUserCode.Location = new System.Drawing.Point(3, 3);
            this.txtUserCode.Name = "txtUserCode";
            this.txtUserCode.ReadOnly = false;
            this.txtUserCode.Size = new System.Drawing.Size(874, 404);
            this.txtUserCode.TabIndex = 0;
            // 
            // openFileDialog
            // 
            this.openFileDialog.Filter = "XML Files|*.xml";
            // 
            // mainToolStrip
            // 
            this.mainToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.mainToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.btnNew,
            this.btnBasedOnCurrent,
            this.btnOpenFromServer,
            this.btnSaveToServer,
            this.toolStripSeparator1,
            this.btnOpenFromFile,
            this.btnSaveToFile,
            this.toolStripSeparator2,
            this.btnCardManage,
            this.toolStripSeparator16,
            this.btnBuild});
            this.mainToolStrip.Location = new System.Drawing.Point(0, 24);
            this.mainToolStrip.Name = "mainToolStrip";
            this.mainToolStrip.Size = new System.Drawing.Size(888, 25);
            this.mainToolStrip.TabIndex = 2;
            this.mainToolStrip.Text = "toolStrip1";
            // 
            // btnNew
            // 
            this.btnNew.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnNew.Image = global::TalbeVia.Designer.Host.Properties.Resources.New;
            this.btnNew.ImageTransparentColor = System.Drawing.Color.White;
            this.btnNew.Name = "btnNew";
            this.btnNew.Size = new System.Drawing.Size(23, 22);
            this.btnNew.Text = "Новая форма";
            this.btnNew.ToolTipText = "Создать новую форму";
            this.btnNew.Click += new System.EventHandler(this.miFormCreateNew_Click);
            // 
            // btnBasedOnCurrent
            // 
            this.btnBasedOnCurrent.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnBasedOnCurrent.Enabled = false;
            this.btnBasedOnCurrent.Image = global::TalbeVia.Designer.Host.Properties.Resources.NewAsCopy;
            this.btnBasedOnCurrent.ImageTransparentColor = System.Drawing.Color.White;
            this.btnBasedOnCurrent.Name = "btnBasedOnCurrent";
            this.btnBasedOnCurrent.Size = new System.Drawing.Size(23, 22);
            this.btnBasedOnCurrent.Text = "На основе текущей";
            this.btnBasedOnCurrent.ToolTipText = "Создать новую форму на основе текущей";
            this.btnBasedOnCurrent.Click += new System.EventHandler(this.miFormCreateBasedOnCurrent_Click);
            // 
            // btnOpenFromServer
            // 
            this.btnOpenFromServer.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnOpenFromServer.Image = global::TalbeVia.Designer.Host.Properties.Resources.OpenFromServer;
            this.btnOpenFromServer.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnOpenFromServer.Name = "btnOpenFromServer";
            this.btnOpenFromServer.Size = new System.Drawing.Size(23, 22);
            this.btnOpenFromServer.Text = "Открыть";
            this.btnOpenFromServer.ToolTipText = "Загрузить существующую форму с сервера";
            this.btnOpenFromServer.Click += new System.EventHandler(this.miFormOpen_Click);
            // 
            // btnSaveToServer
            // 
            this.btnSaveToServer.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnSaveToServer.Enabled = false;
            this.btnSaveToServer.Image = global::TalbeVia.Designer.Host.Properties.Resources.SaveToServer;
            this.btnSaveToServer.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnSaveToServer.Name = "btnSaveToServer";
            this.btnSaveToServer.Size = new System.Drawing.Size(23, 22);
            this.btnSaveToServer.Text = "Сохранить";
            this.btnSaveToServer.ToolTipText = "Сохранить форму на сервере";
            this.btnSaveToServer.Click += new System.EventHandler(this.miFormSave_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // btnOpenFromFile
            // 
            this.btnOpenFromFile.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnOpenFromFile.Image = global::TalbeVia.Designer.Host.Properties.Resources.OpenFromFile;
            this.btnOpenFromFile.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnOpenFromFile.Name = "btnOpenFromFile";
            this.btnOpenFromFile.Size = new System.Drawing.Size(23, 22);
            this.btnOpenFromFile.Text = "Открыть файл";
            this.btnOpenFromFile.ToolTipText = "Загрузить форму из файла";
            this.btnOpenFromFile.Click += new System.EventHandler(this.miFormOpenFromFile_Click);
            // 
            // btnSaveToFile
            // 
            this.btnSaveToFile.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnSaveToFile.Enabled = false;
            this.btnSaveToFile.Image = global::TalbeVia.Designer.Host.Properties.Resources.SaveToFile;
            this.btnSaveToFile.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnSaveToFile.Name = "btnSaveToFile";
            this.btnSaveToFile.Size = new System.Drawing.Size(23, 22);
            this.btnSaveToFile.Text = "Сохранить в файле";
            this.btnSaveToFile.ToolTipText = "Сохранить форму в файле";
            this.btnSaveToFile.Click += new System.EventHandler(this.miFormSaveToFile_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // btnCardManage
            // 
            this.btnCardManage.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnCardManage.Image = global::TalbeVia.Designer.Host.Properties.Resources.ManageGRK;
            this.btnCardManage.ImageTransparentColor = System.Drawing.Color.White;
            this.btnCardManage.Name = "btnCardManage";
            this.btnCardManage.Size = new System.Drawing.Size(23, 22);
            this.btnCardManage.Text = "Упорядочить ГРК...";
            this.btnCardManage.ToolTipText = "Упорядочить список карточек";
            this.btnCardManage.Click += new System.EventHandler(this.miFormCardManage_Click);
            // 
            // toolStripSeparator16
            // 
            this.toolStripSeparator16.Name = "toolStripSeparator16";
            this.toolStripSeparator16.Size = new System.Drawing.Size(6, 25);
            // 
            // btnBuild
            // 
            this.btnBuild.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.btnBuild.Enabled = false;
            this.btnBuild.Image = global::TalbeVia.Designer.Host.Properties.Resources.Build;
            this.btnBuild.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.btnBuild.Name = "btnBuild";
            this.btnBuild.Size = new System.Drawing.Size(23, 22);
            this.btnBuild.Text = "Собрать";
            this.btnBuild.Click += new System.EventHandler(this.miBuild_Click);
            // 
            // miFormCreateNew
            // 
            this.miFormCreateNew.Image = global::TalbeVia.Designer.Host.Properties.Resources.New;
            this.miFormCreateNew.ImageTransparentColor = System.Drawing.Color.White;
            this.miFormCreateNew.Name = "miFormCreateNew";
            this.miFormCreateNew.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.N)));
            this.miFormCreateNew.Size = new System.Drawing.Size(256, 22);
            this.miFormCreateNew.Text = "&Новая";
            this.miFormCreateNew.ToolTipText = "Создать новую форму";
            this.miFormCreateNew.Click += new System.EventHandler(this.miFormCreateNew_Click);
            // 
            // miFormCreateBasedOnCurrent
            // 
            this.miFormCreateBasedOnCurrent.Enabled = false;
            this.miFormCreateBasedOnCurrent.Image = global::TalbeVia.Designer.Host.Properties.Resources.NewAsCopy;
            this.miFormCreateBasedOnCurrent.ImageTransparentColor = System.Drawing.Color.White;
            this.miFormCreateBasedOnCurrent.Name = "miFormCreateBasedOnCurrent";
            this.miFormCreateBasedOnCurrent.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift) 
            | System.Windows.Forms.Keys.N)));
            this.miFormCreateBasedOnCurrent.Size = new System.Drawing.Size(256, 22);
            this.miFormCreateBasedOnCurrent.Text = "На основе текущей";
            this.miFormCreateBasedOnCurrent.ToolTipText = "Создать новую форму на основе текущей";
            this.miFormCreateBasedOnCurrent.Click += new System.EventHandler(this.miFormCreateBasedOnCurrent_Click);
            // 
            // miFormOpen
            // 
            this.miFormOpen.Image = global::TalbeVia.Designer.Host.Properties.Resources.OpenFromServer;
            this.miFormOpen.Name = "miFormOpen";
            this.miFormOpen.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.O)));
            this.miFormOpen.Size = new System.Drawing.Size(260, 22);
            this.miFormOpen.Text = "&Открыть...";
            this.miFormOpen.ToolTipText = "Открыть форму";
            this.miFormOpen.Click += new System.EventHandler(this.miFormOpen_Click);
            // 
            // miFormSave
            // 
            this.miFormSave.Enabled = false;
            this.miFormSave.Image = global::TalbeVia.Designer.Host.Properties.Resources.SaveToServer;
            this.miFormSave.Name = "miFormSave";
            this.miFormSave.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.S)));
            this.miFormSave.Size = new System.Drawing.Size(260, 22);
            this.miFormSave.Text = "&Сохранить";
            this.miFormSave.ToolTipText = "Сохранить форму на сервере";
            this.miFormSave.Click += new System.EventHandler(this.miFormSave_Click);
            // 
            // miFormOpenFromFile
            // 
            this.miFormOpenFromFile.Image = global::TalbeVia.Designer.Host.Properties.Resources.OpenFromFile;
            this.miFormOpenFromFile.Name = "miFormOpenFromFile";
            this.miFormOpenFromFile.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift) 
            | System.Windows.Forms.Keys.O)));
            this.miFormOpenFromFile.Size = new System.Drawing.Size(260, 22);
            this.miFormOpenFromFile.Text = "Открыть файл...";
            this.miFormOpenFromFile.ToolTipText = "Открыть форму из файла";
            this.miFormOpenFromFile.Click += new System.EventHandler(this.miFormOpenFromFile_Click);
            // 
            // miFormSaveToFile
            // 
            this.miFormSaveToFile.Enabled = false;
            this.miFormSaveToFile.Image = global::TalbeVia.Designer.Host.Properties.Resources.SaveToFile;
            this.miFormSaveToFile.Name = "miFormSaveToFile";
            this.miFormSaveToFile.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift) 
            | System.Windows.Forms.Keys.S)));
            this.miFormSaveToFile.Size = new System.Drawing.Size(260, 22);
            this.miFormSaveToFile.Text = "Сохранить в файле...";
            this.miFormSaveToFile.ToolTipText = "Сохранить форму в файле";
            this.miFormSaveToFile.Click += new System.EventHandler(this.miFormSaveToFile_Click);
            // 
            // miFormCardManage
            // 
            this.miFormCardManage.Image = global::TalbeVia.Designer.Host.Properties.Resources.ManageGRK;
            this.miFormCardManage.ImageTransparentColor = System.Drawing.Color.White;
            this.miFormCardManage.Name = "miFormCardManage";
            this.miFormCardManage.Size = new System.Drawing.Size(260, 22);
            this.miFormCardManage.Text = "Упорядочить ГРК...";
            this.miFormCardManage.ToolTipText = "Упорядочить список карточек";
            this.miFormCardManage.Click += new System.EventHandler(this.miFormCardManage_Click);
            // 
            // miBuild
            // 
            this.miBuild.Enabled = false;
            this.miBuild.Name = "miBuild";
            this.miBuild.Size = new System.Drawing.Size(74, 20);
            this.miBuild.Text = "&Собрать...";
            this.miBuild.Click += new System.EventHandler(this.miBuild_Click);
            // 
            // mainMenuStrip
            // 
            this.mainMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miForm,
            this.miEdit,
            this.miView,
            this.miFormat,
            this.miBuild,
            this.miPackageHandler});
            this.mainMenuStrip.Location = new System.Drawing.Point(0, 0);
            this.mainMenuStrip.Name = "mainMenuStrip";
            this.mainMenuStrip.Size = new System.Drawing.Size(888, 24);
            this.mainMenuStrip.TabIndex = 26;
            this.mainMenuStrip.Text = "menuStrip1";
            // 
            // miForm
            // 
            this.miForm.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miFromCreate,
            this.miFormOpen,
            this.miFormSave,
            this.miFormDelete,
            this.miFormClose,
            this.toolStripSeparator3,
            this.miFormOpenFromFile,
            this.miFormSaveToFile,
            this.toolStripSeparator4,
            this.miFormProperties,
            this.miFormCardManage,
            this.toolStripSeparator15,
            this.miFormExit});
            this.miForm.Name = "miForm";
            this.miForm.Size = new System.Drawing.Size(57, 20);
            this.miForm.Text = "&Форма";
            // 
            // miFromCreate
            // 
            this.miFromCreate.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miFormCreateNew,
            this.miFormCreateBasedOnCurrent});
            this.miFromCreate.Name = "miFromCreate";
            this.miFromCreate.Size = new System.Drawing.Size(260, 22);
            this.miFromCreate.Text = "&Создать";
            // 
            // miFormDelete
            // 
            this.miFormDelete.Enabled = false;
            this.miFormDelete.Name = "miFormDelete";
            this.miFormDelete.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift) 
            | System.Windows.Forms.Keys.D)));
            this.miFormDelete.Size = new System.Drawing.Size(260, 22);
            this.miFormDelete.Text = "&Удалить";
            this.miFormDelete.ToolTipText = "Удалить форму с сервера";
            // 
            // miFormClose
            // 
            this.miFormClose.Enabled = false;
            this.miFormClose.Name = "miFormClose";
            this.miFormClose.Size = new System.Drawing.Size(260, 22);
            this.miFormClose.Text = "Закрыть";
            this.miFormClose.Click += new System.EventHandler(this.miFormClose_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(257, 6);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(257, 6);
            // 
            // toolStripSeparator15
            // 
            this.toolStripSeparator15.Name = "toolStripSeparator15";
            this.toolStripSeparator15.Size = new System.Drawing.Size(257, 6);
            // 
            // miFormExit
            // 
            this.miFormExit.Name = "miFormExit";
            this.miFormExit.Size = new System.Drawing.Size(260, 22);
            this.miFormExit.Text = "В&ыход";
            this.miFormExit.ToolTipText = "Закрыть редактор форм";
            this.miFormExit.Click += new System.EventHandler(this.miFormExit_Click);
            // 
            // miEdit
            // 
            this.miEdit.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miEditCancel,
            this.miEditRepeat,
            this.toolStripSeparator6,
            this.miEditCut,
            this.miEditCopy,
            this.miEditPaste,
            this.miEditDelete,
            this.toolStripSeparator7,
            this.miEditSelectAll});
            this.miEdit.Enabled = false;
            this.miEdit.Name = "miEdit";
            this.miEdit.Size = new System.Drawing.Size(59, 20);
            this.miEdit.Text = "&Правка";
            // 
            // miEditCancel
            // 
            this.miEditCancel.Name = "miEditCancel";
            this.miEditCancel.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Z)));
            this.miEditCancel.Size = new System.Drawing.Size(206, 22);
            this.miEditCancel.Tag = "";
            this.miEditCancel.Text = "&Отменить";
            this.miEditCancel.Visible = false;
            this.miEditCancel.Click += new System.EventHandler(this.miEditChoice);
            // 
            // miEditRepeat
            // 
            this.miEditRepeat.Name = "miEditRepeat";
            this.miEditRepeat.ShortcutKeys = ((System.Windows.Forms.Keys)(((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Shift) 
            | System.Windows.Forms.Keys.Z)));
            this.miEditRepeat.Size = new System.Drawing.Size(206, 22);
            this.miEditRepeat.Text = "&Повторить";
            this.miEditRepeat.Visible = false;
            this.miEditRepeat.Click += new System.EventHandler(this.miEditChoice);
            // 
            // toolStripSeparator6
            // 
            this.toolStripSeparator6.Name = "toolStripSeparator6";
            this.toolStripSeparator6.Size = new System.Drawing.Size(203, 6);
            this.toolStripSeparator6.Visible = false;
            // 
            // miEditCut
            // 
            this.miEditCut.Name = "miEditCut";
            this.miEditCut.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.X)));
            this.miEditCut.Size = new System.Drawing.Size(206, 22);
            this.miEditCut.Text = "Вырезать";
            this.miEditCut.Click += new System.EventHandler(this.miEditChoice);
            // 
            // miEditCopy
            // 
            this.miEditCopy.Enabled = false;
            this.miEditCopy.Name = "miEditCopy";
            this.miEditCopy.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.C)));
            this.miEditCopy.Size = new System.Drawing.Size(206, 22);
            this.miEditCopy.Text = "Копировать";
            this.miEditCopy.Click += new System.EventHandler(this.miEditChoice);
            // 
            // miEditPaste
            // 
            this.miEditPaste.Enabled = false;
            this.miEditPaste.Name = "miEditPaste";
            this.miEditPaste.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.V)));
            this.miEditPaste.Size = new System.Drawing.Size(206, 22);
            this.miEditPaste.Text = "Вставить";
            this.miEditPaste.Click += new System.EventHandler(this.miEditChoice);
            // 
            // miEditDelete
            // 
            this.miEditDelete.Name = "miEditDelete";
            this.miEditDelete.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.D)));
            this.miEditDelete.Size = new System.Drawing.Size(206, 22);
            this.miEditDelete.Text = "Удалить";
            this.miEditDelete.Click += new System.EventHandler(this.miEditChoice);
            // 
            // toolStripSeparator7
            // 
            this.toolStripSeparator7.Name = "toolStripSeparator7";
            this.toolStripSeparator7.Size = new System.Drawing.Size(203, 6);
            // 
            // miEditSelectAll
            // 
            this.miEditSelectAll.Name = "miEditSelectAll";
            this.miEditSelectAll.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.A)));
            this.miEditSelectAll.Size = new System.Drawing.Size(206, 22);
            this.miEditSelectAll.Text = "Выделить все";
            this.miEditSelectAll.Click += new System.EventHandler(this.miEditChoice);
            // 
            // miView
            // 
            this.miView.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miViewConstructor,
            this.miViewCode,
            this.miViewASP,
            this.miViewXML,
            this.miViewCodeEditor,
            this.toolStripSeparator5});
            this.miView.Name = "miView";
            this.miView.Size = new System.Drawing.Size(39, 20);
            this.miView.Text = "&Вид";
            // 
            // miViewConstructor
            // 
            this.miViewConstructor.Name = "miViewConstructor";
            this.miViewConstructor.Size = new System.Drawing.Size(152, 22);
            this.miViewConstructor.Tag = this.tabDesign;
            this.miViewConstructor.Text = "&Конструктор";
            this.miViewConstructor.Click += new System.EventHandler(this.miViewChoice);
            // 
            // miViewCode
            // 
            this.miViewCode.Enabled = false;
            this.miViewCode.Name = "miViewCode";
            this.miViewCode.Size = new System.Drawing.Size(152, 22);
            this.miViewCode.Tag = this.tabCS;
            this.miViewCode.Text = "Код &C#";
            this.miViewCode.Click += new System.EventHandler(this.miViewChoice);
            // 
            // miViewASP
            // 
            this.miViewASP.Enabled = false;
            this.miViewASP.Name = "miViewASP";
            this.miViewASP.Size = new System.Drawing.Size(152, 22);
            this.miViewASP.Tag = this.tabASP;
            this.miViewASP.Text = "код ASP";
            this.miViewASP.Click += new System.EventHandler(this.miViewChoice);
            // 
            // miViewXML
            // 
            this.miViewXML.Enabled = false;
            this.miViewXML.Name = "miViewXML";
            this.miViewXML.Size = new System.Drawing.Size(152, 22);
            this.miViewXML.Tag = this.tabXML;
            this.miViewXML.Text = "Код &XML";
            this.miViewXML.Click += new System.EventHandler(this.miViewChoice);
            // 
            // miViewCodeEditor
            // 
            this.miViewCodeEditor.Enabled = false;
            this.miViewCodeEditor.Name = "miViewCodeEditor";
            this.miViewCodeEditor.Size = new System.Drawing.Size(152, 22);
            this.miViewCodeEditor.Text = "&Редактор кода";
            this.miViewCodeEditor.Click += new System.EventHandler(this.miViewChoice);
            // 
            // toolStripSeparator5
            // 
            this.toolStripSeparator5.Name = "toolStripSeparator5";
            this.toolStripSeparator5.Size = new System.Drawing.Size(149, 6);
            // 
            // miFormat
            // 
            this.miFormat.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miFormatShowGrid,
            this.miFormatAttachToGrid,
            this.toolStripSeparator8,
            this.miFormatAlign,
            this.toolStripSeparator11,
            this.miFormatHorizontalSpacing,
            this.miFormatVerticalSpacing,
            this.toolStripSeparator12,
            this.miFormatByElementSize,
            this.miFormatByElementWidth,
            this.miFormatByElementHeight,
            this.miFormatByGrid,
            this.toolStripSeparator13,
            this.miFormatOnFront,
            this.miFormatOnBack,
            this.toolStripSeparator14,
            this.miFormatElementOrder});
            this.miFormat.Enabled = false;
            this.miFormat.Name = "miFormat";
            this.miFormat.Size = new System.Drawing.Size(89, 20);
            this.miFormat.Text = "&Размещение";
            // 
            // miFormatShowGrid
            // 
            this.miFormatShowGrid.Checked = true;
            this.miFormatShowGrid.CheckOnClick = true;
            this.miFormatShowGrid.CheckState = System.Windows.Forms.CheckState.Checked;
            this.miFormatShowGrid.Name = "miFormatShowGrid";
            this.miFormatShowGrid.Size = new System.Drawing.Size(250, 22);
            this.miFormatShowGrid.Text = "Показывать сетку";
            this.miFormatShowGrid.Visible = false;
            this.miFormatShowGrid.Click += new System.EventHandler(this.miFormatAlignChoice);
            // 
            // miFormatAttachToGrid
            // 
            this.miFormatAttachToGrid.Checked = true;
            this.miFormatAttachToGrid.CheckOnClick = true;
            this.miFormatAttachToGrid.CheckState = System.Windows.Forms.CheckState.Checked;
            this.miFormatAttachToGrid.Name = "miFormatAttachToGrid";
            this.miFormatAttachToGrid.Size = new System.Drawing.Size(250, 22);
            this.miFormatAttachToGrid.Text = "Прикреплять к сетке";
            this.miFormatAttachToGrid.Visible = false;
            this.miFormatAttachToGrid.Click += new System.EventHandler(this.miFormatAlignChoice);
            // 
            // toolStripSeparator8
            // 
            this.toolStripSeparator8.Name = "toolStripSeparator8";
            this.toolStripSeparator8.Size = new System.Drawing.Size(247, 6);
            // 
            // miFormatAlign
            // 
            this.miFormatAlign.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miFormatAlignLeft,
            this.miFormatAlignMiddle,
            this.miFormatAlignRight,
            this.toolStripSeparator9,
            this.miFormatAlignTop,
            this.miFormatAlignCenter,
            this.miFormatAlignButtom,
            this.toolStripSeparator10,
            this.miFormatAlignGrid});
            this.miFormatAlign.Name = "miFormatAlign";
            this.miFormatAlign.Size = new System.Drawing.Size(250, 22);
            this.miFormatAlign.Text = "Выровнять";
            // 
            // miFormatAlignLeft
            // 
            this.miFormatAlignLeft.Name = "miFormatAlignLeft";
            this.miFormatAlignLeft.Size = new System.Drawing.Size(177, 22);
            this.miFormatAlignLeft.Text = "По левому краю";
            this.miFormatAlignLeft.Click += new System.EventHandler(this.miFormatAlignChoice);
            // 
            // miFormatAlignMiddle
            // 
            this.miFormatAlignMiddle.Name = "miFormatAlignMiddle";
            this.miFormatAlignMiddle.Size = new System.Drawing.Size(177, 22);
            this.miFormatAlignMiddle.Text = "По середине";
            this.miFormatAlignMiddle.Click += new System.EventHandler(this.miFormatAlignChoice);
            // 
            // miFormatAlignRight
            // 
            this.miFormatAlignRight.Name = "miFormatAlignRight";
            this.miFormatAlignRight.Size = new System.Drawing.Size(177, 22);
            this.miFormatAlignRight.Text = "По правому краю";
            this.miFormatAlignRight.Click += new System.EventHandler(this.miFormatAlignChoice);
            // 
            // toolStripSeparator9
            // 
            this.toolStripSeparator9.Name = "toolStripSeparator9";
            this.toolStripSeparator9.Size = new System.Drawing.Size(174, 6);
            // 
            // miFormatAlignTop
            // 
            this.miFormatAlignTop.Name = "miFormatAlignTop";
            this.miFormatAlignTop.Size = new System.Drawing.Size(177, 22);
            this.miFormatAlignTop.Text = "По верхнему краю";
            this.miFormatAlignTop.Click += new System.EventHandler(this.miFormatAlignChoice);
            // 
            // miFormatAlignCenter
            // 
            this.miFormatAlignCenter.Name = "miFormatAlignCenter";
            this.miFormatAlignCenter.Size = new System.Drawing.Size(177, 22);
            this.miFormatAlignCenter.Text = "По центру";
            this.miFormatAlignCenter.Click += new System.EventHandler(this.miFormatAlignChoice);
            // 
            // miFormatAlignButtom
            // 
            this.miFormatAlignButtom.Name = "miFormatAlignButtom";
            this.miFormatAlignButtom.Size = new System.Drawing.Size(177, 22);
            this.miFormatAlignButtom.Text = "По нижнему краю";
            this.miFormatAlignButtom.Click += new System.EventHandler(this.miFormatAlignChoice);
            // 
            // toolStripSeparator10
            // 
            this.toolStripSeparator10.Name = "toolStripSeparator10";
            this.toolStripSeparator10.Size = new System.Drawing.Size(174, 6);
            // 
            // miFormatAlignGrid
            // 
            this.miFormatAlignGrid.Name = "miFormatAlignGrid";
            this.miFormatAlignGrid.Size = new System.Drawing.Size(177, 22);
            this.miFormatAlignGrid.Text = "По сетке";
            this.miFormatAlignGrid.Click += new System.EventHandler(this.miFormatAlignChoice);
            // 
            // toolStripSeparator11
            // 
            this.toolStripSeparator11.Name = "toolStripSeparator11";
            this.toolStripSeparator11.Size = new System.Drawing.Size(247, 6);
            // 
            // miFormatHorizontalSpacing
            // 
            this.miFormatHorizontalSpacing.Name = "miFormatHorizontalSpacing";
            this.miFormatHorizontalSpacing.Size = new System.Drawing.Size(250, 22);
            this.miFormatHorizontalSpacing.Text = "Отцентрировать горизонтально";
            this.miFormatHorizontalSpacing.Click += new System.EventHandler(this.miFormatAlignChoice);
            // 
            // miFormatVerticalSpacing
            // 
            this.miFormatVerticalSpacing.Name = "miFormatVerticalSpacing";
            this.miFormatVerticalSpacing.Size = new System.Drawing.Size(250, 22);
            this.miFormatVerticalSpacing.Text = "Отценитрировать вертикально";
            this.miFormatVerticalSpacing.Click += new System.EventHandler(this.miFormatAlignChoice);
            // 
            // toolStripSeparator12
            // 
            this.toolStripSeparator12.Name = "toolStripSeparator12";
            this.toolStripSeparator12.Size = new System.Drawing.Size(247, 6);
            // 
            // miFormatByElementSize
            // 
            this.miFormatByElementSize.Name = "miFormatByElementSize";
            this.miFormatByElementSize.Size = new System.Drawing.Size(250, 22);
            this.miFormatByElementSize.Text = "Размер по элементу";
            this.miFormatByElementSize.Click += new System.EventHandler(this.miFormatAlignChoice);
            // 
            // miFormatByElementWidth
            // 
            this.miFormatByElementWidth.Name = "miFormatByElementWidth";
            this.miFormatByElementWidth.Size = new System.Drawing.Size(250, 22);
            this.miFormatByElementWidth.Text = "Размер по ширине элемента";
            this.miFormatByElementWidth.Click += new System.EventHandler(this.miFormatAlignChoice);
            // 
            // miFormatByElementHeight
            // 
            this.miFormatByElementHeight.Name = "miFormatByElementHeight";
            this.miFormatByElementHeight.Size = new System.Drawing.Size(250, 22);
            this.miFormatByElementHeight.Text = "Размер по высоте элемента";
            this.miFormatByElementHeight.Click += new System.EventHandler(this.miFormatAlignChoice);
            // 
            // miFormatByGrid
            // 
            this.miFormatByGrid.Name = "miFormatByGrid";
            this.miFormatByGrid.Size = new System.Drawing.Size(250, 22);
            this.miFormatByGrid.Text = "Размер по сетке";
            this.miFormatByGrid.Click += new System.EventHandler(this.miFormatAlignChoice);
            // 
            // toolStripSeparator13
            // 
            this.toolStripSeparator13.Name = "toolStripSeparator13";
            this.toolStripSeparator13.Size = new System.Drawing.Size(247, 6);
            // 
            // miFormatOnFront
            // 
            this.miFormatOnFront.Name = "miFormatOnFront";
            this.miFormatOnFront.Size = new System.Drawing.Size(250, 22);
            this.miFormatOnFront.Text = "На передний план";
            this.miFormatOnFront.Click += new System.EventHandler(this.miFormatAlignChoice);
            // 
            // miFormatOnBack
            // 
            this.miFormatOnBack.Name = "miFormatOnBack";
            this.miFormatOnBack.Size = new System.Drawing.Size(250, 22);
            this.miFormatOnBack.Text = "На задний план";
            this.miFormatOnBack.Click += new System.EventHandler(this.miFormatAlignChoice);
            // 
            // toolStripSeparator14
            // 
            this.toolStripSeparator14.Name = "toolStripSeparator14";
            this.toolStripSeparator14.Size = new System.Drawing.Size(247, 6);
            // 
            // miFormatElementOrder
            // 
            this.miFormatElementOrder.Name = "miFormatElementOrder";
            this.miFormatElementOrder.Size = new System.Drawing.Size(250, 22);
            this.miFormatElementOrder.Text = "Порядок обхода элементов";
            this.miFormatElementOrder.Click += new System.EventHandler(this.miFormatAlignChoice);
            // 
            // miPackageHandler
            // 
            this.miPackageHandler.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.miPackageHandlerAll,
            this.miPackageHandlerActive});
            this.miPackageHandler.Name = "miPackageHandler";
            this.miPackageHandler.Size = new System.Drawing.Size(142, 20);
            this.miPackageHandler.Text = "Пакетная компиляция";
            // 
            // miPackageHandlerAll
            // 
            this.miPackageHandlerAll.Enabled = false;
            this.miPackageHandlerAll.Name = "miPackageHandlerAll";
            this.miPackageHandlerAll.Size = new System.Drawing.Size(180, 22);
            this.miPackageHandlerAll.Tag = "all";
            this.miPackageHandlerAll.Text = "Всех карточек";
            this.miPackageHandlerAll.Click += new System.EventHandler(this.miPackageHandler_Click);
            // 
            // miPackageHandlerActive
            // 
            this.miPackageHandlerActive.Name = "miPackageHandlerActive";
            this.miPackageHandlerActive.Size = new System.Drawing.Size(180, 22);
            this.miPackageHandlerActive.Tag = "active";
            this.miPackageHandlerActive.Text = "Активных карточек";
            this.miPackageHandlerActive.Click += new System.EventHandler(this.miPackageHandler_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Enabled = false;
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.D)));
            this.toolStripMenuItem1.Size = new System.Drawing.Size(264, 22);
            this.toolStripMenuItem1.Text = "&Удалить";
            this.toolStripMenuItem1.ToolTipText = "Удалить форму с сервера";
            // 
            // miFormProperties
            // 
            this.miFormProperties.Enabled = false;
            this.miFormProperties.Name = "miFormProperties";
            this.miFormProperties.Size = new System.Drawing.Size(260, 22);
            this.miFormProperties.Text = "Свойства";
            this.miFormProperties.Click += new System.EventHandler(this.miFormProperties_Click);
            // 
            // MainForm
            // 
            this.AllowDrop = true;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(888, 496);
            this.Controls.Add(this.mainTabControl);
            this.Controls.Add(this.mainToolStrip);
            this.Controls.Add(this.mainMenuStrip);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.mainMenuStrip;
            this.Name = "MainForm";
            this.Text = "TalbeVia 3 : Редактор форм ";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.MainForm_Load);
            this.mainTabControl.ResumeLayout(false);
            this.tabDesign.ResumeLayout(false);
            this.toolStripContainer.ContentPanel.ResumeLayout(false);
            this.toolStripContainer.ResumeLayout(false);
            this.toolStripContainer.PerformLayout();
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.panDesign)).EndInit();
            this.tabCS.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.panCS)).EndInit();
            this.panCS.ResumeLayout(false);
            this.tabASP.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.panASP)).EndInit();
            this.panASP.ResumeLayout(false);
            this.panASP.PerformLayout();
            this.tabXML.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.panXML)).EndInit();
            this.panXML.ResumeLayout(false);
            this.tabEditor.ResumeLayout(false);
            this.mainToolStrip.ResumeLayout(false);
            this.mainToolStrip.PerformLayout();
            this.mainMenuStrip.ResumeLayout(false);
            this.mainMenuStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion Designer generated code
    }
}
