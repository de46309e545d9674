using System;
using System.Drawing;
using System.Windows.Forms;

namespace Caltatec.SPGenerator
{
	/// <summary>
	/// A page of the wizard. It names the pages that Next and Back go to, and gives the banner its
	/// title, description and logo.
	/// </summary>
	public class BaseStep : UserControl
	{
		/// <summary>
		/// Kept for the pages' designer code; the banner shows StepDescription.
		/// </summary>
		protected Label Description;
		private Image logo;
		private string stepTitle = "";
		private string stepDescription = "";
		private string nextStep = "";
		private string previousStep = "";
		private BaseWizard wizard;
		private PageLayout pageLayout = PageLayout.InteriorPage;

		/// <summary>
		/// Raised each time the wizard shows this page.
		/// </summary>
		public event ShowStepEventHandler ShowStep;

		public BaseStep()
		{
			Description = new Label();
			Description.Name = "Description";
			Description.Visible = false;
			Controls.Add(Description);
		}

		#region Properties
		public Image Logo
		{
			get { return logo; }
			set { logo = value; }
		}

		public string StepTitle
		{
			get { return stepTitle; }
			set { stepTitle = value; }
		}

		public string StepDescription
		{
			get { return stepDescription; }
			set { stepDescription = value; }
		}

		/// <summary>
		/// The name of the page that Next goes to; while it is empty Next does nothing.
		/// </summary>
		public string NextStep
		{
			get { return nextStep; }
			set { nextStep = value; }
		}

		/// <summary>
		/// The name of the page that Back goes to; when empty, Back returns to the page the user
		/// came from.
		/// </summary>
		public string PreviousStep
		{
			get { return previousStep; }
			set { previousStep = value; }
		}

		public BaseWizard Wizard
		{
			get { return wizard; }
			set { wizard = value; }
		}

		public PageLayout PageLayout
		{
			get { return pageLayout; }
			set { pageLayout = value; }
		}
		#endregion

		#region Step changes
		/// <summary>
		/// Runs when the user presses Next on this page.
		/// </summary>
		protected virtual void OnNext()
		{
			Wizard.MoveNext();
		}

		/// <summary>
		/// Runs when the user presses Back on this page.
		/// </summary>
		protected virtual void OnBack()
		{
			Wizard.MoveBack();
		}

		internal void PerformNext()
		{
			OnNext();
		}

		internal void PerformBack()
		{
			OnBack();
		}

		internal void RaiseShowStep()
		{
			if (ShowStep != null)
				ShowStep(this, new ShowStepEventArgs());
		}
		#endregion
	}
}
