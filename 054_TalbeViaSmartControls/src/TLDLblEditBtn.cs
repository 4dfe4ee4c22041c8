/*
 * Shows a labelled picker for one filter parameter whose values come from a vocabulary list, and
 * turns the user's choice back into the parameter's stored text. DisplayData reads the parameter's
 * type, multi-select flag and info field into fields. It then finds the vocabulary, sets up
 * auto-search, filter and values on the inner list box, and maps the stored value to displayed
 * names. ResultData later reads those same fields to rebuild the stored form. For Float parameters
 * each selected key becomes a decimal string, and the keys are joined with semicolons, the form
 * BuildDisplayedValue splits when the control is shown again. Until DisplayData has run, the type
 * and flag keep their defaults, String and single select.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using log4net;
using DevExpress.XtraEditors;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.AutoSearch;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Interfaces.Validators;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.BusinessObjects.Utils.CustomFilter;
using TalbeVia.CommonTypes;
using TalbeVia.Common.Client.ApiInterfaces;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces;
using TalbeVia.Common.Client.Interfaces.BusinessObjectInterfaces.Queries;
using TalbeVia.Common.Client.Interfaces.Queries;
using TalbeVia.Common.Client.Plugins.InputControls;
using TalbeVia.Common.Interfaces.CommonTypes.Utils;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.FlexibleCard.Controllers;
using TalbeVia.GuiBase;
using TalbeVia.Plugins;
using TalbeVia.Repository;
using TalbeVia.VisualControls;
using TalbeVia.VisualControls.Interfaces;
using ApplicationWrapper = TalbeVia.SmartControls.ApplicationWrapper;

namespace TalbeVia.SmartControls
{
    public class TLDLblEditBtn : BaseFilterParameterControl
    {
        private static readonly log4net.ILog log = LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);

        public const int ListView = 0;
        public const int TableView = 1;
        public const int CollapsedTreeView = 2;
        public const int ExpandedTreeView = 3;

        private string _resultData;

        private bool _multiSelect;

        private int ObjTpCategoryID;

        /// <summary>
        /// Starts as String, so ResultData returns the raw typed text until DisplayData sets the
        /// parameter's type.
        /// </summary>
        private TalbeVia.CommonTypes.DataType _paramType = DataType.String;

        /// <summary>
        /// Column used to show items. DisplayData sets it before loading values, and both
        /// SetAvailableValues and ValuesConverter read it.
        /// </summary>
        private string _FilterInfoField = string.Empty;

        private TalbeVia.BusinessObjects.FilterHelper _filterHelper;

        private System.ComponentModel.IContainer components;
        private LabelControl lblName;
        protected TalbeViaSelectListTextBox listName;

        public TLDLblEditBtn()
            : this(new FilterHelper())
        {
        }

        /// <summary>
        /// Takes the helper that DisplayData uses to find a parameter's vocabulary; the
        /// parameterless form passes a new FilterHelper.
        /// </summary>
        public TLDLblEditBtn(FilterHelper filterHelper)
        {
            InitializeComponent();
            _filterHelper = filterHelper;

            listName.KeyDown += new KeyEventHandler(listName_KeyDown);

            // The controller is built from the business context's object manager, so that context
            // must be available when the control is constructed.
            listName.Controller = new AttributeChoiceViewController(listName, BusinessLayerContextProvider.BusinessContext.ObjectManager);
        }

        private void listName_KeyDown(object sender, KeyEventArgs e)
        {
            ProcessKeyDown(e);
        }


        public override string ResultData
        {
            get
            {
                // The cached value is reset on every read, so the result follows the list box's
                // current text and value; empty text gives an empty string for every type.
                _resultData = string.Empty;

                if (!string.IsNullOrEmpty(listName.TextLD))
                {

                    // Float parameters return selected keys, String and Binding return the typed
                    // text, and other types return the selected display value, or empty when it is
                    // null.
                    if (_paramType == DataType.Float)
                    {
                        List<string> res = new List<string>();
                        if (_multiSelect && listName.Value.PhysicalValue != null)
                        {
                            // Multi-select keys arrive as one comma-separated string, and blank
                            // pieces such as those left by a trailing comma are skipped. Each
                            // piece is parsed as a GUID and converted to a decimal string, so two
                            // keys give "d1;d2".
                            var valueParts = listName.Value.PhysicalValue.ToString().Split(',');
                            foreach (var part in valueParts)
                            {
                                if(!string.IsNullOrWhiteSpace(part))
                                    res.Add(GuidHelper.ConvertToDecimal(GuidHelper.GetGuid(part)).ToString());
                            }
                        }
                        else if (listName.Value.PhysicalValue != null)
                        {
                            res.Add(GuidHelper.ConvertToDecimal(GuidHelper.GetGuid(listName.Value.PhysicalValue)).ToString());
                        }
                        // Multi-select joins with ';' and is empty when nothing was parsed; single
                        // select takes the one entry or an empty string.
                        _resultData = _multiSelect ? string.Join(";", res) : (res.Count > 0 ? res[0] : string.Empty);
                    }
                    else if (_paramType == DataType.String || _paramType == DataType.Binding)
                    {
                        _resultData = listName.Text;
                    }
                    else if (listName.Value.DisplayableValue != null)
                        _resultData = listName.Value.DisplayableValue.ToString();
                }
                return _resultData;
            }
        }

        public override void DisplayData(FilterParameterInfo parameter, string labelText, string logOperationText, string paramValue)
        {
            lblName.Text = labelText;
            ObjTpCategoryID = 1;
            try
            {  
                if (parameter != null)
                {
                    lblName.ToolTip = parameter.DisplayLabel;
                    _paramType = parameter.TypeDatabaseID;
                    _multiSelect = parameter.MultiSelect;
                    // With no vocabulary found, the list box keeps its earlier source, filter and
                    // text, and only the label, tooltip, type and flag change.
                    IChild voc = _filterHelper.FindVocabularyForParameter(parameter);
                    if (voc != null)
                    {
                        AutoSearchMode mode;
                        // When the parameter disables auto-search, the box keeps whatever
                        // auto-search settings it already has.
                        if (TryDefineAutoSearchMode(parameter, out mode))
                            InitAutoSearch(mode, voc);

                        listName.SourceChild = voc;
                        listName.Application = new ApplicationWrapper(this, BusinessLayerContextProvider.BusinessContext.Application); 

                        IRuntimeObjectList objList = VocabulariesLists.Instance[voc.Name];
                        // Must be set before GetListFromObjectList runs, because that method reads
                        // this field rather than taking it as an argument.
                        _FilterInfoField = parameter.InfoField;
                        listName.Filter = GetListFilter(objList, voc);
                        listName.SetAvailableValues(objList, _FilterInfoField);
                        listName.Multiselect = parameter.MultiSelect;
                        List<AttributeValue> allValues = GetListFromObjectList(objList, listName, voc);
                        // allValues holds the keys and display names left after the StateID
                        // exclusion, and BuildDisplayedValue matches paramValue against them.
                        listName.TextLD = BuildDisplayedValue(paramValue, allValues, voc.Name);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged and shown in a message box but not rethrown, so the
                // control can be left partly set up.
                log.Error("DisplayData", ex);
                ResourceMessageBox.ShowError(this, "Ошибка при отображении параметра фильтра");
            }
        }

        protected internal virtual List<AttributeValue> GetListFromObjectList(IObjectList objectList, IAttributeChoiceView choiceView, IChild child)
        {
            IQueryBuilder query = objectList.Where();
            // For an entity that has a StateID attribute and is not named USER (compared ignoring
            // case), rows with StateID 5 are excluded. GetListFilter builds the same condition for
            // the box's own filter, so the two checks go together.
            if (child.Entity.GetAttribute("StateID") != null && string.Compare(child.Entity.Name, "USER", StringComparison.InvariantCultureIgnoreCase) != 0)
                query = query.Not().Eq("StateID", 5);
            ObjectCategory objCategory = objectList.ItemEntity.Category;
            List<AttributeValue> values = ValuesConverter.FromObjectList(
                objectList, choiceView, query, objCategory, false, ObjectManager.Instance.ObjectTypes, _FilterInfoField);
            return values;
        }

        /// <summary>
        /// Returns null when the entity has no StateID or is USER, and the list box then gets no
        /// filter.
        /// </summary>
        protected internal virtual ICustomFilter GetListFilter(IObjectList objectList, IChild child)
        {
            if (child.Entity.GetAttribute("StateID") != null && string.Compare(child.Entity.Name, "USER", StringComparison.InvariantCultureIgnoreCase) != 0)
            {
                var filterScheme = new CustomFilterScheme()
                {
                    Items = new[]
                    {
                        new Condition()
                        {
                            AttributeName = "StateID",
                            Operation = Operations.NotEqual,
                            Value = "5",
                            ListName = objectList.ItemEntity.Name
                        }
                    }
                };
                // The scheme is serialized to XML and wrapped in a CustomFilter; Value is the text
                // "5" here, while GetListFromObjectList compares with the number 5.
                string xml = CustomFilterManager.GetFilterXml(filterScheme);
                return new CustomFilter(xml);
            }
            return null;
        }

        /// <summary>
        /// определить - следует ли использовать автопоиск.
        /// Если да - вернуть true
        /// </summary>
        /// <param name="parameter"></param>
        /// <param name="mode"></param>
        /// <returns></returns>
        internal bool TryDefineAutoSearchMode(FilterParameterInfo parameter, out AutoSearchMode mode)
        {
            // Only None disables auto-search. Every other value returns true, so InitAutoSearch
            // runs even when the chosen mode is Deny.
            if (parameter.AutoSearch == FilterAutoSearchMode.None)
            {
                // The out parameter must be assigned on every path, so Deny is set even though
                // returning false tells the caller to skip InitAutoSearch.
                mode = AutoSearchMode.Deny;
                return false;
            }
            //если не задан явно, то берем из настроек
            if ((int)parameter.AutoSearch == -1)
            {
                // When the setting is absent, Deny is used as the default.
                mode = AppSettingsHelper.GetAppSettingsEnum("AutoSearchMode", AutoSearchMode.Deny);
            }

            else
            {
                // An explicit search kind is kept; On, which names no kind, searches from the start.
                mode = parameter.AutoSearch == FilterAutoSearchMode.Contains ?
                    AutoSearchMode.Contains : AutoSearchMode.StartWith;
            }
            return true;
        }

        private void InitAutoSearch(AutoSearchMode mode, IChild voc)
        {
            listName.Autosearch = true;
            // Replaces the designer's limit of 3 with the configured maximum.
            listName.FoundListMaxItems = AutoSearchConfig.Default.MaxItems;
            listName.AutoSearchMode = mode;
        }

        private List<AttributeValue> FillFromObjectList(IObjectList list, string infoField, int listView)
        {
            List<AttributeValue> res = new List<AttributeValue>();
            var table = list._GetContent();
            if (table == null)
            {
                log.Warn("Метод FillFromObjectList, таблица списка пуста.");
                return null;
            }
            else
            {
                string dispColumn = string.IsNullOrEmpty(infoField) ? "Name" : infoField;
                if (!table.Columns.Contains("ID") || !table.Columns.Contains(dispColumn))
                {
                    log.Warn("Метод FillFromObjectList, таблица не содержит данных о списке.");
                    return null;
                }
                else
                {
                    if (listView == CollapsedTreeView || listView == ExpandedTreeView)
                        if (!table.Columns.Contains("ParentID"))
                        {
                            log.Warn("Метод FillFromObjectList, таблица не содержит данных для построения дерева.");
                            return null;
                        }
                }
                foreach (DataRow row in table.Rows)
                {
                    if (listView == CollapsedTreeView || listView == ExpandedTreeView)
                        res.Add(new AttributeValue(row["ID"],
                            new System.Collections.ArrayList() { row[dispColumn], row["ParentID"], "2" }));
                    else
                        res.Add(new AttributeValue(row["ID"], row[dispColumn]));
                }
            }
            res.Add(new AttributeValue(null, string.Empty));
            return res;
        }
        private String BuildDisplayedValue(string paramValue, List<AttributeValue> variants, string vocName)
        {
            // A null or empty paramValue shows empty text, and non-Float values are shown exactly
            // as stored.
            if (!string.IsNullOrEmpty(paramValue))
            {
                if (_paramType == DataType.Float)
                {
                    if (_multiSelect)
                    {
                        StringBuilder ResBuilder = new StringBuilder();
                        // Stored multi-select values are ';'-separated decimal keys, as ResultData
                        // writes them. Each name found is followed by "; ", so keys "a;b" that are
                        // both found give "NameA; NameB; ". Unknown keys are dropped after
                        // FindDisplayedValueForSingleValue logs them.
                        foreach (string value in paramValue.Split(';'))
                        {
                            if (!string.IsNullOrWhiteSpace(value))
                            {
                                string res = FindDisplayedValueForSingleValue(value, variants, vocName);
                                if (res != null)
                                {
                                    ResBuilder.Append(res);
                                    ResBuilder.Append("; ");
                                }
                            }
                        }
                        return ResBuilder.ToString();
                    }
                    else
                    {
                        // A single unknown value returns null, and that null becomes the box text.
                        return FindDisplayedValueForSingleValue(paramValue, variants, vocName);
                    }
                }
                else
                {
                    return paramValue;
                }
            }
            return string.Empty;
        }

        private string FindDisplayedValueForSingleValue(string value, List<AttributeValue> variants, string vocName)
        {
            // Scans the list in order, turning each variant's key into a GUID and then a decimal
            // string, the same conversion ResultData uses. It compares the result as text with
            // value, so the first equal entry wins.
            foreach (AttributeValue av in variants)
                if (GuidHelper.ConvertToDecimal(GuidHelper.GetGuid(av.PhysicalValue)).ToString() == value)
                    return av.DisplayableValue.ToString();
            log.WarnFormat("Значение параметра фильтра не может быть найдено: value={0}, vocName={1}", value, vocName);
            return null;
        }

        public override void ClearParameter()
        {
            _resultData = string.Empty;
            // Clears both the selected key and the text, so a later ResultData read returns empty.
            listName.Value = new AttributeValue(null, null);
            listName.TextLD = "";
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // A new delegate for the same method and instance compares equal, so this removes
                // the handler the constructor added.
                listName.KeyDown -= new KeyEventHandler(listName_KeyDown);
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The list box docks to the bottom and the label fills the rest. GrowAndShrink
        /// auto-sizing, with a 150x40 minimum, fits the control to them.
        /// </summary>
        private void InitializeComponent()
        {
            this.listName = new TalbeViaSelectListTextBox();
            this.lblName = new LabelControl();
            this.SuspendLayout();
            // 
            // listName
            // 
            this.listName.Appearance.BackColor = Color.Transparent;
            this.listName.Appearance.Options.UseBackColor = true;
            this.listName.Attribute = null;
            this.listName.Autosearch = false;
            this.listName.AutoSearchMode = AutoSearchMode.Deny;
            this.listName.Dock = DockStyle.Bottom;
            this.listName.Filter = null;
            this.listName.FoundListMaxItems = 3;
            this.listName.IsRecognizeNames = true;
            this.listName.ListVisualType = ListDisplayingType.List;
            this.listName.Location = new Point(0, 18);
            this.listName.MaxLength = 0;
            this.listName.Multiselect = false;
            this.listName.Name = "listName";
            this.listName.ReadOnly = false;
            this.listName.RequiredAttribute = false;
            this.listName.RequiredAttributeName = null;
            this.listName.SaveBackGroundImageString = null;
            this.listName.SelectedType = null;
            this.listName.Size = new Size(150, 22);
            this.listName.SourceChild = null;
            this.listName.TabIndex = 3;
            this.listName.TextEditable = true;
            this.listName.TextLD = "";
            this.listName.UseAutoSearchAttributes = false;
            this.listName.WebVisibility = true;
            // 
            // lblName
            // 
            this.lblName.AutoSizeMode = LabelAutoSizeMode.Horizontal;
            this.lblName.Dock = DockStyle.Fill;
            this.lblName.Location = new Point(0, 0);
            this.lblName.Name = "lblName";
            this.lblName.Padding = new Padding(0, 3, 0, 4);
            this.lblName.Size = new Size(37, 20);
            this.lblName.TabIndex = 2;
            this.lblName.Text = "lblName";
            // 
            // TLDLblEditBtn
            // 
            this.AutoScaleDimensions = new SizeF(96F, 96F);
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.AutoSize = true;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.listName);
            this.Controls.Add(this.lblName);
            this.MinimumSize = new Size(150, 40);
            this.Name = "TLDLblEditBtn";
            this.Size = new Size(150, 40);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
