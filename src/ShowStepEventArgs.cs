namespace Caltatec.SPGenerator
{
	#region delegate
	/// <summary>
	/// This delegate follows the standard sender plus event args pattern used for .NET events.
	/// </summary>
	public delegate void ShowStepEventHandler(object sender, ShowStepEventArgs e);
	#endregion delegate
}
