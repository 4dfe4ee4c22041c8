/*
 * Shows a tree for choosing documents, using tri-state check images. Clicking a node's state image
 * checks or unchecks it and all its descendants, then recomputes each ancestor as checked, partly
 * checked or unchecked. The state is kept in two places: selectedList maps each checked or partly
 * checked document to its image index, and selectedNodes holds only fully checked documents.
 * InitSelection fills both from an earlier selection and records that selection in oldNodes, so
 * CustomDrawNodeCell can paint every node whose selection has since changed. After each click the
 * tree calls SetSelectedText and raises SelectedCountChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.BusinessObjects.Utils;
using TalbeVia.CommonTypes;
using TalbeVia.CommonTypes.Utils;

namespace TalbeVia.SmartControls
{
    public class TreeForSelection : ObjectListTree
    {
        #region Public properties

        public int SelectedNodesCount
        {
            // Counts selectedNodes, so partly checked parents are not included.
            get { return selectedNodes.Count; }
        }

        public string SelectedNodesCountString
        {
            get { return SelectedNodesCount.ToString(); }
        }

        /// <summary>
        /// Counts the rows of a DataView or DataTable data source; for any other source it uses the
        /// tree's total node count.
        /// </summary>
        public int NodesCount
        {
            get
            {
                if (Tree.DataSource is DataView dataView)
                {
                    return dataView.Count;
                }

                if (Tree.DataSource is DataTable dataTable)
                {
                    return dataTable.Rows.Count;
                }
                else
                {
                    return Tree.AllNodesCount;
                }
            }
        }

        public string NodesCountString
        {
            get { return NodesCount.ToString(); }
        }

        #endregion

        #region Private properties

        /// <summary>
        /// Maps a document to its state image index: 1 is checked and 2 is partly checked. An
        /// unchecked document is removed from the map rather than stored with 0.
        /// </summary>
        private Dictionary<IDocumentViewDocument, int> selectedList = new Dictionary<IDocumentViewDocument, int>();

        /// <summary>
        /// Holds only fully checked documents, in the order they were added.
        /// </summary>
        private List<IDocumentViewDocument> selectedNodes = new List<IDocumentViewDocument>();

        /// <summary>
        /// Documents that were selected when InitSelection ran. Entries are only ever added to this
        /// list.
        /// </summary>
        private List<IDocumentViewDocument> oldNodes = new List<IDocumentViewDocument>();

        private IContainer components;

        private ImageList imageCheckList;

        #endregion

        #region Events

        /// <summary>
        /// Raised with the tree as sender after a click on a state image. CheckChildNode and
        /// InitSelection do not raise it.
        /// </summary>
        public event EventHandler SelectedCountChanged;

        #endregion

        #region Constructors

        public TreeForSelection()
        {
            InitializeComponent();

            Tree.GetStateImage += Tree_GetStateImage;

            Tree.MouseDown += Tree_MouseDown;

            // The check state is used directly as the image index, so the three images must stay
            // in the order 0, 1, 2.
            Tree.StateImageList = imageCheckList;

            Tree.CustomDrawNodeCell += Tree_CustomDrawNodeCell;
        }

        #endregion

        void Tree_CustomDrawNodeCell(object sender, CustomDrawNodeCellEventArgs e)
        {
            IDocumentViewDocument currentObject = CurrentObject(e.Node);

            // Marks a node whose membership in selectedList differs from its membership in
            // oldNodes. A partly checked node is in selectedList, so an initially unselected
            // parent that becomes partly checked is painted too.
            if ((!oldNodes.Contains(currentObject) && selectedList.ContainsKey(currentObject)) ||
                (oldNodes.Contains(currentObject) && !selectedList.ContainsKey(currentObject)))
            {
                e.Appearance.ForeColor = Color.DarkBlue;
            }
        }

        void Tree_MouseDown(object sender, MouseEventArgs e)
        {
            // Only a left click that lands on the state image changes the selection.
            if (e.Button == MouseButtons.Left)
            {
                TreeListHitInfo info = Tree.CalcHitInfo(new Point(e.X, e.Y));

                if (info.HitInfoType == HitInfoType.StateImage)
                {
                    SetCheckedNode(info.Node, -1);

                    SetSelectedText();

                    if (SelectedCountChanged != null)
                    {
                        SelectedCountChanged(Tree, System.EventArgs.Empty);
                    }
                }
            }
        }

        void Tree_GetStateImage(object sender, GetStateImageEventArgs e)
        {
            IDocumentViewDocument nodeDoc = CurrentObject(e.Node);

            if (selectedList.ContainsKey(nodeDoc))
            {
                e.NodeImageIndex = selectedList[nodeDoc];
            }
            else
            {
                // A node missing from selectedList shows image 0.
                e.NodeImageIndex = 0;
            }
        }

        // check: 1 - check object, its children and parents,   check : 0 - uncheck object, its children and parents
        // check: -1 - check / uncheck object and all childred / parents
        // setting check to parent - AND for all children, check to children - in parents
        private void SetCheckedNode(TreeListNode node, int check)
        {
            // BeginUpdate and EndUpdate wrap the recursive changes so the tree redraws once. A
            // check value other than -1, 0 or 1 changes nothing.
            Tree.BeginUpdate();

            IDocumentViewDocument currentObject = CurrentObject(node);

            if (check == -1)
            {
                // The toggle tests selectedList, so a partly checked node (state 2) counts as
                // checked. Clicking it clears the node and its whole subtree.
                if (selectedList.ContainsKey(currentObject))
                {
                    selectedNodes.Remove(currentObject);

                    selectedList.Remove(currentObject);

                    SetCheckedChildNodes(node, 0);

                    SetCheckedParentNodes(node, 0);
                }
                else
                {
                    selectedNodes.Add(currentObject);

                    selectedList.Add(currentObject, 1);

                    SetCheckedChildNodes(node, 1);

                    SetCheckedParentNodes(node, 1);
                }
            }
            else if (check == 1)
            {
                // The membership tests keep repeated calls from adding duplicates.
                if (!selectedNodes.Contains(currentObject))
                {
                    selectedNodes.Add(currentObject);
                }

                if (!selectedList.ContainsKey(currentObject))
                {
                    selectedList.Add(currentObject, 1);
                }

                SetCheckedChildNodes(node, 1);

                SetCheckedParentNodes(node, 1);
            }
            else if (check == 0)
            {
                if (selectedNodes.Contains(currentObject))
                {
                    selectedNodes.Remove(currentObject);
                }

                if (selectedList.ContainsKey(currentObject))
                {
                    selectedList.Remove(currentObject);
                }

                SetCheckedChildNodes(node, 0);

                SetCheckedParentNodes(node, 0);
            }

            Tree.EndUpdate();
        }

        private void SetCheckedChildNodes(TreeListNode node, int check)
        {
            // Walks every descendant depth-first. Check 0 removes each one from both collections;
            // any other value sets it to 1, overwriting a partial 2.
            for (int n = 0; n < node.Nodes.Count; n++)
            {
                IDocumentViewDocument currentObject = CurrentObject(node.Nodes[n]);

                if (check == 0)
                {
                    selectedNodes.Remove(currentObject);

                    selectedList.Remove(currentObject);
                }
                else
                {
                    if (!selectedNodes.Contains(currentObject))
                    {
                        selectedNodes.Add(currentObject);
                    }

                    if (!selectedList.ContainsKey(currentObject))
                    {
                        selectedList.Add(currentObject, 1);
                    }
                    else
                    {
                        selectedList[currentObject] = 1;
                    }
                }

                SetCheckedChildNodes(node.Nodes[n], check);
            }
        }

        private void SetCheckedParentNodes(TreeListNode node, int check)
        {
            if (node.ParentNode != null)
            {
                IDocumentViewDocument parentObject = CurrentObject(node.ParentNode);

                // Compares the siblings' states with check. Any sibling that differs from check
                // makes result 2; an unlisted sibling also makes it 2 unless check is 0. For check
                // 1, siblings at 1 and 1 give 1, and siblings at 1 and unlisted give 2. For check
                // 0, all unlisted siblings leave result 0, and one still at 1 gives 2.
                int result = 0;

                for (int n = 0; n < node.ParentNode.Nodes.Count; n++)
                {
                    IDocumentViewDocument childObject = CurrentObject(node.ParentNode.Nodes[n]);

                    if (selectedList.ContainsKey(childObject))
                    {
                        if (selectedList[childObject] != check)
                        {
                            result = 2;

                            break;
                        }
                        else
                        {
                            result = check;
                        }
                    }
                    else
                    {
                        if (check != 0)
                        {
                            result = 2;

                            break;
                        }
                    }
                }

                // If result is 0 the parent is dropped. If result is 2 it stays in selectedList
                // but leaves selectedNodes. If result is 1 it is added to selectedNodes.
                if (selectedList.ContainsKey(parentObject))
                {
                    if (result == 0)
                    {
                        selectedNodes.Remove(parentObject);

                        selectedList.Remove(parentObject);
                    }
                    else
                    {
                        selectedList[parentObject] = result;

                        if (result == 1 && !selectedNodes.Contains(parentObject))
                        {
                            selectedNodes.Add(parentObject);
                        }
                        else if (result == 2)
                        {
                            selectedNodes.Remove(parentObject);
                        }
                    }
                }
                else
                {
                    switch (result)
                    {
                        case 0:

                            break;

                        case 2:

                            // A partly checked parent goes into selectedList only, so it does not
                            // count toward SelectedNodesCount.
                            selectedList.Add(parentObject, result);

                            break;

                        default:

                            selectedNodes.Add(parentObject);

                            selectedList.Add(parentObject, result);

                            break;
                    }
                }


                // Repeats with the same check up to the root. An ancestor whose child is now 2
                // differs from check, so that ancestor becomes 2 as well.
                SetCheckedParentNodes(node.ParentNode, check);
            }
        }

        /// <summary>
        /// Called after each click on a state image; its body is empty here.
        /// </summary>
        public virtual void SetSelectedText()
        {
            
        }

        public void InitSelection(IObjectList list)
        {
            // Only selectedNodes is cleared; selectedList and oldNodes keep any earlier entries.
            // Rows whose ID does not match an IDocumentViewDocument in DisplayedList are skipped.
            selectedNodes.Clear();

            if (list._GetContent() == null) // не знаю почему, но такое иногда бывает
            {
                return;
            }

            foreach (DataRow dr in list._GetContent().Rows)
            {
                if (DisplayedList[GuidHelper.GetGuid(dr["ID"])] is IDocumentViewDocument doc)
                {
                    if (!selectedNodes.Contains(doc))
                    {
                        selectedNodes.Add(doc);
                    }

                    if (!oldNodes.Contains(doc))
                    {
                        oldNodes.Add(doc);
                    }
                    

                    if (!selectedList.ContainsKey(doc))
                    {
                        // A document already listed with state 2 keeps that state.
                        selectedList.Add(doc, 1);
                    }

                    // Finds the parent row in the displayed content by the row's parent field.
                    // Only the listed documents and their ancestors get states; their descendants
                    // are not marked.
                    DataRow[] dataRows = DisplayedList._GetContent().SelectEqual("ID", dr[Tree.ParentFieldName]);

                    if (dataRows.Length != 0)
                    {
                        InitParentSelection(dataRows[0], DisplayedList._GetContent());
                    }
                }
            }
        }

        public void InitParentSelection(DataRow parRow, DataTable content)
        {
            // Sets the parent to 1 when every child row's document is in selectedList in any
            // state, and to 2 otherwise. For example, children A and B with only A selected give
            // 2.
            IDocumentViewDocument parDoc = DisplayedList[GuidHelper.GetGuid(parRow["ID"])] as IDocumentViewDocument;

            DataRow[] childRows = content.SelectEqual(Tree.ParentFieldName, parRow["ID"]);

            int check = 1;

            foreach (DataRow childRow in childRows)
            {
                IDocumentViewDocument childDoc = DisplayedList[GuidHelper.GetGuid(childRow["ID"])] as IDocumentViewDocument;

                if (!selectedList.ContainsKey(childDoc))
                {
                    check = 2;

                    break;
                }
            }

            if (!selectedList.ContainsKey(parDoc))
            {
                selectedList.Add(parDoc, check);
            }
            else
            {
                selectedList[parDoc] = check;
            }

            // A parent that ends up at 2 is not removed from selectedNodes if it is already there.
            if (!selectedNodes.Contains(parDoc) && check == 1)
            {
                selectedNodes.Add(parDoc);
            }

            // циркулярно вызываем по новой родителя
            DataRow[] parentRows = content.SelectEqual("ID", parRow[Tree.ParentFieldName]);

            if (parentRows.Length != 0)
            {
                InitParentSelection(parentRows[0], content);
            }
        }


        public List<IDocumentViewDocument> SelectedNodes()
        {
            // Returns the internal list itself, so a caller that changes it changes the selection.
            return selectedNodes;
        }

        public void CheckChildNode(TreeListNode node, int check)
        {
            // Accepts 1, 0 or -1. Unlike a click, it does not call SetSelectedText or raise
            // SelectedCountChanged.
            SetCheckedNode(node, check);
        }

        #region Component Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(TreeForSelection));
            imageCheckList = new ImageList(components);
            SuspendLayout();
            // 
            // imageCheckList
            // 
            imageCheckList.ImageStream = (ImageListStreamer)resources.GetObject("imageCheckList.ImageStream");
            imageCheckList.TransparentColor = Color.Magenta;
            imageCheckList.Images.SetKeyName(0, "");
            imageCheckList.Images.SetKeyName(1, "");
            imageCheckList.Images.SetKeyName(2, "");
            // 
            // TreeForSelection
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Name = "TreeForSelection";
            ResumeLayout(false);
        }

        #endregion
    }
}
