/*
 * The wizard's welcome page. It builds a group of three link labels, each of which starts IExplore
 * with a fixed address, and a check box anchored to the bottom-left whose state is read and
 * written through NoShowWelcomeAgain. The constructor loads the side-bar image and names Step2 as
 * the step that follows, and the hosting form sets and reads the check box.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.ComponentModel;
using System.Windows.Forms;

namespace Caltatec.SPGenerator
{
    /// <summary>
	/// Welcome step (exterior)
	/// </summary>
    internal class Step1 : BaseExteriorStep {
        private System.Windows.Forms.CheckBox noShowWelcome;
        private System.ComponentModel.IContainer components;

		private bool bDemo = true;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.LinkLabel lklBuyOnline;
        private System.Windows.Forms.LinkLabel lklUserGuide;
        private System.Windows.Forms.LinkLabel lklSupport;

		public Step1() 
		{
			InitializeComponent();

			// Set the values of the Side Bar Image and the following Step
			SideBarImage = new Bitmap(typeof(Step1),"customSideBarImage.jpg");
			NextStep     = "Step2";
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Wizard-Generated code
		private void InitializeComponent()
		{
            this.noShowWelcome = new System.Windows.Forms.CheckBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.lklBuyOnline = new System.Windows.Forms.LinkLabel();
            this.lklUserGuide = new System.Windows.Forms.LinkLabel();
            this.lklSupport = new System.Windows.Forms.LinkLabel();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // Description
            // 
            this.Description.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.Description.Location = new System.Drawing.Point(41, 0);
            this.Description.Size = new System.Drawing.Size(10, 10);
            this.Description.Text = "";
            // 
            // noShowWelcome
            // 
            this.noShowWelcome.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.noShowWelcome.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.noShowWelcome.Location = new System.Drawing.Point(11, 159);
            this.noShowWelcome.Name = "noShowWelcome";
            this.noShowWelcome.Size = new System.Drawing.Size(272, 24);
            this.noShowWelcome.TabIndex = 2;
            this.noShowWelcome.Text = "Don\'t show this welcome screen again";
            // 
            // groupBox2
            // 
            this.groupBox2.BackColor = System.Drawing.Color.Lavender;
            this.groupBox2.Controls.Add(this.lklBuyOnline);
            this.groupBox2.Controls.Add(this.lklUserGuide);
            this.groupBox2.Controls.Add(this.lklSupport);
            this.groupBox2.Font = new System.Drawing.Font("Tahoma", 8.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.groupBox2.Location = new System.Drawing.Point(11, 22);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(272, 106);
            this.groupBox2.TabIndex = 5;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Useful link";
            // 
            // lklBuyOnline
            // 
            this.lklBuyOnline.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lklBuyOnline_LinkClicked);
            this.lklBuyOnline.Location = new System.Drawing.Point(8, 77);
            this.lklBuyOnline.Name = "lklBuyOnline";
            this.lklBuyOnline.Size = new System.Drawing.Size(100, 16);
            this.lklBuyOnline.TabIndex = 2;
            this.lklBuyOnline.TabStop = true;
            this.lklBuyOnline.Text = "Buy Online";
            // 
            // lklUserGuide
            // 
            this.lklUserGuide.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lklUserGuide_LinkClicked);
            this.lklUserGuide.Location = new System.Drawing.Point(8, 51);
            this.lklUserGuide.Name = "lklUserGuide";
            this.lklUserGuide.Size = new System.Drawing.Size(100, 16);
            this.lklUserGuide.TabIndex = 1;
            this.lklUserGuide.TabStop = true;
            this.lklUserGuide.Text = "User Guide";
            // 
            // lklSupport
            // 
            this.lklSupport.Font = new System.Drawing.Font("Tahoma", 8.5F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.lklSupport.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lklSupport_LinkClicked);
            this.lklSupport.Location = new System.Drawing.Point(8, 24);
            this.lklSupport.Name = "lklSupport";
            this.lklSupport.Size = new System.Drawing.Size(160, 16);
            this.lklSupport.TabIndex = 0;
            this.lklSupport.TabStop = true;
            this.lklSupport.Text = "www.lorrario.com";
            // 
            // Step1
            // 
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.noShowWelcome);
            this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
            this.ForeColor = System.Drawing.SystemColors.WindowText;
            this.Name = "Step1";
            this.StepDescription = "";
            this.Controls.SetChildIndex(this.noShowWelcome, 0);
            this.Controls.SetChildIndex(this.groupBox2, 0);
            this.Controls.SetChildIndex(this.Description, 0);
            this.groupBox2.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private void lklSupport_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e) {
            // Each handler starts a new IExplore process whichever part of the link was clicked;
            // if the executable cannot be found, Process.Start throws Win32Exception, and nothing
            // here catches it.
            Process.Start("IExplore", " http://www.lorrario.com");
        }

        private void lklUserGuide_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e) {
            Process.Start("IExplore", " http://www.lorrario.com/downloads/SPGeneratorUserManual10.pdf");
        }

        private void lklBuyOnline_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e) {
            Process.Start("IExplore", "https://www.paypal.com/cgi-bin/webscr?cmd=_s-xclick&hosted_button_id=YOUR_BUTTON_ID");
        }

		#endregion

		#region Public Methods
		// Property for whether this form should be displayed always
		public bool NoShowWelcomeAgain {
			// Reads and writes the control directly, so frmMain can preset it after the steps are
			// added and read it back when the form closes.
			get { return noShowWelcome.Checked;  }
			set { noShowWelcome.Checked = value; }
		}

		public bool isDemo {
			get { return bDemo; }
		}
		#endregion


    }
}
