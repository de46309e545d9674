/*
 * Closing page with the side bar image; each time it shows, it rebuilds its message from Step4's
 * output folder.
 */
using System;
using System.Drawing;

namespace Caltatec.SPGenerator
{
	/// <summary>
	/// Closing step (exterior): says where the scripts were written; Finish closes the wizard.
	/// </summary>
	internal class Step7 : BaseExteriorStep
	{
		private System.Windows.Forms.Label lblFinish;

		public Step7()
		{
			InitializeComponent();
			SideBarImage = new Bitmap(typeof(Step7), "customSideBarImage.jpg");
		}

		#region Wizard-Generated code
		private void InitializeComponent()
		{
			this.lblFinish = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// lblFinish
			// 
			this.lblFinish.Location = new System.Drawing.Point(11, 22);
			this.lblFinish.Name = "lblFinish";
			this.lblFinish.Size = new System.Drawing.Size(340, 120);
			// 
			// Step7
			// 
			this.BackColor = System.Drawing.Color.White;
			this.Controls.Add(this.lblFinish);
			this.Name = "Step7";
			this.ShowStep += new Caltatec.SPGenerator.ShowStepEventHandler(this.Step7_ShowStep);
			this.ResumeLayout(false);
		}
		#endregion

		private void Step7_ShowStep(object sender, ShowStepEventArgs e)
		{
			Step4 step4 = Wizard.GetStep("Step4") as Step4;
			// Read at show time, so it reflects the folder Step4 holds now.
			lblFinish.Text = "The stored procedures were written to:" + Environment.NewLine + step4.SQLOutPath
				+ Environment.NewLine + Environment.NewLine + "Press Finish to close the wizard.";
		}
	}
}
