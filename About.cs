/*
 * Shows a fixed-size About box with an image, a text label and an OK button. On load, the label is
 * rebuilt from the application's product name, version, build number and company, and OK closes
 * the form.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Text.RegularExpressions;

namespace D2_Conversion
{
	/// <summary>
	/// Summary description for About.
	/// </summary>
	public class About : System.Windows.Forms.Form
	{
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label m_Product;
		private System.Windows.Forms.Button OK;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public About()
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
			// Owned components are disposed only on explicit disposal, not during finalization.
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
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{   
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(About));
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.m_Product = new System.Windows.Forms.Label();
            this.OK = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.pictureBox1.Location = new System.Drawing.Point(180, 12);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(40, 30);
            this.pictureBox1.TabIndex = 4;
            this.pictureBox1.TabStop = false;
            // 
            // m_Product
            // 
            this.m_Product.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
            this.m_Product.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.m_Product.Location = new System.Drawing.Point(12, 64);
            this.m_Product.Name = "m_Product";
            this.m_Product.Size = new System.Drawing.Size(380, 163);
            this.m_Product.TabIndex = 7;
            this.m_Product.Text = "product information";
            this.m_Product.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // OK
            // 
            this.OK.Location = new System.Drawing.Point(160, 254);
            this.OK.Name = "OK";
            this.OK.Size = new System.Drawing.Size(80, 32);
            this.OK.TabIndex = 8;
            this.OK.Text = "OK";
            this.OK.Click += new System.EventHandler(this.OK_Click);
            // 
            // About
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(400, 307);
            this.Controls.Add(this.OK);
            this.Controls.Add(this.m_Product);
            this.Controls.Add(this.pictureBox1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "About";
            this.ShowInTaskbar = false;
            this.Text = "About DATEX II Conversion";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.About_Load);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);

        }
		#endregion


        private void OK_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        private void About_Load(object sender, System.EventArgs e)
        {
            Regex r = new Regex(@"[0-9]+\.[0-9]+");

            string strVersion = Application.ProductVersion;
            // The build shown is the third part, "345" in that example, so the version must have
            // at least three dot-separated parts for verSplit[2] to exist.
            string[] verSplit =strVersion.Split(new char[] { '.' });

            m_Product.Text = Application.ProductName + "\n\n" + 
                "Version " + r.Match(strVersion).Value + 
                " (build: " + verSplit[2] + ")\n\n";

            this.m_Product.Text += "Copyright (C) 2011 by \n\n" +
                Application.CompanyName;
        }
	}
}
