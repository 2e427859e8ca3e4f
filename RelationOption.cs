/*
 * Shows the model multiplicity of one relation read-only and lets the user narrow it, writing the
 * new bounds straight into the relation. The caller sets umlModel and relation, and optionally
 * TreeView, before the form loads. Load fills the boxes. Each Validating handler rejects a bound
 * outside the model range and keeps focus in the box. Each Validated handler then stores the
 * value, or -1 for no change, and relabels every tree node of the relation with a leading "* "
 * while either new bound differs from the model.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using Prilelix.BIPortal.UserAdmin.Controls.ImageTriStateTreeView;

namespace D2_Conversion
{
    /// <summary>
    /// shows the multiplicity of a relation and lets a new multiplicity be set within it
    /// </summary>
    public class RelationOption : System.Windows.Forms.Form
    {
        /// <summary>
        /// optional; when set, relabelling the nodes is wrapped in BeginUpdate and EndUpdate so the
        /// tree redraws once.
        /// </summary>
        private ImageTriStateTreeView _treeView = null;
        /// <summary>
        /// must be set before Load, which looks up the relation's target in d2Components without a
        /// null check.
        /// </summary>
        public UmlModel umlModel;
        /// <summary>
        /// must be set before Load; the new bounds entered here are written into this object
        /// directly.
        /// </summary>
        public D2Relation relation;

        private System.Windows.Forms.Label lblLowerBound;
        private System.Windows.Forms.Label lblUpperBound;
        private System.Windows.Forms.Label lblNewLowerBound;
        private System.Windows.Forms.Label lblNewUpperBound;
        private System.Windows.Forms.TextBox txtLowerBound;
        private System.Windows.Forms.TextBox txtUpperBound;
        private System.Windows.Forms.TextBox txtNewLowerBound;
        private System.Windows.Forms.TextBox txtNewUpperBound;
        private System.Windows.Forms.Label lblTarget;
        private System.Windows.Forms.TextBox txtTarget;
        private System.Windows.Forms.Button cmdClose;

        public RelationOption()
        {
            InitializeComponent();
        }

        public ImageTriStateTreeView TreeView
        {
            get { return _treeView; }
            set { _treeView = value; }
        }

        private void RelationOption_Load(object sender, EventArgs e)
        {
            // the title gets the same name that the tree nodes show: the role, else the target
            // name.
            this.Text += " - " + RelationName();
            txtLowerBound.Text = relation.lowerBound.ToString();
            // an unlimited upper bound is shown as "*" instead of the stored upperBound number.
            if (relation.upperBoundUnlimited)
            {
                txtUpperBound.Text = "*";
            }
            else
            {
                txtUpperBound.Text = relation.upperBound.ToString();
            }
            // -1 marks an unset new bound, which leaves its box empty.
            if (relation.newLowerBound > -1) txtNewLowerBound.Text = relation.newLowerBound.ToString();
            if (relation.newUpperBound > -1) txtNewUpperBound.Text = relation.newUpperBound.ToString();
            if (relation.target != null && umlModel.d2Components.ContainsKey(relation.target))
            {
                txtTarget.Text = umlModel.d2Components[relation.target].name;
            }
        }

        /// <summary>
        /// prefers the role, then the target class name passed through Util.getLCC, and falls back
        /// to an empty string when the target is null or unknown.
        /// </summary>
        private string RelationName()
        {
            if (relation.role != null)
                return relation.role;
            if (relation.target != null && umlModel.d2Components.ContainsKey(relation.target))
                return Util.getLCC(umlModel.d2Components[relation.target].name);
            return "";
        }

        /// <summary>
        /// an empty box is always accepted and later stored as -1.
        /// </summary>
        private void txtNewLowerBound_Validating(object sender, CancelEventArgs e)
        {
            if (txtNewLowerBound.Text != "")
            {
                int newLowerBound = 0;

                // the new lower bound must parse, be at least the model lower bound, not exceed a
                // numeric new upper bound, and not exceed the model upper bound unless that is
                // unlimited. For example, with a model of 0..5 and a new upper bound of 3, the
                // values 0 to 3 pass and 4 fails. A "*" in the upper box fails TryParse, so it is
                // not compared.
                if (!Int32.TryParse(txtNewLowerBound.Text, out newLowerBound)
                    || newLowerBound < relation.lowerBound
                    || (Int32.TryParse(txtNewUpperBound.Text, out int newUpperBound) && newLowerBound > newUpperBound)
                    || (newLowerBound > relation.upperBound && !relation.upperBoundUnlimited))
                {
                    // cancelling keeps the focus in the box, and selecting the text lets the user
                    // overwrite it.
                    e.Cancel = true;
                    txtNewLowerBound.SelectAll();
                }
            }
        }

        private void txtNewUpperBound_Validating(object sender, CancelEventArgs e)
        {
            // an empty box is accepted; "*" is handled separately below.
            if (txtNewUpperBound.Text != "" && txtNewUpperBound.Text != "*")
            {
                int newUpperBound = 0;

                // the new upper bound must parse, be at least the model lower bound and at least
                // 1, not be below a filled new lower bound, and not exceed a limited model upper
                // bound. For example, with a model of 2..* and a new lower bound of 3, the value 3
                // passes and 2 fails.
                if (!Int32.TryParse(txtNewUpperBound.Text, out newUpperBound)
                    || newUpperBound < relation.lowerBound
                    || newUpperBound < 1
                    || (txtNewLowerBound.Text != "" && newUpperBound < Int32.Parse(txtNewLowerBound.Text))
                    || (newUpperBound > relation.upperBound && !relation.upperBoundUnlimited))
                {
                    e.Cancel = true;
                    txtNewUpperBound.SelectAll();
                }
            }
            else if (txtNewUpperBound.Text == "*" && !relation.upperBoundUnlimited)
            {
                // "*" is accepted only when the model upper bound is itself unlimited.
                e.Cancel = true;
                txtNewUpperBound.SelectAll();
            }
        }

        private void txtNewLowerBound_Validated(object sender, EventArgs e)
        {
            // text equal to the shown model bound counts as no change and is stored as -1, just
            // like an empty box.
            if (txtNewLowerBound.Text != "" && txtNewLowerBound.Text != txtLowerBound.Text)
                relation.newLowerBound = Int32.Parse(txtNewLowerBound.Text);
            else
                relation.newLowerBound = -1;
            // runs after every accepted edit, so the "* " mark follows the current state of both
            // bounds.
            MarkNodes();
        }

        private void txtNewUpperBound_Validated(object sender, EventArgs e)
        {
            // "*" and text equal to the shown model bound are stored as -1. For example, with a
            // model of 0..* and "*" entered, the new upper bound stays -1.
            if (txtNewUpperBound.Text != "" && txtNewUpperBound.Text != txtUpperBound.Text && txtNewUpperBound.Text != "*")
                relation.newUpperBound = Int32.Parse(txtNewUpperBound.Text);
            else
                relation.newUpperBound = -1;
            MarkNodes();
        }

        private Boolean IsChanged()
        {
            // a set bound that equals the model value does not count as a change.
            if (relation.newLowerBound != -1 && relation.newLowerBound != relation.lowerBound)
            {
                return true;
            }
            else if (relation.newUpperBound != -1 && relation.newUpperBound != relation.upperBound)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// marks the tree nodes of the relation when the multiplicity was changed
        /// </summary>
        private void MarkNodes()
        {
            // computed once; every node of the relation, wherever it stands in the tree, gets the
            // same label.
            Boolean relChanged = IsChanged();
            if (_treeView != null) _treeView.BeginUpdate();
            foreach (TreeNode node in relation.nodes)
            {
                if (relChanged)
                {
                    node.Text = "* " + RelationName();
                }
                else
                {
                    node.Text = RelationName();
                }
            }
            if (_treeView != null) _treeView.EndUpdate();
        }

        private void cmdClose_Click(object sender, EventArgs e)
        {
            // CausesValidation is false on this button, so clicking it does not first run the
            // Validating handler of the box being left.
            this.Close();
        }

        private void InitializeComponent()
        {
            this.lblLowerBound = new System.Windows.Forms.Label();
            this.lblUpperBound = new System.Windows.Forms.Label();
            this.lblNewLowerBound = new System.Windows.Forms.Label();
            this.lblNewUpperBound = new System.Windows.Forms.Label();
            this.txtLowerBound = new System.Windows.Forms.TextBox();
            this.txtUpperBound = new System.Windows.Forms.TextBox();
            this.txtNewLowerBound = new System.Windows.Forms.TextBox();
            this.txtNewUpperBound = new System.Windows.Forms.TextBox();
            this.lblTarget = new System.Windows.Forms.Label();
            this.txtTarget = new System.Windows.Forms.TextBox();
            this.cmdClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblLowerBound
            // 
            this.lblLowerBound.AutoSize = true;
            this.lblLowerBound.Location = new System.Drawing.Point(12, 15);
            this.lblLowerBound.Text = "Lower bound (model):";
            // 
            // txtLowerBound
            // 
            this.txtLowerBound.Location = new System.Drawing.Point(130, 12);
            this.txtLowerBound.ReadOnly = true;
            this.txtLowerBound.Size = new System.Drawing.Size(60, 20);
            // 
            // lblNewLowerBound
            // 
            this.lblNewLowerBound.AutoSize = true;
            this.lblNewLowerBound.Location = new System.Drawing.Point(210, 15);
            this.lblNewLowerBound.Text = "New lower bound:";
            // 
            // txtNewLowerBound
            // 
            this.txtNewLowerBound.Location = new System.Drawing.Point(320, 12);
            this.txtNewLowerBound.Size = new System.Drawing.Size(60, 20);
            this.txtNewLowerBound.Validating += new System.ComponentModel.CancelEventHandler(this.txtNewLowerBound_Validating);
            this.txtNewLowerBound.Validated += new System.EventHandler(this.txtNewLowerBound_Validated);
            // 
            // lblUpperBound
            // 
            this.lblUpperBound.AutoSize = true;
            this.lblUpperBound.Location = new System.Drawing.Point(12, 45);
            this.lblUpperBound.Text = "Upper bound (model):";
            // 
            // txtUpperBound
            // 
            this.txtUpperBound.Location = new System.Drawing.Point(130, 42);
            this.txtUpperBound.ReadOnly = true;
            this.txtUpperBound.Size = new System.Drawing.Size(60, 20);
            // 
            // lblNewUpperBound
            // 
            this.lblNewUpperBound.AutoSize = true;
            this.lblNewUpperBound.Location = new System.Drawing.Point(210, 45);
            this.lblNewUpperBound.Text = "New upper bound:";
            // 
            // txtNewUpperBound
            // 
            this.txtNewUpperBound.Location = new System.Drawing.Point(320, 42);
            this.txtNewUpperBound.Size = new System.Drawing.Size(60, 20);
            this.txtNewUpperBound.Validating += new System.ComponentModel.CancelEventHandler(this.txtNewUpperBound_Validating);
            this.txtNewUpperBound.Validated += new System.EventHandler(this.txtNewUpperBound_Validated);
            // 
            // lblTarget
            // 
            this.lblTarget.AutoSize = true;
            this.lblTarget.Location = new System.Drawing.Point(12, 75);
            this.lblTarget.Text = "Target:";
            // 
            // txtTarget
            // 
            this.txtTarget.Location = new System.Drawing.Point(130, 72);
            this.txtTarget.ReadOnly = true;
            this.txtTarget.Size = new System.Drawing.Size(250, 20);
            // 
            // cmdClose
            // 
            this.cmdClose.CausesValidation = false;
            this.cmdClose.Location = new System.Drawing.Point(300, 105);
            this.cmdClose.Size = new System.Drawing.Size(80, 24);
            this.cmdClose.Text = "Close";
            this.cmdClose.Click += new System.EventHandler(this.cmdClose_Click);
            // 
            // RelationOption
            // 
            this.ClientSize = new System.Drawing.Size(395, 140);
            this.Controls.Add(this.lblLowerBound);
            this.Controls.Add(this.txtLowerBound);
            this.Controls.Add(this.lblNewLowerBound);
            this.Controls.Add(this.txtNewLowerBound);
            this.Controls.Add(this.lblUpperBound);
            this.Controls.Add(this.txtUpperBound);
            this.Controls.Add(this.lblNewUpperBound);
            this.Controls.Add(this.txtNewUpperBound);
            this.Controls.Add(this.lblTarget);
            this.Controls.Add(this.txtTarget);
            this.Controls.Add(this.cmdClose);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RelationOption";
            this.Text = "Relation options";
            this.Load += new System.EventHandler(this.RelationOption_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
