using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using D2_Conversion;

namespace Prilelix.BIPortal.UserAdmin.Controls.ImageTriStateTreeView
{
    /// <summary>
    /// tree view with a tri-state check on each node, shown through the state image list
    /// (None, Unchecked, Checked, Indeterminate as CheckBoxState numbers them).
    /// The model element in the Tag of a node gets its generate flag from the check.
    /// </summary>
    public class ImageTriStateTreeView : TreeView
    {
        /// <summary>
        /// The image list needs one image per CheckBoxState value, in that order, because
        /// StateImageIndex is set to the cast state.
        /// </summary>
        public ImageTriStateTreeView(ImageList stateImageList)
        {
            this.StateImageList = stateImageList;
        }

        /// <summary>
        /// adds the node to the nodes and shows the state
        /// </summary>
        public void AddTreeNode(TreeNodeCollection nodes, TreeNode node, CheckBoxState state)
        {
            // Checked only knows two values. The index is assigned after Add, so None and
            // Indeterminate are shown as given.
            node.Checked = state == CheckBoxState.Checked;
            nodes.Add(node);
            node.StateImageIndex = (int)state;
        }

        /// <summary>
        /// sets the generate flag of the model element and the state of its nodes,
        /// with children the states of the nodes below, with parents the states of the nodes above
        /// </summary>
        public void SetModelStateRecursively(object element, CheckBoxState state, TreeNode node, bool children, bool parents)
        {
            SetModelState(element, state, node, children, parents, new List<TreeNode>());
        }

        /// <summary>
        /// a click on the check of a node changes it, a gray (mandatory) node can not be unchecked
        /// </summary>
        protected override void OnNodeMouseClick(TreeNodeMouseClickEventArgs e)
        {
            base.OnNodeMouseClick(e);
            // The hit area for the check lies left of the label: the state image, plus the node
            // image if there is one, plus 4 pixels. With 16-pixel images that is 36 pixels.
            int checkWidth = StateImageList.ImageSize.Width + (ImageList != null ? ImageList.ImageSize.Width : 0) + 4;
            if (e.Button == MouseButtons.Left && e.X < e.Node.Bounds.Left && e.X >= e.Node.Bounds.Left - checkWidth)
            {
                ChangeState(e.Node);
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.Space && SelectedNode != null)
            {
                ChangeState(SelectedNode);
            }
        }

        /// <summary>
        /// shows the Checked value set on a node
        /// </summary>
        protected override void OnAfterCheck(TreeViewEventArgs e)
        {
            base.OnAfterCheck(e);
            // Only programmatic Checked changes arrive with Action Unknown. Clicks and the space
            // key go through ChangeState instead.
            if (e.Action == TreeViewAction.Unknown)
            {
                e.Node.StateImageIndex = (int)(e.Node.Checked ? CheckBoxState.Checked : CheckBoxState.Unchecked);
            }
        }

        private void ChangeState(TreeNode node)
        {
            // Checked toggles to Unchecked; every other state toggles to Checked.
            CheckBoxState state = node.StateImageIndex == (int)CheckBoxState.Checked ? CheckBoxState.Unchecked : CheckBoxState.Checked;
            // A gray node may be checked, but the user can never uncheck it.
            if (state == CheckBoxState.Unchecked && node.ForeColor == Color.Gray)
            {
                return;
            }
            BeginUpdate();
            SetModelStateRecursively(node.Tag, state, node, true, true);
            EndUpdate();
        }

        private void SetModelState(object element, CheckBoxState state, TreeNode node, bool children, bool parents, List<TreeNode> done)
        {
            List<TreeNode> nodes = new List<TreeNode>();
            // Indeterminate counts as generate, so a partly selected element stays in the output.
            bool generate = state != CheckBoxState.Unchecked;
            if (element is D2Class)
            {
                ((D2Class)element).generate = generate;
                nodes.AddRange(((D2Class)element).nodes);
            }
            if (element is D2Attribute)
            {
                ((D2Attribute)element).generate = generate;
                nodes.AddRange(((D2Attribute)element).nodes);
            }
            if (element is D2Relation)
            {
                ((D2Relation)element).generate = generate;
                nodes.AddRange(((D2Relation)element).nodes);
            }
            if (node != null && !nodes.Contains(node))
            {
                nodes.Add(node);
            }

            foreach (TreeNode n in nodes)
            {
                // An element can be shown by several nodes. done keeps any node from being handled
                // twice and ends cycles.
                if (done.Contains(n)) continue;
                done.Add(n);
                n.StateImageIndex = (int)state;
                if (children)
                {
                    foreach (TreeNode child in n.Nodes)
                    {
                        // Children are set downwards only. Parents are updated once, at the top
                        // level, for every node in done.
                        SetModelState(child.Tag, state, child, true, false, done);
                    }
                }
            }
            if (parents)
            {
                //each node set, also a node of an element below that stands elsewhere in the tree
                foreach (TreeNode n in done)
                {
                    UpdateParents(n);
                }
            }
        }

        /// <summary>
        /// a parent whose children differ shows Indeterminate, else the state of its children
        /// </summary>
        private void UpdateParents(TreeNode node)
        {
            TreeNode parent = node.Parent;
            if (parent == null) return;

            // -1 marks that no child has been seen yet. The parent has at least this node as a
            // child, so -1 is always replaced.
            int state = -1;
            foreach (TreeNode child in parent.Nodes)
            {
                if (state == -1) state = child.StateImageIndex;
                else if (state != child.StateImageIndex) state = (int)CheckBoxState.Indeterminate;
            }
            // Climbing stops once a parent already shows the state, since the ancestors above were
            // derived from it.
            if (state == parent.StateImageIndex) return;
            parent.StateImageIndex = state;
            // Only D2Class and D2Relation tags take the derived flag.
            if (parent.Tag is D2Class) ((D2Class)parent.Tag).generate = state != (int)CheckBoxState.Unchecked;
            if (parent.Tag is D2Relation) ((D2Relation)parent.Tag).generate = state != (int)CheckBoxState.Unchecked;
            UpdateParents(parent);
        }
    }
}
