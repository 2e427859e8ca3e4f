/*
 * Edits one UML attribute's overrides in a dialog. Load copies the original bounds, any stored new
 * bounds and facets, and, for an enumeration datatype, one checkable row per literal (including
 * literals of extending enumerations) into the controls. Validating handlers reject out-of-range
 * bound and facet input, and the matching Validated handlers write accepted values back to the
 * attribute, using -1 for an unset bound. Checking a literal row sets that literal's generate
 * flag. After each bound or literal change, IsChanged decides whether every tree node in
 * attribute.nodes is shown with a "* " prefix, so callers must assign umlModel and attribute
 * before the form loads.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

namespace D2_Conversion
{
    public partial class AttributeOption : Form
    {
        /// <summary>
        /// Gate for list_ItemChecked that separates check changes made after a mouse-down on the
        /// list from the ones made while filling it in Load.
        /// </summary>
        private bool mousePressed = false;
        /// <summary>
        /// Optional tree view holding the nodes in attribute.nodes; it is only used to batch the
        /// node text updates.
        /// </summary>
        private Prilelix.BIPortal.UserAdmin.Controls.ImageTriStateTreeView.ImageTriStateTreeView _treeView = null;
        public UmlModel umlModel;
        public D2Attribute attribute;
        /// <summary>
        /// Set in Load only when the attribute's datatype is an enumeration; IsChanged looks at the
        /// list only when it is non-null.
        /// </summary>
        private D2Enumeration enumType;
        public AttributeOption()
        {
            InitializeComponent();
        }

        public Prilelix.BIPortal.UserAdmin.Controls.ImageTriStateTreeView.ImageTriStateTreeView TreeView
        {
            get { return _treeView; }
            set { _treeView = value; }
        }
        private void label1_Click(object sender, EventArgs e)
        {

        }

        private void AttributeOption_Load(object sender, EventArgs e)
        {
            // Original bounds are shown read-only, with an unlimited upper bound shown as "*".
            // Modified bounds of -1 mean no override and leave their boxes empty; e.g. lowerBound
            // 1 with newLowerBound -1 shows "1" on the left and nothing on the right.
            this.Text += " - " + attribute.name;
            txtLowerBound.Text = attribute.lowerBound.ToString();
            if (attribute.upperBoundUnlimited)
            {
                txtUpperBound.Text = "*";
            }
            else
            {
                txtUpperBound.Text = attribute.upperBound.ToString();
            }
            if (attribute.newLowerBound > -1) txtNewLowerBound.Text = attribute.newLowerBound.ToString();
            if (attribute.newUpperBound > -1) txtNewUpperBound.Text = attribute.newUpperBound.ToString();
            if (attribute.facets != null && attribute.facets !="") txtFacets.Text = attribute.facets;
            if (attribute.type != null)
            {
                // The datatype is looked up by attribute.type in umlModel.d2Types; for a
                // non-enumeration type the cast yields null and the list stays empty.
                D2Type dataType = umlModel.d2Types[attribute.type];
                txtDataType.Text = dataType.name;
                enumType = dataType as D2Enumeration;
                if (enumType != null)
                {
                    ListViewItem item;
                    foreach (D2Litteral litteral in enumType.d2Litteral)
                    {
                        item = new ListViewItem();
                        item = list.Items.Add(item);
                        item.Text = litteral.name;
                        // The tag holds the literal object itself, so list_ItemChecked can change
                        // its generate flag directly.
                        item.Tag = litteral;
                        item.Name = litteral.name;
                        // Each Checked assignment raises ItemChecked, but mousePressed is still
                        // false while the form loads, so the literal flags are not written back
                        // here.
                        if (litteral.generate)
                        {
                            item.Checked = true;
                        }
                        else
                        {
                            item.Checked = false;
                        }


                    }
                    if (enumType.isExtended)
                    {
                        // Literals of extending enumerations are appended after the base ones and
                        // labelled with the extending enumeration's name; their Name is the bare
                        // literal name, so it can repeat a base literal's Name.
                        foreach (D2Enumeration extendedEnumType in enumType.extendedChildren)
                        {
                            foreach (D2Litteral litteral in extendedEnumType.d2Litteral)
                            {
                                item = new ListViewItem();
                                item = list.Items.Add(item);
                                item.Text = "(extension) - " + extendedEnumType.name + "." + litteral.name;
                                item.Tag = litteral;
                                item.Name = litteral.name;
                                if (litteral.generate)
                                {
                                    item.Checked = true;
                                }
                                else
                                {
                                    item.Checked = false;
                                }
                            }
                        }
                    }
                }
            }
        }

        private void list_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            // Acts only once a mouse-down on the list has set mousePressed; check changes made
            // before that leave the literal flags unchanged.
            if(mousePressed==true)
            {
                D2Litteral litteral = (D2Litteral)e.Item.Tag;
                if (e.Item.Checked)
                {
                    litteral.generate = true;
                }
                else
                {
                    litteral.generate = false;
                }
                
                // Recomputed after the flag change, so unchecking any row marks the nodes, and
                // rechecking every row clears the mark when no bound override is set.
                Boolean attChanged = IsChanged();
                // BeginUpdate and EndUpdate batch the node text changes; with no tree view
                // assigned the nodes are still renamed, just without batching.
                if(_treeView != null) _treeView.BeginUpdate();

                foreach (TreeNode node in attribute.nodes)
                {
                    if (attChanged)
                    {
                        node.Text = "* " + attribute.name;
                    }
                    else
                    {
                        node.Text = attribute.name;
                    }
                }
                if (_treeView != null) _treeView.EndUpdate();
            }
        }

        private void label1_Click_1(object sender, EventArgs e)
        {

        }

        private void label1_Click_2(object sender, EventArgs e)
        {

        }

        private void label2_Click(object sender, EventArgs e)
        {

        }

        private void tabPage1_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Empty text is accepted and means no override. A number is rejected when it exceeds a
        /// limited original upper bound, is negative, is below the original lower bound, or exceeds
        /// a numeric modified upper bound; e.g. original 1..5 with modified upper 3 rejects 4 and 0
        /// but accepts 2. Cancelling keeps focus in the box and selects its text.
        /// </summary>
        private void txtNewLowerBound_Validating(object sender, CancelEventArgs e)
        {
            if (txtNewLowerBound.Text != "" )
            {
                int newLowerBound = 0;

                if (Int32.TryParse(txtNewLowerBound.Text, out newLowerBound))
                {
                    if (newLowerBound > attribute.upperBound && !attribute.upperBoundUnlimited)
                    {
                        e.Cancel = true;
                        txtNewLowerBound.SelectAll();
                    }
                    if (newLowerBound< 0)
                    {
                        e.Cancel = true;
                        txtNewLowerBound.SelectAll();
                    }
                    if (newLowerBound < attribute.lowerBound)
                    {
                        e.Cancel = true;
                        txtNewLowerBound.SelectAll();
                    }
                    int newUpperBound;
                    if (Int32.TryParse(txtNewUpperBound.Text, out newUpperBound) && newLowerBound > newUpperBound)
                    {
                        e.Cancel = true;
                        txtNewLowerBound.SelectAll();
                    }
                }
                else
                {
                    e.Cancel = true;
                    txtNewLowerBound.SelectAll();
                }


            }
        }

        /// <summary>
        /// Empty text is accepted. A number is rejected when it is below the original lower bound,
        /// below a non-empty modified lower bound, negative, or above a limited original upper
        /// bound; e.g. original 0..10 with modified lower 2 accepts only 2 through 10.
        /// </summary>
        private void txtNewUpperBound_Validating(object sender, CancelEventArgs e)
        {
            if (txtNewUpperBound.Text != "")
            {
                int newUpperBound = 0;

                if (Int32.TryParse(txtNewUpperBound.Text, out newUpperBound))
                {
                    if (newUpperBound < attribute.lowerBound)
                    {
                        e.Cancel = true;
                        txtNewUpperBound.SelectAll();
                    }
                    if (txtNewLowerBound.Text != "")
                    {
                        if (newUpperBound < (Int32.Parse(txtNewLowerBound.Text)))
                        {
                            e.Cancel = true;
                            txtNewUpperBound.SelectAll();
                        }
                    }

                    if (newUpperBound < 0)
                    {
                        e.Cancel = true;
                        txtNewUpperBound.SelectAll();
                    }

                    if (newUpperBound > attribute.upperBound && !attribute.upperBoundUnlimited)
                    {
                        e.Cancel = true;
                        txtNewUpperBound.SelectAll();
                    }
                }
                else
                {
                    // Non-numeric text passes only when it is "*" and the original upper bound is
                    // also "*", so an unlimited bound can be kept but not introduced.
                    if ((txtNewUpperBound.Text != "*") || (txtUpperBound.Text != "*"))
                    {
                        e.Cancel = true;
                        txtNewUpperBound.SelectAll();
                    }
                }
            }
        }

        private void txtNewLowerBound_TextChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Runs only after Validating passed, so non-empty text here is an integer. A value equal
        /// to the original lower bound text is stored as -1, like an empty box, so it does not
        /// count as a change.
        /// </summary>
        private void txtNewLowerBound_Validated(object sender, EventArgs e)
        {
            if (txtNewLowerBound.Text != "" && txtNewLowerBound.Text != txtLowerBound.Text)
            {
                attribute.newLowerBound = Int32.Parse(txtNewLowerBound.Text);
                Boolean attChanged = IsChanged();

                if (_treeView != null) _treeView.BeginUpdate();

                foreach (TreeNode node in attribute.nodes)
                {
                    if (attChanged)
                    {
                        node.Text = "* " + attribute.name;
                    }
                    else
                    {
                        node.Text = attribute.name;
                    }
                }
                if (_treeView != null) _treeView.EndUpdate();

            }
            else
            {
                attribute.newLowerBound = -1;
                Boolean attChanged = IsChanged();
                if (_treeView != null) _treeView.BeginUpdate();

                foreach (TreeNode node in attribute.nodes)
                {
                    if (attChanged)
                    {
                        node.Text = "* " + attribute.name;
                    }
                    else
                    {
                        node.Text = attribute.name;
                    }
                }
                if (_treeView != null) _treeView.EndUpdate();
            }

        }
        /// <summary>
        /// Reports a change when a modified bound is set (not -1) and differs from its original,
        /// or, for an enumeration, when any list row is unchecked. E.g. lowerBound 0 with
        /// newLowerBound 1 returns true at once; with both modified bounds -1 and every row checked
        /// it returns false.
        /// </summary>
        private Boolean IsChanged()
        {
            if (attribute.newLowerBound != -1 && attribute.newLowerBound != attribute.lowerBound)
            {
                return true;
            }
            else if (attribute.newUpperBound != -1 && attribute.newUpperBound != attribute.upperBound)
            {
                return true;
            }

            else if (enumType != null)
            {
                foreach (ListViewItem item in list.Items)
                {
                    if (item.Checked == false)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private void txtNewUpperBound_Validated(object sender, EventArgs e)
        {
            // Empty text, text equal to the original upper bound, and "*" are all stored as -1,
            // meaning no override; any other text has passed validation and is parsed as an
            // integer.
            if (txtNewUpperBound.Text != "" && txtNewUpperBound.Text != txtUpperBound.Text && txtNewUpperBound.Text != "*")
            {
                attribute.newUpperBound = Int32.Parse(txtNewUpperBound.Text);
                Boolean attChanged = IsChanged();
                if (_treeView != null) _treeView.BeginUpdate();
                foreach (TreeNode node in attribute.nodes)
                {
                    if (attChanged)
                    {
                        node.Text = "* " + attribute.name;
                    }
                    else
                    {
                        node.Text = attribute.name;
                    }
                }
                if (_treeView != null) _treeView.EndUpdate();

            }
            else
            {
                attribute.newUpperBound = -1;
                Boolean attChanged = IsChanged();
                if (_treeView != null) _treeView.BeginUpdate();
                foreach (TreeNode node in attribute.nodes)
                {
                    if (attChanged)
                    {
                        node.Text = "* " + attribute.name;
                    }
                    else
                    {
                        node.Text = attribute.name;
                    }
                }
                if (_treeView != null) _treeView.EndUpdate();
            }
        }

        private void cmdClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void menuSelect_Opening(object sender, CancelEventArgs e)
        {

        }

        /// <summary>
        /// Checking each row raises ItemChecked, so this menu action updates the literals and the
        /// node marks only when mousePressed is already set.
        /// </summary>
        private void toolStripMenuItem1_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem item in list.Items)
            {
                if (item.Checked == false)
                    item.Checked = true;
            }
        }

        /// <summary>
        /// Unchecking rows this way makes IsChanged report a change for an enumeration, provided
        /// mousePressed is set so the handler runs.
        /// </summary>
        private void toolStripMenuItem2_Click(object sender, EventArgs e)
        {
            foreach (ListViewItem item in list.Items)
            {
                if (item.Checked == true)
                    item.Checked = false;
            }
        }

        private void list_MouseDown(object sender, MouseEventArgs e)
        {
            // mousePressed is set here and not cleared anywhere in this form, so after the first
            // mouse-down on the list every later check change, including the menu ones, reaches
            // the literals.
            mousePressed = true;
        }

        private void textBox1_TextChanged(object sender, EventArgs e)
        {

        }

        private void txtLowerBound_TextChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Stores the text as entered, including an empty string when the box was cleared;
        /// non-empty text reaches here only after txtFacets_Validating accepted it.
        /// </summary>
        private void txtFacets_Validated(object sender, EventArgs e)
        {
                attribute.facets = txtFacets.Text;
        }

        /// <summary>
        /// Empty text always passes. Text containing "&lt;xs:" must end with "&gt;" (an ending of
        /// "/&gt;" also satisfies this). Facets are then refused where attribute.attribute is true,
        /// where targetClass is non-empty, and on the MultilingualString datatype; each failing
        /// check shows its own message, so one entry can raise several boxes.
        /// </summary>
        private void txtFacets_Validating(object sender, CancelEventArgs e)
        {
            if (txtFacets.Text !="")
            {
                if (txtFacets.Text.Contains("<xs:"))
                    {
                        if (!txtFacets.Text.EndsWith("/>") && !txtFacets.Text.EndsWith(">"))
                        {
                            e.Cancel = true;
                            txtFacets.SelectAll();
                        }

                    }

                if (attribute.attribute == true)
                {
                    e.Cancel = true;
                    txtFacets.SelectAll();
                    MessageBox.Show(this, "Facets is not allowed on attributes where tagged values attribute = yes.", "Information",
        MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }

                // The datatype is looked up only when the attribute has a type; without one the
                // MultilingualString check is skipped.
                D2Type dataType = attribute.type != null ? umlModel.d2Types[attribute.type] : null;
                if (attribute.targetClass != null && attribute.targetClass !="")
                {
                    e.Cancel = true;
                    txtFacets.SelectAll();
                    MessageBox.Show(this, "Facets is not allowed on attributes where tagged values targetClass is used or dataType is .", "Information",
        MessageBoxButtons.OK, MessageBoxIcon.Hand);                
                }

                if (dataType != null && dataType.name == "MultilingualString")
                    {
                        e.Cancel = true;
                        txtFacets.SelectAll();
                        MessageBox.Show(this, "Facets is not allowed on datatype MultilingualString.", "Information",
            MessageBoxButtons.OK, MessageBoxIcon.Hand);                
                    }
            }
        }

        /// <summary>
        /// Returns true when the text loads as an XML document, and false when LoadXml throws for
        /// any reason.
        /// </summary>
        private bool IsValidhtml(string text)
        {
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                XmlNamespaceManager manager = new XmlNamespaceManager(xmlDoc.NameTable);
                manager.AddNamespace("xs", "http://www.w3.org/2001/XMLSchema");
                xmlDoc.LoadXml(text);


                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private void list_SelectedIndexChanged(object sender, EventArgs e)
        {

        }
    }
}
