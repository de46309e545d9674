namespace Caltatec.SPGenerator
{
	/// <summary>
	/// Summary description for PageLayout.
	/// </summary>
	public enum PageLayout
	{
		/// <summary>
		/// The order of these values sets their underlying numbers, starting at 0.
		/// </summary>
		InteriorPage,
		ExteriorPage,
		None
	}
}
