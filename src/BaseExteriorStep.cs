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
			// the size the pages' designer code is laid out for: controls anchored to the bottom
			// keep their distance to it
			Size = new Size(380, 195);
		}

		public Image SideBarImage
		{
			get { return sideBarImage; }
			set { sideBarImage = value; }
		}
	}
}
