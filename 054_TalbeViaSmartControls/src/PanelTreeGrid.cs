#region using ...

using System;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraTreeList;
using DevExpress.XtraGrid.Views.Base;

#endregion

namespace TalbeVia.SmartControls
{
    /// <summary>
    /// Спиняющаяся панель состоящая из панели дерева и панели грида
    /// </summary>
    public partial class PanelTreeGrid : UserControl
    {
        /// <summary>
        /// Режим отображения 
        /// </summary>
        public enum PanelTreeGreedVeiwMode { VeiwGridMode, VeiwTreeMode };

        /// <summary>
        /// Режим отображения
        /// </summary>
        protected PanelTreeGreedVeiwMode veiwMode = PanelTreeGreedVeiwMode.VeiwGridMode;

        public PanelTreeGrid()
        {
            InitializeComponent();            
            // The panel starts in grid mode, with only the grid half of the split shown, which
            // matches the field's initial value. InitializeComponent must run first, because
            // SetVeiwMode uses the split it creates.
            this.SetVeiwMode(PanelTreeGreedVeiwMode.VeiwGridMode);
        }

        #region Обработчики событий

        /// <summary>
        /// Двойной щелчок на таблице
        /// </summary>
        public delegate void DoubleClickGridHandler(object sender, EventArgs e);

        /// <summary>
        /// Двойной щелчок на таблице
        /// </summary>
        public  event DoubleClickGridHandler DoubleClickGrid;

        /// <summary>
        /// Нажатие кнопки Назад в панели таблицы
        /// </summary>
        public delegate void OnClickButtonBackGridHandler(object sender, EventArgs e);

        /// <summary>
        /// Нажатие кнопки Назад в панели таблицы
        /// </summary>
        public  event OnClickButtonBackGridHandler OnClickButtonBackGrid;

        /// <summary>
        /// Нажатие кнопки Назад назад в панели таблицы
        /// </summary>
        public delegate void OnClickButtonFastBackGridHandler(object sender, EventArgs e);
        /// <summary>
        /// Нажатие кнопки Назад назад в панели таблицы
        /// </summary>
        public event OnClickButtonFastBackGridHandler OnClickButtonFastBackGrid;

        /// <summary>
        /// Нажатие кнопки Вперед вперед в панели таблицы
        /// </summary>
        public delegate void OnClickButtonFastForwardGridHandler(object sender, EventArgs e);

        /// <summary>
        /// Нажатие кнопки Вперед вперед в панели таблицы
        /// </summary>
        public event OnClickButtonFastForwardGridHandler OnClickButtonFastForwardGrid;

        /// <summary>
        /// Нажатие кнопки Вперед в панели таблицы
        /// </summary>
        public delegate void OnClickButtonForwardGridHandler(object sender, EventArgs e);

        /// <summary>
        /// Нажатие кнопки Вперед в панели таблицы
        /// </summary>
        public event OnClickButtonForwardGridHandler OnClickButtonForwardGrid;

        /// <summary>
        /// Двойное нажатие кнопки мышы
        /// </summary>
        public delegate void DoubleClickTreeHandler(object sender, EventArgs e);

        /// <summary>
        /// Двойное нажатие кнопки мышы
        /// </summary>
        public event DoubleClickTreeHandler DoubleClickTree;

        /// <summary>
        /// Нажатие кнопки Назад в панели дерева
        /// </summary>
        public delegate void OnClickButtonBackTreeHandler(object sender, EventArgs e);

        /// <summary>
        /// Нажатие кнопки Назад в панели дерева
        /// </summary>
        public event OnClickButtonBackTreeHandler OnClickButtonBackTree;

        /// <summary>
        /// Нажатие кнопки Назад назад в панели дерева
        /// </summary>
        public delegate void OnClickButtonFastBackTreeHandler(object sender, EventArgs e);

        /// <summary>
        /// Нажатие кнопки Назад назад в панели дерева
        /// </summary>
        public event OnClickButtonFastBackTreeHandler OnClickButtonFastBackTree;

        /// <summary>
        /// Нажатие кнопки Вперед вперед в панели дерева
        /// </summary>
        public delegate void OnClickButtonFastForwardTreeHandler(object sender, EventArgs e);

        /// <summary>
        /// Нажатие кнопки Вперед вперед в панели дерева
        /// </summary>
        public event OnClickButtonFastForwardTreeHandler OnClickButtonFastForwardTree;

        /// <summary>
        /// Нажатие кнопки Вперед в панели дерева
        /// </summary>
        public delegate void OnClickButtonForwardTreeHandler(object sender, EventArgs e);

        /// <summary>
        /// Нажатие кнопки Вперед в панели дерева
        /// </summary>
        public event OnClickButtonForwardTreeHandler OnClickButtonForwardTree;

        /// <summary>
        /// Изменение позиции курсора на контроле TreeList.
        /// </summary>
        public delegate void FocusedNodeChangedEventArg(object sender, FocusedNodeChangedEventArgs e);

        /// <summary>
        /// Изменение позиции курсора на контроле TreeList.
        /// </summary>
        public event FocusedNodeChangedEventArg FocusedNodeChanged;

        /// <summary>
        /// Изменение строки в табице данных
        /// </summary>
        public delegate void FocusedRowChangedHandler(object sender, FocusedRowChangedEventArgs e);

        /// <summary>
        /// Изменение строки в табице данных
        /// </summary>
        public event FocusedRowChangedHandler FocusedRowChangedGrid;

        /// <summary>
        /// Activated
        /// </summary>
        public event EventHandler TreeEnter;

        /// <summary>
        /// Activated
        /// </summary>
        public event EventHandler GridEnter;

        #endregion

        #region Поля и Свойства

        /// <summary>
        /// Режим отображения 
        /// </summary>
        public virtual PanelTreeGreedVeiwMode PanelVeiwMode { 
            // The setter goes through SetVeiwMode, so a subclass that overrides it also controls
            // assignments made through this property.
            set { SetVeiwMode(value); } 
            get { return veiwMode; }
        }

        /// <summary>
        /// Доступ к объекту TreeList
        /// </summary>
        public virtual TreeList TreeObject   { get { return this.panelTree.treeMain; } }

        /// <summary>
        /// Доступ к объекту GridView
        /// </summary>
        public virtual DevExpress.XtraGrid.Views.Grid.GridView GridViewObject { get { return this.panelGrid.gridView1; } }

        /// <summary>
        /// Доступ к объекту GridControl
        /// </summary>
        public virtual DevExpress.XtraGrid.GridControl GridObject { get { return this.panelGrid.gridMain; } }

        /// <summary>
        /// Выбраны ли объекты
        /// </summary>
        public virtual bool HasSelection
        {
            // Only the view that is visible now is asked. A selection left in the hidden view is
            // ignored, so switching modes can change the result with no change in either view.
            get { 
                if (this.PanelVeiwMode == PanelTreeGreedVeiwMode.VeiwGridMode) 
                    return panelGrid.gridView1.SelectedRowsCount > 0;
                else
                    return panelTree.treeMain.Selection.Count > 0;
            }
        }
        #endregion

        #region Методы
       /// <summary>
        /// Установить режим отображения
        /// </summary>
        /// <param name="mode"></param>
        protected virtual void SetVeiwMode(PanelTreeGreedVeiwMode mode)
        {
            switch (mode)
            {
                // Режим таблицы
                case PanelTreeGreedVeiwMode.VeiwGridMode:
                    // Panel1 of the split holds panelGrid and Panel2 holds panelTree, as set in
                    // InitializeComponent. The two cases must stay in step with that layout.
                    this.split.PanelVisibility = SplitPanelVisibility.Panel1;
                    break;
                 // Режим дерева
                case PanelTreeGreedVeiwMode.VeiwTreeMode:
                    this.split.PanelVisibility = SplitPanelVisibility.Panel2;
                    break;               
            }
            // The field is set after the split is switched, so PanelVeiwMode and HasSelection
            // report the new mode only once the visible panel has changed. A mode outside the two
            // enum values changes no panel visibility but is still stored.
            this.veiwMode = mode;
        }

        /// <summary>
        /// Установить нужный размер
        /// </summary>
        public void SetSize()
        {            
            // Both panels are resized whatever the current mode is, so the hidden view is already
            // sized correctly when it is switched in.
            this.panelGrid.SetSize();
            this.panelTree.SetSize();
        }

        #endregion

        #region Обработка событий

        /// <summary>
        /// The grid's double-click is passed on with the original sender and arguments, so
        /// subscribers see panelGrid's sender rather than this panel.
        /// </summary>
        private void panelGrid_DoubleClickGridView(object sender, EventArgs e)
        {
            if (this.DoubleClickGrid != null)
                this.DoubleClickGrid(sender, e); // Вызов обработчика
        }

        /// <summary>
        /// This handler is attached to the control's own DoubleClick event and does nothing. Tree
        /// double-clicks reach DoubleClickTree through panelTree_DoubleClickTree.
        /// </summary>
        private void panelTree_DoubleClick(object sender, EventArgs e)
        {

        }

        private void panelTree_OnClickButtonBack(object sender, EventArgs e)
        {
            if (this.OnClickButtonBackTree != null)
                this.OnClickButtonBackTree(sender, e); // Вызов обработчика
        }

        private void panelTree_OnClickButtonFastBack(object sender, EventArgs e)
        {
            if (this.OnClickButtonFastBackTree != null)
                this.OnClickButtonFastBackTree(sender, e); // Вызов обработчика
        }

        private void panelTree_OnClickButtonFastForward(object sender, EventArgs e)
        {
            if (this.OnClickButtonFastForwardTree != null)
                this.OnClickButtonFastForwardTree(sender, e); // Вызов обработчика
        }

        private void panelTree_OnClickButtonForward(object sender, EventArgs e)
        {
            if (this.OnClickButtonForwardTree != null)
                this.OnClickButtonForwardTree(sender, e); // Вызов обработчика
        }

        private void panelGrid_OnClickButtonBack(object sender, EventArgs e)
        {
            if (this.OnClickButtonBackGrid != null)
                this.OnClickButtonBackGrid(sender, e); // Вызов обработчика
        }

        private void panelGrid_OnClickButtonFastBack(object sender, EventArgs e)
        {
            if (this.OnClickButtonFastBackGrid != null)
                this.OnClickButtonFastBackGrid(sender, e); // Вызов обработчика
        }

        private void panelGrid_OnClickButtonFastForward(object sender, EventArgs e)
        {
            if (this.OnClickButtonFastForwardGrid != null)
                this.OnClickButtonFastForwardGrid(sender, e); // Вызов обработчика
        }

        private void panelGrid_OnClickButtonForward(object sender, EventArgs e)
        {
            if (this.OnClickButtonForwardGrid != null)
                this.OnClickButtonForwardGrid(sender, e); // Вызов обработчика
        }

        /// <summary>
        /// Relays the DoubleClickTree event of panelTree. The sender is the one panelTree supplied,
        /// not this panel.
        /// </summary>
        private void panelTree_DoubleClickTree(object sender, EventArgs e)
        {
            if (this.DoubleClickTree != null)
                this.DoubleClickTree(sender, e); // Вызов обработчика
        }

        /// <summary>
        /// Passes the focus change on with the original TreeList arguments, so subscribers can read
        /// the new and old nodes from e.
        /// </summary>
        private void panelTree_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
        {
            if (this.FocusedNodeChanged != null)
                this.FocusedNodeChanged(sender, e); // Вызов обработчика
        }

        /// <summary>
        /// Passes the focus change on with the original arguments, so subscribers can read the
        /// focused row handles from e.
        /// </summary>
        private void panelGrid_FocusedRowChanged(object sender, FocusedRowChangedEventArgs e)
        {
            if (this.FocusedRowChangedGrid != null)
                this.FocusedRowChangedGrid(sender, e); // Вызов обработчика
        }

        /// <summary>
        /// Unlike the relayed click events, TreeEnter and GridEnter are raised with this panel as
        /// the sender. Subclasses can override these methods to change or suppress them.
        /// </summary>
        protected virtual void treeEnter(EventArgs e)
        {
            if (this.TreeEnter != null)
                this.TreeEnter(this, e); // Вызов обработчика
        }

        protected virtual void gridEnter(EventArgs e)
        {
            if (this.GridEnter != null)
                this.GridEnter(this, e); // Вызов обработчика
        }

        #endregion

        /// <summary>
        /// Enter of the grid panel is raised when focus moves into it from outside, so the host
        /// learns which of the two views became active.
        /// </summary>
        private void panelGrid_Enter(object sender, EventArgs e)
        {
            gridEnter(e);
        }

        /// <summary>
        /// Same as panelGrid_Enter, for the tree panel. In the designer panelTree has TabStop set
        /// to false, but it still raises Enter when focus reaches it by other means.
        /// </summary>
        private void panelTree_Enter(object sender, EventArgs e)
        {
            treeEnter(e);
        }

        /// <summary>
        /// Флаг видимости панелей управления на объектах грида и дерева
        /// </summary>
        public bool PanelButtonsVisible
        {
            set { 
                this.panelGrid.panelButtons.Visible = value;
                this.panelTree.panelButtons.Visible = value; 
            }
            // The setter writes the same value to both panels, but the getter reads only the panel
            // of the current mode. The two can differ only if a panel's buttons are shown or
            // hidden directly through the public panelGrid or panelTree fields.
            get {
                switch (this.veiwMode)
                {
                    case PanelTreeGreedVeiwMode.VeiwGridMode: return panelGrid.panelButtons.Visible;
                    case PanelTreeGreedVeiwMode.VeiwTreeMode: return panelTree.panelButtons.Visible;
                }
                // This line runs only when veiwMode holds a value other than the two enum members;
                // the grid panel is used then.
                return panelGrid.panelButtons.Visible;
            }
        }

        #region при вызове деструктора, убиваем подписки на все события ...

        /// <summary>
        /// Dispose detaches every handler that InitializeComponent attached to panelGrid and
        /// panelTree, so this panel stops relaying their events once it is disposed. A handler
        /// added in the designer needs a matching removal here, or the child keeps a reference to
        /// this panel.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

                // The null checks cover Dispose running when InitializeComponent did not finish
                // creating the child panels.
                if (panelTree != null)
                {
                    panelTree.DoubleClickTree -= new PanelObjectControlTree.DoubleClickTreeEventArgs(this.panelTree_DoubleClickTree);
                    panelTree.FocusedNodeChanged -= new PanelObjectControlTree.FocusedNodeChangedEventArgs(this.panelTree_FocusedNodeChanged);
                    panelTree.OnClickButtonFastForward -= new PanelObjectControlTree.OnButtonFastForwardHandler(this.panelTree_OnClickButtonFastForward);
                    panelTree.OnClickButtonForward -= new PanelObjectControlTree.OnButtonForwardHandler(this.panelTree_OnClickButtonForward);
                    panelTree.OnClickButtonFastBack -= new PanelObjectControlTree.OnButtonFastBackHandler(this.panelTree_OnClickButtonFastBack);
                    panelTree.OnClickButtonBack -= new PanelObjectControlTree.OnButtonBackHandler(this.panelTree_OnClickButtonBack);
                    this.panelTree.DoubleClick -= new System.EventHandler(this.panelTree_DoubleClick);
                    this.panelTree.Enter -= new System.EventHandler(this.panelTree_Enter);
                }

                if (panelGrid != null)
                {
                    panelGrid.DoubleClickGridView -= new PanelObjectControlGrid.OnDoubleClickGridViewHandler(this.panelGrid_DoubleClickGridView);
                    panelGrid.FocusedRowChanged -= new PanelObjectControlGrid.FocusedRowChangedEventHandler(this.panelGrid_FocusedRowChanged);
                    panelGrid.OnClickButtonFastForward -= new PanelObjectControlGrid.OnButtonFastForwardHandler(this.panelGrid_OnClickButtonFastForward);
                    panelGrid.OnClickButtonForward -= new PanelObjectControlGrid.OnButtonForwardHandler(this.panelGrid_OnClickButtonForward);
                    panelGrid.OnClickButtonFastBack -= new PanelObjectControlGrid.OnButtonFastBackHandler(this.panelGrid_OnClickButtonFastBack);
                    panelGrid.OnClickButtonBack -= new PanelObjectControlGrid.OnButtonBackHandler(this.panelGrid_OnClickButtonBack);
                    this.panelGrid.Enter -= new System.EventHandler(this.panelGrid_Enter);
                }
            }           
            
            // The base call runs in both cases, whether disposing is true or false; only the
            // unsubscribing and the components cleanup depend on disposing.
            base.Dispose(disposing);
        }

        #endregion
    }
}
