/*
 * Holds one run's settings: database name, template base path, output folder, single-file mode,
 * the table, and generated file names.
 */
using System.Collections.Generic;

namespace Caltatec.SPGenerator
{
	/// <summary>
	/// Summary description for Configuration.
	/// </summary>
	public class ConfigObject
	{
		public string DatabaseName;
		public string PathName;
		public string OutputPath;
		public bool IsOneFile;
		public Table Table = new Table();
		public List<string> Procedures = new List<string>();
	}
}
