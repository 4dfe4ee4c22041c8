/*
 * Shows a filter's parameters in an editable FilterParameterGrid and connects toolbar buttons and
 * a popup menu to insert and delete grid rows. DisplayData and RefreshConditionTab give the grid
 * the displayed Filter and its UID. Validation, change tracking and ApplyChanges are passed
 * straight to the grid. Before a parameter is deleted or edited, the tab invokes
 * GetUsingParameterList so an outside handler can fill UsingParameterList. If the grid then
 * reports the parameter as used, the tab asks the user to confirm and, on Yes, invokes
 * RemoveValueFromConditionRow.
 */
using System;
using System.Collections.Generic;
using System.Text;

using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using System.Diagnostics;
using System.Reflection;
using log4net;
using TalbeVia.BusinessObjects;
using TalbeVia.GuiBase;
using TalbeVia.SmartControls.Interfaces;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Dynamic;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.Common.Interfaces;
using TalbeVia.Common.Client.Interfaces;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;

using TalbeVia.BusinessObjects.Base;
using DevExpress.XtraBars;

namespace TalbeVia.SmartControls
{
    public sealed class FilterParameterTab : ObjectListView
    {
        private static readonly ILog log = LogManager.GetLogger
        (MethodBase.GetCurrentMethod().DeclaringType);

        #region Private consts

        /// <summary>
        /// Names under which InitializeBars looks up this view's two buttons and popup menu for its
        /// PetitionerID.
        /// </summary>
        private const string insPar = "barButtonInsPar";
        private const string delPar = "barButtonDelPar";
        private const string popupMenuParams = "popupMenuParams";

        #endregion

        #region Gui objects

        private FilterParameterGrid gridParameters; 

        private IBarItem ButtonInsPar;

        private IBarItem ButtonDelPar;

        private PopupMenu PopupMenuPar;

        private IContainer components;
        #endregion

        /// <summary>
        /// A plain delegate field, not an event. It is invoked before a delete or change check so
        /// its handler can set UsingParameterList.
        /// </summary>
        public EventHandler GetUsingParameterList;

        /// <summary>
        /// Invoked with null event args after the user agrees to delete or change a parameter that
        /// the grid reports as used.
        /// </summary>
        public EventHandler RemoveValueFromConditionRow;

        protected override string LoadMode
        {
            get 
            {
                log.Debug("Свойство LoadMode, get");

                return "List";
            }
        }

        public IDocumentViewDocument MainBObj
        {
            get;
            set;
        }

        /// <summary>
        /// Set by the GetUsingParameterList handler. While it is null, a delete click does nothing
        /// and a change check returns without touching ChangingMustBeCanceled.
        /// </summary>
        public Dictionary<int,int> UsingParameterList
        {
            get; set;
        }

        /// <summary>
        /// Read from the grid; the designer sets it to -1 at start.
        /// </summary>
        public int CondRowNumberWithUsingParam
        {
            get { return gridParameters.CondRowNumberWithUsingParam; }
        }

        public FilterParameterTab()
        {
            
            InitializeComponent();

            HasBlank = true;        

            // Lets the grid ask this tab, through OnCheckParameterForUsing, whether an edit to a
            // used parameter may go ahead.
            gridParameters.CheckParameterForUsing += OnCheckParameterForUsing;
        }

        #region ObjectListView overrides

        /// <summary>
        /// Does nothing unless DisplayedObject is a Filter. The grid gets the filter and UID before
        /// its own DisplayData runs, and the base display runs last.
        /// </summary>
        protected override void DisplayData()
        {
            // значит, объект фильтра назначен
            if (!(DisplayedObject is Filter f))
            {
                return;
            }
           
            gridParameters.DisplayedFilter = f;

            gridParameters.FilterID = f.UID;

            // счетчик ставим на число параметров фильтра
            if (f.Parameters != null && f.Parameters.Count > 0)
            {
                // For example, three parameters give a Counter of 4. With no parameters Counter
                // keeps its previous value, which is 1 right after construction.
                gridParameters.Counter = f.Parameters.Count + 1;
            }

            gridParameters.DisplayData();

            base.DisplayData();
        }


        #endregion

        #region Инициализация панелей инструментов

        //================================================================
        /// <summary>
        /// Initialize bar items
        /// </summary>
        //================================================================
        public override void InitializeBars(IBarManagerSafe manager)
        {
            base.InitializeBars(manager);

            // initializing ButtonInsPar
            ButtonInsPar = Manager.GetBarItem(PetitionerID, insPar);

            ButtonInsPar.ItemClick += ButtonInsPar_ItemClick;

            // initializing ButtonDelPar
            ButtonDelPar = Manager.GetBarItem(PetitionerID, delPar);

            ButtonDelPar.ItemClick += ButtonDelPar_ItemClick;

            PopupMenuPar = Manager.GetBarPopupMenu(PetitionerID, popupMenuParams);

            // Binds the parameter popup menu to the grid control.
            Manager.SetBarPopupMenu(gridParameters, PopupMenuPar); 
        }

        //================================================================
        /// <summary>
        /// Новый параметр
        /// </summary>
        //================================================================
        private void ButtonInsPar_ItemClick(object sender, ItemClickEventArgs e)
        {
            gridParameters.AddRow();
        }

        /// <summary>
        /// Deletes the current parameter row. A parameter reported as used needs user confirmation,
        /// and listeners are told to clear condition values that refer to it.
        /// </summary>
        private void ButtonDelPar_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (GetUsingParameterList != null)
            {
                GetUsingParameterList(sender, e);
            }

            if (UsingParameterList == null)
            {
                return;
            }
           
            if (gridParameters.IsUsingParameter(UsingParameterList))
            {
                // The confirmation text is built with the grid's UsingParameterName.
                string mes = TalbeViaResourceManager.Instance.GetString("MessagesGroup",
                    "textFilterParameterDeleting",gridParameters.UsingParameterName);

                if(ResourceMessageBox.ShowQuestion(this, mes, MessageBoxButtons.YesNo) != DialogResult.Yes)
                {
                    return;
                }
                
                if(RemoveValueFromConditionRow != null)
                {
                    RemoveValueFromConditionRow(sender,null);
                }             
            }
            
            // Reached when the parameter is not used or the user confirmed; -1 is passed to the
            // grid's DeleteRow as is.
            gridParameters.DeleteRow(-1);
        }

        #endregion

        #region Other methods

        /// <summary>
        /// Returns the grid's blank-field message, or an empty string when the grid returns null or
        /// empty.
        /// </summary>
        public string CheckForBlankFields()
        {
            string s = gridParameters.CheckForBlankFields();

            if (!string.IsNullOrEmpty(s))
            {
                return s;
            }

            return string.Empty;
        }

        public bool CheckForUniqueParameterPhysicalNames()
        {
            return gridParameters.CheckForUniquePhysicalNames();
        }

        public bool CheckForUniqueParameterDisplayedNames()
        {
            return gridParameters.CheckForUniqueDisplayedNames();
        }

        public override bool HasChanges()
        {
            // проверяем, были ли изменения в GUI
            return gridParameters.HasChanges();
        }

        /// <summary>
        /// Writes grid edits back only while a Filter is displayed; otherwise it returns without
        /// doing anything.
        /// </summary>
        public override void ApplyChanges()
        {
            if (!(DisplayedObject is Filter f))
            {
                return;
            }

            gridParameters.ApplyChanges();          
        }

        public void RefreshChanges(bool fl)
        {           
            gridParameters.Changed(fl);
        }

        /// <summary>
        /// Works like DisplayData, but reloads through the grid's RefreshData, leaves Counter as it
        /// is and skips the base display.
        /// </summary>
        public void RefreshConditionTab()
        {
            // значит, объект фильтра назначен
            if (!(DisplayedObject is Filter f))
            {
                return;
            }

            gridParameters.DisplayedFilter = f;

            gridParameters.FilterID = f.UID;

            gridParameters.RefreshData();            
        }

        /// <summary>
        /// Uses the same confirmation as the delete handler, but stores the answer in
        /// ChangingMustBeCanceled for the grid to read. No sets it true; Yes sets it false and
        /// invokes RemoveValueFromConditionRow. When the parameter is not used, the flag keeps its
        /// previous value.
        /// </summary>
        void OnCheckParameterForUsing(object sender, EventArgs e)
        {
            if (GetUsingParameterList != null)
            {
                GetUsingParameterList(sender, e);
            }

            if (UsingParameterList == null)
            {
                return;
            }

            if (gridParameters.IsUsingParameter(UsingParameterList))
            {
                string mes = TalbeViaResourceManager.Instance.GetString("MessagesGroup",
                    "textFilterParameterChanging", gridParameters.UsingParameterName);

                if (ResourceMessageBox.ShowQuestion(this, mes, MessageBoxButtons.YesNo) != DialogResult.Yes)
                {
                    gridParameters.ChangingMustBeCanceled = true;

                    return;
                }

                gridParameters.ChangingMustBeCanceled = false;
                
                if (RemoveValueFromConditionRow != null)
                {
                    RemoveValueFromConditionRow(sender, null);
                }

            }
        }
        public void ClearTab()
        {
            gridParameters.DeleteRows();
        }

        public DataTable GetParametersData()
        {
            return gridParameters.GetData();
        }

        #endregion      

        #region Component Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// The grid fills the tab and starts with Counter 1, no filter and FilterID Guid.Empty.
        /// SetChildIndex 0 puts it at the front of the control z-order.
        /// </summary>
        private void InitializeComponent()
        {
            gridParameters = new FilterParameterGrid();
            SuspendLayout();
            // 
            // gridParameters
            // 
            gridParameters.ChangingMustBeCanceled = false;
            gridParameters.CondRowNumberWithUsingParam = -1;
            gridParameters.Counter = 1;
            gridParameters.DisplayedFilter = null;
            gridParameters.Dock = DockStyle.Fill;
            gridParameters.FilterID = Guid.Empty;
            gridParameters.Location = new Point(0, 0);
            gridParameters.Name = "gridParameters";
            gridParameters.ParameterID = null;
            gridParameters.Size = new Size(606, 470);
            gridParameters.TabIndex = 1;
            gridParameters.UsingParameterName = "";
            // 
            // FilterParameterTab
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(gridParameters);
            Name = "FilterParameterTab";
            Size = new Size(606, 470);
            Controls.SetChildIndex(gridParameters, 0);
            ResumeLayout(false);
        }

        #endregion
    }
}
