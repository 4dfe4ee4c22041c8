/*
 * A WinForms control that lists the versions of one file in an embedded ObjectListGridView, with a
 * read-only header line above the grid that shows the chosen file's full name. The constructor
 * points the grid at its configuration and columns, then forwards the grid's activation,
 * selection, focus and drag events as this control's own events. Connect shows the header.
 * Disconnect and HideData unbind the grid and show an empty grid with a localized no-elements
 * message. DisplayData binds DisplayedList, or hides the grid for restricted objects, and then
 * fills the header. Nested subscription classes pair adding and removing a handler for each
 * forwarded event.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;

using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.GuiBase;
using TalbeVia.GuiBase.RuntimeConfiguration;
using TalbeVia.SmartControls.Interfaces;
using log4net;

namespace TalbeVia.SmartControls
{
  /// <summary>
  /// Список версий файла
  /// </summary>

  public partial class FileVersionsList : ObjectListView, IObjectListExportView
  {
    private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

    public FileVersionsList()
    {
      InitializeComponent();
      // These assignments must follow InitializeComponent, because they replace the designer's
      // values: ExtensionColumn "Extension" becomes "FileExtension" and NameColumn "Name" becomes
      // "VerN".
      grid.ConfigurationNode = "FILEVERSIONSGRIDDISPLAY";
      grid.ExtensionColumn = "FileExtension";
      grid.NameColumn = "VerN";
      grid.CurrentSchemaName = "VERSION";
      grid.ItemActivate += OnActivated;
      grid.FocusChanged += OnFocusChanged;
      grid.SelectionChanged += OnSelectionChanged;
      // Clears the placeholder text the designer put in the header box.
      txtEditFileChosenValue.Text = string.Empty;
      txtEditFileChosenValue.Paint += WinFormsUtils.TransparentTextEditPaint;
      grid.Grid.DragObjectStart += Grid_DragObjectStart;
      grid.Grid.DragObjectDrop += Grid_DragObjectDrop;
      grid.Grid.BorderStyle = BorderStyles.Style3D;
    }

    /// <summary>
    /// Always "List"; each read writes a debug log entry.
    /// </summary>
    protected override string LoadMode { get { log.Debug("Свойство LoadMode, get"); return "List"; } }
    #region IObject List View overrides

    protected override void Connect(IDocumentViewDocument displayedObject)
    {
      base.Connect(displayedObject);
      pnlChosenFile.Visible = true;
    }

    protected override void Disconnect(IDocumentViewDocument displayedObject)
    {
      // The grid is unbound before the base disconnect, and HideData then unbinds it again and
      // shows the empty state.
      grid.DisplayedObject = null;
      base.Disconnect(displayedObject);

      HideData();
    }

    public override void HideData()
    {
      base.HideData();

      pnlChosenFile.Visible = false;

      grid.DisplayedObject = null;
      // The key comes from NoElementsText, which this class fixes to "lblNoFileExists", and is
      // looked up in the "FormsGroup" resource group.
      grid.NoElementsStub.Text = TalbeViaResourceManager.Instance.GetString("FormsGroup", NoElementsText);
      grid.ShowEmptyGrid();
    }

    protected override void DisplayData()
    {
      base.DisplayData();

      // A ClientRestricted object gets no data in the grid; any other state binds the list.
      if (((ILoadable)DisplayedObject).State == ObjectState.ClientRestricted)
      {
        grid.HideData();
      }
      else
      {
        grid.DisplayedObject = DisplayedList;
      }

      // The header shows IFile.FullName only when the list is also an IFileSource; otherwise it is
      // emptied.
      IFileSource fileSrc = DisplayedList as IFileSource;

      txtEditFileChosenValue.Text = fileSrc != null ? ((IFile)fileSrc).FullName : string.Empty;

    }

    #region override fields

    protected override Control ListDataControl
    {
      // The panel holds both the header and the grid, so both count as the list's data area.
      get { return pnlHolder; }
    }

    protected override string NoElementsText
    {
      get { return "lblNoFileExists"; }
      // The setter passes the value to the base, but the getter still returns the fixed key.
      set { base.NoElementsText = value; }
    }
    #endregion
    #endregion

    #region IObjectListView Members

    private void OnActivated(object sender, EventArgs e)
    {
      FireItemActivate();
    }

    public event EventHandler SelectionChanged;

    /// <summary>
    /// The grid stays the sender, so subscribers see the grid and not this control.
    /// </summary>
    private void OnSelectionChanged(object sender, EventArgs e)
    {
      if (SelectionChanged != null)
      {
        SelectionChanged(sender, e);
      }
    }

    public event EventHandler FocusChanged;

    private void OnFocusChanged(object sender, EventArgs e)
    {
      if (FocusChanged != null)
      {
        FocusChanged(sender, e);
      }
    }

    public override IDocumentViewDocument SelectedObject
    {
      get
      {
        // While the grid is not visible, no selection is reported, even if the grid still holds
        // one.
        if (!grid.Visible) return null;
        return grid.SelectedObject;
      }
    }

    public override int SelectedCount
    {
      get
      {
        return grid.SelectedCount;
      }
    }

    public override IViewableObject[] FullSelection
    {
      get
      {
        return grid.FullSelection;
      }
    }
    #endregion

    #region IObjectListView

    public event EventHandler DragObjectStart;

    /// <summary>
    /// The typed arguments travel as plain EventArgs, so handlers must cast back to
    /// DragObjectStartEventArgs.
    /// </summary>
    private void Grid_DragObjectStart(object sender, DragObjectStartEventArgs e)
    {
      if (DragObjectStart != null)
        DragObjectStart(sender, e);
    }

    public event EventHandler DragObjectDrop;

    private void Grid_DragObjectDrop(object sender, DragObjectDropEventArgs e)
    {
      if (DragObjectDrop != null)
        DragObjectDrop(sender, e);
    }

    #endregion

    public bool BeforePopup()
    {
      // Turns the screen cursor position into grid coordinates and hit-tests it. The result is
      // true only off every row and cell and outside the empty-row area. For example, a column
      // header gives true, a data cell gives false, and blank space below the rows gives false.
      Point mousePointInClient = grid.Grid.GridControl.PointToClient(Cursor.Position);
      GridHitInfo hitInfo = grid.Grid.CalcHitInfo(mousePointInClient);
      if (!hitInfo.InRow && !hitInfo.InRowCell && hitInfo.HitTest != GridHitTest.EmptyRow)
      {
        return true;
      }
      return false;
    }

    public IExportableListAdapter GetExportableAdapter()
    {
      return grid.GetExportableAdapter();
    }

    #region EventSubscriptionHelperClasses

    /// <summary>
    /// Gives DisposableSubscription the add and remove steps for SelectionChanged, so a handler can
    /// be tied to a disposable object.
    /// </summary>
    public sealed class FileVersionsListSelectionChangedSubscription
      : DisposableSubscription<FileVersionsList, EventHandler>
    {
      public FileVersionsListSelectionChangedSubscription(FileVersionsList control, EventHandler handler) : base(control, handler) { }

      protected override void Subscribe(FileVersionsList control, EventHandler handler)
      {
        control.SelectionChanged += handler;
      }

      protected override void Unsubscribe(FileVersionsList control, EventHandler handler)
      {
        control.SelectionChanged -= handler;
      }
    }

    /// <summary>
    /// Same pairing for FocusChanged.
    /// </summary>
    public sealed class FileVersionsListFocusChangedSubscription
      : DisposableSubscription<FileVersionsList, EventHandler>
    {
      public FileVersionsListFocusChangedSubscription(FileVersionsList control, EventHandler handler) : base(control, handler) { }

      protected override void Subscribe(FileVersionsList control, EventHandler handler)
      {
        control.FocusChanged += handler;
      }

      protected override void Unsubscribe(FileVersionsList control, EventHandler handler)
      {
        control.FocusChanged -= handler;
      }
    }

    /// <summary>
    /// Same pairing for DragObjectStart.
    /// </summary>
    public sealed class FileVersionsListDragObjectStartSubscription
    : DisposableSubscription<FileVersionsList, EventHandler>
    {
      public FileVersionsListDragObjectStartSubscription(FileVersionsList control, EventHandler handler) : base(control, handler) { }

      protected override void Subscribe(FileVersionsList control, EventHandler handler)
      {
        control.DragObjectStart += handler;
      }

      protected override void Unsubscribe(FileVersionsList control, EventHandler handler)
      {
        control.DragObjectStart -= handler;
      }
    }

    /// <summary>
    /// Same pairing for DragObjectDrop.
    /// </summary>
    public sealed class FileVersionsListDragObjectDropSubscription
    : DisposableSubscription<FileVersionsList, EventHandler>
    {
      public FileVersionsListDragObjectDropSubscription(FileVersionsList control, EventHandler handler) : base(control, handler) { }

      protected override void Subscribe(FileVersionsList control, EventHandler handler)
      {
        control.DragObjectDrop += handler;
      }

      protected override void Unsubscribe(FileVersionsList control, EventHandler handler)
      {
        control.DragObjectDrop -= handler;
      }
    }
    #endregion
  }
}
