/*
 * Wizard page that lists the tables and views chosen earlier, takes an output folder, a procedure
 * prefix and a one-file option, and turns each listed object into a Table holding generated
 * stored-procedure definitions. When the page is shown, Step4_ShowStep takes the database from
 * Step3 and the connection details from Step2, fills the list and creates the engine. The extract
 * button saves the prefix to the configuration file, copies the list items and starts the
 * background worker. The worker queries each object's columns through the engine, builds the
 * procedures and stores the result in mDatabase. On completion the page sets NextStep to Step5 and
 * moves forward, which is why NextStep is blanked every time the page is shown.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml;
using System.Data;
using System.Text;
using System.IO;
using System.Threading;

namespace Caltatec.SPGenerator
{
	internal class Step4 : Caltatec.SPGenerator.BaseStep
	{
		/// <summary>
		/// Holds the output folder exposed by SQLOutPath; it is set from the text box after
		/// browsing and again when extraction starts.
		/// </summary>
		private string sTSQLOutputPath = "";
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ListView lvTable;
		private System.Windows.Forms.ColumnHeader columnHeader1;
		private System.Windows.Forms.Splitter splitter1;
		/// <summary>
		/// Created for the selected server type in Step4_ShowStep and used by GetDatabase and the
		/// worker to fetch column metadata; it is unset until that method creates it.
		/// </summary>
		private IEngine engine;
		/// <summary>
		/// Replaced by Step3's database each time the page is shown; its Tables collection is
		/// cleared and refilled by each extraction.
		/// </summary>
		private Database database = new Database();
		private System.Windows.Forms.ColumnHeader columnHeader2;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Button btnBrowser;
		private System.Windows.Forms.TextBox txtSQLOutputPath;
		private System.Windows.Forms.Button btnExtract;
		private System.Windows.Forms.Label lblMessage;
		/// <summary>
		/// Result handed to later steps through SetDatabase; it is assigned only after a whole
		/// extraction pass.
		/// </summary>
		private Database mDatabase;
		/// <summary>
		/// A relative path, so it is resolved against the process's current working directory when
		/// saveConfigXML reads and writes it.
		/// </summary>
		private string FILE_NAME = "Configuration.xml";
		/// <summary>
		/// The configuration entry for the selected server type, taken from _config; its
		/// procedure-name formats, prefix and suffix drive every generated name.
		/// </summary>
		private Database configDatabase;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Splitter splitter2;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.Splitter splitter3;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.TextBox txtPrefix;
		private System.Windows.Forms.ColumnHeader columnHeader3;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.CheckBox chkOneFile;
		/// <summary>
		/// Set by OnBack so other steps can tell, through isMoveBack, that the user went back
		/// rather than forward.
		/// </summary>
		private bool bMoveBack;
		private bool bOneFile;
		/// <summary>
		/// Maps server type strings to Database configuration objects; it is supplied by the
		/// constructor and looked up with step2.ServerType.
		/// </summary>
		private System.Collections.Hashtable _config;
		private Caltatec.SPGenerator.Step2 step2;
		private string sServerType;
		private System.Windows.Forms.ProgressBar progressBarTable;
		private System.ComponentModel.BackgroundWorker backgroundWorker;
		private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog;

		public Step4(Hashtable ht)
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();
			// The Type argument scopes the manifest resource lookup to Step3's namespace, so the
			// image must be embedded under that namespace.
			this.Logo = new Bitmap( typeof(Step3), "customLogo.jpg");
			_config = ht;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// When disposing is false, only the base cleanup runs and the component container is
			// left alone.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Besides layout, this wires the browse, extract and checkbox handlers, the three worker
		/// events and ShowStep; the worker is set to report progress, which the progress bar relies
		/// on.
		/// </summary>
		private void InitializeComponent()
		{
			this.lvTable = new System.Windows.Forms.ListView();
			this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
			this.columnHeader3 = new System.Windows.Forms.ColumnHeader();
			this.splitter1 = new System.Windows.Forms.Splitter();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.btnBrowser = new System.Windows.Forms.Button();
			this.txtSQLOutputPath = new System.Windows.Forms.TextBox();
			this.btnExtract = new System.Windows.Forms.Button();
			this.lblMessage = new System.Windows.Forms.Label();
			this.panel1 = new System.Windows.Forms.Panel();
			this.splitter2 = new System.Windows.Forms.Splitter();
			this.panel2 = new System.Windows.Forms.Panel();
			this.progressBarTable = new System.Windows.Forms.ProgressBar();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.chkOneFile = new System.Windows.Forms.CheckBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.txtPrefix = new System.Windows.Forms.TextBox();
			this.splitter3 = new System.Windows.Forms.Splitter();
			this.backgroundWorker = new System.ComponentModel.BackgroundWorker();
			this.folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
			this.groupBox1.SuspendLayout();
			this.panel1.SuspendLayout();
			this.panel2.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.SuspendLayout();
			// 
			// Description
			// 
			this.Description.Size = new System.Drawing.Size(534, 168);
			this.Description.Text = "Extract meta data based on table(s) or view(s) selected.";
			// 
			// lvTable
			// 
			this.lvTable.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																					  this.columnHeader1,
																					  this.columnHeader2,
																					  this.columnHeader3});
			this.lvTable.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lvTable.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lvTable.Location = new System.Drawing.Point(0, 0);
			this.lvTable.Name = "lvTable";
			this.lvTable.Size = new System.Drawing.Size(259, 236);
			this.lvTable.TabIndex = 1;
			this.lvTable.UseCompatibleStateImageBehavior = false;
			this.lvTable.View = System.Windows.Forms.View.Details;
			// 
			// columnHeader1
			// 
			this.columnHeader1.Text = "Name";
			this.columnHeader1.Width = 106;
			// 
			// columnHeader2
			// 
			this.columnHeader2.Text = "Type";
			this.columnHeader2.Width = 56;
			// 
			// columnHeader3
			// 
			this.columnHeader3.Text = "Schema";
			this.columnHeader3.Width = 78;
			// 
			// splitter1
			// 
			this.splitter1.BackColor = System.Drawing.SystemColors.Control;
			this.splitter1.Location = new System.Drawing.Point(0, 0);
			this.splitter1.Name = "splitter1";
			this.splitter1.Size = new System.Drawing.Size(8, 236);
			this.splitter1.TabIndex = 2;
			this.splitter1.TabStop = false;
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.btnBrowser);
			this.groupBox1.Controls.Add(this.txtSQLOutputPath);
			this.groupBox1.Dock = System.Windows.Forms.DockStyle.Top;
			this.groupBox1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.groupBox1.Location = new System.Drawing.Point(0, 0);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(277, 48);
			this.groupBox1.TabIndex = 9;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "SQL Script Output Path";
			// 
			// btnBrowser
			// 
			this.btnBrowser.Location = new System.Drawing.Point(224, 16);
			this.btnBrowser.Name = "btnBrowser";
			this.btnBrowser.Size = new System.Drawing.Size(24, 16);
			this.btnBrowser.TabIndex = 2;
			this.btnBrowser.Text = "..";
			this.btnBrowser.Click += new System.EventHandler(this.btnBrowser_Click);
			// 
			// txtSQLOutputPath
			// 
			this.txtSQLOutputPath.Location = new System.Drawing.Point(10, 16);
			this.txtSQLOutputPath.Name = "txtSQLOutputPath";
			this.txtSQLOutputPath.Size = new System.Drawing.Size(208, 20);
			this.txtSQLOutputPath.TabIndex = 1;
			// 
			// btnExtract
			// 
			this.btnExtract.Location = new System.Drawing.Point(0, 161);
			this.btnExtract.Name = "btnExtract";
			this.btnExtract.Size = new System.Drawing.Size(168, 23);
			this.btnExtract.TabIndex = 10;
			this.btnExtract.Text = "Extract Meta Data";
			this.btnExtract.Click += new System.EventHandler(this.btnExtract_Click);
			// 
			// lblMessage
			// 
			this.lblMessage.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblMessage.ForeColor = System.Drawing.Color.RoyalBlue;
			this.lblMessage.Location = new System.Drawing.Point(-3, 187);
			this.lblMessage.Name = "lblMessage";
			this.lblMessage.Size = new System.Drawing.Size(171, 16);
			this.lblMessage.TabIndex = 11;
			// 
			// panel1
			// 
			this.panel1.Controls.AddRange(new System.Windows.Forms.Control[] {
																				 this.lvTable});
			this.panel1.Dock = System.Windows.Forms.DockStyle.Left;
			this.panel1.Location = new System.Drawing.Point(8, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(259, 236);
			this.panel1.TabIndex = 12;
			// 
			// splitter2
			// 
			this.splitter2.Location = new System.Drawing.Point(267, 0);
			this.splitter2.Name = "splitter2";
			this.splitter2.Size = new System.Drawing.Size(6, 236);
			this.splitter2.TabIndex = 13;
			this.splitter2.TabStop = false;
			// 
			// panel2
			// 
			this.panel2.Controls.AddRange(new System.Windows.Forms.Control[] {
																				 this.progressBarTable,
																				 this.groupBox3,
																				 this.groupBox2,
																				 this.splitter3,
																				 this.groupBox1,
																				 this.btnExtract,
																				 this.lblMessage});
			this.panel2.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel2.Location = new System.Drawing.Point(273, 0);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(277, 236);
			this.panel2.TabIndex = 14;
			// 
			// progressBarTable
			// 
			this.progressBarTable.Location = new System.Drawing.Point(0, 206);
			this.progressBarTable.Name = "progressBarTable";
			this.progressBarTable.Size = new System.Drawing.Size(277, 23);
			this.progressBarTable.TabIndex = 15;
			this.progressBarTable.Visible = false;
			// 
			// groupBox3
			// 
			this.groupBox3.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.chkOneFile});
			this.groupBox3.Dock = System.Windows.Forms.DockStyle.Top;
			this.groupBox3.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.groupBox3.Location = new System.Drawing.Point(0, 104);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(277, 51);
			this.groupBox3.TabIndex = 14;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "Other Options";
			// 
			// chkOneFile
			// 
			this.chkOneFile.Font = new System.Drawing.Font("Tahoma", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.chkOneFile.Location = new System.Drawing.Point(8, 24);
			this.chkOneFile.Name = "chkOneFile";
			this.chkOneFile.Size = new System.Drawing.Size(104, 16);
			this.chkOneFile.TabIndex = 0;
			this.chkOneFile.Text = "Output as one file";
			this.chkOneFile.CheckedChanged += new System.EventHandler(this.chkOneFile_CheckedChanged);
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.AddRange(new System.Windows.Forms.Control[] {
																					this.txtPrefix});
			this.groupBox2.Dock = System.Windows.Forms.DockStyle.Top;
			this.groupBox2.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.groupBox2.Location = new System.Drawing.Point(0, 56);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(277, 48);
			this.groupBox2.TabIndex = 13;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Stored Procedures Prefix";
			// 
			// txtPrefix
			// 
			this.txtPrefix.Location = new System.Drawing.Point(8, 16);
			this.txtPrefix.Name = "txtPrefix";
			this.txtPrefix.Size = new System.Drawing.Size(208, 21);
			this.txtPrefix.TabIndex = 0;
			// 
			// splitter3
			// 
			this.splitter3.Dock = System.Windows.Forms.DockStyle.Top;
			this.splitter3.Location = new System.Drawing.Point(0, 48);
			this.splitter3.Name = "splitter3";
			this.splitter3.Size = new System.Drawing.Size(277, 8);
			this.splitter3.TabIndex = 12;
			this.splitter3.TabStop = false;
			// 
			// backgroundWorker
			// 
			this.backgroundWorker.WorkerReportsProgress = true;
			this.backgroundWorker.WorkerSupportsCancellation = true;
			this.backgroundWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorker_DoWork);
			this.backgroundWorker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.backgroundWorker_ProgressChanged);
			this.backgroundWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backgroundWorker_RunWorkerCompleted);
			// 
			// Step4
			// 
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.splitter2);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.splitter1);
			this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.Name = "Step4";
			this.PreviousStep = "Step3";
			this.Size = new System.Drawing.Size(550, 236);
			this.StepDescription = "Extract meta data based on table(s) or view(s) selected.";
			this.StepTitle = "Extract meta data";
			this.ShowStep += new Caltatec.SPGenerator.ShowStepEventHandler(this.Step4_ShowStep);
			this.Controls.SetChildIndex(this.splitter1, 0);
			this.Controls.SetChildIndex(this.panel1, 0);
			this.Controls.SetChildIndex(this.splitter2, 0);
			this.Controls.SetChildIndex(this.panel2, 0);
			this.Controls.SetChildIndex(this.Description, 0);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.panel1.ResumeLayout(false);
			this.panel2.ResumeLayout(false);
			this.groupBox3.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

		#region "save configuration database"
		/// <summary>
		/// Loads the whole configuration document and writes the current prefix text into the
		/// PREFIX child, matched case-insensitively, of every database element whose type attribute
		/// equals the configured database type. It then saves the file back, leaving other elements
		/// as they were. A missing or malformed file throws, and btnExtract_Click catches that
		/// before the worker starts.
		/// </summary>
		private void saveConfigXML()
		{
			XmlTextReader xmlReader = new XmlTextReader (FILE_NAME);
			XmlDocument xmlDoc = new XmlDocument ();
			xmlDoc.Load (xmlReader);
			// Closing the reader before saving releases the file handle, so Save can overwrite the
			// same file.
			xmlReader.Close ();
			foreach(XmlElement dbElement in xmlDoc.DocumentElement.SelectNodes ("/databases/database"))
			{
				if(dbElement.GetAttribute ("type") == configDatabase.DatabaseType)
				{
					foreach (XmlElement el in dbElement.ChildNodes)
					{
						if(el.Name.ToUpper () == "PREFIX")		
							el.InnerText = txtPrefix.Text;
					}
				}
			}
			xmlDoc.Save (FILE_NAME);
		}
		#endregion
		private void Step4_ShowStep(object sender, Caltatec.SPGenerator.ShowStepEventArgs e)
		{
			// Blanked on every show so the wizard cannot advance until an extraction completes and
			// sets Step5.
			this.NextStep = "";
			try
			{
				this.Cursor = Cursors.WaitCursor;	
				// GetStep results are cast with as, so a step of the wrong type yields null, and
				// the checks below turn that null into an exception.
				Step3 step3 = Wizard.GetStep("Step3") as Step3;
				Step1 step1 = Wizard.GetStep("Step1") as Step1;
				step2 =  Wizard.GetStep("Step2") as Step2;
				if(step1 == null)
					throw new ApplicationException("Step1 of the wizard wasn't really step1");

				if(step3 == null)
					throw new ApplicationException("Step3 of the wizard wasn't really step3");
				// The list is filled from Step3's database, so the objects shown are whatever was
				// chosen there.
				database = step3.SetDatabase;
			
				FillTableView();

				if(step2 == null)
					throw new ApplicationException("Step2 of the wizard wasn't really step2");
				// Kept for the extraction's worker thread, which reads no control.
				sServerType = step2.ServerType;
				engine = SPGenerator.Instance.Create(step2.ServerType);
				// If _config has no entry for this server type, configDatabase is null and the
				// next line throws into the error dialog.
				configDatabase = _config[step2.ServerType] as Database;
				txtPrefix.Text =  configDatabase.Prefix;
				engine.ServerName = step2.ServerName;
				engine.CatalogName = step2.CatalogName;
				engine.UserId = step2.UserID;
				engine.Password = step2.Password;
				engine.Port = step2.Port;
				if(step2.isWindowsAuthentication)
					engine.WindowsAuthentication = true;
			}
			catch(Exception ex)
			{
				// Any failure here is shown in a modal dialog, and the page stays with NextStep
				// empty.
				frmException frmEx = new frmException(ex);
				frmEx.ShowDialog();

			}	
			finally
			{
				// Restored in finally so that an exception does not leave the wait cursor showing.
				this.Cursor = Cursors.Default;			
			}
		}

		protected override void OnBack()
		{
			// The flag is set before moving, so it is already true when the previous step is
			// shown.
			bMoveBack = true;
			Wizard.MoveBack();
		}

		/// <summary>
		/// Replaces each %...% placeholder in procFormat. TABLENAME becomes tableName and
		/// COLUMNNAME becomes columnName, both case-insensitive; any other text between a pair
		/// disappears, and text outside the pairs is copied. Percent signs are taken in consecutive
		/// pairs. Example: for "usp_%TableName%_Get" with "Orders", the percent positions are 4 and
		/// 14, so the result is "usp_" + "Orders" + "_Get" = "usp_Orders_Get".
		/// </summary>
		private string getProcedureName(string procFormat, string tableName, string columnName)
		{
			ArrayList arrPercent = new ArrayList();
			for(int i = 0; i < procFormat.Length; i++)
			{
				// Records the index of every percent sign in order; pairs are then formed from
				// entries (0,1), (2,3) and so on.
				if(procFormat.Substring(i,1) == "%")
				{
					arrPercent.Add(i);
				}
			}
			StringBuilder sbBuilder = new StringBuilder();
			if(arrPercent.Count > 0)
			{
				// Step #1 :
				//           If not Zero, then copy the first 0 to 1 characters to 
				//           the string buffer										
				if((int)arrPercent[0] != 0)
				{
					sbBuilder.Append(procFormat.Substring(0, (int)arrPercent[0]));
				}				
				
				// Step #2 :
				//           Iterate the index of the character '%'. In iteration,
				//           the pair of character '%' encapsulated 
				for(int i = 0; i< arrPercent.Count; i += 2)
				{
					// length of the string which is encapsulated between character '%'
					int number = (int)arrPercent[i + 1] - (int)arrPercent[i];
					// The placeholder name is the text strictly between the pair; for positions 4
					// and 14, Substring(5, 9) yields "TableName".
					string strExtract = procFormat.Substring((int)arrPercent[i] + 1, number - 1);
					if(strExtract.ToUpper() == "TABLENAME")
					{
						sbBuilder.Append(tableName);
					}
					else if(strExtract.ToUpper() == "COLUMNNAME")
					{
						sbBuilder.Append(columnName);
					}					
					// Copies the literal text between this pair's closing % and the next pair's
					// opening %. For "%TableName%By%ColumnName%" (positions 0, 10, 13, 24) this
					// appends "By", giving for example "OrdersByCustomerID".
					if((i + 2) != arrPercent.Count)
					{
						sbBuilder.Append(procFormat.Substring((int)arrPercent[i+1] + 1,(int)arrPercent[i+ 2] - (int)arrPercent[i+1] - 1));
					}					
				}
				
				// Step #3 :
				//           Copy the last characters which aren't encapsulated by 
				//           character '%'
				int index = (int)arrPercent[arrPercent.Count - 1] + 1;
				// When the format ends with %, index equals the length and an empty tail is
				// appended.
				int length = procFormat.Length - index;
				sbBuilder.Append(procFormat.Substring(index, length));
			}
			else
			{
				// If there isn't any character '%', just copy the original string
				sbBuilder.Append(procFormat);
			}
			// return the result
			return sbBuilder.ToString();
		}

		/// <summary>
		/// Plain concatenation with the prefix first: prefix "sp_", name "Orders_Get" and suffix ""
		/// give "sp_Orders_Get".
		/// </summary>
		private string buildProcedureName(string procName, string procPrefix, string procSuffix)
		{	
			
			return procPrefix + procName + procSuffix;
		}
		private string createGuid()
		{
			// Each call yields a new identifier, so each generated procedure gets a distinct one.
			return Guid.NewGuid().ToString();
		}
		/// <summary>
		/// Rows are added in the order Name, Type, Schema. GetDatabase and the worker read
		/// SubItems[1] and [2] as type and schema, so this column order must stay in step with
		/// them.
		/// </summary>
		private void FillTableView()
		{
			lvTable.Items.Clear();
			// BeginUpdate and EndUpdate suspend redrawing while all the rows are added.
			lvTable.BeginUpdate();
			foreach(Table dbTable in database.Tables)
			{		
				ListViewItem lvItem = new ListViewItem(new string[]{dbTable.TableName, dbTable.TableType,dbTable.TableSchema}, -1);				
				lvTable.Items.Add(lvItem);
			}
			lvTable.EndUpdate();
		}
			

		/// <summary>
		/// Case-sensitive match on Column.Name; it keeps procedure column lists and key lists free
		/// of duplicate names.
		/// </summary>
		private bool isColumnExist(string columnName,ArrayList columns)
		{
			foreach(Column col in columns)
			{
				if(columnName == col.Name)
					return true;
			}
			return false;
		}
		/// <summary>
		/// Copies every metadata row into a new Column and appends it to proc unless a column of
		/// that name is already there. INSERT and UPDATE procedures skip computed columns, while
		/// other types take all of them. The computed flag is read only for SQLServer and only when
		/// the row value is not DBNull; otherwise it keeps its default.
		/// </summary>
		private void AddColumn(StoredProcedure proc, DataTable dt)
		{
			for(int i = 0; i < dt.Rows.Count; i++)
			{
				Column col = new Column();
				
				col.Name = dt.Rows[i]["column_name"].ToString();					
				col.DataType = dt.Rows[i]["data_type"].ToString();
				col.Nullable = dt.Rows[i]["isNullable"].ToString();
				// IsForeignKey and IsPrimaryKey must be convertible to int, because
				// Convert.ToInt32 throws on DBNull.
				col.ForeignKey = (Convert.ToInt32(dt.Rows[i]["IsForeignKey"]) == 1);
				col.PrimaryKey = (Convert.ToInt32(dt.Rows[i]["IsPrimaryKey"]) == 1);

				if(sServerType.Equals("SQLServer") && dt.Rows[i]["IsComputed"] != System.DBNull.Value)
					col.ComputeColumn = (Convert.ToInt32(dt.Rows[i]["IsComputed"]) == 1);
				if(dt.Rows[i]["IsIdentity"] != System.DBNull.Value)
					col.Identity = (Convert.ToInt32(dt.Rows[i]["IsIdentity"]) == 1);
				col.Scale = dt.Rows[i]["data_scale"].ToString();
				col.Precision = dt.Rows[i]["data_precision"].ToString();
				col.Length = dt.Rows[i]["data_length"].ToString();				
					
				if(sServerType.Equals("SQLServer"))
				{		
					
					// On SQLServer, character types take their length from the "length" column
					// instead of data_length.
					if((col.DataType.ToLower() == "nvarchar")||(col.DataType.ToLower() == "nchar")||(col.DataType.ToLower() == "varchar")||(col.DataType.ToLower() == "char"))
					{
						if(dt.Rows[i]["length"] != null)
						   col.Length = dt.Rows[i]["length"].ToString();
					}
					// A length of -1 for varbinary or nvarchar is rendered as "max", as in
					// nvarchar(max).
					if(((col.DataType.ToLower() == "varbinary")||(col.DataType.ToLower() == "nvarchar"))
						       && dt.Rows[i]["length"].ToString() == "-1")
					{
						col.Length = "max";
					}

				}
				col.Excluded = false;
				 if(!isColumnExist(col.Name,proc.Columns))
				 {
					
					if(proc.ProcType == "INSERT" || proc.ProcType == "UPDATE")
					{
						if(!col.ComputeColumn)
						  proc.AddColumn(col);
					}
					else
					{
						  proc.AddColumn(col);
					}
				 }
				
			}
		}	
		/// <summary>
		/// Builds the same tables as backgroundWorker_DoWork, but synchronously on the caller's
		/// thread and with the prefix read directly from txtPrefix. It rebuilds database.Tables
		/// from the list and sets mDatabase at the end.
		/// </summary>
		public void GetDatabase()
		{
			database.Tables.Clear();
			foreach(ListViewItem lvItem in lvTable.Items)
			{
				Table dbTable = new Table();
				dbTable.TableName = lvItem.Text;
				dbTable.TableType = lvItem.SubItems[1].Text;
				dbTable.TableSchema = lvItem.SubItems[2].Text;
				ArrayList primaryKeys = new ArrayList();
				ArrayList foreignKeys = new ArrayList();
				// One metadata query runs per listed item, and its rows feed every procedure for
				// that item.
				DataTable dt = engine.GetTableColumns(database.DatabaseName,
					dbTable.TableName, dbTable.TableSchema);
				string insertProcName = string.Empty;
				string readAllProcName = string.Empty;
				string readProcName = string.Empty;
				string updateProcName = string.Empty;
				string deleteProcName = string.Empty;
				string tableName = dbTable.TableName;
				insertProcName = buildProcedureName(getProcedureName(configDatabase.InsertProc,tableName,""),txtPrefix.Text,configDatabase.Suffix);
				updateProcName = buildProcedureName(getProcedureName(configDatabase.UpdateProc,tableName,""),txtPrefix.Text,configDatabase.Suffix);
				deleteProcName = buildProcedureName(getProcedureName(configDatabase.DeleteProc,tableName,""),txtPrefix.Text,configDatabase.Suffix);
				 readProcName = buildProcedureName(getProcedureName(configDatabase.ReadProc,tableName,""),txtPrefix.Text,configDatabase.Suffix);
				// view
				if(dbTable.TableType.ToUpper() == "TABLE")
					readAllProcName = buildProcedureName(getProcedureName(configDatabase.ReadAllProc,tableName,""),txtPrefix.Text,configDatabase.Suffix);
				else
					readAllProcName = buildProcedureName(getProcedureName(configDatabase.ViewProc,tableName,""),txtPrefix.Text,configDatabase.Suffix);
				// All five procedures are created up front, but only those the key checks below
				// allow are added to the table; READALL is always added.
				StoredProcedure SpCreateRecord = new StoredProcedure(insertProcName, "INSERT",lvItem.Text, createGuid());				
				StoredProcedure SpRetrieveRecords  = new StoredProcedure(readAllProcName,"READALL",lvItem.Text, createGuid());
				
				StoredProcedure SpReadRecord  = new StoredProcedure(readProcName,"READ",lvItem.Text, createGuid());
				StoredProcedure SpUpdateRecord = new StoredProcedure(updateProcName,"UPDATE",lvItem.Text, createGuid());
				StoredProcedure SpDeleteRecord = new StoredProcedure(deleteProcName,"DELETE",lvItem.Text, createGuid());

				// DELETE gets no columns from AddColumn and is added only when primary keys exist.
				AddColumn(SpReadRecord, dt);
				AddColumn(SpUpdateRecord, dt);		
				AddColumn(SpCreateRecord, dt);
				AddColumn(SpRetrieveRecords, dt);
				// A second pass over the same rows collects primary and foreign key columns by
				// name; unlike AddColumn, only varbinary (not nvarchar) with length -1 becomes
				// "max" here.
				for(int i = 0; i < dt.Rows.Count; i++)
				{
					Column col = new Column();						
					col.Name = dt.Rows[i]["column_name"].ToString();					
					col.DataType = dt.Rows[i]["data_type"].ToString();
					col.Nullable = dt.Rows[i]["isNullable"].ToString();
					col.ForeignKey = (Convert.ToInt32(dt.Rows[i]["IsForeignKey"]) == 1);
					col.PrimaryKey = (Convert.ToInt32(dt.Rows[i]["IsPrimaryKey"]) == 1);

					if(dt.Rows[i]["IsIdentity"] != System.DBNull.Value)
					   col.Identity = (Convert.ToInt32(dt.Rows[i]["IsIdentity"]) == 1);

					col.Scale = dt.Rows[i]["data_scale"].ToString();
					col.Precision = dt.Rows[i]["data_precision"].ToString();
					col.Length = dt.Rows[i]["data_length"].ToString();				

					if(step2.ServerType.Equals("SQLServer"))
					{		
						
						if((col.DataType.ToLower() == "nvarchar")||(col.DataType.ToLower() == "nchar")||(col.DataType.ToLower() == "varchar")||(col.DataType.ToLower() == "char"))
						{
							if(dt.Rows[i]["length"] != null)
							  col.Length = dt.Rows[i]["length"].ToString();
						}
						if((col.DataType.ToLower() == "varbinary")
							&& dt.Rows[i]["length"].ToString() == "-1")
						{
							col.Length = "max";
						}

					}							
					col.Excluded = false;
					if(col.PrimaryKey && !isColumnExist(col.Name,primaryKeys))
						primaryKeys.Add(col);
					if(col.ForeignKey && !isColumnExist(col.Name, foreignKeys))			
						foreignKeys.Add(col);
				}
				if(primaryKeys.Count > 0)
				{
					dbTable.AddStoredProcedure(SpReadRecord);
					// UPDATE is skipped when every column is a key, since no non-key column is
					// left to set; a two-column table with both columns in the primary key gets
					// READ and DELETE but no UPDATE.
					if(primaryKeys.Count != dt.Rows.Count)
					   dbTable.AddStoredProcedure(SpUpdateRecord);
					dbTable.AddStoredProcedure(SpDeleteRecord);
					dbTable.AddPrimaryKey(primaryKeys);
				}
				if(foreignKeys.Count > 0)
				{
					
					// One READALLFK procedure is built per foreign key column and named from
					// ReadByFKProc with both the table name and the column name.
					for(int j = 0; j < foreignKeys.Count; j++)
					{
						Column FKCol = (Column)foreignKeys[j];
						StoredProcedure SpRetrieveRecordsByFK =  new StoredProcedure(
							buildProcedureName(getProcedureName(configDatabase.ReadByFKProc,lvItem.Text,FKCol.Name),txtPrefix.Text,configDatabase.Suffix),
							"READALLFK", lvItem.Text, createGuid());						
						SpRetrieveRecordsByFK.AddForeignKey(FKCol);						
						for(int i = 0; i < dt.Rows.Count; i++)
						{
							Column col = new Column();						
							col.Name = dt.Rows[i]["column_name"].ToString();					
							col.DataType = dt.Rows[i]["data_type"].ToString();
							col.Nullable = dt.Rows[i]["isNullable"].ToString();							
							col.Scale = dt.Rows[i]["data_scale"].ToString();
							col.Precision = dt.Rows[i]["data_precision"].ToString();
							col.Length = dt.Rows[i]["data_length"].ToString();				
							if(step2.ServerType.Equals("SQLServer"))
							{		
					
								if((col.DataType.ToLower() == "nvarchar")||(col.DataType.ToLower() == "nchar")||(col.DataType.ToLower() == "varchar")||(col.DataType.ToLower() == "char"))
								{
									if(dt.Rows[i]["length"] != null)
									  col.Length = dt.Rows[i]["length"].ToString();
								}
								if((col.DataType.ToLower() == "varbinary")
									&& dt.Rows[i]["length"].ToString() == "-1")
								{
									col.Length = "max";
								}

							}	
							col.Excluded = false;
							// Each such procedure carries all columns, but only the column it
							// filters on keeps ForeignKey true.
							if(FKCol.Name == col.Name)
								col.ForeignKey = true;
							else
								col.ForeignKey = false;				
							if(!isColumnExist(col.Name,SpRetrieveRecordsByFK.Columns))
							{
								SpRetrieveRecordsByFK.AddColumn(col);
							}
						}
						dbTable.AddStoredProcedure(SpRetrieveRecordsByFK);
					}
					
				}
				// INSERT is added only when the type text equals "TABLE" exactly, case included.
				if(lvItem.SubItems[1].Text == "TABLE")
					dbTable.AddStoredProcedure(SpCreateRecord);
				dbTable.AddStoredProcedure(SpRetrieveRecords);
				dbTable.AddForeignKey(foreignKeys);			
				database.AddTable(dbTable);
				
			}
			// mDatabase refers to the same object as database, so later steps see this rebuilt
			// set.
			mDatabase = database;			
		}		
		#region "properties"
		public string SQLOutPath
		{
			get
			{
				return sTSQLOutputPath;
			}
			set
			{
				sTSQLOutputPath = value;
			}
		}
		#endregion

		#region "event handlers"
		/// <summary>
		/// Cancel leaves both the text box and SQLOutPath unchanged.
		/// </summary>
		private void btnBrowser_Click(object sender, System.EventArgs e)
		{
			if(folderBrowserDialog.ShowDialog() == DialogResult.OK)
			{
				txtSQLOutputPath.Text = folderBrowserDialog.SelectedPath;
				SQLOutPath = txtSQLOutputPath.Text;

			}
		}
		/// <summary>
		/// Collects every procedure, across all tables, whose name is longer than 30 characters; an
		/// empty list means none exceed that length.
		/// </summary>
		private ArrayList checkProcedures(Database database)
		{
			ArrayList procArrlist = new ArrayList();
			foreach(Table table in database.Tables)
			{
				SortedList spResults = table.StoredProcedures;
				foreach (string key in spResults.Keys)
				{
					StoredProcedure proc = (StoredProcedure)spResults[key];
					if ( proc.ProcName.Length > 30 )
					{
						procArrlist.Add(proc);
						
					}
				}
			}
			return procArrlist;
		}

		/// <summary>
		/// bOneFile mirrors the checkbox and is read through isOneFile.
		/// </summary>
		private void chkOneFile_CheckedChanged(object sender, System.EventArgs e)
		{
			if(chkOneFile.Checked)
				bOneFile = true;
			else
				bOneFile = false;
		}
		#endregion
		#region properties

		public bool isMoveBack
		{
			get
			{
				return bMoveBack;				
			}
			set
			{
				bMoveBack = value;
			}
		}
		public bool isOneFile
		{
			get
			{
				return bOneFile;				
			}
		}
		/// <summary>
		/// Later steps read the extraction result through this property.
		/// </summary>
		public Database SetDatabase
		{
			get
			{
			return mDatabase;
			}
			set
			{
				mDatabase = value;
			}
		}
		#endregion

		/// <summary>
		/// Runs on the UI thread when the worker was started from it, so the progress bar can be
		/// set here. The value is clamped to 100 because ProgressBar rejects values above its
		/// default Maximum of 100.
		/// </summary>
		private void backgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{		
			int percentComplete = e.ProgressPercentage;
			if(percentComplete > 100)
				percentComplete = 100;
			progressBarTable.Value = percentComplete;
		}

		/// <summary>
		/// Hides progress and advances to Step5, or shows the error and stays when the work failed.
		/// </summary>
		private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{			
			progressBarTable.Visible = false;
			lblMessage.Visible = false;
			// On error the page stays where it is, with NextStep still empty.
			if(e.Error != null)
			{
				frmException frmEx = new frmException(e.Error);
				frmEx.ShowDialog();
				return;
			}
			NextStep = "Step5";
			Wizard.MoveNext();
		}

		/// <summary>
		/// Runs on the worker thread, so it reads no control. It rebuilds database.Tables from
		/// scratch, with one Table per item in the list passed as e.Argument[0], and names the
		/// procedures with the prefix passed as e.Argument[1]. mDatabase is set only after every
		/// item is processed, so the next step sees a complete set.
		/// </summary>
		private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
		{

			// Clears the same collection the previous pass filled, so repeated extraction does not
			// duplicate tables.
			database.Tables.Clear();

			object[] arguments = (object[])e.Argument;
			System.Collections.Generic.List<ListViewItem> lvItems = (System.Collections.Generic.List<ListViewItem>)arguments[0];
			int count = lvItems.Count;
			string prefix = (string)arguments[1];
			int j = 0;
			foreach(ListViewItem lvItem in lvItems)
			{
				j++;
				// Progress is the rounded share of items started; with 3 items the reports are 33,
				// 67 and 100.
				int result = (int)Math.Round((double)j / count * 100);
				// Each item waits half a second before reporting, so n items take at least n × 0.5
				// seconds.
				Thread.Sleep(500);
				backgroundWorker.ReportProgress(result);
				Table dbTable = new Table();
				dbTable.TableName = lvItem.Text;
				dbTable.TableType = lvItem.SubItems[1].Text;
				dbTable.TableSchema = lvItem.SubItems[2].Text;
				DataTable dt = engine.GetTableColumns(database.DatabaseName,
					dbTable.TableName, dbTable.TableSchema);
				ArrayList primaryKeys = new ArrayList();
				ArrayList foreignKeys = new ArrayList();
				string insertProcName = string.Empty;
				string readAllProcName = string.Empty;
				string readProcName = string.Empty;
				string updateProcName = string.Empty;
				string deleteProcName = string.Empty;
				string tableName = dbTable.TableName;
				insertProcName = buildProcedureName(getProcedureName(configDatabase.InsertProc,tableName,""),prefix,configDatabase.Suffix);
				updateProcName = buildProcedureName(getProcedureName(configDatabase.UpdateProc,tableName,""),prefix,configDatabase.Suffix);
				deleteProcName = buildProcedureName(getProcedureName(configDatabase.DeleteProc,tableName,""),prefix,configDatabase.Suffix);
				readProcName = buildProcedureName(getProcedureName(configDatabase.ReadProc,tableName,""),prefix,configDatabase.Suffix);
				// view
				if(dbTable.TableType.ToUpper() == "TABLE")
					readAllProcName = buildProcedureName(getProcedureName(configDatabase.ReadAllProc,tableName,""),prefix,configDatabase.Suffix);
				else
					readAllProcName = buildProcedureName(getProcedureName(configDatabase.ViewProc,tableName,""),prefix,configDatabase.Suffix);
				StoredProcedure SpCreateRecord = new StoredProcedure(insertProcName, "INSERT",lvItem.Text, createGuid());				
				StoredProcedure SpRetrieveRecords  = new StoredProcedure(readAllProcName,"READALL",lvItem.Text, createGuid());			
				StoredProcedure SpReadRecord  = new StoredProcedure(readProcName,"READ",lvItem.Text, createGuid());
				StoredProcedure SpUpdateRecord = new StoredProcedure(updateProcName,"UPDATE",lvItem.Text, createGuid());
				StoredProcedure SpDeleteRecord = new StoredProcedure(deleteProcName,"DELETE",lvItem.Text, createGuid());

				// Each AddColumn call creates its own Column objects, so changing or excluding a
				// column in one procedure does not affect another.
				AddColumn(SpReadRecord, dt);
				AddColumn(SpUpdateRecord, dt);		
				AddColumn(SpCreateRecord, dt);
				AddColumn(SpRetrieveRecords, dt);
				for(int i = 0; i < dt.Rows.Count; i++)
				{
					Column col = new Column();						
					col.Name = dt.Rows[i]["column_name"].ToString();					
					col.DataType = dt.Rows[i]["data_type"].ToString();
					col.Nullable = dt.Rows[i]["isNullable"].ToString();
					col.ForeignKey = (Convert.ToInt32(dt.Rows[i]["IsForeignKey"]) == 1);
					col.PrimaryKey = (Convert.ToInt32(dt.Rows[i]["IsPrimaryKey"]) == 1);
					if(dt.Rows[i]["IsIdentity"] != System.DBNull.Value)
					   col.Identity = (Convert.ToInt32(dt.Rows[i]["IsIdentity"]) == 1);

					col.Scale = dt.Rows[i]["data_scale"].ToString();
					col.Precision = dt.Rows[i]["data_precision"].ToString();
					col.Length = dt.Rows[i]["data_length"].ToString();				

					if(sServerType.Equals("SQLServer"))
					{		
						
						if((col.DataType.ToLower() == "nvarchar")||(col.DataType.ToLower() == "nchar")||(col.DataType.ToLower() == "varchar")||(col.DataType.ToLower() == "char"))
						{
							if(dt.Rows[i]["length"] != null)
								col.Length = dt.Rows[i]["length"].ToString();
						}
						if((col.DataType.ToLower() == "varbinary")
							&& dt.Rows[i]["length"].ToString() == "-1")
						{
							col.Length = "max";
						}

					}							
					col.Excluded = false;
					
					if(col.PrimaryKey && !isColumnExist(col.Name,primaryKeys))
						primaryKeys.Add(col);
					if(col.ForeignKey && !isColumnExist(col.Name, foreignKeys))			
						foreignKeys.Add(col);
				}
				if(primaryKeys.Count > 0)
				{
					dbTable.AddStoredProcedure(SpReadRecord);
					// As in GetDatabase, UPDATE is left out when all columns are keys.
					if(primaryKeys.Count != dt.Rows.Count)
						dbTable.AddStoredProcedure(SpUpdateRecord);
					dbTable.AddStoredProcedure(SpDeleteRecord);
					dbTable.AddPrimaryKey(primaryKeys);
				}
				if(foreignKeys.Count > 0)
				{
					
					for(int k = 0; k < foreignKeys.Count; k++)
					{
						Column FKCol = (Column)foreignKeys[k];
						// The name is built from lvItem.Text, which is the same value as
						// dbTable.TableName.
						StoredProcedure SpRetrieveRecordsByFK =  new StoredProcedure(
							buildProcedureName(getProcedureName(configDatabase.ReadByFKProc,lvItem.Text,FKCol.Name),prefix,configDatabase.Suffix),
							"READALLFK", lvItem.Text, createGuid());						
						SpRetrieveRecordsByFK.AddForeignKey(FKCol);						
						for(int i = 0; i < dt.Rows.Count; i++)
						{
							Column col = new Column();						
							col.Name = dt.Rows[i]["column_name"].ToString();					
							col.DataType = dt.Rows[i]["data_type"].ToString();
							col.Nullable = dt.Rows[i]["isNullable"].ToString();							
							col.Scale = dt.Rows[i]["data_scale"].ToString();
							col.Precision = dt.Rows[i]["data_precision"].ToString();
							col.Length = dt.Rows[i]["data_length"].ToString();				
							if(sServerType.Equals("SQLServer"))
							{		
					
								if((col.DataType.ToLower() == "nvarchar")||(col.DataType.ToLower() == "nchar")||(col.DataType.ToLower() == "varchar")||(col.DataType.ToLower() == "char"))
								{
									if(dt.Rows[i]["length"] != null)
										col.Length = dt.Rows[i]["length"].ToString();
								}
								if((col.DataType.ToLower() == "varbinary")
									&& dt.Rows[i]["length"].ToString() == "-1")
								{
									col.Length = "max";
								}

							}	
							col.Excluded = false;
							if(FKCol.Name == col.Name)
								col.ForeignKey = true;
							else
								col.ForeignKey = false;				
							if(!isColumnExist(col.Name,SpRetrieveRecordsByFK.Columns))
							{
								SpRetrieveRecordsByFK.AddColumn(col);
							}
						}
						dbTable.AddStoredProcedure(SpRetrieveRecordsByFK);
					}
					
				}
				// Only items typed "TABLE" get INSERT; other items get READALL but no INSERT.
				if(lvItem.SubItems[1].Text == "TABLE")
					dbTable.AddStoredProcedure(SpCreateRecord);
				dbTable.AddStoredProcedure(SpRetrieveRecords);
				dbTable.AddForeignKey(foreignKeys);			
				database.AddTable(dbTable);				
			}
			// On Oracle, procedures whose names exceed 30 characters are listed in a separate
			// window. That window is opened on the UI thread, since the worker thread has no
			// message loop to run it.
			if(sServerType.Equals("Oracle"))
			{
				// Uses the 30-character limit applied by checkProcedures.
				ArrayList lstCheckOracle = this.checkProcedures(database);
				if(lstCheckOracle.Count > 0)
				{
					frmCheckOracle frmCheck = new frmCheckOracle(lstCheckOracle);
					this.BeginInvoke(new MethodInvoker(frmCheck.Show));
				}
			}
			
			mDatabase = database;			
		}

		/// <summary>
		/// Copies the list items into a separate List before starting the worker, so the worker
		/// loops over its own collection and not the ListView's, and hands it the prefix typed.
		/// </summary>
		private void btnExtract_Click(object sender, System.EventArgs e)
		{
			try
			{
				// The output path is taken from the text box, so a typed path counts as well as
				// one chosen by browsing.
				this.SQLOutPath = txtSQLOutputPath.Text;
				// The configuration is saved before the worker starts, so a failure to write it
				// stops the extraction and shows the error.
				saveConfigXML();
				lblMessage.Text = 	"Extract meta data, wait...";
				lblMessage.Visible = true;
				progressBarTable.Visible = true;


				System.Collections.Generic.List<ListViewItem> lvItems = new System.Collections.Generic.List<ListViewItem>();
				foreach(ListViewItem lvItem in lvTable.Items)
				{
					lvItems.Add(lvItem);
				}
				// RunWorkerAsync throws if a previous extraction is still running, and the catch
				// below shows that error in the dialog.
				backgroundWorker.RunWorkerAsync(new object[]{lvItems, txtPrefix.Text});
			}
			catch(Exception ex)
			{
				frmException frmEx = new frmException(ex);
				frmEx.ShowDialog();

			}
		}
	}
}
