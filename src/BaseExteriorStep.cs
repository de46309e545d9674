using System.Drawing;

namespace Caltatec.SPGenerator
{
	/// <summary>
	/// A welcome or closing page: the wizard shows its side bar image in place of the banner.
	/// </summary>
	public class BaseExteriorStep : BaseStep
	{
		private Image sideBarImage;

		public BaseExteriorStep()
		{
			PageLayout = PageLayout.ExteriorPage;
		}

		public Image SideBarImage
		{
			get { return sideBarImage; }
			set { sideBarImage = value; }
		}
	}
}
