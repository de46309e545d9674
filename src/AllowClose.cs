using System;

namespace Caltatec.SPGenerator
{
	/// <summary>
	/// Summary description for AllowClose.
	/// </summary>
	public enum AllowClose
	{
		Ask,
		/// <summary>
		/// AskIfNotFinish is still declared, so existing callers compile, but they get a warning.
		/// </summary>
		[Obsolete("Use AllowClose.Ask instead")]
		AskIfNotFinish,
		AlwaysAllow,
	}
}
