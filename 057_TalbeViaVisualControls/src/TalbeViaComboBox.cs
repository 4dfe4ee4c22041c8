/*
 * Wraps a DevExpress ComboBoxEdit as a control for choosing an attribute value from a list. It
 * fills the dropdown with AttributeValue items, maps a requested value onto the item with the same
 * physical value, and reads the choice back, falling back to matching the typed text against item
 * display values. Key, selection, close, edit-value and draw-item events of the inner editor are
 * passed on from the wrapper, and the second editor button, when present, clears the selection.
 * Siting the control can set a result limit, which the auto-search engine captures once when
 * InitAutoSearch first creates it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.ComponentModel;
using System.ComponentModel.Design;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.GuiBase;
using TalbeVia.Repository;
using TalbeVia.VisualControls.Interfaces;
using TalbeVia.VisualControls.TypeEditors;
using TalbeVia.VisualControls.Utils;
using Talbevia.Client.CommonTypes;

namespace TalbeVia.VisualControls
{
  /// <summary>
  /// Attribute ComboBox editor.
  /// </summary>
  [TalbeViaVisualControlAttribute("ComboBox")]
  [TalbeViaDisplayName("Выпадающий список")]
  [TalbeViaDescription("Элемент для выбора значения реквизита из списка")]
  [TypeConverter(typeof(ControlConverter))]
  [TalbeViaCategory("Редактирование атрибутов")]
  [PropertyTab(typeof(EventsTab), PropertyTabScope.Component)]
  public class TalbeViaComboBox : TalbeViaBaseAttributeChoice
  {
    private System.ComponentModel.Container components;
    private DevExpress.XtraEditors.ComboBoxEdit cboEdit;

    /// <summary>
    /// Максимальное количество показываемых элементов, удовлетворяющих условию. Если 0, то все найденные элементы
    /// </summary>
    int _maxFoundItems;
    /// <summary>
    /// Created lazily by InitAutoSearch; once set, later InitAutoSearch calls return without
    /// rebuilding it.
    /// </summary>
    private IAutoSearch _autoSearchEngine;
    private static readonly log4net.ILog log = log4net.LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

    public TalbeViaComboBox()
    {
      InitializeComponent();
      // Attached here and detached in Dispose; key presses in the inner editor go through
      // OnKeyDown so handlers on the wrapper receive them.
      cboEdit.KeyDown += cboEdit_KeyDown;
    }

    void cboEdit_KeyDown(object sender, KeyEventArgs args)
    {
      OnKeyDown(args);
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        // Detaches the constructor's handler before the container and base control are disposed.
        cboEdit.KeyDown -= cboEdit_KeyDown;

        if (components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TalbeViaComboBox));
      this.cboEdit = new DevExpress.XtraEditors.ComboBoxEdit();
      ((System.ComponentModel.ISupportInitialize)(this.cboEdit.Properties)).BeginInit();
      this.SuspendLayout();
      // 
      // cboEdit
      // 
      this.cboEdit.Dock = System.Windows.Forms.DockStyle.Fill;
      this.cboEdit.EditValue = "";
      this.cboEdit.Location = new System.Drawing.Point(0, 0);
      this.cboEdit.Name = "cboEdit";
      this.cboEdit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo),
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Glyph, "", -1, ((bool)(true)), ((bool)(true)), false, DevExpress.XtraEditors.ImageLocation.MiddleCenter, ((System.Drawing.Image)(resources.GetObject("cboEdit.Properties.Buttons"))), new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), new DevExpress.Utils.SerializableAppearanceObject(), "", null, null, true)});
      this.cboEdit.Size = new System.Drawing.Size(150, 22);
      this.cboEdit.TabIndex = 0;
      this.cboEdit.SelectedIndexChanged += new System.EventHandler(this.cboEdit_SelectedIndexChanged);
      this.cboEdit.DrawItem += new DevExpress.XtraEditors.ListBoxDrawItemEventHandler(this.cboEdit_DrawItem);
      this.cboEdit.Closed += new DevExpress.XtraEditors.Controls.ClosedEventHandler(this.cboEdit_Closed);
      this.cboEdit.ButtonClick += new DevExpress.XtraEditors.Controls.ButtonPressedEventHandler(this.cboEdit_ButtonClick);
      this.cboEdit.EditValueChanged += new System.EventHandler(this.cboEdit_EditValueChanged);
      // 
      // appearance
      // 
      this.Appearance.BackColor = System.Drawing.Color.Transparent;
      this.Appearance.Options.UseBackColor = true;
      // 
      // Controls
      // 
      this.Controls.Add(this.cboEdit);
      this.Name = "TalbeViaComboBox";
      this.Size = new System.Drawing.Size(150, 22);
      this.Resize += new System.EventHandler(this.TalbeViaComboBox_Resize);
      ((System.ComponentModel.ISupportInitialize)(this.cboEdit.Properties)).EndInit();
      this.ResumeLayout(false);

    }

    #endregion

    /// <summary>
    /// Редактируемый реквизит.
    /// </summary>
    [AttributeEditorParameters(new System.Type[] { typeof(LinkedAttribute), typeof(ReferenceAttribute) }, null, null, new ObjectCategory[] { ObjectCategory.Reference })]
    public override TalbeVia.Repository.IDataMember Attribute
    {
      get
      {
        return base.Attribute;
      }

      set
      {
        base.Attribute = value;
      }
    }

    #region Properties

    /// <summary>
    /// Specifies filters.
    /// </summary>
    [Category("Основные свойства")]
    [ReadOnly(true)]
    [DisplayName("Фильтр")]
    [Description("Фильтр списка реквизита")]
    [Editor(typeof(CustomFilterPropertyEditor), typeof(System.Drawing.Design.UITypeEditor))]
    public string FilterProperty
    {
      get
      {
        if (Filter == null)
        {
          return null;
        }
        else
        {
          return "Фильтр установлен";
        }
      }
    }

    public override AttributeValue Value
    {
      get
      {
        // Covers an empty editor and typed text that is not an AttributeValue: the first item
        // whose display value matches cboEdit.Text is returned, or FirstOrDefault's default when
        // none matches.
        if (cboEdit.EditValue == null || string.IsNullOrEmpty(cboEdit.EditValue.ToString()) || !(cboEdit.EditValue is AttributeValue))
        {
          if (Values != null)
          {
            return Values.FirstOrDefault(v => CommonUtils.CompareByValue(v.DisplayableValue, cboEdit.Text));
          }
          else
          {
            return new AttributeValue(null, null);
          }
        }
        else
        {
          return (AttributeValue)cboEdit.EditValue;
        }
      }
      set
      {
        // A single value is wrapped in a list and matched against the available items
        // (ignoreAvailableList is false).
        SetValue(new List<AttributeValue> { value }, false);
      }
    }

    /// <summary>
    /// Only the first element is used and an empty list changes nothing. With ignoreAvailableList
    /// the value is assigned at once, but the matching below still runs and can replace it.
    /// Example: items with physical values 5 and 7 and a requested value of 7 give SelectedIndex 1,
    /// and EditValue becomes a new AttributeValue built from that item.
    /// </summary>
    protected override void SetValue(IList<AttributeValue> value, bool ignoreAvailableList)
    {
      if (value.Count == 0)
      {
        // Для шаблонов
        return;
      }
      AttributeValue val = value.First();
      if (ignoreAvailableList)
      {
        cboEdit.EditValue = val;
      }

      if (val.PhysicalValue == null)
      {
        cboEdit.EditValue = val;
        // Значение NULL
        return;
      }

      var availableValues = Values;
      for (int i = 0; i < availableValues.Length; i++)
      {
        var curValue = availableValues[i];
        if (curValue.PhysicalValue == null || !CommonUtils.ObjectsEqual(curValue.PhysicalValue, val.PhysicalValue))
        {
          continue;
        }

        // The index i lines up with the editor's item list because Values keeps one entry per
        // item, placeholders included.
        SelectedIndex = i;
        // Обновляем значение, чтобы сбросить введенный текст.
        AttributeValue newValue = new AttributeValue(curValue.PhysicalValue, curValue.DisplayableValue);
        cboEdit.EditValue = newValue;
        break;
      }

      // Only a null EditValue is replaced here; InitializeComponent starts the editor with an
      // empty string, not null.
      if (cboEdit.EditValue == null)
      {
        cboEdit.EditValue = val;
      }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public override IAttributeControllerFactory ControllerType
    {
      get
      {
        // Always returns the shared factory's controller; the setter discards whatever is
        // assigned.
        return TalbeVia.VisualControls.Utils.ControllerFactory.Current.AttributeChoiceViewController;
      }
      set
      {
      }
    }

    [Category("Основные свойства")]
    [DisplayName("Текст")]
    public string TextLD
    {
      get { return cboEdit.Text; }
      set { cboEdit.Text = value; }
    }

    [Category("Основные свойства")]
    [DisplayName("Сортировать список")]
    public bool IsSorted { get; set; }

    [Category("Основные свойства")]
    [DisplayName("Список элементов")]
    public string[] Items
    {
      get
      {
        string[] items = new string[cboEdit.Properties.Items.Count];
        for (int i = 0; i < cboEdit.Properties.Items.Count; i++)
        {
          // Each item is shown by its ToString, so AttributeValue items appear in their string
          // form.
          items[i] = cboEdit.Properties.Items[i].ToString();
        }
        return items;
      }
      set
      {
        cboEdit.Properties.Items.Clear();
        // Replaces the whole list with plain strings, which Values then reports as empty
        // placeholders.
        cboEdit.Properties.Items.AddRange(value);
      }
    }

    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public AttributeValue[] Values
    {
      get
      {
        AttributeValue[] values = new AttributeValue[cboEdit.Properties.Items.Count];
        for (int i = 0; i < cboEdit.Properties.Items.Count; i++)
        {
          // Items that are not AttributeValue become AttributeValue(null, null), keeping the array
          // the same length and order as the editor's items.
          values[i] = cboEdit.Properties.Items[i] is AttributeValue ? (AttributeValue)cboEdit.Properties.Items[i] : new AttributeValue(null, null);
        }

        return values;
      }
    }

    public long SelectedID
    {
      get
      {
        // The id is the physical value of Value, converted with ConvertToLong.
        return TalbeVia.CommonTypes.Utils.CommonUtils.ConvertToLong(Value.PhysicalValue);
      }

      set
      {
        var items = cboEdit.Properties.Items.OfType<AttributeValue>().ToList();
        if (items.Any())
        {
          // Picks the first AttributeValue item whose physical value converts to the given id; if
          // none does, EditValue gets FirstOrDefault's default.
          cboEdit.EditValue = items.FirstOrDefault(item => TalbeVia.CommonTypes.Utils.CommonUtils.ConvertToLong(item.PhysicalValue) == value);
        }
        else
        {
          // With no AttributeValue items, the editor is set to an empty string.
          cboEdit.EditValue = string.Empty;
        }
      }
    }

    [Category("Основные свойства")]
    [DisplayName("Индекс выбранного элемента")]
    public int SelectedIndex
    {
      get { return cboEdit.SelectedIndex; }
      set { cboEdit.SelectedIndex = value; }
    }

    [Category("Основные свойства")]
    [DisplayName("Стиль редактирования")]
    public TextEditStyles TextEditStyle
    {
      get { return cboEdit.Properties.TextEditStyle; }
      set { cboEdit.Properties.TextEditStyle = value; }
    }

    [DisplayName("Шрифт")]
    public Font Font
    {
      get
      {
        return cboEdit.Font;
      }
      set
      {
        cboEdit.Font = value;
      }
    }

    [Category("Основные свойства")]
    [DisplayName("Автозаполнение")]
    public bool AutoComplete
    {
      get { return cboEdit.Properties.AutoComplete; }
      set { cboEdit.Properties.AutoComplete = value; }
    }

    /// <summary>
    /// Site
    /// </summary>
    public override System.ComponentModel.ISite Site
    {
      get
      {
        return base.Site;
      }
      set
      {
        base.Site = value;

        if (value == null)
          return;

        try
        {
          // The designer host is used only if it also implements ILoaderOwner; otherwise
          // _maxFoundItems keeps its value, 0 by default.
          ILoaderOwner loaderOwner = value.GetService(typeof(IDesignerHost)) as ILoaderOwner;

          int maxAutoSearchCount;
          if (loaderOwner != null && OptionUtils.TryGetInt(loaderOwner.OptionManager, "AutoSearchRecordCount", out maxAutoSearchCount))
          {
            _maxFoundItems = maxAutoSearchCount;
          }
        }
        catch (Exception ex)
        {
          // Errors are logged and not rethrown, so assigning Site still completes.
          log.Error("Site.set", ex);
        }
      }
    }

    /// <summary>
    /// Включает переход на элемент по клавише Tab. По умолчанию true.
    /// </summary>
    [DefaultValue(true)]
    public bool TabStop
    {
      get
      {
        return cboEdit.TabStop;
      }
      set
      {
        // The inner editor and the wrapper get the same value; the getter reads the editor's.
        cboEdit.TabStop = value;
        base.TabStop = value;
      }
    }

    #endregion Properties

    /// <summary>
    /// Отключает кнопку очистки поля
    /// </summary>
    public void HideClearButton()
    {
      SetClearButtonVisibility(false);
    }

    private void SetClearButtonVisibility(bool vis)
    {
      // Index 1 is the glyph button from InitializeComponent; the count check skips the change
      // when it is missing.
      if (this.cboEdit.Properties.Buttons.Count > 1)
      {
        this.cboEdit.Properties.Buttons[1].Visible = vis;
      }
    }

    public override void SetAvailableValues(IEnumerable<AttributeValue> values)
    {
      // Clearing and refilling between BeginUpdate and EndUpdate makes the editor refresh once; a
      // null sequence leaves the list empty.
      cboEdit.Properties.Items.BeginUpdate();
      cboEdit.Properties.Items.Clear();

      if (values != null)
      {
        if (IsSorted)
        {
          // Sorting happens only while filling, so changing IsSorted later does not reorder items
          // already added.
          values = values.OrderBy(i => i.DisplayableValue);
        }

        foreach (AttributeValue item in values)
        {
          this.cboEdit.Properties.Items.Add(item);
        }
      }

      cboEdit.Properties.Items.EndUpdate();
    }

    protected override void ChangeEditMode(bool edit)
    {
      cboEdit.Properties.ReadOnly = !edit;
      // Button 0 is the dropdown button and is expected always to exist; button 1 is changed only
      // if present.
      cboEdit.Properties.Buttons[0].Enabled = edit;
      if (cboEdit.Properties.Buttons.Count > 1)
      {
        cboEdit.Properties.Buttons[1].Enabled = edit;
      }
    }

    protected override bool CanDisplayAttribute(TalbeVia.Repository.IDataMember attr)
    {
      // A null attribute is rejected silently, while a wrong type also shows an error box.
      if (attr == null)
      {
        return false;
      }
      var correct = attr is ILinkedAttribute || attr is IReferenceAttribute;
      if (!correct)
      {
        ResourceMessageBox.ShowError(
            this, "Неверно задано значение свойства Attribute" + Environment.NewLine +
            "Элемент управления 'Выпадающий список' предназначен для работы со Ссылочными и Связанными реквизитами");
      }
      return correct;
    }

    protected override bool CanEditAttribute(TalbeVia.Repository.IDataMember attr)
    {
      // Because && binds tighter than ||, the DataSet check applies only to IAttribute; such
      // attributes can be edited though CanDisplayAttribute rejects them.
      return attr is ILinkedAttribute || attr is IReferenceAttribute || attr is IAttribute && (attr as IAttribute).Type == DataTypes.DataSet;
    }

    public override void Initialize(bool editMode)
    {
      // Runs before the base initialization; its body is currently empty.
      SubscribeCardEvents();
      base.Initialize(editMode);
    }

    private void SubscribeCardEvents()
    {
    }

    protected virtual void InitAutoSearch()
    {
      if (_autoSearchEngine != null)
      {
        return;
      }

      string[] entities = GetAutoSearchEntityNames();
      // The container is cast to IViewContainerInternal, and _maxFoundItems is read at this point,
      // so Site must be set before the first call for the option to apply.
      _autoSearchEngine = CommonUtils.Cast<IViewContainerInternal>(ParentFlexibleCard.CardContainer).CreateAutoSearch(cboEdit, entities, _maxFoundItems);
    }

    protected virtual string[] GetAutoSearchEntityNames()
    {
      // One entity name by default; subclasses can override this to search more entities.
      return new string[] { GetAttributeEntityName() };
    }

    #region Events

    private void TalbeViaComboBox_Resize(object sender, EventArgs e)
    {
      (sender as Control).Height = cboEdit.Height;
    }

    public event EventHandler SelectedIndexChanged;
    private void cboEdit_SelectedIndexChanged(object sender, EventArgs e)
    {
      // Handlers receive the inner ComboBoxEdit as sender, not this wrapper; the same holds for
      // the other forwarded events below.
      if (SelectedIndexChanged != null)
      {
        SelectedIndexChanged(sender, e);
      }
    }

    public event ClosedEventHandler Closed;
    private void cboEdit_Closed(object sender, ClosedEventArgs e)
    {
      if (Closed != null)
      {
        Closed(sender, e);
      }
    }

    public event EventHandler EditValueChanged;
    private void cboEdit_EditValueChanged(object sender, EventArgs e)
    {
      if (EditValueChanged != null)
      {
        EditValueChanged(sender, e);
      }
    }

    private void cboEdit_ButtonClick(object sender, ButtonPressedEventArgs e)
    {
      // Without a second button nothing happens; the dropdown button is ignored.
      if (cboEdit.Properties.Buttons.Count < 2)
        return;
      if (cboEdit.Properties.Buttons[1] == e.Button)
      {
        // The second button clears the selection by setting the index to -1.
        cboEdit.SelectedIndex = -1;
      }
    }

    public event ListBoxDrawItemEventHandler DrawItem;
    private void cboEdit_DrawItem(object sender, ListBoxDrawItemEventArgs e)
    {
      // Custom drawing of list items is left entirely to subscribers of DrawItem.
      if (DrawItem != null)
      {
        DrawItem(sender, e);
      }
    }
    #endregion

  }
}
