/*
 * Event handlers and helpers for the tree control's partial class. A right mouse press with no
 * modifier keys moves focus to the node under the pointer, so actions that follow apply to that
 * node. After a node collapses and nothing is left selected, the first root node is selected and
 * focused. The unread-instruction check is passed on to TreeBuilder. A helper builds
 * comma-separated lists of instruction type names. A nested data integrator returns only empty
 * data objects and no drop effects.
 */
using System;
using System.Data;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using TalbeVia.BusinessObjects;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;
using TalbeVia.CommonTypes.Utils.Extensibility;
using TalbeVia.CommonTypes.Utils.Extensibility.Addressing;
using TalbeVia.CommonTypes.Utils.Extensibility.Visitors;
using TalbeVia.Common.Interfaces.Gui.Main;
using TalbeVia.SmartControls.Interfaces;
using TalbeVia.CommonTypes.ServerTypes;
using TalbeVia.CommonTypes.Utils.Extensibility.Composition;
using TalbeVia.Common.Interfaces.CommonTypes.Operation;
using System.Data.Common;
using log4net;
using System.Reflection;
using System.Drawing.Imaging;
using DevExpress.XtraTreeList;
using TalbeVia.VisualControls.Treeview.NodesAndSorters;
using TalbeVia.VisualControls.Interfaces.TreeView;
using TalbeVia.VisualControls.Treeview;
using TalbeVia.VisualControls.Treeview.Info;
using TalbeVia.Common;
using DevExpress.XtraTreeList.Nodes;
using TalbeVia.VisualControls.Treeview.Attributes;
using TalbeVia.Common.Client.Interfaces.Services;
using System.Text.RegularExpressions;
using TalbeVia.BusinessObjects.Exceptions;
using TalbeVia.VisualControls.Treeview.NodesAndSorters.Sorters;

namespace TalbeVia.SmartControls
{
    /// <summary>Элемент управления дерева.</summary>
    public sealed partial class MainTreeView : ObjectListView, IMainTreeView, INewArchitecture
    {
        /// <summary>
        /// One logger is shared by all instances and is named after the MainTreeView type.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>Шаблон заголовка с количеством непрочитанных в скобках.</summary>
        private static readonly Regex UnreadCountRegex = new Regex(@"^(?<title>.*\s+)(?<count>\(\d+\))$", RegexOptions.Compiled);

        /// <summary>
        /// Runs only for a plain right press; left clicks and any Ctrl, Shift or Alt combination
        /// return at once. Focus moves only when the hit is a cell or a row indicator, so clicks on
        /// empty space or headers leave the focused node as it was.
        /// </summary>
        private void TreeMouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Right || Control.ModifierKeys != 0)
            {
                return;
            }

            // The cursor's screen position is converted into _tree client coordinates because
            // CalcHitInfo expects points relative to the tree.
            Point point = this._tree.PointToClient(Control.MousePosition);
            var info = this._tree.CalcHitInfo(point);

            if (info.HitInfoType == HitInfoType.Cell ||
                info.HitInfoType == HitInfoType.RowIndicator)
            {
                this._tree.FocusedNode = info.Node;
            }
        }

        private void MainTreeView_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// A collapse can leave the tree with no selection; this restores one so that something
        /// stays focused. An existing selection is left untouched.
        /// </summary>
        private void _tree_AfterCollapse(object sender, NodeEventArgs e)
        {
            if (_tree.Selection.Count > 0)
            {
                return;
            }

            // Always falls back to the first top-level node, not to the node that was collapsed.
            TreeListNode firstNode = _tree.Nodes.FirstNode;
            firstNode.Selected = true;
            _tree.FocusedNode = firstNode;
        }

        #region IMainTreeView Members

        /// <summary>
        /// Has no logic of its own and only asks TreeBuilder to refresh the unread instruction
        /// count.
        /// </summary>
        public void CheckUnreadInstructionTask()
        {
            this.TreeBuilder.EnsureUnreadInstructionCount();
        }

        #endregion IMainTreeView Members

        /// <summary>
        /// Works as a fold step with a null seed. Starting from null with type A gives "A"; then
        /// "A" with type B gives "A, B". The display name comes from _instructionNodeInfoProvider,
        /// not from the enum value itself.
        /// </summary>
        private string AppendInstructionTypeName(string x, InstructionType y)
        {
            string result = _instructionNodeInfoProvider.GetInstructionTypeName(y);
            if (x != null)
            {
                return x + ", " + result;
            }
            return result;
        }

        /// <summary>
        /// Placeholder integrator. Each CreateDataObject overload ignores its input and returns a
        /// new, empty DataObjectInfo. Drag-over and drop-menu filling do nothing, and a drop
        /// returns DragDropEffects.None.
        /// </summary>
        class InternalDataIntegrator : IDataIntegrator
        {
            #region IDataIntegrator Members

            public DataObjectInfo CreateDataObject(DataRow[] data)
            {
                return new DataObjectInfo();
            }

            public DataObjectInfo CreateDataObject(DataRow data)
            {
                return new DataObjectInfo();
            }

            public DataObjectInfo CreateDataObject(IBusinessObject[] data)
            {
                return new DataObjectInfo();
            }

            public DataObjectInfo CreateDataObject(IBusinessObject data)
            {
                return new DataObjectInfo();
            }

            public DataObjectInfo CreateDataObject(object[] data)
            {
                return new DataObjectInfo();
            }

            public DataObjectInfo CreateDataObject(object data)
            {
                return new DataObjectInfo();
            }

            public void OnDataDragOver(DragEventArgs e, IDocumentViewDocument sourceFolder, IWindowInfo owner)
            {
            }

            public DragDropEffects OnDataDragDrop(DragEventArgs e, UpdateViewHandler updateView, IWindowInfo owner)
            {
                return DragDropEffects.None;
            }

            public void FillDropContextMenu(IMenuBuilder menuBuilder, DragEventArgs e, UpdateViewHandler updateView, IWindowInfo owner)
            {
            }

            public void FillDropContextMenu(IMenuBuilder menuBuilder, DragEventArgs e, ItemViewHandler updateView, IWindowInfo owner)
            {
            }

            #endregion IDataIntegrator Members
        }
    }
}
