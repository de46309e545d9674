/*
 * Each time it shows, rebuilds the procedure list from Step4's SetDatabase and, for Oracle, asks
 * an OracleEngine set up from Step2's values for the schema's sequences. Picking a procedure lists
 * its columns. Ticks, label edits and the sequence choice write straight into the StoredProcedure
 * and Column objects held in the items' Tag, so Step6 generates from the edited objects.
 */
using System;
using System.Data;
using System.Windows.Forms;

namespace Caltatec.SPGenerator
{
	/// <summary>
	/// Review stored procedures (interior): rename a procedure, leave columns out of it and, on
	/// Oracle, choose the sequence that feeds the key of an INSERT procedure.
	/// </summary>
	internal class Step5 : BaseStep
	{
		private System.Windows.Forms.ListView lvProc;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private System.Windows.Forms.Splitter splitter1;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.ListView lvColumn;
		private System.Windows.Forms.ColumnHeader columnHeader4;
		private System.Windows.Forms.Label lblSequence;
		private System.Windows.Forms.ComboBox cboSequence;
		/// <summary>
		/// True only while lvProc_SelectedIndexChanged fills the column list and sets the sequence
		/// box, so the events that the filling raises write nothing back.
		/// </summary>
		private bool bFilling;

		public Step5()
		{
			InitializeComponent();
			this.Logo = new System.Drawing.Bitmap(typeof(Step5), "customLogo.jpg");
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.lvProc = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.panel1 = new System.Windows.Forms.Panel();
			this.lvColumn = new System.Windows.Forms.ListView();
			this.columnHeader4 = new System.Windows.Forms.ColumnHeader();
			this.lblSequence = new System.Windows.Forms.Label();
			this.cboSequence = new System.Windows.Forms.ComboBox();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// lvProc
			// 
			this.lvProc.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																					 this.columnHeader1,
																					 this.columnHeader2,
																					 this.columnHeader3});
			this.lvProc.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvProc.FullRowSelect = true;
			this.lvProc.HideSelection = false;
			this.lvProc.LabelEdit = true;
			this.lvProc.MultiSelect = false;
			this.lvProc.Name = "lvProc";
			this.lvProc.TabIndex = 0;
			this.lvProc.View = System.Windows.Forms.View.Details;
			this.lvProc.AfterLabelEdit += new System.Windows.Forms.LabelEditEventHandler(this.lvProc_AfterLabelEdit);
			this.lvProc.SelectedIndexChanged += new System.EventHandler(this.lvProc_SelectedIndexChanged);
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Procedure Name";
			this.columnHeader1.Width = 180;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "Type";
			this.columnHeader2.Width = 70;
			// 
			// columnHeader3
			// 
			this.columnHeader3.Text = "Table Name";
			this.columnHeader3.Width = 90;
			// 
			// splitter1
			// 
			this.splitter1.Dock = System.Windows.Forms.DockStyle.Right;
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(6, 251);
			this.splitter1.TabStop = false;
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.lvColumn);
			this.panel1.Controls.Add(this.cboSequence);
			this.panel1.Controls.Add(this.lblSequence);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Right;
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(180, 251);
			// 
			// lvColumn
			// 
			this.lvColumn.CheckBoxes = true;
			this.lvColumn.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																					   this.columnHeader4});
			this.lvColumn.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvColumn.Name = "lvColumn";
			this.lvColumn.TabIndex = 1;
			this.lvColumn.View = System.Windows.Forms.View.Details;
			this.lvColumn.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.lvColumn_ItemChecked);
			// 
			// columnHeader4
			// 
			this.columnHeader4.Text = "Column";
			this.columnHeader4.Width = 150;
			// 
			// lblSequence
			// 
			this.lblSequence.Dock = System.Windows.Forms.DockStyle.Top;
			this.lblSequence.Name = "lblSequence";
			this.lblSequence.Size = new System.Drawing.Size(180, 16);
			this.lblSequence.Text = "Sequence of the key (INSERT):";
			// 
			// cboSequence
			// 
			this.cboSequence.Dock = System.Windows.Forms.DockStyle.Top;
			this.cboSequence.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboSequence.Name = "cboSequence";
			this.cboSequence.TabIndex = 2;
			this.cboSequence.SelectedIndexChanged += new System.EventHandler(this.cboSequence_SelectedIndexChanged);
			// 
			// Step5
			// 
			this.Controls.Add(this.lvProc);
			this.Controls.Add(this.splitter1);
			this.Controls.Add(this.panel1);
			this.Name = "Step5";
			this.NextStep = "Step6";
			this.PreviousStep = "Step4";
			this.StepDescription = "Rename the procedures (click a name) and untick the columns to leave out.";
			this.StepTitle = "Review stored procedures";
			this.ShowStep += new Caltatec.SPGenerator.ShowStepEventHandler(this.Step5_ShowStep);
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		#region Event Handlers
		/// <summary>
		/// Lists the procedures of Step4.SetDatabase and, on Oracle, the sequences of the schema.
		/// </summary>
		private void Step5_ShowStep(object sender, ShowStepEventArgs e)
		{
			Step2 step2 = Wizard.GetStep("Step2") as Step2;
			Step4 step4 = Wizard.GetStep("Step4") as Step4;
			// Both lists are rebuilt on every show, so coming back from Step4 reflects its current
			// tables.
			lvProc.Items.Clear();
			lvColumn.Items.Clear();
			foreach (Table table in step4.SetDatabase.Tables)
			{
				foreach (StoredProcedure proc in table.StoredProcedures.Values)
				{
					ListViewItem lvItem = new ListViewItem(new string[] {proc.ProcName, proc.ProcType, table.TableName});
					lvItem.Tag = proc;
					lvProc.Items.Add(lvItem);
				}
			}

			// Compared with the exact key text from Step2's list.
			bool oracle = step2.ServerType == "Oracle";
			lblSequence.Visible = oracle;
			cboSequence.Visible = oracle;
			cboSequence.Items.Clear();
			if (!oracle)
				return;
			try
			{
				OracleEngine engine = SPGenerator.Instance.Create(step2.ServerType) as OracleEngine;
				engine.ServerName = step2.ServerName;
				engine.CatalogName = step2.CatalogName;
				engine.UserId = step2.UserID;
				engine.Password = step2.Password;
				engine.Port = step2.Port;
				// The empty first entry lets the user choose no sequence, which clears the key
				// columns' sequence.
				cboSequence.Items.Add("");
				foreach (DataRow row in engine.GetSequences().Rows)
					cboSequence.Items.Add(row["name"].ToString());
			}
			catch (Exception ex)
			{
				// A failure while listing sequences shows the error and leaves the box with the
				// entries added so far.
				frmException frmEx = new frmException(ex);
				frmEx.ShowDialog();
			}
		}

		private void lvProc_AfterLabelEdit(object sender, LabelEditEventArgs e)
		{
			// Label is null when the edit was cancelled; otherwise the new name goes onto the
			// procedure itself.
			if (e.Label != null)
				((StoredProcedure)lvProc.Items[e.Item].Tag).ProcName = e.Label;
		}

		/// <summary>
		/// Lists the columns of the chosen procedure, ticked where they are not excluded.
		/// </summary>
		private void lvProc_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (lvProc.SelectedItems.Count == 0)
				return;
			StoredProcedure proc = (StoredProcedure)lvProc.SelectedItems[0].Tag;
			bFilling = true;
			lvColumn.Items.Clear();
			string sequenceName = "";
			foreach (Column col in proc.Columns)
			{
				ListViewItem lvItem = new ListViewItem(col.Name);
				lvItem.Tag = col;
				lvItem.Checked = !col.Excluded;
				lvColumn.Items.Add(lvItem);
				// If several key columns have a sequence, the last one in the list is shown.
				if (col.PrimaryKey && col.SequenceName != null)
					sequenceName = col.SequenceName;
			}
			// Only INSERT procedures can change the sequence; for others the box is shown
			// disabled.
			cboSequence.Enabled = proc.ProcType == "INSERT";
			// A name not in the list leaves the box's current selection as it is.
			if (cboSequence.Items.Contains(sequenceName))
				cboSequence.SelectedItem = sequenceName;
			bFilling = false;
		}

		private void lvColumn_ItemChecked(object sender, ItemCheckedEventArgs e)
		{
			if (!bFilling)
				((Column)e.Item.Tag).Excluded = !e.Item.Checked;
		}

		/// <summary>
		/// The chosen sequence feeds the key columns of the INSERT procedure.
		/// </summary>
		private void cboSequence_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (bFilling || lvProc.SelectedItems.Count == 0)
				return;
			StoredProcedure proc = (StoredProcedure)lvProc.SelectedItems[0].Tag;
			if (proc.ProcType != "INSERT")
				return;
			string sequenceName = cboSequence.Text;
			foreach (Column col in proc.Columns)
			{
				if (col.PrimaryKey)
				{
					// Choosing "" sets Identity false and SequenceName null on every key column;
					// choosing a name sets Identity true and that name on each of them.
					col.Identity = sequenceName.Length > 0;
					col.SequenceName = sequenceName.Length > 0 ? sequenceName : null;
				}
			}
		}
		#endregion
	}
}
