/*
 * The main wizard window. It lays out the inherited buttons and step panel, then reads
 * Configuration.xml into one Database object per database element and into the welcome-screen
 * flag. The Database objects go into a Hashtable keyed by database type. When LoadSteps fires,
 * seven steps are registered, Step2 and Step4 share that Hashtable, and the flag is copied into
 * Step1's check box. On close, the check box state is written back to Configuration.xml so the
 * next start can open at Step2.
 */
namespace Caltatec.SPGenerator {
    using System;
    using System.Drawing;
    using System.Collections;
    using System.ComponentModel;
    using System.Windows.Forms;
    using System.Xml;

	internal class frmMain : BaseWizard {
		private IContainer components;

        /// <summary>
        /// The object being filled while the reader is inside a database element; each database
        /// start tag replaces it with a new instance.
        /// </summary>
        private Database db;
        /// <summary>
        /// Keyed by each database element's type attribute and filled in the constructor; Step2 and
        /// Step4 receive this same instance.
        /// </summary>
        private Hashtable config = new System.Collections.Hashtable();
        /// <summary>
        /// The choice of Step1's "Don't show this welcome screen again", kept in Configuration.xml.
        /// </summary>
        private bool noShowWelcome;

		public frmMain() {
			InitializeComponent();
            // Must run after InitializeComponent: that method sets FirstStepName to Step1, and
            // loadConfig may then change it to Step2, so the other order would lose the change.
            loadConfig();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if(components != null) {
					components.Dispose();
				}
			}

			base.Dispose( disposing );
		}

		/// <summary>
		/// Adjusts only controls inherited from BaseWizard and hooks LoadSteps; the steps
		/// themselves are created later, in frmMain_LoadSteps.
		/// </summary>
		private void InitializeComponent() {
			SuspendLayout();

			// 
			// frmMain
			// 
			// -- Wizard Setup
			wizardTop.Size = new Size(544, 64);
            
			cancel.Anchor = AnchorStyles.Top | AnchorStyles.Left;
			cancel.Location = new Point(19, 8);
			back.Anchor = AnchorStyles.Top | AnchorStyles.Left;
			back.Location = new Point(388, 9);
			next.Anchor = AnchorStyles.Top | AnchorStyles.Left;
			next.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			next.Location = new Point(466, 9);

			panelStep.BackColor = System.Drawing.SystemColors.Control;
			panelStep.Location = new Point(0, 66);
			panelStep.Size = new System.Drawing.Size(544, 251);
            
			AutoScaleBaseSize = new Size(5, 13);
			ClientSize = new Size(544, 357);
			FirstStepName = "Step1";
			MaximizeBox = false;
			Name = "frmMain";
			StartPosition = FormStartPosition.CenterScreen;
			Text = "Lorrario.SPGenerator - Stored Procedures Generator";
            
			// -- Events
			LoadSteps += new EventHandler(this.frmMain_LoadSteps);

			ResumeLayout(false);
		}

        /// <summary>
        /// Reads the file as a small state machine: a start tag records in elemName which field the
        /// next Text node belongs to, the Text case stores the value and clears elemName, and the
        /// end of a database element files the finished object under its type. Tags are matched
        /// case-insensitively by upper-casing. Example: &lt;database
        /// type="x"&gt;&lt;port&gt;42&lt;/port&gt;&lt;/database&gt; creates a Database, sets
        /// elemName to PORT, stores "42" in db.Port, then adds config["x"].
        /// </summary>
        private void loadConfig() {
            string elemName = string.Empty;
            // The path is relative, so the file is taken from the process's current working
            // directory; if it is absent, reading throws and the form is not built.
            XmlTextReader reader = new XmlTextReader("Configuration.xml");
            // With no resolver, the reader does not fetch external DTDs or entities that the file
            // refers to.
            reader.XmlResolver = null;
            // Whitespace between tags arrives as Whitespace nodes, not Text, so it leaves a
            // pending elemName in place for the real value.
            while (reader.Read()) {
                string nodeName;
                switch (reader.NodeType) {
                    case XmlNodeType.Element:
                        nodeName = reader.LocalName.ToUpper();
                        switch (nodeName) {
                            case "DATABASE":
                                db = new Database();
                                db.DatabaseType = reader.GetAttribute("type");
                                break;
                            case "DATABASENAME":
                                elemName = "DATABASENAME";
                                break;
                            case "SERVERNAME":
                                elemName = "SERVERNAME";
                                break;
                            case "PORT":
                                elemName = "PORT";
                                break;
                            case "LOGINNAME":
                                elemName = "LOGINNAME";
                                break;
                            case "PASSWORD":
                                elemName = "PASSWORD";
                                break;
                            case "WINDOWSAUTHENTICATION":
                                elemName = "WINDOWSAUTHENTICATION";
                                break;
                            case "PREFIX":
                                elemName = "PREFIX";
                                break;
                            case "SUFFIX":
                                elemName = "SUFFIX";
                                break;
                            case "NOSHOWWELCOME":
                                elemName = "NOSHOWWELCOME";
                                break;
                            case "PROCEDURE":
                                // For procedure elements, the target field comes from the type
                                // attribute rather than the tag; a type outside the seven listed
                                // leaves elemName unchanged.
                                nodeName = reader.GetAttribute("type").ToUpper();
                                switch (nodeName) {
                                    case "INSERT":
                                        elemName = "INSERT";
                                        break;
                                    case "UPDATE":
                                        elemName = "UPDATE";
                                        break;
                                    case "DELETE":
                                        elemName = "DELETE";
                                        break;
                                    case "READ":
                                        elemName = "READ";
                                        break;
                                    case "READALL":
                                        elemName = "READALL";
                                        break;
                                    case "READALLBYFK":
                                        elemName = "READALLBYFK";
                                        break;
                                    case "VIEW":
                                        elemName = "VIEW";
                                        break;
                                }
                                break;
                        }
                        break;
                    case XmlNodeType.Text:
                        switch (elemName) {
                            case "DATABASENAME":
                                // These cases write into db, so the matching elements must come
                                // inside a database element. Port and WindowsAuthentication are
                                // stored as the raw strings read.
                                db.DatabaseName = reader.Value;
                                elemName = string.Empty;
                                break;
                            case "SERVERNAME":
                                db.ServerName = reader.Value;
                                elemName = string.Empty;
                                break;
                            case "PORT":
                                db.Port = reader.Value;
                                elemName = string.Empty;
                                break;
                            case "LOGINNAME":
                                db.LoginName = reader.Value;
                                elemName = string.Empty;
                                break;
                            case "PASSWORD":
                                db.Password = reader.Value;
                                elemName = string.Empty;
                                break;
                            case "WINDOWSAUTHENTICATION":
                                db.WindowsAuthentication = reader.Value;
                                elemName = string.Empty;
                                break;
                            case "PREFIX":
                                db.Prefix = reader.Value;
                                elemName = string.Empty;
                                break;
                            case "SUFFIX":
                                db.Suffix = reader.Value;
                                elemName = string.Empty;
                                break;
                            case "NOSHOWWELCOME":
                                // bool.Parse accepts True or False in any letter case, with
                                // surrounding whitespace, and throws FormatException otherwise; a
                                // true value makes the wizard open at Step2 and skip the welcome
                                // page.
                                noShowWelcome = bool.Parse(reader.Value);
                                if (noShowWelcome)
                                    FirstStepName = "Step2";
                                elemName = string.Empty;
                                break;
                            case "INSERT":
                                db.InsertProc = reader.Value;
                                elemName = string.Empty;
                                break;
                            case "UPDATE":
                                db.UpdateProc = reader.Value;
                                elemName = string.Empty;
                                break;
                            case "DELETE":
                                db.DeleteProc = reader.Value;
                                elemName = string.Empty;
                                break;
                            case "READ":
                                db.ReadProc = reader.Value;
                                elemName = string.Empty;
                                break;
                            case "READALL":
                                db.ReadAllProc = reader.Value;
                                elemName = string.Empty;
                                break;
                            case "READALLBYFK":
                                db.ReadByFKProc = reader.Value;
                                elemName = string.Empty;
                                break;
                            case "VIEW":
                                db.ViewProc = reader.Value;
                                elemName = string.Empty;
                                break;
                        }
                        break;
                    case XmlNodeType.EndElement:
                        nodeName = reader.Name.ToUpper();
                        if (nodeName == "DATABASE") {
                            // Hashtable.Add throws ArgumentException if a second database element
                            // has the same type, and ArgumentNullException if the type attribute
                            // is absent.
                            config.Add(db.DatabaseType, db);
                        }
                        break;
                }
            }
            reader.Close();
        }

        /// <summary>
        /// Remembers Step1's "Don't show this welcome screen again" for the next start.
        /// </summary>
        protected override void OnClosed(EventArgs e) {
            XmlDocument doc = new XmlDocument();
            doc.Load("Configuration.xml");
            // Rewrites only the text of the root's noshowwelcome child, found case-sensitively,
            // unlike the upper-cased matching in loadConfig. The value is written in lower case,
            // e.g. "true", which bool.Parse reads back. Step1 is fetched by name even when the
            // wizard started at Step2.
            doc.DocumentElement["noshowwelcome"].InnerText = ((Step1)GetStep("Step1")).NoShowWelcomeAgain.ToString().ToLower();
            doc.Save("Configuration.xml");
            base.OnClosed(e);
        }

		#region Event Handlers
		// -- Invoked when constructor has completed and the wizard is about to display.
		//	  Use this event to build and add each step to the wizard.
		private void frmMain_LoadSteps(object sender,EventArgs e) {
			// Step1 is registered even when the welcome page is skipped, because OnClosed reads
			// its check box.
			this.AddStep("Step1",new Step1());
			// Step2 and Step4 receive the Hashtable that loadConfig built, not a copy.
			this.AddStep("Step2",new Step2(config));
			this.AddStep("Step3",new Step3());
			this.AddStep("Step4",new Step4(config));
			this.AddStep("Step5",new Step5());
			this.AddStep("Step6",new Step6());
			// After the steps exist, the loaded flag is copied into Step1's check box, so closing
			// without visiting Step1 writes the same value back rather than the unchecked default.
			this.AddStep("Step7",new Step7());
			((Step1)GetStep("Step1")).NoShowWelcomeAgain = noShowWelcome;
		}
		#endregion
    }
}
