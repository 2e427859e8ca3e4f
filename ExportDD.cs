/*
 * Lets the user export the data dictionary of the model held by the conversion manager to Word,
 * Excel, CSV or RST, and reports whether it worked. On load, the Word profiles from the exporter's
 * configuration fill the profile list and the saved path fills the directory box. The Export
 * button checks what the chosen target needs, calls the matching exporter and reports its boolean
 * result in the log and in a message box. The caller must set conversionManager before Export is
 * clicked, otherwise the export stops with an error message.
 */
using System;
using System.Windows.Forms;

namespace D2_Conversion
{
    /// <summary>
    /// exports the data dictionary of the loaded model to Word, Excel, CSV or RST
    /// </summary>
    public class ExportDD : System.Windows.Forms.Form
    {
        /// <summary>
        /// set by the caller after construction; the export reads both the model and the log from
        /// it.
        /// </summary>
        public ConversionManager conversionManager;
        /// <summary>
        /// kept for the life of the form because the profile names loaded at Load are the ones
        /// later passed back to this same instance's Export.
        /// </summary>
        private ExportToWord m_exportToWord = new ExportToWord();

        private System.Windows.Forms.RadioButton rbWord;
        private System.Windows.Forms.RadioButton rbExcel;
        private System.Windows.Forms.RadioButton rbCsv;
        private System.Windows.Forms.RadioButton rbRst;
        private System.Windows.Forms.ComboBox cboProfile;
        private System.Windows.Forms.CheckBox chkWholeModel;
        private System.Windows.Forms.Label lblPath;
        private System.Windows.Forms.TextBox txtPath;
        private System.Windows.Forms.Button cmdPath;
        private System.Windows.Forms.Button cmdExport;
        private System.Windows.Forms.Button cmdClose;
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog;

        public ExportDD()
        {
            InitializeComponent();
        }

        private void ExportDD_Load(object sender, EventArgs e)
        {
            // profiles are only read after LoadConfig has run, and may still be null, which leaves
            // the profile list empty.
            m_exportToWord.LoadConfig();
            if (m_exportToWord.profiles != null)
            {
                foreach (string name in m_exportToWord.profiles.Keys)
                {
                    cboProfile.Items.Add(name);
                }
            }
            // with no profile loaded the list keeps no selection, so a Word export is later
            // refused with a message instead of being attempted.
            if (cboProfile.Items.Count > 0)
            {
                cboProfile.SelectedIndex = 0;
            }
            // the directory box starts from the saved setting; only the CSV and RST exports read
            // it.
            txtPath.Text = D2_Conversion.Properties.Settings.Default.SavePath;
        }

        private void cmdPath_Click(object sender, EventArgs e)
        {
            // the box only changes when the dialog is confirmed, so cancelling keeps whatever path
            // was typed.
            if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
            {
                txtPath.Text = folderBrowserDialog.SelectedPath;
            }
        }

        private void cmdExport_Click(object sender, EventArgs e)
        {
            // checked first because both the failure and the success reporting below write to
            // conversionManager.Log.
            if (conversionManager == null || conversionManager.Umlmodel == null)
            {
                MessageBox.Show("No model is loaded. Please select an XMI file first.",
                    "Export Dictionary", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            UmlModel model = conversionManager.Umlmodel;
            // each branch that reaches the report below assigns this, either from an exporter or
            // as false in the catch block.
            bool exported;
            try
            {
                if (rbWord.Checked)
                {
                    // the list is a drop-down list, so SelectedItem is null only when no profile
                    // was loaded at all.
                    if (cboProfile.SelectedItem == null)
                    {
                        MessageBox.Show("No profile for the Word export found in the configuration file!",
                            "Export Dictionary", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                    exported = m_exportToWord.Export(model, (string)cboProfile.SelectedItem);
                }
                else if (rbExcel.Checked)
                {
                    exported = new ExportToExcel().Export(model);
                }
                else
                {
                    // only CSV and RST write into a directory; the path is checked for being
                    // empty, not for existing.
                    if (txtPath.Text.Length == 0)
                    {
                        MessageBox.Show("No target directory specified!",
                            "Export Dictionary", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        return;
                    }
                    // when neither Word, Excel nor CSV is checked, RST runs; the check box decides
                    // whether the whole model is exported.
                    if (rbCsv.Checked)
                        exported = new ExportToCsv().Export(model, chkWholeModel.Checked, txtPath.Text);
                    else
                        exported = new ExportToRst().Export(model, chkWholeModel.Checked, txtPath.Text);
                }
            }
            catch (Exception ex)
            {
                // an exception from any exporter is logged with its message and then reported like
                // a false result.
                conversionManager.Log.write("the export of the data dictionary failed. " + ex.Message, logLevel.Error);
                exported = false;
            }

            if (exported)
            {
                conversionManager.Log.write("the data dictionary was exported", logLevel.Info);
                MessageBox.Show("The data dictionary was exported successfully.",
                    "Export Dictionary", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
            {
                MessageBox.Show("The export of the data dictionary failed!\nPlease refer to the log for further information.",
                    "Export Dictionary", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void cmdClose_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void InitializeComponent()
        {
            this.rbWord = new System.Windows.Forms.RadioButton();
            this.rbExcel = new System.Windows.Forms.RadioButton();
            this.rbCsv = new System.Windows.Forms.RadioButton();
            this.rbRst = new System.Windows.Forms.RadioButton();
            this.cboProfile = new System.Windows.Forms.ComboBox();
            this.chkWholeModel = new System.Windows.Forms.CheckBox();
            this.lblPath = new System.Windows.Forms.Label();
            this.txtPath = new System.Windows.Forms.TextBox();
            this.cmdPath = new System.Windows.Forms.Button();
            this.cmdExport = new System.Windows.Forms.Button();
            this.cmdClose = new System.Windows.Forms.Button();
            this.folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.SuspendLayout();
            // 
            // rbWord
            // 
            this.rbWord.AutoSize = true;
            this.rbWord.Checked = true;
            this.rbWord.Location = new System.Drawing.Point(12, 12);
            this.rbWord.Name = "rbWord";
            this.rbWord.Text = "Word, profile:";
            // 
            // cboProfile
            // 
            this.cboProfile.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboProfile.Location = new System.Drawing.Point(120, 10);
            this.cboProfile.Name = "cboProfile";
            this.cboProfile.Size = new System.Drawing.Size(260, 21);
            // 
            // rbExcel
            // 
            this.rbExcel.AutoSize = true;
            this.rbExcel.Location = new System.Drawing.Point(12, 40);
            this.rbExcel.Name = "rbExcel";
            this.rbExcel.Text = "Excel";
            // 
            // rbCsv
            // 
            this.rbCsv.AutoSize = true;
            this.rbCsv.Location = new System.Drawing.Point(12, 68);
            this.rbCsv.Name = "rbCsv";
            this.rbCsv.Text = "CSV";
            // 
            // rbRst
            // 
            this.rbRst.AutoSize = true;
            this.rbRst.Location = new System.Drawing.Point(12, 96);
            this.rbRst.Name = "rbRst";
            this.rbRst.Text = "RST";
            // 
            // chkWholeModel
            // 
            this.chkWholeModel.AutoSize = true;
            this.chkWholeModel.Location = new System.Drawing.Point(12, 126);
            this.chkWholeModel.Name = "chkWholeModel";
            this.chkWholeModel.Text = "Export the whole model (CSV and RST)";
            // 
            // lblPath
            // 
            this.lblPath.AutoSize = true;
            this.lblPath.Location = new System.Drawing.Point(12, 158);
            this.lblPath.Name = "lblPath";
            this.lblPath.Text = "Directory for the CSV and RST files";
            // 
            // txtPath
            // 
            this.txtPath.Location = new System.Drawing.Point(12, 176);
            this.txtPath.Name = "txtPath";
            this.txtPath.Size = new System.Drawing.Size(310, 20);
            // 
            // cmdPath
            // 
            this.cmdPath.Location = new System.Drawing.Point(328, 174);
            this.cmdPath.Name = "cmdPath";
            this.cmdPath.Size = new System.Drawing.Size(52, 24);
            this.cmdPath.Text = "<<";
            this.cmdPath.Click += new System.EventHandler(this.cmdPath_Click);
            // 
            // cmdExport
            // 
            this.cmdExport.Location = new System.Drawing.Point(214, 212);
            this.cmdExport.Name = "cmdExport";
            this.cmdExport.Size = new System.Drawing.Size(80, 24);
            this.cmdExport.Text = "Export";
            this.cmdExport.Click += new System.EventHandler(this.cmdExport_Click);
            // 
            // cmdClose
            // 
            this.cmdClose.Location = new System.Drawing.Point(300, 212);
            this.cmdClose.Name = "cmdClose";
            this.cmdClose.Size = new System.Drawing.Size(80, 24);
            this.cmdClose.Text = "Close";
            this.cmdClose.Click += new System.EventHandler(this.cmdClose_Click);
            // 
            // ExportDD
            // 
            this.ClientSize = new System.Drawing.Size(394, 248);
            this.Controls.Add(this.rbWord);
            this.Controls.Add(this.cboProfile);
            this.Controls.Add(this.rbExcel);
            this.Controls.Add(this.rbCsv);
            this.Controls.Add(this.rbRst);
            this.Controls.Add(this.chkWholeModel);
            this.Controls.Add(this.lblPath);
            this.Controls.Add(this.txtPath);
            this.Controls.Add(this.cmdPath);
            this.Controls.Add(this.cmdExport);
            this.Controls.Add(this.cmdClose);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ExportDD";
            this.Text = "Export Dictionary";
            this.Load += new System.EventHandler(this.ExportDD_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
