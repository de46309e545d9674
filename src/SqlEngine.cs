/*
 * Generates SQL Server stored procedure scripts for one table, following the same pattern as the
 * Oracle engine but with its own queries, XML shape and template. The connection properties feed
 * getConnectionString, which each getDataSet call uses to open its own connection; GetTables,
 * GetViews and GetTableColumns read INFORMATION_SCHEMA through it. Generate works from the
 * ConfigObject alone: createXml turns its table and stored procedures into XML, and Transform
 * renders that with the MSSQLMain template into a .sql file, appended or overwritten depending on
 * IsOneFile.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Xml.XPath;
using System.Xml.Xsl;

namespace Caltatec.SPGenerator
{
	/// <summary>
	/// Summary description for SqlEngine.
	/// </summary>
	public class SqlEngine : AbstractEngine, IEngine
	{

		/// <summary>
		/// ServerName
		/// </summary>
		private string serverName;
		public string ServerName
		{
			get { return serverName; }
			set { serverName = value; }
		}

		/// <summary>
		/// CatalogName
		/// </summary>
		private string catalogName;
		public string CatalogName
		{
			get { return catalogName; }
			set { catalogName = value; }
		}

		/// <summary>
		/// UserId
		/// </summary>
		private string userId;
		public string UserId
		{
			get { return userId; }
			set { userId = value; }
		}

		/// <summary>
		/// Password
		/// </summary>
		private string password;
		public string Password
		{
			get { return password; }
			set { password = value; }
		}

		/// <summary>
		/// Port
		/// </summary>
		private string port;
		public string Port
		{
			get { return port; }
			set { port = value; }
		}

		/// <summary>
		/// WindowsAuthentication
		/// </summary>
		private bool windowsAuthentication;
		public bool WindowsAuthentication
		{
			get { return windowsAuthentication; }
			set { windowsAuthentication = value; }
		}

		/// <summary>
		/// Get Connection String
		/// </summary>
		/// <returns></returns>
		private string getConnectionString()
		{
			string connectionString = string.Empty;
			// A port that is set follows the server name, as in db1,1433.
			string dataSource = this.ServerName;
			if (this.Port != null && this.Port.Length > 0)
				dataSource += "," + this.Port;

			// With WindowsAuthentication set, the current Windows account logs in through SSPI and
			// UserId and Password are ignored; otherwise both are written into the string as
			// given. Server "db1", port "1433" and catalog "Sales" give "Data
			// Source=db1,1433;integrated security=SSPI;Initial Catalog=Sales".
			if (this.WindowsAuthentication == true)
			{
				connectionString = "Data Source=" + dataSource;
				connectionString += ";integrated security=SSPI;";
				connectionString += "Initial Catalog=" + this.CatalogName;
			}
			else
			{
				connectionString = " Data Source=" + dataSource;
				connectionString += ";Initial Catalog=" + this.CatalogName;
				connectionString += ";User Id=" + this.UserId;
				connectionString += ";Password=" + this.Password;
			}
			return connectionString;
		}

		/// <summary>
        /// Get Data Set
        /// </summary>
        /// <param name="query"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
		private DataSet getDataSet(string query, params SqlParameter[] parameters)
		{
            // Each call opens its own connection, closed when the using block ends, and Fill loads
            // every result set into the DataSet; callers read only the first table. SqlClient
            // binds @-named parameters by name, so one SqlParameter serves every use of its name
            // in the query.
            DataSet dataSet = new DataSet();
          
            // query database
            using (SqlConnection connection = new SqlConnection(getConnectionString()))
            {
                connection.Open();
                using (SqlCommand cmd = new SqlCommand(query, connection))
                {
                    cmd.CommandType = CommandType.Text;
                    cmd.Parameters.AddRange(parameters);
                    SqlDataAdapter adapter = new SqlDataAdapter(cmd);
                    adapter.Fill(dataSet);
                }
            }
            
            return dataSet;
		}

		/// <summary>
		/// create xml
		/// </summary>
		/// <param name="ConfigObject"></param>
		/// <returns></returns>
		private XmlDocument createXml(ConfigObject configObject)
		{
			// Builds the XML the MSSQLMain template reads: a lorrario root with table name, schema
			// and database name as given, procedure elements in sorted key order, then primarykey
			// elements with name, type, length, precision and scale.
			XmlDocument doc = new XmlDocument();
			doc.AppendChild(doc.CreateProcessingInstruction("xml", "version='1.0'"));

			XmlNode root;
		
			root = doc.CreateNode(XmlNodeType.Element, "lorrario", null);
			AddAttribute(doc, root, "Table", configObject.Table.TableName);
			AddAttribute(doc, root, "TableSchema", configObject.Table.TableSchema);
			AddAttribute(doc, root, "Database", configObject.DatabaseName);
			doc.AppendChild(root);	
	
			System.Collections.SortedList procedures = configObject.Table.StoredProcedures;
			foreach(string key in procedures.Keys) 
			{
				StoredProcedure storedProcedure = (StoredProcedure)procedures[key];
                
				XmlNode procNode;
				procNode = AddNode(doc, root, "procedure");
				AddAttribute(doc, procNode, "name", storedProcedure.ProcName);
				AddAttribute(doc, procNode, "type", storedProcedure.ProcType);
				
				XmlNode parameters;
				parameters = AddNode(doc, procNode, "parameters");
				
				foreach (Column column in storedProcedure.Columns) 
				{
					if (column.Excluded == false)
					{
						// Excluded columns never become parameters, and for UPDATE, matched
						// case-insensitively, key and identity columns are left out too. Each
						// parameter written carries IsIdentity as "True" or "False", from
						// bool.ToString, so the template can test it on every parameter.
						bool allow = true;
						if (column.PrimaryKey == true || column.Identity == true)
						{
							if (storedProcedure.ProcType.ToUpper() == "UPDATE")
							{
								allow = false;
							}
						}

						if (allow == true)
						{
							XmlNode parameter;
							parameter = AddNode(doc, parameters, "parameter");
							AddAttribute(doc, parameter, "name", column.Name);
							AddAttribute(doc, parameter, "type", column.DataType);
							AddAttribute(doc, parameter, "length", column.Length);
							AddAttribute(doc, parameter, "precision", column.Precision);
							AddAttribute(doc, parameter, "scale", column.Scale);
							AddAttribute(doc, parameter, "IsIdentity", column.Identity.ToString());
						}
					}

					// Independent of Excluded and the UPDATE rule: each foreign-key column of a
					// READALLFK procedure gets a foreignkey element with its full type details,
					// placed beside the parameters element.
					if (column.ForeignKey == true && storedProcedure.ProcType == "READALLFK")
					{
							XmlNode fk;
							fk = AddNode(doc, procNode, "foreignkey");
							AddAttribute(doc, fk, "name", column.Name);						
							AddAttribute(doc, fk, "type", column.DataType);
							AddAttribute(doc, fk, "length", column.Length);
							AddAttribute(doc, fk, "precision", column.Precision);
							AddAttribute(doc, fk, "scale", column.Scale);
					}
				
				}
			}

			// Primary key elements follow all procedure elements at the root, in the order of
			// PrimaryKeys, each with its type details.
			foreach (Column column in configObject.Table.PrimaryKeys) 
			{
				XmlNode pk;
				pk = AddNode(doc, root, "primarykey");
				AddAttribute(doc, pk, "name", column.Name);	
				AddAttribute(doc, pk, "type", column.DataType);
				AddAttribute(doc, pk, "length", column.Length);
				AddAttribute(doc, pk, "precision", column.Precision);
				AddAttribute(doc, pk, "scale", column.Scale);
			}

			return doc;
		}

		/// <summary>
		/// Get Tables
		/// </summary>
		/// <returns></returns>
		public DataTable GetTables()
		{
            DataTable dt = null;
            // Lists base tables only, leaving out the named system tables, sorted by schema and
            // then by name.
            string query = "SELECT TABLE_NAME, TABLE_SCHEMA "
                        + "FROM INFORMATION_SCHEMA.TABLES "
                        + "WHERE  TABLE_NAME != 'dtproperties' "
                        + "AND TABLE_NAME != 'sysconstraints' "
                        + "AND TABLE_NAME != 'syssegments' "
                        + "AND TABLE_NAME != 'sysdiagrams' "
                        + "AND TABLE_TYPE = 'BASE TABLE' "
                        + "ORDER BY TABLE_SCHEMA, TABLE_NAME ASC";

            DataSet objDataSet = this.getDataSet(query);
			if (objDataSet.Tables[0] != null)
			{
				dt = objDataSet.Tables[0];
			}

			return dt;
		}

		/// <summary>
		/// Get Views
		/// </summary>
		/// <returns></returns>
		public DataTable GetViews()
		{
            DataTable dt = null;
            // Views are sorted by name alone, so views of one name in different schemas sit next
            // to each other.
            string query = "SELECT TABLE_NAME, TABLE_SCHEMA "
                        + "FROM INFORMATION_SCHEMA.TABLES "
                        + "WHERE  TABLE_NAME != 'dtproperties' "
                        + "AND TABLE_NAME != 'sysconstraints' "
                        + "AND TABLE_NAME != 'syssegments' "
                        + "AND TABLE_TYPE = 'VIEW' "
                        + "ORDER BY TABLE_NAME ASC";

            DataSet objDataSet = this.getDataSet(query);
			if (objDataSet.Tables[0] != null)
			{
				dt = objDataSet.Tables[0];
			}

			return dt;
		}

		/// <summary>
		/// Get Table Columns
		/// </summary>
		/// <param name="tableName"></param>
		/// <param name="tableSchema"></param>
		/// <returns></returns>
		public DataTable GetTableColumns(string catalogName, string sTableName, string tableSchema)
		{
            DataTable dt = null;
			// OBJECT_ID and COL_LENGTH take the schema-qualified name, so "dbo" and "Orders"
			// become "dbo.Orders".
			string fullTablename = string.Format("{0}.{1}", tableSchema, sTableName);
            // For each column, COLUMNPROPERTY gives IsComputed, IsIdentity and IsRowGuidC, and
            // COL_LENGTH gives the storage size in bytes as Data_Length beside
            // CHARACTER_MAXIMUM_LENGTH as length, so nvarchar(10) has length 10 and Data_Length
            // 20. Each key flag is a TOP 1 CASE subquery yielding 1 when the column is in a
            // constraint of that type, which ISNULL turns into 0 when none exists. Rows follow
            // ordinal_position. catalogName is not used; the catalog is the one in the connection
            // string.
            string query = "SELECT INFORMATION_SCHEMA.COLUMNS.column_name,INFORMATION_SCHEMA.COLUMNS.data_type, INFORMATION_SCHEMA.COLUMNS.numeric_precision as data_precision, INFORMATION_SCHEMA.COLUMNS.numeric_scale as data_scale, INFORMATION_SCHEMA.COLUMNS.is_nullable as IsNullable, INFORMATION_SCHEMA.COLUMNS.CHARACTER_MAXIMUM_LENGTH as length, "
						+ "(SELECT COLUMNPROPERTY(OBJECT_ID(@fullTableName), INFORMATION_SCHEMA.COLUMNS.COLUMN_NAME, 'IsComputed')) AS IsComputed, "
						+ "(SELECT COL_LENGTH(@fullTableName, INFORMATION_SCHEMA.COLUMNS.COLUMN_NAME)) AS Data_Length, "
						+ "(SELECT COLUMNPROPERTY(OBJECT_ID(@fullTableName), INFORMATION_SCHEMA.COLUMNS.COLUMN_NAME, 'IsIdentity')) AS IsIdentity, "
						+ "(SELECT COLUMNPROPERTY(OBJECT_ID(@fullTableName), INFORMATION_SCHEMA.COLUMNS.COLUMN_NAME, 'IsRowGuidCol')) AS IsRowGuidC, "
						+ "(ISNULL((SELECT TOP 1 CASE INFORMATION_SCHEMA.TABLE_CONSTRAINTS.CONSTRAINT_TYPE WHEN 'PRIMARY KEY' THEN 1"
						+ "\tEND"
						+ "\tFROM INFORMATION_SCHEMA.KEY_COLUMN_USAGE INNER JOIN INFORMATION_SCHEMA.TABLE_CONSTRAINTS ON INFORMATION_SCHEMA.KEY_COLUMN_USAGE.CONSTRAINT_NAME=INFORMATION_SCHEMA.TABLE_CONSTRAINTS.CONSTRAINT_NAME "
						+ "WHERE INFORMATION_SCHEMA.KEY_COLUMN_USAGE.TABLE_NAME = @tableName AND INFORMATION_SCHEMA.KEY_COLUMN_USAGE.TABLE_SCHEMA = @tableSchema AND INFORMATION_SCHEMA.KEY_COLUMN_USAGE.COLUMN_NAME = INFORMATION_SCHEMA.COLUMNS.COLUMN_NAME "
						+ "AND INFORMATION_SCHEMA.TABLE_CONSTRAINTS.CONSTRAINT_TYPE = 'PRIMARY KEY'), 0)) AS IsPrimaryKey,"
						+ "(ISNULL((SELECT TOP 1 CASE INFORMATION_SCHEMA.TABLE_CONSTRAINTS.CONSTRAINT_TYPE WHEN 'FOREIGN KEY' THEN 1 END FROM INFORMATION_SCHEMA.KEY_COLUMN_USAGE INNER JOIN "
						+ "INFORMATION_SCHEMA.TABLE_CONSTRAINTS ON INFORMATION_SCHEMA.KEY_COLUMN_USAGE.CONSTRAINT_NAME=INFORMATION_SCHEMA.TABLE_CONSTRAINTS.CONSTRAINT_NAME "
						+ "WHERE INFORMATION_SCHEMA.KEY_COLUMN_USAGE.TABLE_NAME = @tableName AND INFORMATION_SCHEMA.KEY_COLUMN_USAGE.TABLE_SCHEMA = @tableSchema AND INFORMATION_SCHEMA.KEY_COLUMN_USAGE.COLUMN_NAME = INFORMATION_SCHEMA.COLUMNS.COLUMN_NAME "
						+ "AND INFORMATION_SCHEMA.TABLE_CONSTRAINTS.CONSTRAINT_TYPE = 'FOREIGN KEY'), 0)) AS IsForeignKey, "
						+ "(ISNULL((SELECT TOP 1 CASE INFORMATION_SCHEMA.TABLE_CONSTRAINTS.CONSTRAINT_TYPE WHEN 'UNIQUE' THEN 1 END FROM INFORMATION_SCHEMA.KEY_COLUMN_USAGE INNER JOIN INFORMATION_SCHEMA.TABLE_CONSTRAINTS ON INFORMATION_SCHEMA.KEY_COLUMN_USAGE.CONSTRAINT_NAME=INFORMATION_SCHEMA.TABLE_CONSTRAINTS.CONSTRAINT_NAME "
						+ "WHERE INFORMATION_SCHEMA.KEY_COLUMN_USAGE.TABLE_NAME = @tableName AND INFORMATION_SCHEMA.KEY_COLUMN_USAGE.TABLE_SCHEMA = @tableSchema AND INFORMATION_SCHEMA.KEY_COLUMN_USAGE.COLUMN_NAME = INFORMATION_SCHEMA.COLUMNS.COLUMN_NAME "
						+ "AND INFORMATION_SCHEMA.TABLE_CONSTRAINTS.CONSTRAINT_TYPE = 'UNIQUE'), 0)) AS HasUniqueConstraint "

						+ " FROM INFORMATION_SCHEMA.COLUMNS "
						+ "WHERE TABLE_NAME = @tableName AND TABLE_SCHEMA = @tableSchema "

						+ " ORDER BY ordinal_position ";

            // Null names are passed as empty strings because a SqlParameter whose value is null is
            // not sent to the server; an empty name matches no row and gives an empty table.
            DataSet objDataSet = this.getDataSet(query,
                new SqlParameter("@fullTableName", fullTablename),
                new SqlParameter("@tableName", sTableName ?? string.Empty),
                new SqlParameter("@tableSchema", tableSchema ?? string.Empty));
            if (objDataSet.Tables[0] != null)
            {
                dt = objDataSet.Tables[0];
            }
			return dt;
		}
	
		/// <summary>
		/// Generate
		/// </summary>
		/// <param name="configObject"></param>
		public void Generate(ConfigObject configObject)
		{
			// create xml file from database
            bool isAppend = false;
            // createXml reads only the ConfigObject, so its table's columns, keys and stored
            // procedures must already be filled in.
            XmlDocument doc = createXml(configObject);

            string resFile = "";
            // In one-file mode every table is appended to DatabaseName_procedures.sql ("Sales"
            // gives Sales_procedures.sql), and the name is recorded only while Procedures is
            // empty, so it appears once however many tables run.
            if (configObject.IsOneFile == true)
            {
                isAppend = true;
				resFile = configObject.DatabaseName + "_procedures.sql";

				// add this file to procedure list for output
				if (configObject.Procedures.Count < 1)
				{
					configObject.Procedures.Add(resFile);
				}
            }
            else
            {
				// Otherwise each table overwrites its own TableSchema_TableName_procedures.sql,
				// e.g. dbo_Orders_procedures.sql, and adds that name on every call.
				resFile = configObject.Table.TableSchema + "_" + configObject.Table.TableName + "_procedures.sql";
				configObject.Procedures.Add(resFile);
            }

            // Paths are joined by plain concatenation, so PathName and OutputPath must each end
            // with a path separator.
            string xslFile = configObject.PathName + @"Template\SQLServer\MSSQLMain.xsl";

			//Create directory if it doesn't exist
			if (!Directory.Exists(configObject.OutputPath))
			{
				// The folder must exist first, because the StreamWriter in Transform opens the
				// result file but creates no directories.
				Directory.CreateDirectory(configObject.OutputPath);
			}
			
			//transform
            Transform(doc.OuterXml, xslFile, configObject.OutputPath + resFile, isAppend);
			
		}
	}
}
