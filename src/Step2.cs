/*
 * Fills the server type list from the keys of the config hashtable, and picking a type copies that
 * type's Database entry into the boxes. The user may change the boxes, and later pages read those
 * edits back through the properties here rather than from the hashtable.
 */
using System;
using System.Collections;
using System.Windows.Forms;

namespace Caltatec.SPGenerator
{
	/// <summary>
	/// Connect to a database (interior): the server type and the values of its Configuration.xml
	/// entry, which the user can change.
	/// </summary>
	internal class Step2 : BaseStep
	{
		private System.Windows.Forms.Label lblServerType;
		private System.Windows.Forms.ComboBox cboServerType;
		private System.Windows.Forms.Label lblServerName;
		private System.Windows.Forms.TextBox txtServerName;
		private System.Windows.Forms.Label lblDatabase;
		private System.Windows.Forms.TextBox txtDatabase;
		private System.Windows.Forms.Label lblLogin;
		private System.Windows.Forms.TextBox txtLogin;
		private System.Windows.Forms.Label lblPassword;
		private System.Windows.Forms.TextBox txtPassword;
		private System.Windows.Forms.Label lblPort;
		private System.Windows.Forms.TextBox txtPort;
		private System.Windows.Forms.CheckBox chkWindowsAuthentication;
		private Hashtable _config;

		public Step2(Hashtable config)
		{
			InitializeComponent();
			// Loads an embedded resource from the assembly of Step2, looked up under Step2's
			// namespace.
			this.Logo = new System.Drawing.Bitmap(typeof(Step2), "customLogo.jpg");
			_config = config;
			// Hashtable keys come in no set order, so which type is listed first and selected
			// depends on the hashtable.
			foreach (string type in config.Keys)
				cboServerType.Items.Add(type);
			if (cboServerType.Items.Count > 0)
				cboServerType.SelectedIndex = 0;
		}

		#region Component Designer generated code
		private void InitializeComponent()
		{
			this.lblServerType = new System.Windows.Forms.Label();
			this.cboServerType = new System.Windows.Forms.ComboBox();
			this.lblServerName = new System.Windows.Forms.Label();
			this.txtServerName = new System.Windows.Forms.TextBox();
			this.lblDatabase = new System.Windows.Forms.Label();
			this.txtDatabase = new System.Windows.Forms.TextBox();
			this.lblLogin = new System.Windows.Forms.Label();
			this.txtLogin = new System.Windows.Forms.TextBox();
			this.lblPassword = new System.Windows.Forms.Label();
			this.txtPassword = new System.Windows.Forms.TextBox();
			this.lblPort = new System.Windows.Forms.Label();
			this.txtPort = new System.Windows.Forms.TextBox();
			this.chkWindowsAuthentication = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// lblServerType
			// 
			this.lblServerType.Location = new System.Drawing.Point(24, 16);
			this.lblServerType.Name = "lblServerType";
			this.lblServerType.Size = new System.Drawing.Size(120, 16);
			this.lblServerType.Text = "Server type:";
			// 
			// cboServerType
			// 
			this.cboServerType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cboServerType.Location = new System.Drawing.Point(152, 14);
			this.cboServerType.Name = "cboServerType";
			this.cboServerType.Size = new System.Drawing.Size(200, 21);
			this.cboServerType.TabIndex = 0;
			this.cboServerType.SelectedIndexChanged += new System.EventHandler(this.cboServerType_SelectedIndexChanged);
			// 
			// lblServerName
			// 
			this.lblServerName.Location = new System.Drawing.Point(24, 46);
			this.lblServerName.Name = "lblServerName";
			this.lblServerName.Size = new System.Drawing.Size(120, 16);
			this.lblServerName.Text = "Server name:";
			// 
			// txtServerName
			// 
			this.txtServerName.Location = new System.Drawing.Point(152, 44);
			this.txtServerName.Name = "txtServerName";
			this.txtServerName.Size = new System.Drawing.Size(200, 20);
			this.txtServerName.TabIndex = 1;
			// 
			// lblDatabase
			// 
			this.lblDatabase.Location = new System.Drawing.Point(24, 76);
			this.lblDatabase.Name = "lblDatabase";
			this.lblDatabase.Size = new System.Drawing.Size(120, 16);
			this.lblDatabase.Text = "Database:";
			// 
			// txtDatabase
			// 
			this.txtDatabase.Location = new System.Drawing.Point(152, 74);
			this.txtDatabase.Name = "txtDatabase";
			this.txtDatabase.Size = new System.Drawing.Size(200, 20);
			this.txtDatabase.TabIndex = 2;
			// 
			// lblLogin
			// 
			this.lblLogin.Location = new System.Drawing.Point(24, 106);
			this.lblLogin.Name = "lblLogin";
			this.lblLogin.Size = new System.Drawing.Size(120, 16);
			this.lblLogin.Text = "Login:";
			// 
			// txtLogin
			// 
			this.txtLogin.Location = new System.Drawing.Point(152, 104);
			this.txtLogin.Name = "txtLogin";
			this.txtLogin.Size = new System.Drawing.Size(200, 20);
			this.txtLogin.TabIndex = 3;
			// 
			// lblPassword
			// 
			this.lblPassword.Location = new System.Drawing.Point(24, 136);
			this.lblPassword.Name = "lblPassword";
			this.lblPassword.Size = new System.Drawing.Size(120, 16);
			this.lblPassword.Text = "Password:";
			// 
			// txtPassword
			// 
			this.txtPassword.Location = new System.Drawing.Point(152, 134);
			this.txtPassword.Name = "txtPassword";
			this.txtPassword.PasswordChar = '*';
			this.txtPassword.Size = new System.Drawing.Size(200, 20);
			this.txtPassword.TabIndex = 4;
			// 
			// lblPort
			// 
			this.lblPort.Location = new System.Drawing.Point(24, 166);
			this.lblPort.Name = "lblPort";
			this.lblPort.Size = new System.Drawing.Size(120, 16);
			this.lblPort.Text = "Port:";
			// 
			// txtPort
			// 
			this.txtPort.Location = new System.Drawing.Point(152, 164);
			this.txtPort.Name = "txtPort";
			this.txtPort.Size = new System.Drawing.Size(80, 20);
			this.txtPort.TabIndex = 5;
			// 
			// chkWindowsAuthentication
			// 
			this.chkWindowsAuthentication.Location = new System.Drawing.Point(152, 194);
			this.chkWindowsAuthentication.Name = "chkWindowsAuthentication";
			this.chkWindowsAuthentication.Size = new System.Drawing.Size(200, 20);
			this.chkWindowsAuthentication.TabIndex = 6;
			this.chkWindowsAuthentication.Text = "Windows authentication";
			// 
			// Step2
			// 
			this.Controls.Add(this.lblServerType);
			this.Controls.Add(this.cboServerType);
			this.Controls.Add(this.lblServerName);
			this.Controls.Add(this.txtServerName);
			this.Controls.Add(this.lblDatabase);
			this.Controls.Add(this.txtDatabase);
			this.Controls.Add(this.lblLogin);
			this.Controls.Add(this.txtLogin);
			this.Controls.Add(this.lblPassword);
			this.Controls.Add(this.txtPassword);
			this.Controls.Add(this.lblPort);
			this.Controls.Add(this.txtPort);
			this.Controls.Add(this.chkWindowsAuthentication);
			this.Name = "Step2";
			this.NextStep = "Step3";
			this.StepDescription = "Choose the server type and give the server, the database and the login.";
			this.StepTitle = "Connect to a database";
			this.ResumeLayout(false);
		}
		#endregion

		#region Event Handlers
		/// <summary>
		/// Fills the boxes from the Configuration.xml entry of the chosen type.
		/// </summary>
		private void cboServerType_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The list holds only keys of _config, so the chosen text finds its entry.
			Database db = _config[cboServerType.Text] as Database;
			txtServerName.Text = db.ServerName;
			txtDatabase.Text = db.DatabaseName;
			txtLogin.Text = db.LoginName;
			txtPassword.Text = db.Password;
			txtPort.Text = db.Port;
			// Only "true" in any letter case ticks the box; any other value, null included, leaves
			// it clear.
			chkWindowsAuthentication.Checked = string.Equals(db.WindowsAuthentication, "true", StringComparison.OrdinalIgnoreCase);
		}
		#endregion

		#region Properties
		public string ServerType
		{
			get { return cboServerType.Text; }
			set { cboServerType.SelectedItem = value; }
		}

		public string ServerName
		{
			get { return txtServerName.Text; }
		}

		public string CatalogName
		{
			get { return txtDatabase.Text; }
		}

		public string UserID
		{
			get { return txtLogin.Text; }
		}

		public string Password
		{
			get { return txtPassword.Text; }
			set { txtPassword.Text = value; }
		}

		public string Port
		{
			get { return txtPort.Text; }
		}

		public bool isWindowsAuthentication
		{
			get { return chkWindowsAuthentication.Checked; }
		}
		#endregion
	}
}
