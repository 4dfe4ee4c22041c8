using TalbeVia.BusinessObjects.Interfaces;
using TalbeVia.SmartControls.Interfaces;

namespace TalbeVia.SmartControls
{
    /// <summary>
    /// Members of the main tree read by its parts and interfaces: the object of the focused node,
    /// the linked content view and the tree builder.
    /// </summary>
    public sealed partial class MainTreeView
    {
        /// <summary>
        /// The builder passed to the constructor; its static helpers are reached through the same name.
        /// </summary>
        private TreeBuilder TreeBuilder
        {
            get { return (TreeBuilder)_treeBuilder; }
        }

        /// <summary>
        /// The object of the focused node, resolved from the node's tag.
        /// </summary>
        public override IDocumentViewDocument SelectedObject
        {
            get { return GetObjectFromNode<IDocumentViewDocument>(_tree.FocusedNode); }
        }

        public IBusinessObject SelectedBusinessObject
        {
            get { return GetObjectFromNode<IBusinessObject>(_tree.FocusedNode); }
        }

        /// <summary>
        /// Links both ways, like TreeNodeContentView.TreeView: setting the same view again is skipped.
        /// </summary>
        public ITreeNodeContentView NodeContentView
        {
            get { return _nodeContentView; }
            set
            {
                if (_nodeContentView != value)
                {
                    _nodeContentView = value;
                    if (value != null)
                        value.TreeView = this;
                }
            }
        }
    }
}
