/*
 * Hosts the desktop window that turns a UML model exported as an XMI file into XML Schema files.
 * On load it reads Config.xml to build a logger and a ConversionManager, and registers the
 * configured namespace packages and simple types. Picking an XMI file checks that its packages
 * match those namespaces, loads the model and fills the read-only model fields. The Selection tab
 * rebuilds a tri-state tree from the loaded model each time it is shown, and its context menu
 * saves or loads that selection as XML. Start copies the namespace and schema name into the
 * manager, confirms the output folder and any overwrites, then runs generation while progress
 * events from the manager drive the bar and the log tab.
 */
using System;
using System.Xml;
using System.IO;
using System.Collections.Generic;
using System.Linq;


using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using Prilelix.BIPortal.UserAdmin.Controls.ImageTriStateTreeView; 

namespace D2_Conversion
{
	/// <summary>
	/// Summary description for MainForm.
	/// </summary>
	public class DATEX2_MainDialog : System.Windows.Forms.Form
	{
		/// <summary>
		/// Bare file name handed to Help.ShowHelp; menuItem9_Click first checks that it exists in
		/// the application startup directory.
		/// </summary>
		private const string helpfile = "DATEX 2 Conversion.chm";
		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuItem1;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem menuItem3;
		private System.Windows.Forms.MenuItem menuItem4;
		private System.Windows.Forms.MenuItem menuItem5;
		private System.Windows.Forms.MenuItem menuItem6;
		private System.Windows.Forms.MenuItem menuItem7;
		private System.Windows.Forms.MenuItem menuItem8;
		private System.Windows.Forms.MenuItem menuItem9;
		private System.Windows.Forms.MenuItem menuItem10;
		private System.Windows.Forms.MenuItem menuItem11;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.OpenFileDialog openXMIDialog1;
		/// <summary>
		/// Created in the Load handler from the configured log level; it stays null if Config.xml
		/// cannot be read, which is why Exit_Click tests it.
		/// </summary>
		private Logging m_log;
		/// <summary>
		/// Built in the Load handler rather than the designer, then placed on the Selection tab;
		/// its node count tells Start_Click whether a selection exists.
		/// </summary>
		private ImageTriStateTreeView m_ctlTriStateTreeView;
		/// <summary>
		/// Created in the Load handler and shared with ExportDD; it is null until Config.xml has
		/// been read, so handlers that can run earlier check it first.
		/// </summary>
		public ConversionManager m_conversionManager;
		private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
		private System.Windows.Forms.Panel panelProgress;
		private System.Windows.Forms.GroupBox grpProgress;
		private System.Windows.Forms.ProgressBar PackConProg;
		private System.Windows.Forms.Panel panelCommands;
		private System.Windows.Forms.Panel panelCommandsLeft;
		private System.Windows.Forms.Button Reset;
		private System.Windows.Forms.Button Exit;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Button CheckModel;
		private System.Windows.Forms.Button Start;
		private System.Windows.Forms.Panel panelMain;
		private System.Windows.Forms.TabControl tabControl;
		private System.Windows.Forms.TabPage tabPage1;
		private System.Windows.Forms.TabPage tabPage2;
		private System.Windows.Forms.TabPage tabPage3;
		private System.Windows.Forms.TextBox txtLog;
		private System.Windows.Forms.ImageList imageList1;

		/// <summary>
		/// Progress bookkeeping for the tree build: max is the model's package count and step
		/// counts visited packages, giving step / max * 100 percent.
		/// </summary>
		private int max = 0;
		private int step = 0;
		private System.Windows.Forms.Panel panelFiles;
		private System.Windows.Forms.Panel panelFilesFile;
		private System.Windows.Forms.Panel panelFilesButtons;
		private System.Windows.Forms.TextBox outPath;
		private System.Windows.Forms.TextBox XMI_file;
		private System.Windows.Forms.Label outPathTxt;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button PathDlg;
		private System.Windows.Forms.Button XMIDlg;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Panel panelConfig;
		private System.Windows.Forms.GroupBox groupBox4;
		private System.Windows.Forms.TextBox txtSchemaName;
		private System.Windows.Forms.Label lblSchemaName;
		private System.Windows.Forms.TextBox txtNamespace;
		private System.Windows.Forms.Label lblNamespace;
		private System.Windows.Forms.CheckBox chkComments;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.TextBox txtXMIVersion;
		private System.Windows.Forms.Label lblXMIVersion;
		private System.Windows.Forms.TextBox txtExtensionLevel;
		private System.Windows.Forms.Label lblExtensionLevel;
		private System.Windows.Forms.TextBox txtExtensionVersion;
		private System.Windows.Forms.Label lblExtensionVersion;
		private System.Windows.Forms.TextBox txtExtensionName;
		private System.Windows.Forms.Label lblExtensionName;
		private System.Windows.Forms.TextBox txtModelBaseVersion;
		private System.Windows.Forms.Label lblBaseVersion;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ContextMenuStrip contextSelection;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuSave;
		private System.Windows.Forms.ToolStripMenuItem toolStripMenuLoad;
		private System.Windows.Forms.SaveFileDialog saveSelectionDialog;
		private System.Windows.Forms.OpenFileDialog openSelectionDialog;
		private System.Windows.Forms.ImageList treeViewImageList;
		internal System.Windows.Forms.ImageList StateImageList;
		private System.Windows.Forms.MenuItem menuItemExportDD;
		private System.Windows.Forms.TextBox txtModelVersion;
		private System.Windows.Forms.Label lblModelVersion;

		private Dictionary<string, TreeNode> m_Nodesd2Components;




		/// <summary>
		/// Builds only the controls; the logger, conversion manager and tree view are created later
		/// in the Load handler.
		/// </summary>
		public DATEX2_MainDialog()
		{
			
			
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Components created with this.components, such as the main menu, image lists and
			// context menu, are released only on an explicit dispose.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Menu item Index values set here are relied on elsewhere, because handlers reach items by
		/// position: MenuItems[0].MenuItems[0], [1] and [3] are the select-file, select-path and
		/// start items.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DATEX2_MainDialog));
			this.mainMenu1 = new System.Windows.Forms.MainMenu(this.components);
			this.menuItem1 = new System.Windows.Forms.MenuItem();
			this.menuItem2 = new System.Windows.Forms.MenuItem();
			this.menuItem3 = new System.Windows.Forms.MenuItem();
			this.menuItem4 = new System.Windows.Forms.MenuItem();
			this.menuItem5 = new System.Windows.Forms.MenuItem();
			this.menuItemExportDD = new System.Windows.Forms.MenuItem();
			this.menuItem6 = new System.Windows.Forms.MenuItem();
			this.menuItem7 = new System.Windows.Forms.MenuItem();
			this.menuItem8 = new System.Windows.Forms.MenuItem();
			this.menuItem9 = new System.Windows.Forms.MenuItem();
			this.menuItem10 = new System.Windows.Forms.MenuItem();
			this.menuItem11 = new System.Windows.Forms.MenuItem();
			this.panel1 = new System.Windows.Forms.Panel();
			this.openXMIDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
			this.panelProgress = new System.Windows.Forms.Panel();
			this.grpProgress = new System.Windows.Forms.GroupBox();
			this.PackConProg = new System.Windows.Forms.ProgressBar();
			this.panelCommands = new System.Windows.Forms.Panel();
			this.panel2 = new System.Windows.Forms.Panel();
			this.CheckModel = new System.Windows.Forms.Button();
			this.Start = new System.Windows.Forms.Button();
			this.panelCommandsLeft = new System.Windows.Forms.Panel();
			this.Reset = new System.Windows.Forms.Button();
			this.Exit = new System.Windows.Forms.Button();
			this.panelMain = new System.Windows.Forms.Panel();
			this.tabControl = new System.Windows.Forms.TabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.panelConfig = new System.Windows.Forms.Panel();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.txtSchemaName = new System.Windows.Forms.TextBox();
			this.lblSchemaName = new System.Windows.Forms.Label();
			this.txtNamespace = new System.Windows.Forms.TextBox();
			this.lblNamespace = new System.Windows.Forms.Label();
			this.chkComments = new System.Windows.Forms.CheckBox();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.txtModelVersion = new System.Windows.Forms.TextBox();
			this.lblModelVersion = new System.Windows.Forms.Label();
			this.txtXMIVersion = new System.Windows.Forms.TextBox();
			this.lblXMIVersion = new System.Windows.Forms.Label();
			this.txtExtensionLevel = new System.Windows.Forms.TextBox();
			this.lblExtensionLevel = new System.Windows.Forms.Label();
			this.txtExtensionVersion = new System.Windows.Forms.TextBox();
			this.lblExtensionVersion = new System.Windows.Forms.Label();
			this.txtExtensionName = new System.Windows.Forms.TextBox();
			this.lblExtensionName = new System.Windows.Forms.Label();
			this.txtModelBaseVersion = new System.Windows.Forms.TextBox();
			this.lblBaseVersion = new System.Windows.Forms.Label();
			this.panelFiles = new System.Windows.Forms.Panel();
			this.panelFilesButtons = new System.Windows.Forms.Panel();
			this.PathDlg = new System.Windows.Forms.Button();
			this.XMIDlg = new System.Windows.Forms.Button();
			this.panelFilesFile = new System.Windows.Forms.Panel();
			this.label1 = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.label2 = new System.Windows.Forms.Label();
			this.outPath = new System.Windows.Forms.TextBox();
			this.XMI_file = new System.Windows.Forms.TextBox();
			this.outPathTxt = new System.Windows.Forms.Label();
			this.tabPage2 = new System.Windows.Forms.TabPage();
			this.tabPage3 = new System.Windows.Forms.TabPage();
			this.txtLog = new System.Windows.Forms.TextBox();
			this.StateImageList = new System.Windows.Forms.ImageList(this.components);
			this.contextSelection = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.toolStripMenuSave = new System.Windows.Forms.ToolStripMenuItem();
			this.toolStripMenuLoad = new System.Windows.Forms.ToolStripMenuItem();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.treeViewImageList = new System.Windows.Forms.ImageList(this.components);
			this.saveSelectionDialog = new System.Windows.Forms.SaveFileDialog();
			this.openSelectionDialog = new System.Windows.Forms.OpenFileDialog();
			this.panelProgress.SuspendLayout();
			this.grpProgress.SuspendLayout();
			this.panelCommands.SuspendLayout();
			this.panel2.SuspendLayout();
			this.panelCommandsLeft.SuspendLayout();
			this.panelMain.SuspendLayout();
			this.tabControl.SuspendLayout();
			this.tabPage1.SuspendLayout();
			this.panelConfig.SuspendLayout();
			this.groupBox4.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.panelFiles.SuspendLayout();
			this.panelFilesButtons.SuspendLayout();
			this.panelFilesFile.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.tabPage3.SuspendLayout();
			this.contextSelection.SuspendLayout();
			this.SuspendLayout();
			// 
			// mainMenu1
			// 
			this.mainMenu1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuItem1,
																					  this.menuItem8});
			// 
			// menuItem1
			// 
			this.menuItem1.Index = 0;
			this.menuItem1.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuItem2,
																					  this.menuItem3,
																					  this.menuItem4,
																					  this.menuItem5,
                                                                                      this.menuItemExportDD,
																					  this.menuItem6,
																					  this.menuItem7});
			this.menuItem1.Text = "File";
			// 
			// menuItem2
			// 
			this.menuItem2.Index = 0;
			this.menuItem2.Text = "Select XMI file...";
			this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
			// 
			// menuItem3
			// 
			this.menuItem3.Index = 1;
			this.menuItem3.Text = "Select output path...";
			this.menuItem3.Click += new System.EventHandler(this.menuItem3_Click);
			// 
			// menuItem4
			// 
			this.menuItem4.Index = 2;
			this.menuItem4.Text = "-";
			// 
			// menuItem5
			// 
			this.menuItem5.Index = 3;
			this.menuItem5.Text = "Start Conversion...";
			this.menuItem5.Click += new System.EventHandler(this.menuItem5_Click);
			// 
            // menuItemExportDD
            // 
            this.menuItemExportDD.Index = 4;
            this.menuItemExportDD.Shortcut = System.Windows.Forms.Shortcut.F11;
            this.menuItemExportDD.Text = "Export Dictionary...";
            this.menuItemExportDD.Click += new System.EventHandler(this.menuItemExportDD_Click);
            // 
			// menuItem6
			// 
			this.menuItem6.Index = 5;
			this.menuItem6.Text = "-";
			// 
			// menuItem7
			// 
			this.menuItem7.Index = 6;
			this.menuItem7.Text = "Exit";
			this.menuItem7.Click += new System.EventHandler(this.menuItem7_Click);
			// 
			// menuItem8
			// 
			this.menuItem8.Index = 1;
			this.menuItem8.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					  this.menuItem9,
																					  this.menuItem10,
																					  this.menuItem11});
			this.menuItem8.Text = "?";
			// 
			// menuItem9
			// 
			this.menuItem9.Index = 0;
			this.menuItem9.Text = "Help...";
			this.menuItem9.Click += new System.EventHandler(this.menuItem9_Click);
			// 
			// menuItem10
			// 
			this.menuItem10.Index = 1;
			this.menuItem10.Text = "-";
			// 
			// menuItem11
			// 
			this.menuItem11.Index = 2;
			this.menuItem11.Text = "About DATEX II Conversion";
			this.menuItem11.Click += new System.EventHandler(this.menuItem11_Click);
			// 
			// panel1
			// 
			this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
			this.panel1.Location = new System.Drawing.Point(0, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(554, 2);
			this.panel1.TabIndex = 0;
			// 
			// openXMIDialog1
			// 
			this.openXMIDialog1.DefaultExt = "*.XML";
			this.openXMIDialog1.Filter = "EA XMI file (*.xml)|*.xml";
			this.openXMIDialog1.Title = "Select the XMI file";
			// 
			// panelProgress
			// 
			this.panelProgress.Controls.Add(this.grpProgress);
			this.panelProgress.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panelProgress.Location = new System.Drawing.Point(0, 470);
			this.panelProgress.Name = "panelProgress";
			this.panelProgress.Size = new System.Drawing.Size(554, 60);
			this.panelProgress.TabIndex = 25;
			// 
			// grpProgress
			// 
			this.grpProgress.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.grpProgress.BackColor = System.Drawing.SystemColors.Control;
			this.grpProgress.Controls.Add(this.PackConProg);
			this.grpProgress.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.grpProgress.Location = new System.Drawing.Point(0, 8);
			this.grpProgress.Name = "grpProgress";
			this.grpProgress.Size = new System.Drawing.Size(554, 52);
			this.grpProgress.TabIndex = 15;
			this.grpProgress.TabStop = false;
			this.grpProgress.Text = "Progress";
			// 
			// PackConProg
			// 
			this.PackConProg.Dock = System.Windows.Forms.DockStyle.Fill;
			this.PackConProg.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.PackConProg.Location = new System.Drawing.Point(3, 16);
			this.PackConProg.Name = "PackConProg";
			this.PackConProg.Size = new System.Drawing.Size(548, 33);
			this.PackConProg.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
			this.PackConProg.TabIndex = 28;
			// 
			// panelCommands
			// 
			this.panelCommands.Controls.Add(this.panel2);
			this.panelCommands.Controls.Add(this.panelCommandsLeft);
			this.panelCommands.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panelCommands.Location = new System.Drawing.Point(0, 530);
			this.panelCommands.Name = "panelCommands";
			this.panelCommands.Size = new System.Drawing.Size(554, 34);
			this.panelCommands.TabIndex = 26;
			// 
			// panel2
			// 
			this.panel2.Controls.Add(this.CheckModel);
			this.panel2.Controls.Add(this.Start);
			this.panel2.Dock = System.Windows.Forms.DockStyle.Right;
			this.panel2.Location = new System.Drawing.Point(258, 0);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(296, 34);
			this.panel2.TabIndex = 3;
			// 
			// CheckModel
			// 
			this.CheckModel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.CheckModel.Location = new System.Drawing.Point(127, 3);
			this.CheckModel.Name = "CheckModel";
			this.CheckModel.Size = new System.Drawing.Size(80, 24);
			this.CheckModel.TabIndex = 25;
			this.CheckModel.Text = "CheckModel";
			this.CheckModel.Click += new System.EventHandler(this.CheckModel_Click);
			// 
			// Start
			// 
			this.Start.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.Start.Location = new System.Drawing.Point(213, 3);
			this.Start.Name = "Start";
			this.Start.Size = new System.Drawing.Size(80, 24);
			this.Start.TabIndex = 24;
			this.Start.Text = "Start";
			this.Start.Click += new System.EventHandler(this.Start_Click);
			// 
			// panelCommandsLeft
			// 
			this.panelCommandsLeft.Controls.Add(this.Reset);
			this.panelCommandsLeft.Controls.Add(this.Exit);
			this.panelCommandsLeft.Dock = System.Windows.Forms.DockStyle.Left;
			this.panelCommandsLeft.Location = new System.Drawing.Point(0, 0);
			this.panelCommandsLeft.Name = "panelCommandsLeft";
			this.panelCommandsLeft.Size = new System.Drawing.Size(224, 34);
			this.panelCommandsLeft.TabIndex = 1;
			// 
			// Reset
			// 
			this.Reset.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.Reset.Location = new System.Drawing.Point(89, 3);
			this.Reset.Name = "Reset";
			this.Reset.Size = new System.Drawing.Size(80, 24);
			this.Reset.TabIndex = 14;
			this.Reset.Text = "Reset";
			this.Reset.Click += new System.EventHandler(this.Reset_Click);
			// 
			// Exit
			// 
			this.Exit.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.Exit.Location = new System.Drawing.Point(3, 3);
			this.Exit.Name = "Exit";
			this.Exit.Size = new System.Drawing.Size(80, 24);
			this.Exit.TabIndex = 12;
			this.Exit.Text = "Exit";
			this.Exit.Click += new System.EventHandler(this.Exit_Click);
			// 
			// panelMain
			// 
			this.panelMain.Controls.Add(this.tabControl);
			this.panelMain.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelMain.Location = new System.Drawing.Point(0, 2);
			this.panelMain.Name = "panelMain";
			this.panelMain.Size = new System.Drawing.Size(554, 468);
			this.panelMain.TabIndex = 27;
			// 
			// tabControl
			// 
			this.tabControl.Controls.Add(this.tabPage1);
			this.tabControl.Controls.Add(this.tabPage2);
			this.tabControl.Controls.Add(this.tabPage3);
			this.tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tabControl.Location = new System.Drawing.Point(0, 0);
			this.tabControl.Name = "tabControl";
			this.tabControl.SelectedIndex = 0;
			this.tabControl.Size = new System.Drawing.Size(554, 468);
			this.tabControl.TabIndex = 0;
			this.tabControl.Selected += new System.Windows.Forms.TabControlEventHandler(this.tabControl_Selected);
			// 
			// tabPage1
			// 
			this.tabPage1.BackColor = System.Drawing.SystemColors.Control;
			this.tabPage1.Controls.Add(this.panelConfig);
			this.tabPage1.Controls.Add(this.panelFiles);
			this.tabPage1.Location = new System.Drawing.Point(4, 22);
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.Padding = new System.Windows.Forms.Padding(3);
			this.tabPage1.Size = new System.Drawing.Size(546, 442);
			this.tabPage1.TabIndex = 0;
			this.tabPage1.Text = "Configuration";
			// 
			// panelConfig
			// 
			this.panelConfig.BackColor = System.Drawing.SystemColors.Control;
			this.panelConfig.Controls.Add(this.groupBox4);
			this.panelConfig.Controls.Add(this.groupBox3);
			this.panelConfig.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelConfig.Location = new System.Drawing.Point(3, 160);
			this.panelConfig.Name = "panelConfig";
			this.panelConfig.Size = new System.Drawing.Size(540, 279);
			this.panelConfig.TabIndex = 30;
			// 
			// groupBox4
			// 
			this.groupBox4.Controls.Add(this.txtSchemaName);
			this.groupBox4.Controls.Add(this.lblSchemaName);
			this.groupBox4.Controls.Add(this.txtNamespace);
			this.groupBox4.Controls.Add(this.lblNamespace);
			this.groupBox4.Controls.Add(this.chkComments);
			this.groupBox4.Location = new System.Drawing.Point(9, 118);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.Size = new System.Drawing.Size(517, 97);
			this.groupBox4.TabIndex = 30;
			this.groupBox4.TabStop = false;
			this.groupBox4.Text = "Configuration";
			// 
			// txtSchemaName
			// 
			this.txtSchemaName.Location = new System.Drawing.Point(88, 68);
			this.txtSchemaName.Name = "txtSchemaName";
			this.txtSchemaName.ReadOnly = true;
			this.txtSchemaName.Size = new System.Drawing.Size(416, 20);
			this.txtSchemaName.TabIndex = 20;
			// 
			// lblSchemaName
			// 
			this.lblSchemaName.AutoSize = true;
			this.lblSchemaName.Location = new System.Drawing.Point(6, 71);
			this.lblSchemaName.Name = "lblSchemaName";
			this.lblSchemaName.Size = new System.Drawing.Size(78, 13);
			this.lblSchemaName.TabIndex = 19;
			this.lblSchemaName.Text = "Schema name:";
			// 
			// txtNamespace
			// 
			this.txtNamespace.Location = new System.Drawing.Point(88, 42);
			this.txtNamespace.Name = "txtNamespace";
			this.txtNamespace.ReadOnly = true;
			this.txtNamespace.Size = new System.Drawing.Size(416, 20);
			this.txtNamespace.TabIndex = 18;
			// 
			// lblNamespace
			// 
			this.lblNamespace.AutoSize = true;
			this.lblNamespace.Location = new System.Drawing.Point(6, 45);
			this.lblNamespace.Name = "lblNamespace";
			this.lblNamespace.Size = new System.Drawing.Size(67, 13);
			this.lblNamespace.TabIndex = 17;
			this.lblNamespace.Text = "Namespace:";
			// 
			// chkComments
			// 
			this.chkComments.AutoSize = true;
			this.chkComments.Location = new System.Drawing.Point(8, 19);
			this.chkComments.Name = "chkComments";
			this.chkComments.Size = new System.Drawing.Size(221, 17);
			this.chkComments.TabIndex = 16;
			this.chkComments.Text = "Generate with definitions (documentation)";
			this.chkComments.UseVisualStyleBackColor = true;
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.Add(this.txtModelVersion);
			this.groupBox3.Controls.Add(this.lblModelVersion);
			this.groupBox3.Controls.Add(this.txtXMIVersion);
			this.groupBox3.Controls.Add(this.lblXMIVersion);
			this.groupBox3.Controls.Add(this.txtExtensionLevel);
			this.groupBox3.Controls.Add(this.lblExtensionLevel);
			this.groupBox3.Controls.Add(this.txtExtensionVersion);
			this.groupBox3.Controls.Add(this.lblExtensionVersion);
			this.groupBox3.Controls.Add(this.txtExtensionName);
			this.groupBox3.Controls.Add(this.lblExtensionName);
			this.groupBox3.Controls.Add(this.txtModelBaseVersion);
			this.groupBox3.Controls.Add(this.lblBaseVersion);
			this.groupBox3.Location = new System.Drawing.Point(9, 12);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(517, 103);
			this.groupBox3.TabIndex = 28;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "Model information";
			// 
			// txtModelVersion
			// 
			this.txtModelVersion.Location = new System.Drawing.Point(114, 64);
			this.txtModelVersion.Name = "txtModelVersion";
			this.txtModelVersion.ReadOnly = true;
			this.txtModelVersion.Size = new System.Drawing.Size(70, 20);
			this.txtModelVersion.TabIndex = 9;
			// 
			// lblModelVersion
			// 
			this.lblModelVersion.AutoSize = true;
			this.lblModelVersion.Location = new System.Drawing.Point(6, 67);
			this.lblModelVersion.Name = "lblModelVersion";
			this.lblModelVersion.Size = new System.Drawing.Size(45, 13);
			this.lblModelVersion.TabIndex = 8;
			this.lblModelVersion.Text = "Version:";
			// 
			// txtXMIVersion
			// 
			this.txtXMIVersion.Location = new System.Drawing.Point(114, 20);
			this.txtXMIVersion.Name = "txtXMIVersion";
			this.txtXMIVersion.ReadOnly = true;
			this.txtXMIVersion.Size = new System.Drawing.Size(70, 20);
			this.txtXMIVersion.TabIndex = 7;
			// 
			// lblXMIVersion
			// 
			this.lblXMIVersion.AutoSize = true;
			this.lblXMIVersion.Location = new System.Drawing.Point(6, 23);
			this.lblXMIVersion.Name = "lblXMIVersion";
			this.lblXMIVersion.Size = new System.Drawing.Size(66, 13);
			this.lblXMIVersion.TabIndex = 6;
			this.lblXMIVersion.Text = "XMI version:";
			// 
			// txtExtensionLevel
			// 
			this.txtExtensionLevel.Location = new System.Drawing.Point(295, 20);
			this.txtExtensionLevel.Name = "txtExtensionLevel";
			this.txtExtensionLevel.ReadOnly = true;
			this.txtExtensionLevel.Size = new System.Drawing.Size(85, 20);
			this.txtExtensionLevel.TabIndex = 5;
			// 
			// lblExtensionLevel
			// 
			this.lblExtensionLevel.AutoSize = true;
			this.lblExtensionLevel.Location = new System.Drawing.Point(196, 23);
			this.lblExtensionLevel.Name = "lblExtensionLevel";
			this.lblExtensionLevel.Size = new System.Drawing.Size(64, 13);
			this.lblExtensionLevel.TabIndex = 4;
			this.lblExtensionLevel.Text = "Model level:";
			// 
			// txtExtensionVersion
			// 
			this.txtExtensionVersion.Location = new System.Drawing.Point(295, 64);
			this.txtExtensionVersion.Name = "txtExtensionVersion";
			this.txtExtensionVersion.ReadOnly = true;
			this.txtExtensionVersion.Size = new System.Drawing.Size(209, 20);
			this.txtExtensionVersion.TabIndex = 3;
			// 
			// lblExtensionVersion
			// 
			this.lblExtensionVersion.AutoSize = true;
			this.lblExtensionVersion.Location = new System.Drawing.Point(196, 67);
			this.lblExtensionVersion.Name = "lblExtensionVersion";
			this.lblExtensionVersion.Size = new System.Drawing.Size(93, 13);
			this.lblExtensionVersion.TabIndex = 2;
			this.lblExtensionVersion.Text = "Extension version:";
			// 
			// txtExtensionName
			// 
			this.txtExtensionName.Location = new System.Drawing.Point(295, 42);
			this.txtExtensionName.Name = "txtExtensionName";
			this.txtExtensionName.ReadOnly = true;
			this.txtExtensionName.Size = new System.Drawing.Size(209, 20);
			this.txtExtensionName.TabIndex = 3;
			// 
			// lblExtensionName
			// 
			this.lblExtensionName.AutoSize = true;
			this.lblExtensionName.Location = new System.Drawing.Point(196, 45);
			this.lblExtensionName.Name = "lblExtensionName";
			this.lblExtensionName.Size = new System.Drawing.Size(85, 13);
			this.lblExtensionName.TabIndex = 2;
			this.lblExtensionName.Text = "Extension name:";
			// 
			// txtModelBaseVersion
			// 
			this.txtModelBaseVersion.Location = new System.Drawing.Point(114, 42);
			this.txtModelBaseVersion.Name = "txtModelBaseVersion";
			this.txtModelBaseVersion.ReadOnly = true;
			this.txtModelBaseVersion.Size = new System.Drawing.Size(70, 20);
			this.txtModelBaseVersion.TabIndex = 1;
			// 
			// lblBaseVersion
			// 
			this.lblBaseVersion.AutoSize = true;
			this.lblBaseVersion.Location = new System.Drawing.Point(6, 45);
			this.lblBaseVersion.Name = "lblBaseVersion";
			this.lblBaseVersion.Size = new System.Drawing.Size(103, 13);
			this.lblBaseVersion.TabIndex = 0;
			this.lblBaseVersion.Text = "Model base Version:";
			// 
			// panelFiles
			// 
			this.panelFiles.Controls.Add(this.panelFilesButtons);
			this.panelFiles.Controls.Add(this.panelFilesFile);
			this.panelFiles.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelFiles.Location = new System.Drawing.Point(3, 3);
			this.panelFiles.Name = "panelFiles";
			this.panelFiles.Size = new System.Drawing.Size(540, 157);
			this.panelFiles.TabIndex = 29;
			// 
			// panelFilesButtons
			// 
			this.panelFilesButtons.BackColor = System.Drawing.SystemColors.Control;
			this.panelFilesButtons.Controls.Add(this.PathDlg);
			this.panelFilesButtons.Controls.Add(this.XMIDlg);
			this.panelFilesButtons.Dock = System.Windows.Forms.DockStyle.Right;
			this.panelFilesButtons.Location = new System.Drawing.Point(430, 0);
			this.panelFilesButtons.Name = "panelFilesButtons";
			this.panelFilesButtons.Size = new System.Drawing.Size(110, 157);
			this.panelFilesButtons.TabIndex = 1;
			// 
			// PathDlg
			// 
			this.PathDlg.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.PathDlg.Location = new System.Drawing.Point(27, 133);
			this.PathDlg.Name = "PathDlg";
			this.PathDlg.Size = new System.Drawing.Size(56, 24);
			this.PathDlg.TabIndex = 28;
			this.PathDlg.Text = "<<";
			this.PathDlg.Click += new System.EventHandler(this.PathDlg_Click);
			// 
			// XMIDlg
			// 
			this.XMIDlg.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.XMIDlg.Location = new System.Drawing.Point(27, 77);
			this.XMIDlg.Name = "XMIDlg";
			this.XMIDlg.Size = new System.Drawing.Size(56, 24);
			this.XMIDlg.TabIndex = 27;
			this.XMIDlg.Text = "<<";
			this.XMIDlg.Click += new System.EventHandler(this.XMIDlg_Click);
			// 
			// panelFilesFile
			// 
			this.panelFilesFile.BackColor = System.Drawing.SystemColors.Control;
			this.panelFilesFile.Controls.Add(this.label1);
			this.panelFilesFile.Controls.Add(this.pictureBox1);
			this.panelFilesFile.Controls.Add(this.label2);
			this.panelFilesFile.Controls.Add(this.outPath);
			this.panelFilesFile.Controls.Add(this.XMI_file);
			this.panelFilesFile.Controls.Add(this.outPathTxt);
			this.panelFilesFile.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelFilesFile.Location = new System.Drawing.Point(0, 0);
			this.panelFilesFile.Name = "panelFilesFile";
			this.panelFilesFile.Size = new System.Drawing.Size(540, 157);
			this.panelFilesFile.TabIndex = 0;
			// 
			// label1
			// 
			this.label1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.label1.Location = new System.Drawing.Point(65, 17);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(359, 40);
			this.label1.TabIndex = 32;
			this.label1.Text = "This program performs a transformation from a DATEX II UML class diagram package " +
				"into DATEX II XML Schema.";
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.pictureBox1.Location = new System.Drawing.Point(10, 17);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(43, 31);
			this.pictureBox1.TabIndex = 31;
			this.pictureBox1.TabStop = false;
			// 
			// label2
			// 
			this.label2.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.label2.Location = new System.Drawing.Point(10, 60);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(275, 17);
			this.label2.TabIndex = 30;
			this.label2.Text = "Name of the XMI file";
			// 
			// outPath
			// 
			this.outPath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.outPath.Location = new System.Drawing.Point(10, 134);
			this.outPath.Name = "outPath";
			this.outPath.Size = new System.Drawing.Size(414, 20);
			this.outPath.TabIndex = 29;
			// 
			// XMI_file
			// 
			this.XMI_file.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.XMI_file.Location = new System.Drawing.Point(10, 80);
			this.XMI_file.Name = "XMI_file";
			this.XMI_file.Size = new System.Drawing.Size(414, 20);
			this.XMI_file.TabIndex = 27;
			// 
			// outPathTxt
			// 
			this.outPathTxt.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.outPathTxt.Location = new System.Drawing.Point(10, 114);
			this.outPathTxt.Name = "outPathTxt";
			this.outPathTxt.Size = new System.Drawing.Size(216, 18);
			this.outPathTxt.TabIndex = 28;
			this.outPathTxt.Text = "Directory for resulting XML Schema files";
			// 
			// tabPage2
			// 
			this.tabPage2.Location = new System.Drawing.Point(4, 22);
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.Padding = new System.Windows.Forms.Padding(3);
			this.tabPage2.Size = new System.Drawing.Size(546, 442);
			this.tabPage2.TabIndex = 1;
			this.tabPage2.Text = "Selection";
			this.tabPage2.UseVisualStyleBackColor = true;
			// 
			// tabPage3
			// 
			this.tabPage3.Controls.Add(this.txtLog);
			this.tabPage3.Location = new System.Drawing.Point(4, 22);
			this.tabPage3.Name = "tabPage3";
			this.tabPage3.Size = new System.Drawing.Size(546, 442);
			this.tabPage3.TabIndex = 2;
			this.tabPage3.Text = "Log";
			this.tabPage3.UseVisualStyleBackColor = true;
			// 
			// txtLog
			// 
			this.txtLog.AcceptsReturn = true;
			this.txtLog.Dock = System.Windows.Forms.DockStyle.Fill;
			this.txtLog.Location = new System.Drawing.Point(0, 0);
			this.txtLog.Multiline = true;
			this.txtLog.Name = "txtLog";
			this.txtLog.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.txtLog.Size = new System.Drawing.Size(546, 442);
			this.txtLog.TabIndex = 1;
			// 
			// StateImageList
			// 
			this.StateImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("StateImageList.ImageStream")));
			this.StateImageList.TransparentColor = System.Drawing.Color.Transparent;
			this.StateImageList.Images.SetKeyName(0, "");
			this.StateImageList.Images.SetKeyName(1, "");
			this.StateImageList.Images.SetKeyName(2, "");
			this.StateImageList.Images.SetKeyName(3, "");
			// 
			// contextSelection
			// 
			this.contextSelection.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuSave,
            this.toolStripMenuLoad});
			this.contextSelection.Name = "contextSelection";
			this.contextSelection.Size = new System.Drawing.Size(163, 48);
			// 
			// toolStripMenuSave
			// 
			this.toolStripMenuSave.Name = "toolStripMenuSave";
			this.toolStripMenuSave.Size = new System.Drawing.Size(162, 22);
			this.toolStripMenuSave.Text = "Save selection..";
			this.toolStripMenuSave.Click += new System.EventHandler(this.toolStripMenuSave_Click);
			// 
			// toolStripMenuLoad
			// 
			this.toolStripMenuLoad.Name = "toolStripMenuLoad";
			this.toolStripMenuLoad.Size = new System.Drawing.Size(162, 22);
			this.toolStripMenuLoad.Text = "Load selection..";
			this.toolStripMenuLoad.Click += new System.EventHandler(this.toolStripMenuLoad_Click);
			// 
			// imageList1
			// 
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Magenta;
			this.imageList1.Images.SetKeyName(0, "Note.ico");
			this.imageList1.Images.SetKeyName(1, "security.ico");
			this.imageList1.Images.SetKeyName(2, "share.ico");
			this.imageList1.Images.SetKeyName(3, "p3oEnetres.ico");
			this.imageList1.Images.SetKeyName(4, "Folder.ico");
			this.imageList1.Images.SetKeyName(5, "PropertiesHS.png");
			this.imageList1.Images.SetKeyName(6, "WebInsertHyperlinkHS.png");
			this.imageList1.Images.SetKeyName(7, "Shortcut.bmp");
			this.imageList1.Images.SetKeyName(8, "VSObject_Class.bmp");
			this.imageList1.Images.SetKeyName(9, "VSObject_Properties_Shortcut.bmp");
			this.imageList1.Images.SetKeyName(10, "VSObject_Field.bmp");
			this.imageList1.Images.SetKeyName(11, "VSObject_Class_Shortcut.bmp");
            this.imageList1.Images.SetKeyName(12, "VSObject_Class_Friend.bmp");			
            // 
			// treeViewImageList
			// 
			this.treeViewImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("treeViewImageList.ImageStream")));
			this.treeViewImageList.TransparentColor = System.Drawing.Color.Transparent;
			this.treeViewImageList.Images.SetKeyName(0, "StateNone16.ico");
			this.treeViewImageList.Images.SetKeyName(1, "StateUnchecked16.ico");
			this.treeViewImageList.Images.SetKeyName(2, "StateChecked16.ico");
			this.treeViewImageList.Images.SetKeyName(3, "StateIndeterminate16.ico");
			// 
			// saveSelectionDialog
			// 
			this.saveSelectionDialog.Title = "Save selection";
			// 
			// DATEX2_MainDialog
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(554, 564);
			this.Controls.Add(this.panelMain);
			this.Controls.Add(this.panelProgress);
			this.Controls.Add(this.panelCommands);
			this.Controls.Add(this.panel1);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.MinimumSize = new System.Drawing.Size(506, 598);
			this.Name = "DATEX2_MainDialog";
			this.Text = "DATEX II Conversion";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DATEX2_MainDialog_FormClosing);
			this.Load += new System.EventHandler(this.DATEX2_MainDialog_Load);
			this.panelProgress.ResumeLayout(false);
			this.grpProgress.ResumeLayout(false);
			this.panelCommands.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.panelCommandsLeft.ResumeLayout(false);
			this.panelMain.ResumeLayout(false);
			this.tabControl.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			this.panelConfig.ResumeLayout(false);
			this.groupBox4.ResumeLayout(false);
			this.groupBox4.PerformLayout();
			this.groupBox3.ResumeLayout(false);
			this.groupBox3.PerformLayout();
			this.panelFiles.ResumeLayout(false);
			this.panelFilesButtons.ResumeLayout(false);
			this.panelFilesFile.ResumeLayout(false);
			this.panelFilesFile.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.tabPage3.ResumeLayout(false);
			this.tabPage3.PerformLayout();
			this.contextSelection.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			try
			{
				// en-GB fixes number and date formatting for the process regardless of the user's
				// locale, while the UI culture is set to plain English.
				Application.CurrentCulture = new System.Globalization.CultureInfo("en-GB");
				System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo("en");
				Application.EnableVisualStyles();
				Application.Run(new DATEX2_MainDialog());
			}
			catch (Exception e)
			{
				// Any exception escaping the message loop ends the program after this box, which
				// names the source that raised it.
				string sMsg = "The following error has occured within " + e.Source + ".\n" + e.Message;
				MessageBox.Show(sMsg,"General Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
			}
		}

		private void menuItem7_Click(object sender, System.EventArgs e)
		{
			Close();
		}



		private void XMIDlg_Click(object sender, System.EventArgs e)
		{

		   // Cancelling the dialog leaves every field and the loaded model untouched.
		   if (openXMIDialog1.ShowDialog() == DialogResult.OK)
		   {
			   this.UseWaitCursor = true;
			   XMI_file.Text = openXMIDialog1.FileName;

			   XmlDocument xmlDocXMI = new XmlDocument();
			   // With no resolver, DTDs or external entities referenced by the file are not
			   // fetched while parsing.
			   xmlDocXMI.XmlResolver = null;
			   XmlNamespaceManager nsMgrXMI = new XmlNamespaceManager(xmlDocXMI.NameTable);
			   XmlElement xmleNSPackage;
			   XmlNodeList xmlPackageNodes;
			   uint iNSPackageCounter = 0;
			   int i;

				try
				{
					xmlDocXMI.Load(XMI_file.Text);
				}
				catch
				{
					MessageBox.Show("The selected XMI file could not be loaded!",
						"XMI file error",MessageBoxButtons.OK,MessageBoxIcon.Error);
					// A file that is not well-formed XML also clears the output path and disables
					// Start and the matching File menu item, so no conversion runs on stale input.
					outPath.Text = "";
					Start.Enabled = false;
					mainMenu1.MenuItems[0].MenuItems[3].Enabled = false;
					this.UseWaitCursor = false;
					return;
				}


				try
				{
					// XPath needs the prefix bound explicitly; this URI must match the one the XMI
					// file declares, or no packages are found.
					nsMgrXMI.AddNamespace("UML","omg.org/UML1.3");

					// count the number of namespace packages -> must be same as defined namespace packages
					xmlPackageNodes = xmlDocXMI.SelectNodes("//UML:Package", nsMgrXMI);
					for (i = 0; i < xmlPackageNodes.Count; i++)
					{
						xmleNSPackage = (XmlElement)xmlPackageNodes.Item(i);
						// A package lacking a name attribute makes GetNamedItem return null, so
						// this line throws and control jumps to the catch below.
						if (m_conversionManager.checkNamespace(xmleNSPackage.Attributes.GetNamedItem("name").InnerText))
						{
							iNSPackageCounter += 1;
						}
					}
					// The count must equal the number of configured namespaces exactly: with three
					// configured, two matching packages or four (for example a duplicated name)
					// both reject the file.
					if (iNSPackageCounter != m_conversionManager.getLengthNamespace())
					{
						MessageBox.Show("The selected XMI file does not contain the pre-defined namespace packages!",
							"Namespace packages not found",MessageBoxButtons.OK,MessageBoxIcon.Error);
						Start.Enabled = false;
						mainMenu1.MenuItems[0].MenuItems[3].Enabled = false;
						this.UseWaitCursor = false;
						return;
					}

					else
					{
						Start.Enabled = true;
						mainMenu1.MenuItems[0].MenuItems[3].Enabled = true;

						// The logger is reassigned before LoadModel so that messages from loading
						// reach the log tab.
						m_conversionManager.Log = m_log;
						m_conversionManager.XMIFile = XMI_file.Text;
						m_conversionManager.LoadModel();
						grpProgress.Text = "";

						
						string sVersion = null;
						string sModelBaseVersion = null;
						string sExtensionName = null;
						string sExtensionVersion = null;
						// Default used only until the model's own level is read just below.
						ExtensionLevel eExtensionLevel = ExtensionLevel.LevalA;
        
 
						sVersion = m_conversionManager.Umlmodel.Version;
						sModelBaseVersion = m_conversionManager.Umlmodel.modelBaseVersion;
						sExtensionName = m_conversionManager.Umlmodel.extensionName;
						sExtensionVersion = m_conversionManager.Umlmodel.extensionVersion;
						eExtensionLevel = m_conversionManager.Umlmodel.extensionLevel;
						
						txtXMIVersion.Text = m_conversionManager.Umlmodel.XMIVersion;
						txtModelBaseVersion.Text = sModelBaseVersion;
						txtModelVersion.Text = sVersion;
						
						string sVersion2 = Application.ProductVersion.Replace(".", "_");
						string[] s2 = new string[5];
						s2 = sVersion2.Split('_');
						sVersion2 = s2[0] + "_" + s2[1];

						txtNamespace.Text = "http://datex2.eu/schema/" + sModelBaseVersion.Replace(".", "_") + "/" + sVersion2;
						txtSchemaName.Text = "DATEXIISchema_" + sModelBaseVersion.Replace(".", "_") + "_" + sVersion2;

						if (sExtensionName != null)
						{
							txtExtensionName.Text = sExtensionName;
						}
						else
						{
							txtExtensionName.Text = "";
						}
						if (sExtensionVersion != null)
						{
							txtExtensionVersion.Text = sExtensionVersion;
						}
						else
						{
							txtExtensionVersion.Text = "";
						}
						// Levels A and B keep the derived read-only namespace and schema name;
						// level C blanks both and makes them editable, so the user supplies them
						// before Start copies them into the manager.
						switch(eExtensionLevel)
						{
							case ExtensionLevel.LevalA:
								txtExtensionLevel.Text = "Level A";
								break;
							case ExtensionLevel.LevelB:
								txtExtensionLevel.Text = "Level B";
								break;
							case ExtensionLevel.LevelC:
								txtExtensionLevel.Text = "Level C";
								txtNamespace.Enabled = true;
								txtNamespace.Text = "";
								txtNamespace.ReadOnly = false;
								txtSchemaName.Enabled = true;
								txtSchemaName.Text = "";
								txtSchemaName.ReadOnly= false;
								break;
						}
                        
					}
				}
				catch
				{
					// Any exception from counting packages, loading the model or filling the
					// fields lands here and disables Start, even if some fields were already
					// filled.
					MessageBox.Show("An error occured while getting information from the XMI file",
						"XMI Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
					Start.Enabled = false;
					mainMenu1.MenuItems[0].MenuItems[3].Enabled = false;
					this.UseWaitCursor = false;
					return;
				}
		   }
			// Reached on success or on a cancelled dialog; each early return above resets the
			// cursor itself.
			this.UseWaitCursor = false;
		}

		private void PathDlg_Click(object sender, System.EventArgs e)
		{
			if (folderBrowserDialog1.ShowDialog() == DialogResult.OK)
			{
				outPath.Text = folderBrowserDialog1.SelectedPath;
				// Stored in the settings object now, but written to disk only by Settings.Save in
				// the FormClosing handler.
				D2_Conversion.Properties.Settings.Default.SavePath = outPath.Text;
			}
		}

		private void menuItem2_Click(object sender, System.EventArgs e)
		{
			XMIDlg_Click(sender, e);
		}

		private void menuItem3_Click(object sender, System.EventArgs e)
		{
			PathDlg_Click(sender, e);
		}

		private void Exit_Click(object sender, System.EventArgs e)
		{
			// The logger may be null when Config.xml failed to load.
			if(m_log != null)
				m_log.write("log finished",logLevel.Info);
			Close();
		}

		/// <summary>
		/// resets the values of the XMI file, output path, and progress values in the progress bar
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Reset_Click(object sender, System.EventArgs e)
		{
			XMI_file.Text = "";
			outPath.Text = "";
			// Start is re-enabled without a file; Start_Click then stops on the empty text boxes
			// with an error message.
			Start.Enabled = true;
			mainMenu1.MenuItems[0].MenuItems[3].Enabled = true;
			PackConProg.Value = 0;
		}

		private void menuItem5_Click(object sender, System.EventArgs e)
		{
			Start_Click(sender, e);
		}

		/// <summary>
		/// starts the conversion process
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Start_Click(object sender, System.EventArgs e)
		{
			Array D2Namespaces;
			ns Namespace;
			string sMsg;
			bool blnOverwrite = false;

			// getNamespaceFiles returns a System.Array of ns entries; each element is read, edited
			// and written back with SetValue before editNamespace receives the array.
			D2Namespaces = m_conversionManager.getNamespaceFiles();

			for (int i = 0; i < D2Namespaces.Length; i++)
			{
				Namespace = (ns)D2Namespaces.GetValue(i);
				// Only the first entry takes the schema file name from the text box; every entry
				// takes the same namespace name.
				if (i == 0)
				{
					Namespace.namespacename = txtNamespace.Text;
					Namespace.filename = txtSchemaName.Text;
				}
				else
				{
					Namespace.namespacename = txtNamespace.Text;
				}
				D2Namespaces.SetValue(Namespace, i);
			}
			m_conversionManager.editNamespace(D2Namespaces);

			// Both text boxes must be non-empty; the path itself is checked only by the
			// DirectoryInfo tests below.
			if (XMI_file.Text.Length > 0 && outPath.Text.Length > 0)
			{
				DirectoryInfo dInfo = new DirectoryInfo(outPath.Text);
				if (dInfo.Exists)
				{
					// Checks only the schemas the model would write: each namespace's
					// schemaFileName plus .xsd is looked up in the folder, and the first hit stops
					// the search. Files with other names never trigger the prompt.
					if(dInfo.GetFiles().Length > 0) //if path exists and contains already files
					{
						foreach (D2_Conversion.Namespace d2Namespace in m_conversionManager.Umlmodel.namespaces.Values)
						{
						    sMsg = Path.Combine(outPath.Text, d2Namespace.schemaFileName +  ".xsd");
						    if (File.Exists(sMsg))
						    { 
							    blnOverwrite = true;
							break;
						    }
						}
						if (blnOverwrite)
						{
							sMsg = "One or more XML Schema files already exist in the specified target directory.\n";
							sMsg = sMsg + "Overwrite these files?";
							if (MessageBox.Show(sMsg, "File exist",
							      MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
							{
								return;
							}
						}
						
					}
				}
				else
				{
					// A missing folder is offered for creation; declining, or a failed Create,
					// ends the click without converting.
					sMsg = "The output folder \"" + outPath.Text + "\" does not exist!";
					sMsg = sMsg + "\nShould this output folder be created?";
					if (MessageBox.Show(sMsg, "Output folder not found",
						MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
					{
						try
						{
							dInfo.Create();
							// A fresh DirectoryInfo is taken after Create, before the files in the
							// new folder are listed.
							dInfo = new DirectoryInfo(outPath.Text);
						}
						catch
						{
							MessageBox.Show("Output folder could not be created! Conversion stopped!", 
								"Output folder not found", MessageBoxButtons.OK, MessageBoxIcon.Error);
							return;
						}
						// A newly created folder is normally empty, but the same overwrite check
						// is repeated before going on.
						if(dInfo.GetFiles().Length > 0) //if path exists and contains already files
						{
							foreach (D2_Conversion.Namespace d2Namespace in m_conversionManager.Umlmodel.namespaces.Values)
							{
								sMsg = Path.Combine(outPath.Text, d2Namespace.schemaFileName +  ".xsd");
								if (File.Exists(sMsg))
								{ 
									blnOverwrite = true;
									break;
								}
							}
							if (blnOverwrite)
							{
								sMsg = "One or more XML Schema files already exist in the specified target directory.\n";
								sMsg = sMsg + "Overwrite these files?";
								if (MessageBox.Show(sMsg, "File exist",
									MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.No)
								{
									return;
								}
							}
						}
					}
					else
					{
						return;
					}
				}

				// Controls that could change the input or start a second run are disabled for the
				// synchronous generation; both outcome branches below re-enable them.
				PackConProg.Value = 0;
				Reset.Enabled = false;
				Start.Enabled = false;
				XMIDlg.Enabled = false;
				PathDlg.Enabled = false;
				mainMenu1.MenuItems[0].Enabled = false;

				//set show comments flag
				m_conversionManager.showComments = chkComments.Checked;

				// The selection feature is on whenever the tree holds nodes, which is the case
				// once the Selection tab has been shown for a loaded model.
				if(m_ctlTriStateTreeView.Nodes.Count > 0)
				{
					m_conversionManager.selectionFeature = true;
				}
				else
				{
					m_conversionManager.selectionFeature = false;
				}

				this.UseWaitCursor = true;
				m_conversionManager.TargetPath = outPath.Text;

				// Runs on the UI thread; the window stays responsive only through the
				// Application.DoEvents calls in the progress and log handlers.
				if (!m_conversionManager.GeneratePSM(m_conversionManager.Config.Psm))
				{
					// Both outcomes restore the same controls and call resetFileNames; they differ
					// only in the message shown and the log level written.
					sMsg = "The conversion failed!";
					sMsg = sMsg + "\nPlease refer to log file '" + m_log.getFileName() + "' for further information.";
					MessageBox.Show(sMsg, "Failure Conversion",
						MessageBoxButtons.OK, MessageBoxIcon.Error);
					Reset.Enabled = true;
					Start.Enabled = true;
					XMIDlg.Enabled = true;
					PathDlg.Enabled = true;
					mainMenu1.MenuItems[0].Enabled = true;
					m_conversionManager.resetFileNames();
					m_log.write("the conversion failed", logLevel.Error);
					this.UseWaitCursor = false;
				}
				else
				{
					sMsg = "The conversion finished successfully.";
					sMsg = sMsg + "\nPlease refer to log tab or log file '" + m_log.getFileName() + "' for further information.";
					MessageBox.Show(sMsg, "Conversion complete",
						MessageBoxButtons.OK, MessageBoxIcon.Information);
					Reset.Enabled = true;
					Start.Enabled = true;
					XMIDlg.Enabled = true;
					PathDlg.Enabled = true;
					mainMenu1.MenuItems[0].Enabled = true;
					m_conversionManager.resetFileNames();
					m_log.write("the conversion finished successfully", logLevel.Info);
					this.UseWaitCursor = false;
				}
			}
			else
			{
				MessageBox.Show("No source file or target directory specified!",
					"Incomplete entries",MessageBoxButtons.OK,MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Sets up in a fixed order: tree view, Config.xml, logger, system flags, then the
		/// conversion manager with its namespaces and simple types. The manager needs the logger,
		/// so the logger must come first. Any failing step shows an error, disables file selection,
		/// Reset and Start, and returns with the later steps not done.
		/// </summary>
		private void DATEX2_MainDialog_Load(object sender, System.EventArgs e)
		{
			XmlDocument xmlConfigDoc = new XmlDocument();
			m_Nodesd2Components = new Dictionary<string, TreeNode>();
			//get Menu
			Menu = mainMenu1;

			//add imagelist
			m_ctlTriStateTreeView = new ImageTriStateTreeView(this.StateImageList);
			m_ctlTriStateTreeView.ImageList = imageList1;
			//add control
			tabPage2.Controls.Add(m_ctlTriStateTreeView);
			m_ctlTriStateTreeView.Left = 0;
			m_ctlTriStateTreeView.Top = 0;
			m_ctlTriStateTreeView.Dock = System.Windows.Forms.DockStyle.Fill;
			m_ctlTriStateTreeView.Visible = true;
			m_ctlTriStateTreeView.BeforeSelect += new TreeViewCancelEventHandler(this.m_ctlTriStateTreeView_BeforeSelect);


			m_ctlTriStateTreeView.ContextMenuStrip = contextSelection;

			try
			{
				// The relative name resolves against the process's current directory, not
				// necessarily the executable's folder.
				xmlConfigDoc.Load("Config.xml");
			}
			catch
			{
				MessageBox.Show("The configuration file for this Application could not be read!",
					"Load Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
				XMIDlg.Enabled = false;
				PathDlg.Enabled = false;
				Reset.Enabled = false;
				Start.Enabled = false;
				mainMenu1.MenuItems[0].MenuItems[0].Enabled = false;
				mainMenu1.MenuItems[0].MenuItems[1].Enabled = false;
				mainMenu1.MenuItems[0].MenuItems[3].Enabled = false;
				return;
			}

			XmlElement xmleNSPackage;

			// Logger
			try
			{
				xmleNSPackage = (XmlElement)xmlConfigDoc.SelectSingleNode("Config/System/LogLevel");
				m_log = new Logging(xmleNSPackage.InnerText);
				m_log.LogChangedEvent += new Logging.progressLog(m_Log_LogChangedEvent);
			}
			catch
			{
				MessageBox.Show("An error occured while reading the logging information!",
					"Load Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
				XMIDlg.Enabled = false;
				PathDlg.Enabled = false;
				Reset.Enabled = false;
				Start.Enabled = false;
				mainMenu1.MenuItems[0].MenuItems[0].Enabled = false;
				mainMenu1.MenuItems[0].MenuItems[1].Enabled = false;
				mainMenu1.MenuItems[0].MenuItems[3].Enabled = false;
				return;
			}

			XmlNodeList xmleNSPackageList;
			int iNamespaceCount;
			bool blnHoldOnError;
			bool blnShowComments;

			// read confic parameter
			// true = display error windows for error
			// false = display warning windows for error
			try
			{
				xmleNSPackage = (XmlElement)xmlConfigDoc.SelectSingleNode("Config/System/HoldOnError");
				// Convert.ToBoolean accepts only true or false text, ignoring case; anything else,
				// or a missing element, throws and lands in the catch.
				blnHoldOnError = Convert.ToBoolean(xmleNSPackage.InnerText);

				xmleNSPackage = (XmlElement)xmlConfigDoc.SelectSingleNode("Config/System/ShowComments");
				blnShowComments = Convert.ToBoolean(xmleNSPackage.InnerText);
			}
			catch
			{
				MessageBox.Show("An error occured while reading the system information!",
					"Load Error",MessageBoxButtons.OK,MessageBoxIcon.Error);
				XMIDlg.Enabled = false;
				PathDlg.Enabled = false;
				Reset.Enabled = false;
				Start.Enabled = false;
				mainMenu1.MenuItems[0].MenuItems[0].Enabled = false;
				mainMenu1.MenuItems[0].MenuItems[1].Enabled = false;
				mainMenu1.MenuItems[0].MenuItems[3].Enabled = false;
				return;

			}

			try
			{
				// The saved path is restored before the rest of the configuration, so a later
				// failure still leaves it in the text box.
				if (D2_Conversion.Properties.Settings.Default.SavePath != null)
				{
					outPath.Text = D2_Conversion.Properties.Settings.Default.SavePath;
				}

				chkComments.Checked = blnShowComments;
				// create objects
				xmleNSPackageList = xmlConfigDoc.SelectNodes("Config/Namespaces/NS");
				iNamespaceCount = xmleNSPackageList.Count;
				// The manager gets its configuration from ConfigurationManager; Config.xml
				// supplies only the logger, the flags, and the namespaces and simple types added
				// below.
				m_conversionManager = new ConversionManager(new ConfigurationManager(new DialogService()).Load(), new DialogService());
				m_conversionManager.Log = m_log;
				m_conversionManager.HoldOnError = blnHoldOnError;
				m_conversionManager.RuleSetProgressBarChangedEvent += new ConversionManager.progressAction(this.m_conversionManager_ProgressBarChangedEvent);

				// define namespaces
				xmleNSPackageList = xmlConfigDoc.SelectNodes("Config/Namespaces/NS");
				if (xmleNSPackageList.Count == 0)
				{
					// An empty NS list is allowed; the log line notes that the namespaces then
					// come from an XMI 2.1 model.
					m_log.write("no namespace packages configured: the namespaces of an XMI 2.1 model are used", logLevel.Info);
				}
				for (int i = 0; i < xmleNSPackageList.Count; i++)
				{
					xmleNSPackage = (XmlElement)xmleNSPackageList.Item(i);
					// Each NS element must contain package, prefix, filename and namespacename
					// children; a missing one throws a NullReferenceException, which is caught
					// below.
					m_conversionManager.addNamespace(xmleNSPackage.SelectSingleNode("package").InnerText,
						xmleNSPackage.SelectSingleNode("prefix").InnerText,
						xmleNSPackage.SelectSingleNode("filename").InnerText,
						xmleNSPackage.SelectSingleNode("namespacename").InnerText);
				}
				m_log.write("reading of namespace information successful",logLevel.Debug);

				// define simpletypes

				xmleNSPackageList = xmlConfigDoc.SelectNodes("Config/SimpleTypes/SimpleType");
				if (xmleNSPackageList.Count == 0)
				{
					// With no SimpleType entries the handler returns before the final completion
					// log line.
					return;
				}
				for (int i = 0; i < xmleNSPackageList.Count; i++)
				{
					xmleNSPackage = (XmlElement)xmleNSPackageList.Item(i);
					// Duplicates are skipped, so a type listed twice in Config.xml is added once.
					if (!m_conversionManager.Config.simpleTypes.Contains(xmleNSPackage.InnerText))
						m_conversionManager.Config.simpleTypes.Add(xmleNSPackage.InnerText);
				}
				m_log.write("reading of predefined simpletype information successful",logLevel.Debug);				
			}
			catch (Exception ex)
			{
				m_log.write("An error occured while reading the namespace information! " + ex.Message, logLevel.Error);
				MessageBox.Show("An error occured while reading the namespace information!",
					"Load Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
				XMIDlg.Enabled = false;
				PathDlg.Enabled = false;
				Reset.Enabled = false;
				Start.Enabled = false;
				mainMenu1.MenuItems[0].MenuItems[0].Enabled = false;
				mainMenu1.MenuItems[0].MenuItems[1].Enabled = false;
				mainMenu1.MenuItems[0].MenuItems[3].Enabled = false;
				return;
			}
            m_log.write("reading of configuration file complete", logLevel.Info);

		}

		private void m_conversionManager_ProgressBarChangedEvent(object sender, RuleSetEventArgs e)
		{
			// Picks the percentage that matches the current phase; any state other than conversion
			// or check is treated as loading.
			if (e.CurrState == state.conversion)
				PackConProg.Value = e.PercentConv;
			else if (e.CurrState == state.check)
				PackConProg.Value = e.PercentCheck;
			else
				PackConProg.Value = e.PercentLoad;

			// The group box Tag remembers the last phase shown, so the caption is rewritten only
			// when the phase changes; notSet seeds it on the first event.
			if (grpProgress.Tag == null)
				grpProgress.Tag = state.notSet;

			if((state)grpProgress.Tag != e.CurrState)
			{
				switch (e.CurrState)
				{
					case state.check:
						grpProgress.Text = "Checking model..";
						grpProgress.Tag = e.CurrState;
						break;
					case state.load:
						grpProgress.Text = "Loading model..";
						grpProgress.Tag = e.CurrState;
						break;
					case state.conversion:
						grpProgress.Text = "Generating schema..";
						grpProgress.Tag = e.CurrState;
						break;
				}
			}

			PackConProg.Invalidate();
			// Generation runs on the UI thread, so DoEvents lets the bar repaint and input be
			// processed between events.
			Application.DoEvents();
		}

		private void menuItem11_Click(object sender, System.EventArgs e)
		{
			About d = new About();
			d.Show();
		}

		private void menuItem9_Click(object sender, System.EventArgs e)
		{
			//Show the online help
			try
			{
                // FileInfo over the startup directory is used only to get its full path for the
                // existence check.
                System.IO.FileInfo fiAppDir = new System.IO.FileInfo(Application.StartupPath);

				if (File.Exists(Path.Combine(fiAppDir.FullName, helpfile)))
				{
					Help.ShowHelp(this, helpfile);
				}
				else
				    MessageBox.Show("The help file 'DATEX 2 Conversion.chm' was not found in the application directory!",
					    "Error online help ",MessageBoxButtons.OK,MessageBoxIcon.Warning); 
			}
			catch(Exception h)
			{
				MessageBox.Show("Error while loading the help file","Error online help",MessageBoxButtons.OK,MessageBoxIcon.Warning);
				m_log.write("Error while loading the help file. " + h.Message,logLevel.Error);
			}
		}

		private void checkBox1_CheckedChanged(object sender, System.EventArgs e)
		{
		
		}

		private void label1_Click(object sender, System.EventArgs e)
		{

		}

		private void groupBox3_Enter(object sender, System.EventArgs e)
		{

		}

		private void label3_Click(object sender, System.EventArgs e)
		{

		}

		private void label3_Click_1(object sender, System.EventArgs e)
		{

		}

		private void textBox1_TextChanged(object sender, System.EventArgs e)
		{

		}

		private void label3_Click_2(object sender, System.EventArgs e)
		{

		}

		private void textBox1_TextChanged_1(object sender, System.EventArgs e)
		{

		}
		/// <summary>
		/// starts the check
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void CheckModel_Click(object sender, System.EventArgs e)
		{
			// Does nothing until the manager exists and a model has been loaded from an XMI file.
			if (m_conversionManager != null && m_conversionManager.Umlmodel != null)
			{
				this.UseWaitCursor = true;
				grpProgress.Text = "Checking model...";
				m_conversionManager.CheckModel();
				grpProgress.Text = "";
				this.UseWaitCursor = false;
			}
 
		}

		/// <summary>
		/// Clean the d2Components lists
		/// </summary>
		/// <param name="model"></param>
		private void ClearLists(UmlModel model)
		{
			// Each component, attribute and relation keeps the tree nodes that show it; clearing
			// them before a rebuild stops nodes from a previous tree from piling up.
			foreach (D2Component c in model.d2Components.Values.OfType<D2Component>())
			{
				c.nodes.Clear();
				foreach (D2Attribute a in c.attributes)
				{
					a.nodes.Clear();
				}
				foreach (D2Relation r in c.relations)
				{
					r.nodes.Clear();
				}
			}
		}

		/// <summary>
		/// Show the conversion model in the selection treeView
		/// </summary>
		/// <param name="treeview"></param>
		/// <param name="model"></param>
		private void ShowXMIData(ImageTriStateTreeView treeview, UmlModel model)
		{

			// A null model just leaves the tree empty.
			treeview.Nodes.Clear();
			if (model != null)
			{
				ClearLists(model);
				// For a model with 4 packages, each visited package adds 25 percent in
				// ShowXMLData_AddNodes.
				max = model.packages.Count;
				step = 0;
				grpProgress.Text = "Loading view..";

				// BeginUpdate and EndUpdate suppress repainting while the whole tree is built.
				treeview.BeginUpdate();

				ShowXMLData_AddNodes(treeview, model.rootPackage, null, model);
				treeview.EndUpdate();
				grpProgress.Text = "";
				PackConProg.Value = 0;
			}
		}

		/// <summary>
		///Recursive method to created the treeview from packages
		/// </summary>
		/// <param name="treeview"></param>
		/// <param name="package"></param>
		/// <param name="node"></param>
		/// <param name="model"></param>
		private void ShowXMLData_AddNodes(ImageTriStateTreeView treeview,
		D2Package package, TreeNode node, UmlModel model)
		{
			// childPackageNode is never assigned, so packages add no nodes of their own and every
			// class with a root element is placed at the top level of the tree.
			TreeNode childPackageNode = null;
			// Child packages are walked depth-first before this package's classes, so a package is
			// counted in step only after its whole subtree.
			foreach (D2Package p in package.packages)
			{
				ShowXMLData_AddNodes(treeview, p, childPackageNode, model);
			}
			foreach (D2Component c in package.classes.OfType<D2Component>())
			{
				// Only classes with a root element become top-level entries; the rest appear
				// beneath them as relation targets or subclasses.
				if (c.rootElement != null)
				{
					ShowXMLData_AddNodes(c, childPackageNode, model);
				}
			}
			step++;
			// With max at 4, the third finished package sets (3 / 4) * 100 = 75.
			PackConProg.Value = (int)((float)step / (float)max * 100);
			PackConProg.Invalidate();
			Application.DoEvents();
		}

		/// <summary>
		/// Recursive method to created the treeview from components 
		/// here the classes are distinguishable for abstract or not
		/// </summary>
		/// <param name="theclass"></param>
		/// <param name="node"></param>
		/// <param name="model"></param>
		private void ShowXMLData_AddNodes(D2Component theclass, TreeNode node, UmlModel model)
		{
			TreeNode childNode = new TreeNode(theclass.name);

			// A null parent adds the class at the top level of the tree.
			if (node == null)
			{
				m_ctlTriStateTreeView.AddTreeNode(m_ctlTriStateTreeView.Nodes, childNode, CheckBoxState.Checked);
			}
			else
			{
				m_ctlTriStateTreeView.AddTreeNode(node.Nodes, childNode, CheckBoxState.Checked);
			}

			
			childNode.ForeColor = Color.Black;
			childNode.Tag = theclass;
			// The check box reflects the class's generate flag, replacing the Checked state passed
			// to AddTreeNode.
			childNode.Checked = theclass.generate;
			childNode.SelectedImageIndex = -1;
			// Image 12 marks abstract classes and image 8 concrete ones, for both normal and
			// selected display.
			if (theclass.isAbstract)
			{
				childNode.ImageIndex = 12;
				childNode.SelectedImageIndex = 12;
			}
			else
			{
				childNode.ImageIndex = 8;
				childNode.SelectedImageIndex = 8;
			}

			ShowXMLData_AddNodesClassContent(theclass, childNode, model);
		}

		/// <summary>
		/// adds the information of the class 
		/// like attributes, associations and their child classes to the treeview
		/// </summary>
		/// <param name="theclass"></param>
		/// <param name="node"></param>
		private void ShowXMLData_AddNodesClassContent(D2Component theclass, TreeNode node, UmlModel model)
		{
			TreeNode childNode;
			TreeNode childNodeA;
			TreeNode childNodeR;


			D2Component dSecondaryClass;


			// The same component can be reached several times, as a root, a relation target or a
			// subclass, so its nodes list may hold more than one node.
			theclass.nodes.Add(node);

			// The model's own list is sorted in place before its nodes are added.
			theclass.attributes.Sort();
			foreach (D2Attribute att in theclass.attributes)
			{
				childNode = new TreeNode(att.name);
                m_ctlTriStateTreeView.AddTreeNode(node.Nodes, childNode, CheckBoxState.Checked);
				
                att.nodes.Add(childNode);
				childNode.Tag = att;

				childNode.ForeColor = Color.Black;
				childNode.ImageIndex = 10;
				childNode.SelectedImageIndex = 10;
				childNode.Checked = att.generate;

				// A lowerBound of 1 marks a mandatory attribute; gray nodes are the ones
				// treeNodes_BeforeCheck refuses to toggle by mouse or keyboard.
				if (att.lowerBound == 1)
				{
					childNode.ForeColor = Color.Gray;
				}
			}
			
			theclass.relations.Sort();
			foreach (D2Relation aRel in theclass.relations)
			{
			    // The relation target is looked up by key in the model's component dictionary; the
			    // indexer throws if the key is missing.
			    dSecondaryClass = (D2Component)model.d2Components[aRel.target];
				// The node label is the role name or, when there is none, the target class name
				// passed through Util.getLCC.
				if (aRel.role != null)
				    childNodeA = new TreeNode(aRel.role);
				else
					childNodeA = new TreeNode(Util.getLCC(dSecondaryClass.name));

			    m_ctlTriStateTreeView.AddTreeNode(node.Nodes, childNodeA, CheckBoxState.Checked);
				
			    aRel.nodes.Add(childNodeA);
				childNodeA.Tag = aRel;

				childNodeA.ForeColor = Color.Black;
				childNodeA.ImageIndex = 7;
				childNodeA.Checked = aRel.generate;
				childNodeA.SelectedImageIndex = 7;
				// A qualified relation stays black even with a lowerBound of 1; only unqualified
				// ones with a lowerBound of 1 turn gray.
				if (aRel.qualifier == null || aRel.qualifier == "")
				{
					if (aRel.lowerBound == 1)
					{
						childNodeA.ForeColor = Color.Gray;
					}
				}

				// The target class sits under the relation node and is always gray; its own
				// content is added recursively beneath it.
				childNodeR = new TreeNode(dSecondaryClass.name);
				m_ctlTriStateTreeView.AddTreeNode(childNodeA.Nodes, childNodeR, CheckBoxState.Checked);
				childNodeR.Tag = dSecondaryClass;
				childNodeR.ForeColor = Color.Gray;
				childNodeR.Checked = dSecondaryClass.generate;
				childNodeR.SelectedImageIndex = -1;
				
				if (dSecondaryClass.isAbstract)
				{
					childNodeR.ImageIndex = 12;
					childNodeR.SelectedImageIndex = 12;
				}
				else
				{
					childNodeR.ImageIndex = 8;
					childNodeR.SelectedImageIndex = 8;
				}
				
				// Recursion follows relations from class to class, so the whole structure
				// reachable from a root class is expanded into the tree.
				ShowXMLData_AddNodesClassContent(dSecondaryClass, childNodeR, model);
				
			}
			// search for subclasses
			foreach (D2Component c in model.d2Components.Values.OfType<D2Component>())
			{
				// Every component whose SuperD2Component equals this class's ID is shown as a
				// child with image 11 and its content is expanded recursively; the full component
				// set is scanned for each class.
				if (theclass.ID == c.SuperD2Component)
				{
					childNodeR = new TreeNode(c.name);
					m_ctlTriStateTreeView.AddTreeNode(node.Nodes, childNodeR, CheckBoxState.Checked);
					childNodeR.Tag = c;
					childNodeR.ForeColor = Color.Black;
					childNodeR.ImageIndex = 11;
					childNodeR.SelectedImageIndex = 11;
					childNodeR.Checked = c.generate;
					ShowXMLData_AddNodesClassContent(c, childNodeR, model);
				}
			}
		}

		/// <summary>
		/// shows the configuration into the selection view
		/// </summary>
		public void ShowModel()
		{
			// Public entry for redrawing the selection tree from the manager's current model.
			ShowXMIData(m_ctlTriStateTreeView, m_conversionManager.Umlmodel);
		}

		/// <summary>
		/// reactivates the blocked gui modules which were blocked by the wait cursor
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void tabControl_Selected(object sender, System.Windows.Forms.TabControlEventArgs e)
		{
			// The tree is rebuilt each time the Selection tab is selected, so it reflects the
			// model's generate flags at that moment; the tab name string must match the designer
			// name.
			if (e.TabPage.Name == "tabPage2" && m_conversionManager != null)
			{
				this.UseWaitCursor = true;
				ShowXMIData(m_ctlTriStateTreeView, m_conversionManager.Umlmodel);
				this.UseWaitCursor = false;
			}
		}

		private void m_Log_LogChangedEvent(object sender, LogEventArgs e)
		{
			// Each entry starts on a new line, so the text opens with a blank line; DoEvents shows
			// new lines while a synchronous run is in progress.
			txtLog.Text = txtLog.Text + "\r\n" + e.LogText;
			Application.DoEvents();
		}

		void treeNodes_BeforeSelect(object sender, TreeViewCancelEventArgs e)
		{
			// Keeps the selected image the same as the normal one.
			e.Node.SelectedImageIndex = e.Node.ImageIndex;
		}

		void m_ctlTriStateTreeView_BeforeSelect(object sender, TreeViewCancelEventArgs e)
		{
		}

		private void treeNodes_BeforeCheck(object sender, TreeViewCancelEventArgs e)
		{
			// Only user clicks and key presses are vetoed; programmatic check changes still go
			// through.
			if (e.Action == TreeViewAction.ByKeyboard || e.Action == TreeViewAction.ByMouse)
			{
				if (e.Node.ForeColor == Color.Gray)
				{
					e.Cancel = true;
				}
			}
		}

		private void DATEX2_MainDialog_FormClosing(object sender, FormClosingEventArgs e)
		{
			// The current text box value, possibly empty, overwrites the saved path and is
			// persisted here.
			D2_Conversion.Properties.Settings.Default.SavePath = outPath.Text;
			D2_Conversion.Properties.Settings.Default.Save();

		}

		private void toolStripMenuSave_Click(object sender, EventArgs e)
		{
			// Without a manager there is nothing to serialize, and the menu item does nothing.
			XmlDocument xmlSelectionDoc = m_conversionManager == null ? null : m_conversionManager.SerializeUmlModelAsSelection(m_conversionManager.Umlmodel);
			string sMsg;

			if (xmlSelectionDoc != null)
			{
				if (saveSelectionDialog.ShowDialog() == DialogResult.OK)
				{
					try
					{
						// Save errors are logged through the manager's logger and reported without
						// a retry.
						xmlSelectionDoc.Save(saveSelectionDialog.FileName);
					}
					catch(Exception err)
					{
						sMsg = err.ToString();
						m_conversionManager.Log.write(sMsg, logLevel.Error);
						MessageBox.Show("There was an error saving the selection. See log for error message. Save cannot continue!",
							"Error");
					}

				}
			}
		}

		private void toolStripMenuLoad_Click(object sender, EventArgs e)
		{
			// The manager must exist before the open dialog is even shown.
			if (m_conversionManager != null && openSelectionDialog.ShowDialog() == DialogResult.OK)
			{
				Selection d2Selection = this.DeSerialize(openSelectionDialog.FileName);
				try
				{
					// The loaded selection is applied to the model first; the tree is then rebuilt
					// from the updated model.
					m_conversionManager.UpdateModelWithSelection(d2Selection);
					// refresh the view
					this.UseWaitCursor = true;
					ShowXMIData(m_ctlTriStateTreeView, m_conversionManager.Umlmodel);
					this.UseWaitCursor = false;
				}
				catch (Exception err)
				{
					string sMsg;
					sMsg = err.ToString();
					m_conversionManager.Log.write(sMsg, logLevel.Error);
					MessageBox.Show("There was an updating the model with the loaded selection. See log for error message. Load cannot continue!",
						"Error");
				}
			}
		}

		/// <summary>
		/// Captures the package list and all components in a Selection object and serializes it
		/// with the XML Schema instance prefix declared as xsi.
		/// </summary>
		private XmlDocument SerializeUmlModel(UmlModel model)
		{
			try
			{
				Selection d2Selection = new Selection();
				d2Selection.packages = model.packages;
				d2Selection.d2Components = new List<D2Class>(model.d2Components.Values);

				XmlDocument xmlSelectionDoc = new XmlDocument();
				System.Xml.Serialization.XmlSerializer x = new System.Xml.Serialization.XmlSerializer(typeof(Selection));
				System.Xml.Serialization.XmlSerializerNamespaces ns = new System.Xml.Serialization.XmlSerializerNamespaces();
				ns.Add("xsi", "http://www.w3.org/2001/XMLSchema-instance");
				MemoryStream xmlMemory = new MemoryStream();
				x.Serialize(xmlMemory, d2Selection, ns);
				xmlMemory.Flush();
				// Serialize leaves the stream at its end, so the position is rewound before
				// XmlDocument reads it back.
				xmlMemory.Position = 0;
				xmlSelectionDoc.Load(xmlMemory);
				return xmlSelectionDoc;
			}
			catch(Exception err)
			{
				string sMsg;
				sMsg = err.ToString();
				m_conversionManager.Log.write(sMsg, logLevel.Error);
				MessageBox.Show("There was an error serializing selection. See log for error message. Save cannot continue!",
					"Error");
				// Callers get null after a failure, by which point the error has been logged and
				// shown.
				return null;
			}
		}

		private Selection DeSerialize(String sFilename)
		{
			try
			{
				//read a selection file
				XmlDocument xmlReadDoc = new XmlDocument();
				// The file is first parsed into an XmlDocument without an external resolver, so
				// malformed XML fails here; it is then read again through a separate FileStream
				// for the serializer.
				xmlReadDoc.XmlResolver = null;
				Selection d2Selection;
				xmlReadDoc.Load(sFilename);
				System.Xml.Serialization.XmlSerializer xReader =
				new System.Xml.Serialization.XmlSerializer(typeof(Selection));
				// The using block closes the stream even when deserialization throws.
				using (FileStream fs = new FileStream(sFilename, FileMode.Open))
				{
					d2Selection = (Selection)xReader.Deserialize(fs);
				}
				return d2Selection;
			}
			catch(Exception err)
			{
				string sMsg;
				sMsg = err.ToString();
				m_conversionManager.Log.write(sMsg, logLevel.Error);
				MessageBox.Show("There was an error deserializing selection. See log for error message. Load cannot continue!",
					"Error");
				// Returns null after logging and showing the error.
				return null;
			}
		}


		private void menuItemExportDD_Click(object sender, EventArgs e)
		{
            // The dialog receives the same conversion manager, so it works on whatever model is
            // currently loaded, and it is shown modelessly.
            ExportDD demo_dialog = new ExportDD();
            demo_dialog.conversionManager = m_conversionManager;
            demo_dialog.Show();
        }
	}
}
