/*
 * Shows the attributes and relations of a component and of each of its ancestors in a checkable
 * list, and lets the user switch each member's generate flag. The caller sets umlModel,
 * d2Component and the tree view before the form loads. Load fills the list with updates turned
 * off; after that, each check change writes the flag back to the member and pushes the matching
 * state into the tree view. Rows for members with a lower bound of 1 are grey and cannot be
 * toggled. A context menu opens an option dialog for the selected attribute or relation, passing
 * on the same model and tree view.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Prilelix.BIPortal.UserAdmin.Controls.ImageTriStateTreeView;

namespace D2_Conversion
{
    public class BaseClassMembers : System.Windows.Forms.Form
    {
        /// <summary>
        /// Model whose d2Components table resolves relation targets and supertypes by key; it must
        /// be set before Load runs.
        /// </summary>
        public UmlModel umlModel;
        /// <summary>
        /// Component whose own members are listed first, followed by those of its ancestors.
        /// </summary>
        public D2Component d2Component;

        /// <summary>
        /// Tree view that check changes are mirrored into; it is also handed on to the option
        /// dialogs.
        /// </summary>
        public ImageTriStateTreeView _treeView;
        /// <summary>
        /// True while Load fills the list, so that setting Checked on new items does not run the
        /// ItemCheck handler's model and tree updates.
        /// </summary>
        private bool DisableUpdates;

        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.Button cmdClose;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.ListView lstMembers;
        private System.Windows.Forms.ColumnHeader colNameAndSelected;
        private System.Windows.Forms.ColumnHeader colClass;
        private System.Windows.Forms.ColumnHeader colType;
        private System.Windows.Forms.ColumnHeader colTarget;
        private System.Windows.Forms.ContextMenuStrip conectMenu;
        private System.Windows.Forms.ToolStripMenuItem AttributesMenuItem;
        private System.Windows.Forms.ToolStripMenuItem RelationMenuItem;
        private System.ComponentModel.IContainer components = null;


        #region Construction and Destruction

        public BaseClassMembers()
        {
            InitializeComponent();


        }
        #endregion
        private void BaseClassMembers_Load(object sender, System.EventArgs e)
        {
            DisableUpdates = true;
            AddClassContent(d2Component);
            DisableUpdates = false;

        }

        public ImageTriStateTreeView TreeView
        {
            get { return _treeView; }
            set { this._treeView = value; }
        }

        /// <summary>
        /// Adds one row per attribute and per relation of d2Comp, then recurses into the supertype.
        /// Rows therefore run from the component itself up through its ancestors. Each row's Tag
        /// holds the member object that the check and menu handlers later read.
        /// </summary>
        private void AddClassContent(D2Component d2Comp)
        {
            foreach (D2Attribute attr in d2Comp.attributes)
            {
                ListViewItem item = lstMembers.Items.Add(attr.name);
                // Sub-item 1 fills the Type column and sub-item 2 the Class column; their
                // DisplayIndex settings show the two swapped on screen.
                item.SubItems.Add("Attribute");
                item.SubItems.Add(d2Comp.name);
                item.Tag = attr;

                if (attr.generate)
                {
                    item.Checked = true;

                }
                else
                    item.Checked = false;

                // A lower bound of 1 greys the row, and the ItemCheck handler uses that colour as
                // its marker to refuse changes.
                if (attr.lowerBound == 1)
                {
                    item.ForeColor = System.Drawing.Color.Gray;
                }
            }

            foreach (D2Relation rel in d2Comp.relations)
            {
                
                ListViewItem item = lstMembers.Items.Add(rel.role);
                item.SubItems.Add("Relation");
                item.SubItems.Add(d2Comp.name);
         
                // Without a target no fourth sub-item is added, so the Target column stays blank.
                if (rel.target != null)
                {
                    D2Component d2 = (D2Component)this.umlModel.d2Components[rel.target];
                    item.SubItems.Add(d2.name);
                
                }
                item.Tag = rel;
                if (rel.generate)
                {
                    item.Checked = true;

                }
                else
                    item.Checked = false;

                if (rel.lowerBound == 1)
                {
                    item.ForeColor = System.Drawing.Color.Gray;
                }
            }

            // Recursion ends at a component with no SuperD2Component.
            if (d2Comp.SuperD2Component != null)
            {
                D2Component d2Comp2 = (D2Component)umlModel.d2Components[d2Comp.SuperD2Component];
                AddClassContent(d2Comp2);
            }
        }

        private void lstMembers_ItemCheck(object sender, System.Windows.Forms.ItemCheckEventArgs e)
        {
            if (!DisableUpdates)
            {

                // A grey row keeps its current state because NewValue is reset, so its check box
                // does not change.
                if (this.lstMembers.Items[e.Index].ForeColor == System.Drawing.Color.Gray)
                {
                    e.NewValue = e.CurrentValue;

                }
                else
                {
                    if (e.Index >= 0)
                    {
                        if (this.lstMembers.Items[e.Index].Tag is D2Attribute)
                        {
                            D2Attribute d = (D2Attribute)this.lstMembers.Items[e.Index].Tag;

                            // The new value is mapped to the tree view's state type and also
                            // stored in generate, so the model and the tree agree.
                            CheckBoxState state;
                            if (e.NewValue == CheckState.Checked)
                            {
                                state = CheckBoxState.Checked;

                                d.generate = true;
                            }
                            else
                            {
                                state = CheckBoxState.Unchecked;

                                d.generate = false;
                            }

                            // The member's first tree node, if any, is given as the start node; a
                            // member with no nodes passes null.
                            if (d.nodes.Count > 0)
                                _treeView.SetModelStateRecursively(d, state, d.nodes[0], false, false);
                            else
                                _treeView.SetModelStateRecursively(d, state, null, false, false);
                            
                        }

                        if (this.lstMembers.Items[e.Index].Tag is D2Relation)
                        {
                            D2Relation r = (D2Relation)this.lstMembers.Items[e.Index].Tag;
                            CheckBoxState state;
                            if (e.NewValue == CheckState.Checked)
                            {
                                state = CheckBoxState.Checked;

                                r.generate = true;
                            }
                            else
                            {
                                state = CheckBoxState.Unchecked;
                                r.generate = false;
                            }
                            if (r.nodes.Count > 0)
                                _treeView.SetModelStateRecursively(r, state, r.nodes[0], false, false);
                            else
                                _treeView.SetModelStateRecursively(r, state, null, false, false);
                        }
                    }
                }
                    
                }
            }

        /// <summary>
        /// Enables only the menu item that matches the type of the selected row's Tag; with nothing
        /// selected both stay disabled. MultiSelect is off, so index 0 is the whole selection.
        /// </summary>
        private void conectMenu_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.AttributesMenuItem.Enabled = false;
            this.RelationMenuItem.Enabled = false;
           

            if (this.lstMembers.SelectedItems.Count > 0)
            {
                if (this.lstMembers.SelectedItems[0].Tag is D2Attribute)
                {
                    this.AttributesMenuItem.Enabled = true;
            
                }
                if (this.lstMembers.SelectedItems[0].Tag is D2Relation)
                {
                    this.RelationMenuItem.Enabled = true;
                }
            }

        }

        /// <summary>
        /// Opens a non-modal attribute dialog owned by this form for the selected row; the item is
        /// enabled only when Opening found an attribute row.
        /// </summary>
        private void AttributesMenuItem_Click(object sender, System.EventArgs e)
        {
            
                AttributeOption attrOption = new AttributeOption();
                attrOption.umlModel = this.umlModel;
                attrOption.attribute = (D2Attribute)this.lstMembers.SelectedItems[0].Tag;
                attrOption.TreeView = this._treeView;
                attrOption.Show(this);
            
            
        }


        /// <summary>
        /// Works like the attribute handler, but for the selected relation row.
        /// </summary>
        private void RelationMenuItem_Click(object sender, System.EventArgs e)
        {
           
                RelationOption relOption = new RelationOption();
                relOption.umlModel = this.umlModel;
                relOption.relation = (D2Relation)this.lstMembers.SelectedItems[0].Tag;
                relOption.TreeView = this._treeView;
                relOption.Show(this);
            
           
        }

        private void cmdClose_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }



        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }


        /// <summary>
        /// The column DisplayIndex values show Class before Type, while sub-items keep the order
        /// Name, Type, Class, Target. The Load and ItemCheck handlers are wired here.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BaseClassMembers));
            this.panel4 = new System.Windows.Forms.Panel();
            this.cmdClose = new System.Windows.Forms.Button();
            this.panel3 = new System.Windows.Forms.Panel();
            this.lstMembers = new System.Windows.Forms.ListView();
            this.colNameAndSelected = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.colType = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.colClass = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.colTarget = ((System.Windows.Forms.ColumnHeader)(new System.Windows.Forms.ColumnHeader()));
            this.conectMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.AttributesMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.RelationMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.panel4.SuspendLayout();
            this.panel3.SuspendLayout();
            this.conectMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel4
            // 
            this.panel4.Controls.Add(this.cmdClose);
            this.panel4.Dock = System.Windows.Forms.DockStyle.Right;
            this.panel4.Location = new System.Drawing.Point(784, 0);
            this.panel4.Margin = new System.Windows.Forms.Padding(6, 6, 6, 6);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(374, 69);
            this.panel4.TabIndex = 0;
            // 
            // cmdClose
            // 
            this.cmdClose.Location = new System.Drawing.Point(130, 6);
            this.cmdClose.Margin = new System.Windows.Forms.Padding(6, 6, 6, 6);
            this.cmdClose.Name = "cmdClose";
            this.cmdClose.Size = new System.Drawing.Size(238, 60);
            this.cmdClose.TabIndex = 0;
            this.cmdClose.Text = "Close";
            this.cmdClose.UseVisualStyleBackColor = true;
            this.cmdClose.Click += new System.EventHandler(this.cmdClose_Click);
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.panel4);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel3.Location = new System.Drawing.Point(0, 668);
            this.panel3.Margin = new System.Windows.Forms.Padding(6, 6, 6, 6);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(1158, 69);
            this.panel3.TabIndex = 4;
            // 
            // lstMembers
            // 
            this.lstMembers.CheckBoxes = true;
            this.lstMembers.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colNameAndSelected,
            this.colType,
            this.colClass,
            this.colTarget});
            this.lstMembers.ContextMenuStrip = this.conectMenu;
            this.lstMembers.Dock = System.Windows.Forms.DockStyle.Fill;
            this.lstMembers.FullRowSelect = true;
            this.lstMembers.GridLines = true;
            this.lstMembers.Location = new System.Drawing.Point(0, 0);
            this.lstMembers.Margin = new System.Windows.Forms.Padding(6, 6, 6, 6);
            this.lstMembers.MultiSelect = false;
            this.lstMembers.Name = "lstMembers";
            this.lstMembers.Size = new System.Drawing.Size(1158, 668);
            this.lstMembers.TabIndex = 5;
            this.lstMembers.UseCompatibleStateImageBehavior = false;
            this.lstMembers.View = System.Windows.Forms.View.Details;
            this.lstMembers.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.lstMembers_ItemCheck);
            // 
            // colNameAndSelected
            // 
            this.colNameAndSelected.Text = "Name";
            this.colNameAndSelected.Width = 200;
            // 
            // colType
            // 
            this.colType.DisplayIndex = 2;
            this.colType.Text = "Type";
            this.colType.Width = 75;
            // 
            // colClass
            // 
            this.colClass.DisplayIndex = 1;
            this.colClass.Text = "Class";
            this.colClass.Width = 150;
            // 
            // colTarget
            // 
            this.colTarget.Text = "Target";
            this.colTarget.Width = 131;
            // 
            // conectMenu
            // 
            this.conectMenu.ImageScalingSize = new System.Drawing.Size(32, 32);
            this.conectMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.AttributesMenuItem,
            this.RelationMenuItem});
            this.conectMenu.Name = "conectMenu";
            this.conectMenu.Size = new System.Drawing.Size(287, 76);
            this.conectMenu.Opening += new System.ComponentModel.CancelEventHandler(this.conectMenu_Opening);
            // 
            // AttributesMenuItem
            // 
            this.AttributesMenuItem.Name = "AttributesMenuItem";
            this.AttributesMenuItem.Size = new System.Drawing.Size(286, 36);
            this.AttributesMenuItem.Text = "Attribute options..";
            this.AttributesMenuItem.Click += new System.EventHandler(this.AttributesMenuItem_Click);
            // 
            // RelationMenuItem
            // 
            this.RelationMenuItem.Name = "RelationMenuItem";
            this.RelationMenuItem.Size = new System.Drawing.Size(286, 36);
            this.RelationMenuItem.Text = "Relation opetions..";
            this.RelationMenuItem.Click += new System.EventHandler(this.RelationMenuItem_Click);
            // 
            // BaseClassMembers
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(12F, 25F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1158, 737);
            this.Controls.Add(this.lstMembers);
            this.Controls.Add(this.panel3);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(6, 6, 6, 6);
            this.Name = "BaseClassMembers";
            this.Text = "Base class members";
            this.Load += new System.EventHandler(this.BaseClassMembers_Load);
            this.panel4.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.conectMenu.ResumeLayout(false);
            this.ResumeLayout(false);

        }
 
    }
}
