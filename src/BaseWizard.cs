/*
 * Keeps named pages in a hashtable and shows one at a time inside panelStep. OnLoad raises
 * LoadSteps so its handler can call AddStep, records panelStep's designer bounds, then shows
 * FirstStepName. Next and Back clicks go to the current page's PerformNext or PerformBack, whose
 * default OnNext and OnBack call back into MoveNext and MoveBack. Those push or pop a stack of
 * page names, then showStep swaps the visible page and switches between the banner and the side
 * bar. The page added last counts as the final one: its Next button reads Finish and closes the
 * form.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Caltatec.SPGenerator
{
	/// <summary>
	/// The wizard window: a banner on top, the page in the middle and Back, Next and Cancel at the
	/// bottom. The pages are added in the LoadSteps event; FirstStepName is shown first.
	/// </summary>
	public class BaseWizard : Form
	{
		protected Panel wizardTop;
		protected Panel panelStep;
		protected Button back;
		protected Button next;
		protected Button cancel;
		private Panel panelButtons;
		private EtchedLine lineTop;
		private EtchedLine lineBottom;
		private Label lblTitle;
		private Label lblDescription;
		private PictureBox picLogo;
		private PictureBox picSideBar;

		private string firstStepName = "";
		private AllowClose allowClose = AllowClose.Ask;
		/// <summary>
		/// Maps a page name to its BaseStep; adding a name twice replaces the map entry, but the
		/// earlier control stays in panelStep.Controls.
		/// </summary>
		private Hashtable steps = new Hashtable();
		/// <summary>
		/// Names of the pages left by Next, with the most recent on top.
		/// </summary>
		private Stack history = new Stack();
		private string currentStepName;
		/// <summary>
		/// Whatever name AddStep got last, not the end of the NextStep chain; the order of AddStep
		/// calls decides which page shows Finish.
		/// </summary>
		private string lastStepName;
		/// <summary>
		/// Set only by Finish, so OnClosing lets the form close without asking.
		/// </summary>
		private bool finished;
		/// <summary>
		/// panelStep's bounds as laid out before any page is shown; showStep derives both layouts
		/// from it.
		/// </summary>
		private Rectangle interiorBounds;

		/// <summary>
		/// Raised when the wizard is about to show; its handler adds the pages.
		/// </summary>
		public event EventHandler LoadSteps;

		public BaseWizard()
		{
			InitializeComponent();
		}

		#region Windows Form Designer generated code
		private void InitializeComponent()
		{
			this.wizardTop = new System.Windows.Forms.Panel();
			this.lblTitle = new System.Windows.Forms.Label();
			this.lblDescription = new System.Windows.Forms.Label();
			this.picLogo = new System.Windows.Forms.PictureBox();
			this.lineTop = new Caltatec.SPGenerator.EtchedLine();
			this.picSideBar = new System.Windows.Forms.PictureBox();
			this.panelStep = new System.Windows.Forms.Panel();
			this.panelButtons = new System.Windows.Forms.Panel();
			this.lineBottom = new Caltatec.SPGenerator.EtchedLine();
			this.back = new System.Windows.Forms.Button();
			this.next = new System.Windows.Forms.Button();
			this.cancel = new System.Windows.Forms.Button();
			this.wizardTop.SuspendLayout();
			this.panelButtons.SuspendLayout();
			this.SuspendLayout();
			// 
			// wizardTop
			// 
			this.wizardTop.BackColor = System.Drawing.Color.White;
			this.wizardTop.Controls.Add(this.picLogo);
			this.wizardTop.Controls.Add(this.lblDescription);
			this.wizardTop.Controls.Add(this.lblTitle);
			this.wizardTop.Location = new System.Drawing.Point(0, 0);
			this.wizardTop.Name = "wizardTop";
			this.wizardTop.Size = new System.Drawing.Size(544, 64);
			// 
			// lblTitle
			// 
			this.lblTitle.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.lblTitle.Location = new System.Drawing.Point(16, 8);
			this.lblTitle.Name = "lblTitle";
			this.lblTitle.Size = new System.Drawing.Size(440, 16);
			// 
			// lblDescription
			// 
			this.lblDescription.Location = new System.Drawing.Point(32, 26);
			this.lblDescription.Name = "lblDescription";
			this.lblDescription.Size = new System.Drawing.Size(424, 32);
			// 
			// picLogo
			// 
			this.picLogo.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
			this.picLogo.Location = new System.Drawing.Point(488, 8);
			this.picLogo.Name = "picLogo";
			this.picLogo.Size = new System.Drawing.Size(48, 48);
			this.picLogo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			// 
			// lineTop
			// 
			this.lineTop.Location = new System.Drawing.Point(0, 64);
			this.lineTop.Name = "lineTop";
			this.lineTop.Width = 544;
			// 
			// picSideBar
			// 
			this.picSideBar.Location = new System.Drawing.Point(0, 0);
			this.picSideBar.Name = "picSideBar";
			this.picSideBar.Size = new System.Drawing.Size(164, 317);
			this.picSideBar.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.picSideBar.Visible = false;
			// 
			// panelStep
			// 
			this.panelStep.Location = new System.Drawing.Point(0, 66);
			this.panelStep.Name = "panelStep";
			this.panelStep.Size = new System.Drawing.Size(544, 251);
			// 
			// panelButtons
			// 
			this.panelButtons.Controls.Add(this.lineBottom);
			this.panelButtons.Controls.Add(this.back);
			this.panelButtons.Controls.Add(this.next);
			this.panelButtons.Controls.Add(this.cancel);
			this.panelButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panelButtons.Name = "panelButtons";
			this.panelButtons.Size = new System.Drawing.Size(544, 40);
			// 
			// lineBottom
			// 
			this.lineBottom.Dock = System.Windows.Forms.DockStyle.Top;
			this.lineBottom.Name = "lineBottom";
			// 
			// back
			// 
			this.back.Name = "back";
			this.back.Text = "< Back";
			this.back.Click += new System.EventHandler(this.back_Click);
			// 
			// next
			// 
			this.next.Name = "next";
			this.next.Text = "Next >";
			this.next.Click += new System.EventHandler(this.next_Click);
			// 
			// cancel
			// 
			this.cancel.Name = "cancel";
			this.cancel.Text = "Cancel";
			this.cancel.Click += new System.EventHandler(this.cancel_Click);
			// 
			// BaseWizard
			// 
			this.ClientSize = new System.Drawing.Size(544, 357);
			this.Controls.Add(this.panelStep);
			this.Controls.Add(this.picSideBar);
			this.Controls.Add(this.lineTop);
			this.Controls.Add(this.wizardTop);
			this.Controls.Add(this.panelButtons);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "BaseWizard";
			this.wizardTop.ResumeLayout(false);
			this.panelButtons.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		#region Properties
		/// <summary>
		/// The name of the page shown when the wizard opens.
		/// </summary>
		public string FirstStepName
		{
			get { return firstStepName; }
			set { firstStepName = value; }
		}

		/// <summary>
		/// Whether closing the wizard before its last page asks the user first.
		/// </summary>
		public AllowClose AllowClose
		{
			get { return allowClose; }
			set { allowClose = value; }
		}
		#endregion

		#region Steps
		public void AddStep(string name, BaseStep step)
		{
			step.Wizard = this;
			step.Dock = DockStyle.Fill;
			step.Visible = false;
			steps[name] = step;
			lastStepName = name;
			panelStep.Controls.Add(step);
		}

		public BaseStep GetStep(string name)
		{
			return steps[name] as BaseStep;
		}

		/// <summary>
		/// Goes to the current page's NextStep; does nothing while it is empty.
		/// </summary>
		public void MoveNext()
		{
			string nextStep = GetStep(currentStepName).NextStep;
			if (nextStep == null || nextStep.Length == 0)
				return;
			history.Push(currentStepName);
			showStep(nextStep);
		}

		/// <summary>
		/// Goes to the current page's PreviousStep, or else to the page the user came from.
		/// </summary>
		public void MoveBack()
		{
			string previousStep = GetStep(currentStepName).PreviousStep;
			// The stack is popped even when PreviousStep wins, so each Back drops one entry: after
			// Step4 to Step5 by Next, Back on Step5 uses its PreviousStep "Step4" and also pops
			// "Step4".
			string cameFrom = history.Count > 0 ? (string)history.Pop() : null;
			if (previousStep == null || previousStep.Length == 0)
				previousStep = cameFrom;
			// With no PreviousStep and an empty history, Back stays on the current page.
			if (previousStep != null)
				showStep(previousStep);
		}

		private void showStep(string name)
		{
			BaseStep step = GetStep(name);
			if (currentStepName != null)
				GetStep(currentStepName).Visible = false;
			currentStepName = name;

			bool exterior = step.PageLayout == PageLayout.ExteriorPage;
			wizardTop.Visible = !exterior;
			lineTop.Visible = !exterior;
			picSideBar.Visible = exterior;
			if (exterior)
			{
				picSideBar.Image = ((BaseExteriorStep)step).SideBarImage;
				// With the designer sizes interiorBounds is (0, 66, 544, 251), so Bottom is 317;
				// the 164-wide side bar runs from the top down to 317 and panelStep becomes (164,
				// 0, 380, 317).
				picSideBar.Height = interiorBounds.Bottom;
				panelStep.Bounds = new Rectangle(picSideBar.Width, 0, interiorBounds.Width - picSideBar.Width, interiorBounds.Bottom);
			}
			else
			{
				lblTitle.Text = step.StepTitle;
				lblDescription.Text = step.StepDescription;
				picLogo.Image = step.Logo;
				panelStep.Bounds = interiorBounds;
			}

			// Back is enabled when there is a page to pop or a fixed PreviousStep to go to.
			back.Enabled = history.Count > 0 || step.PreviousStep.Length > 0;
			next.Text = name == lastStepName ? "Finish" : "Next >";
			step.Visible = true;
			// Raised after the page is visible, so its handlers refresh it with the other pages'
			// current values.
			step.RaiseShowStep();
		}
		#endregion

		#region Event Handlers
		protected override void OnLoad(EventArgs e)
		{
			// Pages are added before base.OnLoad raises the form's Load event.
			if (LoadSteps != null)
				LoadSteps(this, EventArgs.Empty);
			base.OnLoad(e);
			// Taken before the first showStep, which is the first place panelStep's bounds get
			// changed.
			interiorBounds = panelStep.Bounds;
			showStep(FirstStepName);
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			// Both Cancel and the window's close box come here; unless AllowClose is AlwaysAllow,
			// any answer but Yes keeps the wizard open.
			if (!finished && AllowClose != AllowClose.AlwaysAllow
				&& MessageBox.Show(this, "Do you want to quit the wizard?", Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
				e.Cancel = true;
			base.OnClosing(e);
		}

		private void next_Click(object sender, EventArgs e)
		{
			// On the final page, Finish closes the form instead of running the page's OnNext.
			if (currentStepName == lastStepName)
			{
				finished = true;
				Close();
			}
			else
				GetStep(currentStepName).PerformNext();
		}

		private void back_Click(object sender, EventArgs e)
		{
			GetStep(currentStepName).PerformBack();
		}

		private void cancel_Click(object sender, EventArgs e)
		{
			Close();
		}
		#endregion
	}
}
