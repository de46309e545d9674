/*
 * Shows a dialog listing stored procedures in a three-column details view (name, type, table)
 * under a red notice about names longer than 30 characters. The constructor that takes a list
 * fills the view right after InitializeComponent creates the controls, and the Ok button closes
 * the form.
 */
#region

using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

#endregion

namespace Caltatec.SPGenerator {
    /// <summary>
    /// Summary description for CheckOracle.
    /// </summary>
    public class frmCheckOracle : Form {
        private Panel panel1;
        private Panel panel2;
        private Splitter splitter1;
        private System.ComponentModel.Container components;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
        private ColumnHeader columnHeader3;
        private Label lblMessage;
        private ListView lvProc;
        private Button btnOk;

        /// <summary>
        /// With no list given, the view starts empty.
        /// </summary>
        public frmCheckOracle() {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public frmCheckOracle(ArrayList procs) {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // Must follow InitializeComponent, because lvProc is created there.
            loadListView(procs);
        }


        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                if (components != null) {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            panel1 = new Panel();
            lvProc = new ListView();
            columnHeader1 = new ColumnHeader();
            columnHeader2 = new ColumnHeader();
            columnHeader3 = new ColumnHeader();
            splitter1 = new Splitter();
            lblMessage = new Label();
            panel2 = new Panel();
            btnOk = new Button();
            panel1.SuspendLayout();
            panel2.SuspendLayout();
            SuspendLayout();
            // 
            // panel1
            // 
            panel1.Controls.AddRange(new Control[] {lvProc, splitter1, lblMessage});
            panel1.Dock = DockStyle.Fill;
            panel1.Location = new Point(0, 0);
            panel1.Name = "panel1";
            panel1.Size = new Size(544, 266);
            panel1.TabIndex = 0;
            // 
            // lvProc
            // 
            lvProc.Columns.AddRange(new ColumnHeader[] {columnHeader1, columnHeader2, columnHeader3});
            lvProc.Dock = DockStyle.Fill;
            lvProc.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Bold, GraphicsUnit.Point, 0);
            lvProc.Location = new Point(0, 56);
            lvProc.Name = "lvProc";
            lvProc.Size = new Size(544, 210);
            lvProc.TabIndex = 2;
            lvProc.View = View.Details;
            // 
            // columnHeader1
            // 
            columnHeader1.Text = "Procedure Name";
            columnHeader1.Width = 299;
            // 
            // columnHeader2
            // 
            columnHeader2.Text = "Type";
            columnHeader2.Width = 96;
            // 
            // columnHeader3
            // 
            columnHeader3.Text = "Table Name";
            columnHeader3.Width = 179;
            // 
            // splitter1
            // 
            splitter1.Dock = DockStyle.Top;
            splitter1.Location = new Point(0, 48);
            splitter1.Name = "splitter1";
            splitter1.Size = new Size(544, 8);
            splitter1.TabIndex = 1;
            splitter1.TabStop = false;
            // 
            // lblMessage
            // 
            lblMessage.Dock = DockStyle.Top;
            lblMessage.ForeColor = Color.Red;
            lblMessage.Location = new Point(0, 0);
            lblMessage.Name = "lblMessage";
            lblMessage.Size = new Size(544, 48);
            lblMessage.TabIndex = 0;
            lblMessage.Text = "The below procedures\' name are more than 30 characters, you can change their name in this step.";
            // 
            // panel2
            // 
            panel2.Controls.Add(btnOk);
            panel2.Dock = DockStyle.Bottom;
            panel2.Location = new Point(0, 218);
            panel2.Name = "panel2";
            panel2.Size = new Size(544, 48);
            panel2.TabIndex = 1;
            // 
            // btnOk
            // 
            btnOk.Location = new Point(232, 16);
            btnOk.Name = "btnOk";
            btnOk.TabIndex = 0;
            btnOk.Text = "Ok";
            btnOk.Click += new EventHandler(btnOk_Click);
            // 
            // frmCheckOracle
            // 
            AutoScaleBaseSize = new Size(5, 13);
            ClientSize = new Size(544, 266);
            Controls.Add(panel2);
            Controls.Add(panel1);
            Name = "frmCheckOracle";
            Text = "Check Oracle Stored Procedures";
            panel1.ResumeLayout(false);
            panel2.ResumeLayout(false);
            ResumeLayout(false);
        }

        #endregion

        /// <summary>
        /// Each element is cast to StoredProcedure, so any other element type throws during the
        /// foreach. An empty list leaves the view empty.
        /// </summary>
        private void loadListView(ArrayList procs) {
            lvProc.Items.Clear();
            // BeginUpdate and EndUpdate batch the additions into one redraw.
            lvProc.BeginUpdate();
            foreach (StoredProcedure proc in procs) {
                var lvi = new ListViewItem(new string[] {proc.ProcName, proc.ProcType, proc.TableName});
                // Overrides the list's bold font for each row.
                lvi.Font = new Font("tahoma", 8);
                lvProc.Items.Add(lvi);
            }
            lvProc.EndUpdate();
        }

        private void btnOk_Click(object sender, EventArgs e) {
            Close();
        }
    }
}
