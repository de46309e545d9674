namespace Caltatec.SPGenerator
{
	#region delegate
	/// <summary>
	/// This delegate follows the standard sender plus event args pattern used for .NET events.
	/// </summary>
	public delegate void ShowStepEventHandler(object sender, ShowStepEventArgs e);
	#endregion delegate

	/// <summary>
	/// Event data of the ShowStep event, raised when the wizard shows a step.
	/// </summary>
	public class ShowStepEventArgs : System.EventArgs
	{
	}
}
