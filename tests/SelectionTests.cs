/*
 * Checks that a selection saved from one loaded test model gives a second, freshly loaded model
 * the same generate flags and bounds, and that a file which is not a selection is rejected. It
 * also checks that a click on a tri-state tree node's check box reaches the model element and the
 * states of the other nodes. The tree test builds its nodes by hand. Each node's Tag points at its
 * model element, and the element's own nodes list holds the node back.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using D2_Conversion;
using Prilelix.BIPortal.UserAdmin.Controls.ImageTriStateTreeView;
using Xunit;

namespace D2Conversion.Tests
{
    public class SelectionTests
    {
        [Fact]
        public void SavedSelectionLoadedIntoAFreshModelGivesTheSameGenerateFlags()
        {
            // Four kinds of change are made before saving: a class, an attribute, a relation's
            // upper bound and an enumeration literal.
            Models saved = Models.Load21();
            saved.Class("Accident").generate = false;
            saved.Class("Accident").attributes.Single(a => a.name == "comment").generate = false;
            saved.Class("Situation").relations[0].newUpperBound = 5;
            ((D2Enumeration)saved.Type("SeverityEnum")).d2Litteral[1].generate = false;
            string file = Path.Combine(Models.NewFolder(), "selection.xml");
            // The manager turns its own loaded model into a selection, which is saved as XML in a
            // new temporary folder.
            saved.Manager.SerializeUmlModelAsSelection(saved.Manager.Umlmodel).Save(file);

            // A second load gives model objects untouched by the changes above, so only the file
            // can carry them over.
            Models loaded = Models.Load21();
            Selection selection = loaded.Manager.DeSerialize(file);
            // Before the selection is applied, the test checks that it holds the payload root and
            // has a namespace as its first package.
            Assert.IsType<D2ModelRoot>(selection.d2Components.Single(c => c.name == "PayloadPublication"));
            Assert.IsType<D2Namespace>(selection.packages[0]);
            loaded.Manager.UpdateModelWithSelection(selection);

            // Elements that were not changed must still have generate true, so the selection
            // changes only what was changed.
            Assert.False(loaded.Class("Accident").generate);
            Assert.True(loaded.Class("Situation").generate);
            Assert.False(loaded.Class("Accident").attributes.Single(a => a.name == "comment").generate);
            Assert.True(loaded.Class("Accident").attributes.Single(a => a.name == "numberOfVehiclesInvolved").generate);
            Assert.Equal(5, loaded.Class("Situation").relations[0].newUpperBound);
            // Only the upper bound was set before saving, and the lower bound is expected back as
            // -1.
            Assert.Equal(-1, loaded.Class("Situation").relations[0].newLowerBound);
            // The enumeration must have exactly two literals, with only the second switched off.
            Assert.Equal(new[] { true, false }, ((D2Enumeration)loaded.Type("SeverityEnum")).d2Litteral.Select(l => l.generate).ToArray());

            // a file that is no selection is not held open
            File.WriteAllText(file, "<Other/>");
            Assert.Null(loaded.Manager.DeSerialize(file));
            // This second write succeeds only if DeSerialize closed the file after rejecting it.
            File.WriteAllText(file, "");
        }

        /// <summary>
        /// OnNodeMouseClick is protected, so a subclass is needed to send a click from the test.
        /// </summary>
        private class ClickableTree : ImageTriStateTreeView
        {
            public ClickableTree(ImageList images) : base(images) { }

            public void ClickCheck(TreeNode node)
            {
                // The left-button single click lands 10 pixels left of the node's label bounds and
                // 2 pixels below its top, where a TreeView draws the state image.
                OnNodeMouseClick(new TreeNodeMouseClickEventArgs(node, MouseButtons.Left, 1, node.Bounds.Left - 10, node.Bounds.Top + 2));
            }
        }

        [Fact]
        public void ClickedCheckReachesTheModelElementAndItsParentsState()
        {
            Models m = Models.Load21();
            D2Component accident = m.Class("Accident");
            ImageList states = new ImageList();
            // These are four blank images, one for each state index, and the asserts compare
            // StateImageIndex with CheckBoxState values.
            states.Images.AddRange(new Image[] { new Bitmap(16, 16), new Bitmap(16, 16), new Bitmap(16, 16), new Bitmap(16, 16) });
            using (Form form = new Form())
            {
                ClickableTree tree = new ClickableTree(states);
                tree.Dock = DockStyle.Fill;
                form.Controls.Add(tree);
                // Showing the form creates the tree's handle, and without it the node bounds would
                // be empty and the click position meaningless.
                form.Show();

                TreeNode classNode = new TreeNode(accident.name);
                tree.AddTreeNode(tree.Nodes, classNode, CheckBoxState.Checked);
                classNode.Tag = accident;
                // The element keeps a list of its nodes, alongside the node's Tag that points back
                // at it.
                accident.nodes.Add(classNode);
                foreach (D2Attribute attribute in accident.attributes)
                {
                    TreeNode node = new TreeNode(attribute.name);
                    tree.AddTreeNode(classNode.Nodes, node, CheckBoxState.Checked);
                    node.Tag = attribute;
                    attribute.nodes.Add(node);
                    node.Checked = attribute.generate;
                }
                // the comment stands also under a node elsewhere in the tree
                TreeNode elsewhere = new TreeNode("elsewhere");
                tree.AddTreeNode(tree.Nodes, elsewhere, CheckBoxState.Checked);
                TreeNode commentElsewhere = new TreeNode("comment");
                tree.AddTreeNode(elsewhere.Nodes, commentElsewhere, CheckBoxState.Checked);
                commentElsewhere.Tag = accident.attributes.Single(a => a.name == "comment");
                ((D2Attribute)commentElsewhere.Tag).nodes.Add(commentElsewhere);
                // Expanding the nodes and letting pending messages run gives the child nodes real
                // bounds before they are clicked.
                classNode.ExpandAll();
                Application.DoEvents();
                TreeNode comment = classNode.Nodes.Cast<TreeNode>().Single(n => n.Text == "comment");
                TreeNode vehicles = classNode.Nodes.Cast<TreeNode>().Single(n => n.Text == "numberOfVehiclesInvolved");

                // After this click the attribute is off and its node is unchecked, the class node
                // turns indeterminate and the class itself stays generated.
                tree.ClickCheck(comment);
                Assert.False(((D2Attribute)comment.Tag).generate);
                Assert.Equal((int)CheckBoxState.Unchecked, comment.StateImageIndex);
                Assert.Equal((int)CheckBoxState.Indeterminate, classNode.StateImageIndex);
                Assert.True(accident.generate);

                // The node is grayed before the click, and the test expects the attribute to end
                // with generate true.
                vehicles.ForeColor = Color.Gray;
                tree.ClickCheck(vehicles);
                Assert.True(((D2Attribute)vehicles.Tag).generate);

                // Clicking the indeterminate class node checks it and turns comment back on, and
                // the elsewhere node, whose only child shows that same attribute, turns checked
                // too.
                tree.ClickCheck(classNode);
                Assert.Equal((int)CheckBoxState.Checked, classNode.StateImageIndex);
                Assert.Equal((int)CheckBoxState.Checked, elsewhere.StateImageIndex);
                Assert.True(((D2Attribute)comment.Tag).generate);
                // A second click unchecks the class and every one of its attributes.
                tree.ClickCheck(classNode);
                Assert.False(accident.generate);
                Assert.True(accident.attributes.All(a => !a.generate));
            }
        }
    }
}
