/*
 * Saves and restores which tree list nodes are expanded, plus a focused-node string, in a section
 * of the user configuration. Save joins the expanded paths with ';' and Load splits them back.
 * Apply breaks each path on '\' into GUID parts and expands every node in the tree whose GUID
 * matches any collected part. LoadAndApply runs both and returns the list after unparsable paths
 * are pruned.
 */
using DevExpress.XtraTreeList.Nodes;
using TalbeVia.CommonTypes.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.XtraTreeList;
using TalbeVia.GuiBase;

namespace TalbeVia.SmartControls
{
    public class TreeSettingsManager
    {
        private TreeList _tree;
        private ConfigurationHelper _helper = ConfigurationHelper.UserConfig;

        public TreeSettingsManager(TreeList tree)
        {
            _tree = tree;
        }

        /// <summary>
        /// An empty stored value yields an empty list rather than one empty entry; for example
        /// "a\b;c" gives ["a\b", "c"].
        /// </summary>
        public List<string> Load(string section, out string focusedNodeInfo)
        {
            List<string> expandedNodes = new List<string>();

            string buffer =
                _helper.GetConfigurationString(section, "ExpandedNodes", "");
            if (buffer != "")
                expandedNodes = buffer.Split(';').ToList();

            focusedNodeInfo = _helper.GetConfigurationString(section, "FocusedNode", "");

            return expandedNodes;
        }

        public void Apply(List<string> expandedNodesList)
        {
            RestoreNodesExpandedState(expandedNodesList);
        }

        public List<string> LoadAndApply(string section, out string focusedNodeInfo)
        {
            List<string> expandedNodesList = Load(section, out focusedNodeInfo);
            Apply(expandedNodesList);
            return expandedNodesList;
        }

        public void Save(string section, List<string> expandedNodes, string focusedNodeInfo)
        {
            _helper.SetConfigurationString(section, "FocusedNode", focusedNodeInfo);

            // A path containing ';' would come back from the next Load as several entries.
            string buffer =
                String.Join(';'.ToString(), expandedNodes.ToArray());
            _helper.SetConfigurationString(section, "ExpandedNodes", buffer);
        }

        /// <summary>
        /// Mutates the caller's list: a path with any part that GuidHelper.GetGuid rejects is
        /// removed, though the valid parts before the bad one have already been collected.
        /// </summary>
        private void RestoreNodesExpandedState(List<string> expandedNodes)
        {
            List<Guid> expandedCleared = new List<Guid>();
            List<string> toRemove = new List<string>();

            foreach (string ex in expandedNodes)
            {
                foreach (string part in ex.Split('\\'))
                {
                    try
                    {
                        Guid curGuid = TalbeVia.CommonTypes.Utils.GuidHelper.GetGuid(part);
                        if (!expandedCleared.Contains(curGuid))
                            expandedCleared.Add(curGuid);
                    }
                    catch
                    {
                        toRemove.Add(ex);
                    }
                }
            }

            foreach (string exr in toRemove)
                expandedNodes.Remove(exr);

            RestoreNodesExpandedState(_tree.Nodes, expandedCleared);
        }

        /// <summary>
        /// Walks the whole tree recursively, setting Expanded on any node whose GUID is in the set,
        /// wherever that GUID stood in its path.
        /// </summary>
        private void RestoreNodesExpandedState(TreeListNodes nodes, ICollection<Guid> expanded)
        {
            if (nodes != null && nodes.Count > 0)
            {
                foreach (TreeListNode node in nodes)
                {
                    Guid id = TreeBuilder.GetNodeGuid(node);
                    if (expanded.Contains(id))
                        node.Expanded = true;

                    RestoreNodesExpandedState(node.Nodes, expanded);
                }
            }
        }
    }
}
