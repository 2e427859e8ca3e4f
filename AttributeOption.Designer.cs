namespace D2_Conversion
{
    partial class AttributeOption
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AttributeOption));
            this.tabAtrOptin = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.txtFacets = new System.Windows.Forms.TextBox();
            this.lblFacets = new System.Windows.Forms.Label();
            this.txtNewUpperBound = new System.Windows.Forms.TextBox();
            this.txtNewLowerBound = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.txtUpperBound = new System.Windows.Forms.TextBox();
            this.txtLowerBound = new System.Windows.Forms.TextBox();
            this.lblUpperbound = new System.Windows.Forms.Label();
            this.lblLowerBound = new System.Windows.Forms.Label();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.panel2 = new System.Windows.Forms.Panel();
            this.list = new System.Windows.Forms.ListView();
            this.Litteral = new System.Windows.Forms.ColumnHeader();
            this.menuSelect = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            this.panel1 = new System.Windows.Forms.Panel();
            this.txtDataType = new System.Windows.Forms.TextBox();
            this.lblDataType = new System.Windows.Forms.Label();
            this.panel3 = new System.Windows.Forms.Panel();
            this.panel4 = new System.Windows.Forms.Panel();
            this.cmdClose = new System.Windows.Forms.Button();
            this.tabAtrOptin.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.panel2.SuspendLayout();
            this.menuSelect.SuspendLayout();
            this.panel1.SuspendLayout();
            this.panel3.SuspendLayout();
            this.panel4.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabAtrOptin
            // 
            this.tabAtrOptin.Controls.Add(this.tabPage1);
            this.tabAtrOptin.Controls.Add(this.tabPage2);
            this.tabAtrOptin.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabAtrOptin.Location = new System.Drawing.Point(0, 0);
            this.tabAtrOptin.Margin = new System.Windows.Forms.Padding(6);
            this.tabAtrOptin.Name = "tabAtrOptin";
            this.tabAtrOptin.SelectedIndex = 0;
            this.tabAtrOptin.Size = new System.Drawing.Size(1098, 685);
            this.tabAtrOptin.TabIndex = 0;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.txtFacets);
            this.tabPage1.Controls.Add(this.lblFacets);
            this.tabPage1.Controls.Add(this.txtNewUpperBound);
            this.tabPage1.Controls.Add(this.txtNewLowerBound);
            this.tabPage1.Controls.Add(this.label2);
            this.tabPage1.Controls.Add(this.label1);
            this.tabPage1.Controls.Add(this.txtUpperBound);
            this.tabPage1.Controls.Add(this.txtLowerBound);
            this.tabPage1.Controls.Add(this.lblUpperbound);
            this.tabPage1.Controls.Add(this.lblLowerBound);
            this.tabPage1.Location = new System.Drawing.Point(8, 39);
            this.tabPage1.Margin = new System.Windows.Forms.Padding(6);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Padding = new System.Windows.Forms.Padding(6);
            this.tabPage1.Size = new System.Drawing.Size(1082, 638);
            this.tabPage1.TabIndex = 0;
            this.tabPage1.Text = "Multiplicity";
            this.tabPage1.UseVisualStyleBackColor = true;
            this.tabPage1.Click += new System.EventHandler(this.tabPage1_Click);
            // 
            // txtFacets
            // 
            this.txtFacets.Location = new System.Drawing.Point(43, 220);
            this.txtFacets.Margin = new System.Windows.Forms.Padding(6);
            this.txtFacets.Name = "txtFacets";
            this.txtFacets.Size = new System.Drawing.Size(815, 31);
            this.txtFacets.TabIndex = 9;
            this.txtFacets.TextChanged += new System.EventHandler(this.textBox1_TextChanged);
            this.txtFacets.Validating += new System.ComponentModel.CancelEventHandler(this.txtFacets_Validating);
            this.txtFacets.Validated += new System.EventHandler(this.txtFacets_Validated);
            // 
            // lblFacets
            // 
            this.lblFacets.AutoSize = true;
            this.lblFacets.Location = new System.Drawing.Point(38, 188);
            this.lblFacets.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.lblFacets.Name = "lblFacets";
            this.lblFacets.Size = new System.Drawing.Size(416, 25);
            this.lblFacets.TabIndex = 8;
            this.lblFacets.Text = "Facets (e.g <xs:maxLength value =\"100\"/>";
            // 
            // txtNewUpperBound
            // 
            this.txtNewUpperBound.Location = new System.Drawing.Point(712, 121);
            this.txtNewUpperBound.Margin = new System.Windows.Forms.Padding(6);
            this.txtNewUpperBound.Name = "txtNewUpperBound";
            this.txtNewUpperBound.Size = new System.Drawing.Size(146, 31);
            this.txtNewUpperBound.TabIndex = 7;
            this.txtNewUpperBound.Validating += new System.ComponentModel.CancelEventHandler(this.txtNewUpperBound_Validating);
            this.txtNewUpperBound.Validated += new System.EventHandler(this.txtNewUpperBound_Validated);
            // 
            // txtNewLowerBound
            // 
            this.txtNewLowerBound.Location = new System.Drawing.Point(712, 48);
            this.txtNewLowerBound.Margin = new System.Windows.Forms.Padding(6);
            this.txtNewLowerBound.Name = "txtNewLowerBound";
            this.txtNewLowerBound.Size = new System.Drawing.Size(146, 31);
            this.txtNewLowerBound.TabIndex = 6;
            this.txtNewLowerBound.TextChanged += new System.EventHandler(this.txtNewLowerBound_TextChanged);
            this.txtNewLowerBound.Validating += new System.ComponentModel.CancelEventHandler(this.txtNewLowerBound_Validating);
            this.txtNewLowerBound.Validated += new System.EventHandler(this.txtNewLowerBound_Validated);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(450, 127);
            this.label2.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(224, 25);
            this.label2.TabIndex = 5;
            this.label2.Text = "Modified Upper bound";
            this.label2.Click += new System.EventHandler(this.label2_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(450, 48);
            this.label1.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(224, 25);
            this.label1.TabIndex = 4;
            this.label1.Text = "Modified Lower bound";
            this.label1.Click += new System.EventHandler(this.label1_Click_2);
            // 
            // txtUpperBound
            // 
            this.txtUpperBound.Enabled = false;
            this.txtUpperBound.Location = new System.Drawing.Point(256, 121);
            this.txtUpperBound.Margin = new System.Windows.Forms.Padding(6);
            this.txtUpperBound.Name = "txtUpperBound";
            this.txtUpperBound.Size = new System.Drawing.Size(146, 31);
            this.txtUpperBound.TabIndex = 3;
            // 
            // txtLowerBound
            // 
            this.txtLowerBound.Enabled = false;
            this.txtLowerBound.Location = new System.Drawing.Point(256, 48);
            this.txtLowerBound.Margin = new System.Windows.Forms.Padding(6);
            this.txtLowerBound.Name = "txtLowerBound";
            this.txtLowerBound.Size = new System.Drawing.Size(146, 31);
            this.txtLowerBound.TabIndex = 2;
            this.txtLowerBound.TextChanged += new System.EventHandler(this.txtLowerBound_TextChanged);
            // 
            // lblUpperbound
            // 
            this.lblUpperbound.AutoSize = true;
            this.lblUpperbound.Location = new System.Drawing.Point(38, 127);
            this.lblUpperbound.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.lblUpperbound.Name = "lblUpperbound";
            this.lblUpperbound.Size = new System.Drawing.Size(216, 25);
            this.lblUpperbound.TabIndex = 1;
            this.lblUpperbound.Text = "Original Upper bound";
            // 
            // lblLowerBound
            // 
            this.lblLowerBound.AutoSize = true;
            this.lblLowerBound.Location = new System.Drawing.Point(38, 48);
            this.lblLowerBound.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.lblLowerBound.Name = "lblLowerBound";
            this.lblLowerBound.Size = new System.Drawing.Size(209, 25);
            this.lblLowerBound.TabIndex = 0;
            this.lblLowerBound.Text = "Original lower bound";
            this.lblLowerBound.Click += new System.EventHandler(this.label1_Click_1);
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.panel2);
            this.tabPage2.Controls.Add(this.panel1);
            this.tabPage2.Location = new System.Drawing.Point(8, 39);
            this.tabPage2.Margin = new System.Windows.Forms.Padding(6);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Padding = new System.Windows.Forms.Padding(6);
            this.tabPage2.Size = new System.Drawing.Size(1082, 638);
            this.tabPage2.TabIndex = 1;
            this.tabPage2.Text = "Datatype";
            this.tabPage2.UseVisualStyleBackColor = true;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.list);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel2.Location = new System.Drawing.Point(6, 64);
            this.panel2.Margin = new System.Windows.Forms.Padding(6);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(1070, 568);
            this.panel2.TabIndex = 1;
            // 
            // list
            // 
            this.list.CheckBoxes = true;
            this.list.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.Litteral});
            this.list.ContextMenuStrip = this.menuSelect;
            this.list.Dock = System.Windows.Forms.DockStyle.Fill;
            this.list.FullRowSelect = true;
            this.list.Location = new System.Drawing.Point(0, 0);
            this.list.Margin = new System.Windows.Forms.Padding(6);
            this.list.Name = "list";
            this.list.Size = new System.Drawing.Size(1070, 568);
            this.list.TabIndex = 0;
            this.list.UseCompatibleStateImageBehavior = false;
            this.list.View = System.Windows.Forms.View.Details;
            this.list.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.list_ItemChecked);
            this.list.SelectedIndexChanged += new System.EventHandler(this.list_SelectedIndexChanged);
            this.list.MouseDown += new System.Windows.Forms.MouseEventHandler(this.list_MouseDown);
            // 
            // Litteral
            // 
            this.Litteral.Text = "Literal";
            this.Litteral.Width = 302;
            // 
            // menuSelect
            // 
            this.menuSelect.ImageScalingSize = new System.Drawing.Size(32, 32);
            this.menuSelect.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuItem1,
            this.toolStripMenuItem2});
            this.menuSelect.Name = "menuSelect";
            this.menuSelect.Size = new System.Drawing.Size(213, 76);
            this.menuSelect.Opening += new System.ComponentModel.CancelEventHandler(this.menuSelect_Opening);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(212, 36);
            this.toolStripMenuItem1.Text = "Select all";
            this.toolStripMenuItem1.Click += new System.EventHandler(this.toolStripMenuItem1_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(212, 36);
            this.toolStripMenuItem2.Text = "Deselect all";
            this.toolStripMenuItem2.Click += new System.EventHandler(this.toolStripMenuItem2_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.txtDataType);
            this.panel1.Controls.Add(this.lblDataType);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(6, 6);
            this.panel1.Margin = new System.Windows.Forms.Padding(6);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(1070, 58);
            this.panel1.TabIndex = 0;
            // 
            // txtDataType
            // 
            this.txtDataType.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.txtDataType.Location = new System.Drawing.Point(100, 10);
            this.txtDataType.Margin = new System.Windows.Forms.Padding(6);
            this.txtDataType.Name = "txtDataType";
            this.txtDataType.Size = new System.Drawing.Size(862, 31);
            this.txtDataType.TabIndex = 1;
            // 
            // lblDataType
            // 
            this.lblDataType.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblDataType.AutoSize = true;
            this.lblDataType.Location = new System.Drawing.Point(0, 10);
            this.lblDataType.Margin = new System.Windows.Forms.Padding(6, 0, 6, 0);
            this.lblDataType.Name = "lblDataType";
            this.lblDataType.Size = new System.Drawing.Size(98, 25);
            this.lblDataType.TabIndex = 0;
            this.lblDataType.Text = "Datatype";
            this.lblDataType.Click += new System.EventHandler(this.label1_Click);
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.panel4);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel3.Location = new System.Drawing.Point(0, 685);
            this.panel3.Margin = new System.Windows.Forms.Padding(6);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(1098, 69);
            this.panel3.TabIndex = 4;
            // 
            // panel4
            // 
            this.panel4.Controls.Add(this.cmdClose);
            this.panel4.Dock = System.Windows.Forms.DockStyle.Right;
            this.panel4.Location = new System.Drawing.Point(724, 0);
            this.panel4.Margin = new System.Windows.Forms.Padding(6);
            this.panel4.Name = "panel4";
            this.panel4.Size = new System.Drawing.Size(374, 69);
            this.panel4.TabIndex = 0;
            // 
            // cmdClose
            // 
            this.cmdClose.Location = new System.Drawing.Point(130, 6);
            this.cmdClose.Margin = new System.Windows.Forms.Padding(6);
            this.cmdClose.Name = "cmdClose";
            this.cmdClose.Size = new System.Drawing.Size(238, 60);
            this.cmdClose.TabIndex = 0;
            this.cmdClose.Text = "Close";
            this.cmdClose.UseVisualStyleBackColor = true;
            this.cmdClose.Click += new System.EventHandler(this.cmdClose_Click);
            // 
            // AttributeOption
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(12F, 25F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1098, 754);
            this.Controls.Add(this.tabAtrOptin);
            this.Controls.Add(this.panel3);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(6);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AttributeOption";
            this.Text = "Attribute Options";
            this.Load += new System.EventHandler(this.AttributeOption_Load);
            this.tabAtrOptin.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage1.PerformLayout();
            this.tabPage2.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.menuSelect.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel3.ResumeLayout(false);
            this.panel4.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.TabControl tabAtrOptin;
        private System.Windows.Forms.TabPage tabPage1;
        private System.Windows.Forms.TabPage tabPage2;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label lblDataType;
        private System.Windows.Forms.ListView list;
        private System.Windows.Forms.TextBox txtDataType;
        private System.Windows.Forms.ColumnHeader Litteral;
        private System.Windows.Forms.Label lblLowerBound;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtUpperBound;
        private System.Windows.Forms.TextBox txtLowerBound;
        private System.Windows.Forms.Label lblUpperbound;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox txtNewUpperBound;
        private System.Windows.Forms.TextBox txtNewLowerBound;
        private System.Windows.Forms.Panel panel3;
        private System.Windows.Forms.Panel panel4;
        private System.Windows.Forms.Button cmdClose;
        private System.Windows.Forms.ContextMenuStrip menuSelect;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem2;
        private System.Windows.Forms.TextBox txtFacets;
        private System.Windows.Forms.Label lblFacets;
    }
}
