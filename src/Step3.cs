/*
 * Lists the tables and views of the database chosen in Step2, read through an engine that Step2's
 * connection settings configure, as checkable rows. On Next, the ticked rows become a new Database
 * that Step4 reads through SetDatabase. Step4's isMoveBack flag lets a return from Step4 keep the
 * list and its ticks.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace Caltatec.SPGenerator
{
	/// <summary>
	/// Choose tables and views (interior): lists those of the database of Step2; the ticked ones
	/// go to Step4 as SetDatabase.
	/// </summary>
	internal class Step3 : BaseStep
	{
		private System.Windows.Forms.ListView lvTable;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private Database mDatabase;

		public Step3()
		{
			InitializeComponent();
			this.Logo = new System.Drawing.Bitmap(typeof(Step3), "customLogo.jpg");
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.lvTable = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.SuspendLayout();
			// 
			// lvTable
			// 
			this.lvTable.CheckBoxes = true;
			this.lvTable.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																					  this.columnHeader1,
																					  this.columnHeader2,
																					  this.columnHeader3});
			this.lvTable.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvTable.Name = "lvTable";
			this.lvTable.TabIndex = 0;
			this.lvTable.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Name";
			this.columnHeader1.Width = 240;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "Type";
			this.columnHeader2.Width = 80;
			// 
			// columnHeader3
			// 
			this.columnHeader3.Text = "Schema";
			this.columnHeader3.Width = 160;
			// 
			// Step3
			// 
			this.Controls.Add(this.lvTable);
			this.Name = "Step3";
			this.NextStep = "Step4";
			this.StepDescription = "Tick the tables and views whose stored procedures are to be written.";
			this.StepTitle = "Choose tables and views";
			this.ShowStep += new Caltatec.SPGenerator.ShowStepEventHandler(this.Step3_ShowStep);
			this.ResumeLayout(false);
		}
		#endregion

		#region Event Handlers
		/// <summary>
		/// Lists the tables and views of the database, unless the user came back from Step4,
		/// which keeps the ticks.
		/// </summary>
		private void Step3_ShowStep(object sender, ShowStepEventArgs e)
		{
			Step4 step4 = Wizard.GetStep("Step4") as Step4;
			// The flag is cleared before returning, so only the first showing after a return from
			// Step4 skips the reload.
			if (step4.isMoveBack)
			{
				step4.isMoveBack = false;
				return;
			}
			// Cleared before the try, so a failed connection leaves an empty list rather than the
			// rows of an earlier database.
			lvTable.Items.Clear();
			try
			{
				this.Cursor = Cursors.WaitCursor;
				Step2 step2 = Wizard.GetStep("Step2") as Step2;
				IEngine engine = SPGenerator.Instance.Create(step2.ServerType);
				engine.ServerName = step2.ServerName;
				engine.CatalogName = step2.CatalogName;
				engine.UserId = step2.UserID;
				engine.Password = step2.Password;
				engine.Port = step2.Port;
				engine.WindowsAuthentication = step2.isWindowsAuthentication;
				// Tables are listed before views, and the type text given here is what OnNext
				// copies into TableType.
				addItems(engine.GetTables(), "TABLE");
				addItems(engine.GetViews(), "VIEW");
			}
			catch (Exception ex)
			{
				frmException frmEx = new frmException(ex);
				frmEx.ShowDialog();
			}
			finally
			{
				// Restored in finally, so the cursor resets after the error dialog closes as well.
				this.Cursor = Cursors.Default;
			}
		}

		/// <summary>
		/// The name is the first column, since Oracle calls it VIEW_NAME for views.
		/// </summary>
		private void addItems(DataTable dt, string tableType)
		{
			foreach (DataRow row in dt.Rows)
				lvTable.Items.Add(new ListViewItem(new string[] {row[0].ToString(), tableType, row["TABLE_SCHEMA"].ToString()}));
		}

		/// <summary>
		/// Hands the ticked items to Step4; with none ticked, says so and stays.
		/// </summary>
		protected override void OnNext()
		{
			if (lvTable.CheckedItems.Count == 0)
			{
				MessageBox.Show(this, "Please tick at least one table or view.", StepTitle);
				return;
			}
			Step2 step2 = Wizard.GetStep("Step2") as Step2;
			// A new Database on each Next, so items unticked after a return from Step4 are
			// dropped.
			mDatabase = new Database();
			mDatabase.DatabaseName = step2.CatalogName;
			foreach (ListViewItem lvItem in lvTable.CheckedItems)
			{
				Table table = new Table();
				table.TableName = lvItem.Text;
				// SubItems follow the order addItems gives: 0 is the name, 1 the type, 2 the
				// schema.
				table.TableType = lvItem.SubItems[1].Text;
				table.TableSchema = lvItem.SubItems[2].Text;
				mDatabase.AddTable(table);
			}
			Wizard.MoveNext();
		}
		#endregion

		#region Properties
		/// <summary>
		/// Stays null until OnNext has passed its ticked-items check at least once.
		/// </summary>
		public Database SetDatabase
		{
			get { return mDatabase; }
		}
		#endregion
	}
}
