/*
 * Shows the settings chosen on Step2 and Step4, and Generate creates the engine for the chosen
 * server type and runs it once per table of Step4's SetDatabase. NextStep is cleared each time the
 * page shows and set to Step7 only after a run completes, so Next does nothing until the scripts
 * have been written.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace Caltatec.SPGenerator
{
	/// <summary>
	/// Generate scripts (interior): writes the procedures of every table through the engine's
	/// template and lists the files written.
	/// </summary>
	internal class Step6 : BaseStep
	{
		private System.Windows.Forms.Label lblSettings;
		private System.Windows.Forms.Button btnGenerate;
		private System.Windows.Forms.ListBox lstFiles;

		public Step6()
		{
			InitializeComponent();
			this.Logo = new System.Drawing.Bitmap(typeof(Step6), "customLogo.jpg");
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.lblSettings = new System.Windows.Forms.Label();
			this.btnGenerate = new System.Windows.Forms.Button();
			this.lstFiles = new System.Windows.Forms.ListBox();
			this.SuspendLayout();
			// 
			// lblSettings
			// 
			this.lblSettings.Location = new System.Drawing.Point(16, 8);
			this.lblSettings.Name = "lblSettings";
			this.lblSettings.Size = new System.Drawing.Size(512, 48);
			// 
			// btnGenerate
			// 
			this.btnGenerate.Location = new System.Drawing.Point(16, 60);
			this.btnGenerate.Name = "btnGenerate";
			this.btnGenerate.Size = new System.Drawing.Size(168, 23);
			this.btnGenerate.TabIndex = 0;
			this.btnGenerate.Text = "Generate";
			this.btnGenerate.Click += new System.EventHandler(this.btnGenerate_Click);
			// 
			// lstFiles
			// 
			this.lstFiles.Location = new System.Drawing.Point(16, 92);
			this.lstFiles.Name = "lstFiles";
			this.lstFiles.Size = new System.Drawing.Size(512, 150);
			this.lstFiles.TabIndex = 1;
			// 
			// Step6
			// 
			this.Controls.Add(this.lblSettings);
			this.Controls.Add(this.btnGenerate);
			this.Controls.Add(this.lstFiles);
			this.Name = "Step6";
			this.StepDescription = "Write the stored procedures as SQL scripts.";
			this.StepTitle = "Generate scripts";
			this.ShowStep += new Caltatec.SPGenerator.ShowStepEventHandler(this.Step6_ShowStep);
			this.ResumeLayout(false);
		}
		#endregion

		#region Event Handlers
		private void Step6_ShowStep(object sender, ShowStepEventArgs e)
		{
			Step2 step2 = Wizard.GetStep("Step2") as Step2;
			Step4 step4 = Wizard.GetStep("Step4") as Step4;
			NextStep = "";
			lstFiles.Items.Clear();
			lblSettings.Text = "Server type: " + step2.ServerType + Environment.NewLine
				+ "Output folder: " + step4.SQLOutPath + Environment.NewLine
				+ "Output as one file: " + (step4.isOneFile ? "yes" : "no");
		}

		/// <summary>
		/// One ConfigObject serves the whole run; its Table is set to each table in turn.
		/// </summary>
		private void btnGenerate_Click(object sender, EventArgs e)
		{
			try
			{
				Step2 step2 = Wizard.GetStep("Step2") as Step2;
				Step4 step4 = Wizard.GetStep("Step4") as Step4;
				IEngine engine = SPGenerator.Instance.Create(step2.ServerType);
				ConfigObject configObject = new ConfigObject();
				configObject.DatabaseName = step4.SetDatabase.DatabaseName;
				// Both folders are made to end in one separator: "C:\out" becomes "C:\out\", while
				// "C:\out\" is kept as it is.
				configObject.PathName = withSeparator(AppDomain.CurrentDomain.BaseDirectory);
				configObject.OutputPath = withSeparator(step4.SQLOutPath);
				configObject.IsOneFile = step4.isOneFile;
				foreach (Table table in step4.SetDatabase.Tables)
				{
					configObject.Table = table;
					engine.Generate(configObject);
				}
				lstFiles.Items.Clear();
				// The file list is filled once, from what the shared ConfigObject holds after the
				// last table.
				lstFiles.Items.AddRange(configObject.Procedures.ToArray());
				NextStep = "Step7";
			}
			catch (Exception ex)
			{
				// Any failure, including one part way through the tables, shows the error and
				// leaves NextStep empty.
				frmException frmEx = new frmException(ex);
				frmEx.ShowDialog();
			}
		}

		private static string withSeparator(string path)
		{
			if (path.EndsWith(Path.DirectorySeparatorChar.ToString()))
				return path;
			return path + Path.DirectorySeparatorChar;
		}
		#endregion
	}
}
