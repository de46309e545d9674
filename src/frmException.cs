/*
 * An error dialog with a fixed border: the constructor puts the exception's message in a red label
 * and its full ToString text, stack trace included, in a read-only scrolling box.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Caltatec.SPGenerator
{
	/// <summary>
	/// Shows an error: its message, and its details below.
	/// </summary>
	public class frmException : Form
	{
		private Label lblMessage;
		private TextBox txtDetails;
		private Button btnOk;

		public frmException(Exception ex)
		{
			InitializeComponent();
			lblMessage.Text = ex.Message;
			txtDetails.Text = ex.ToString();
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.lblMessage = new System.Windows.Forms.Label();
			this.txtDetails = new System.Windows.Forms.TextBox();
			this.btnOk = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblMessage
			// 
			this.lblMessage.ForeColor = System.Drawing.Color.Red;
			this.lblMessage.Location = new System.Drawing.Point(8, 8);
			this.lblMessage.Name = "lblMessage";
			this.lblMessage.Size = new System.Drawing.Size(428, 40);
			// 
			// txtDetails
			// 
			this.txtDetails.Location = new System.Drawing.Point(8, 52);
			this.txtDetails.Multiline = true;
			this.txtDetails.Name = "txtDetails";
			this.txtDetails.ReadOnly = true;
			this.txtDetails.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.txtDetails.Size = new System.Drawing.Size(428, 160);
			// 
			// btnOk
			// 
			this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOk.Location = new System.Drawing.Point(184, 220);
			this.btnOk.Name = "btnOk";
			this.btnOk.Text = "Ok";
			// 
			// frmException
			// 
			this.AcceptButton = this.btnOk;
			this.ClientSize = new System.Drawing.Size(444, 252);
			this.Controls.Add(this.lblMessage);
			this.Controls.Add(this.txtDetails);
			this.Controls.Add(this.btnOk);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "frmException";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Error";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
