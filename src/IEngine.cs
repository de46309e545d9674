/*
 * Declares what each database back end supplies: connection settings as properties, schema queries
 * returning ADO.NET DataTables, and a Generate step driven by a ConfigObject.
 */
using System.Data;

namespace Caltatec.SPGenerator
{
	/// <summary>
	/// Summary description for IEngine.
	/// </summary>
	public interface IEngine
	{
		string ServerName { get; set; }
		string CatalogName { get; set; }
		string UserId { get; set; }
		string Password { get; set; }
		string Port { get; set; }
		bool WindowsAuthentication { get; set; }

		DataTable GetTables();
		DataTable GetViews();
		DataTable GetTableColumns( string catalogName, string tableName, string tableSchema );
		void Generate(ConfigObject configObject);
	}
}
