/*
 * Generates Oracle package scripts for one table. Schema queries run through getDataSet on a
 * connection string built from the properties, so those must be set before any query. GetTables,
 * GetViews, GetSequences and GetTableColumns all filter by the owner named by UserId, uppercased.
 * Generate never touches the database: createXml turns the ConfigObject's table and stored
 * procedures into XML, which Transform renders with the ORAMain template into a .sql file.
 */
using System;
using System.Data;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Xml.XPath;
using System.Xml.Xsl;
using Oracle.DataAccess.Client;

namespace Caltatec.SPGenerator
{
	/// <summary>
	/// Summary description for OracleEngine.
	/// </summary>
	public class OracleEngine : AbstractEngine, IEngine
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
		/// create xml
		/// </summary>
		/// <param name="ConfigObject"></param>
		/// <returns></returns>
		private XmlDocument createXml(ConfigObject configObject)
		{
			// Builds the XML the ORAMain template reads: a lorrario root with the table name and
			// the uppercased database name as Schema, one procedure element per stored procedure,
			// then one primarykey element per key column.
			XmlDocument doc = new XmlDocument();
			doc.AppendChild(doc.CreateProcessingInstruction("xml", "version='1.0'"));

			XmlNode root;
		
			root = doc.CreateNode(XmlNodeType.Element, "lorrario", null);
			AddAttribute(doc, root, "Table", configObject.Table.TableName);
			AddAttribute(doc, root, "Schema", configObject.DatabaseName.ToUpper());
			doc.AppendChild(root);	
	
			// SortedList enumerates in key order, so procedure elements come out sorted by key,
			// not by insertion.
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
						// Excluded columns never become parameters; for UPDATE, matched
						// case-insensitively, key and identity columns are left out too, so an
						// "update" procedure on a table keyed by ID gets no ID parameter while
						// INSERT keeps it.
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

							// This test is case-sensitive, so only "INSERT" adds the identity flag
							// ("TRUE") and the uppercased sequence name; SequenceName must not be
							// null here.
							if (storedProcedure.ProcType == "INSERT" && column.Identity == true)
							{
								AddAttribute(doc, parameter, "isIdentity", column.Identity.ToString().ToUpper());
								AddAttribute(doc, parameter, "SequenceName", column.SequenceName.ToUpper());
							}
						}
					}

					// Runs regardless of Excluded or the UPDATE rule, so every foreign-key column
					// of a READALLFK procedure gets a foreignkey element holding only its name.
					if (column.ForeignKey == true && storedProcedure.ProcType == "READALLFK")
					{
							XmlNode fk;
							fk = AddNode(doc, procNode, "foreignkey");
							AddAttribute(doc, fk, "name", column.Name);						
					}
				}
			}

			// Primary key elements follow all procedure elements at the root, in the order of
			// PrimaryKeys.
			foreach (Column column in configObject.Table.PrimaryKeys) 
			{
				XmlNode pk;
				pk = AddNode(doc, root, "primarykey");
				AddAttribute(doc, pk, "name", column.Name);			
			}

			return doc;
		}

		/// <summary>
		/// Get Connection String
		/// </summary>
		/// <returns></returns>
		private string getConnectionString()
		{
			// Builds a full connect descriptor inline: ServerName "db1", Port "1521" and
			// CatalogName "ORCL" give HOST=db1, PORT=1521, SERVICE_NAME=ORCL.
			// WindowsAuthentication plays no part; UserId and Password are always included.
			string connectionString = string.Empty;

			connectionString = string.Format("Data Source=(DESCRIPTION=(ADDRESS=(PROTOCOL=TCP)(HOST={0})(PORT={1}))(CONNECT_DATA = (SERVICE_NAME = {2}))); User Id = {3}; Password = {4}; ", this.ServerName, this.Port, this.CatalogName, this.UserId, this.Password);

			return connectionString;
		}

		/// <summary>
        /// Get Data Set
        /// </summary>
        /// <param name="query"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
		private DataSet getDataSet(string query, params OracleParameter[] parameters)
		{
            // Each call opens its own connection and closes it when the using block ends, after
            // Fill has loaded the results into the DataSet.
            DataSet dataSet = new DataSet();
          
            // query database
            using (OracleConnection connection = new OracleConnection(getConnectionString()))
            {
                connection.Open();
                using (OracleCommand cmd = new OracleCommand(query, connection))
                {
                    cmd.CommandType = CommandType.Text;
                    // The provider binds by position unless BindByName is set; GetTableColumns
                    // repeats :owner and :tableName several times but passes each parameter only
                    // once.
                    cmd.BindByName = true;
                    cmd.Parameters.AddRange(parameters);
                    OracleDataAdapter adapter = new OracleDataAdapter(cmd);
                    adapter.Fill(dataSet);
                }
            }
            
            return dataSet;
		}

        /// <summary>
        /// Get Sequences
        /// </summary>
        /// <returns>The sequences found for this schema</returns>
        public DataTable GetSequences()
        {
            // Oracle stores unquoted names in upper case, so a UserId of "app_user" lists
            // sequences owned by APP_USER.
            DataTable dt = null;
            string query = "select sequence_name as name from all_sequences where sequence_owner = :owner";
            DataSet objDataSet = this.getDataSet(query, new OracleParameter("owner", this.UserId.ToUpper()));
            if (objDataSet.Tables[0] != null)
            {
                dt = objDataSet.Tables[0];
            }
            return dt;
        }

        /// <summary>
        /// Get Tables
        /// </summary>
        /// <returns></returns>
        public DataTable GetTables()
        {
            // Aliasing OWNER as TABLE_SCHEMA gives the same column names, TABLE_NAME and
            // TABLE_SCHEMA, as SqlEngine.GetTables returns.
            DataTable dt = null;
            string query = "SELECT TABLE_NAME, OWNER as TABLE_SCHEMA FROM ALL_TABLES WHERE OWNER = :owner ORDER BY TABLE_NAME ASC";

            DataSet objDataSet = this.getDataSet(query, new OracleParameter("owner", this.UserId.ToUpper()));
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
            string query = "SELECT VIEW_NAME, OWNER as TABLE_SCHEMA FROM ALL_VIEWS WHERE OWNER = :owner ORDER BY VIEW_NAME ASC";

            DataSet objDataSet = this.getDataSet(query, new OracleParameter("owner", this.UserId.ToUpper()));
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
        public DataTable GetTableColumns(string catalogName, string tableName, string tableSchema)
        {
            // Each key flag is a scalar subquery over the constraint views: DECODE turns a found
            // 'P', 'R' or 'U' constraint into 1 and none into 0, and rownum = 1 keeps each
            // subquery to one row when a column has several. The owner comes from UserId;
            // catalogName and tableSchema are not used, and tableName is uppercased, so "orders"
            // matches ORDERS.
            DataTable dt = null;
            string query = "SELECT all_tab_columns.column_name,all_tab_columns.data_type,all_tab_columns.data_length,all_tab_columns.data_precision,all_tab_columns.data_scale,all_tab_columns.nullable as IsNullable,DECODE((SELECT b.constraint_type FROM all_cons_columns a, all_constraints b WHERE a.owner = :owner and a.constraint_name = b.constraint_name AND a.table_name = :tableName and b.constraint_type = 'P' AND a.column_name = all_tab_columns.column_name and rownum = 1), 'P', 1, 0) as IsPrimaryKey,DECODE((select b.constraint_type from all_cons_columns a, all_constraints b WHERE a.owner = :owner and a.constraint_name = b.constraint_name AND a.table_name = :tableName and b.constraint_type = 'R' AND a.column_name = all_tab_columns.column_name and rownum = 1), 'R', 1, 0) as IsForeignKey, DECODE((select b.constraint_type from all_cons_columns a, all_constraints b WHERE a.owner = :owner and a.constraint_name = b.constraint_name AND a.table_name = :tableName and b.constraint_type = 'U' AND a.column_name = all_tab_columns.column_name and rownum = 1), 'U', 1, 0) as HasUniqueConstraint, DECODE((select sequence_name from all_sequences where sequence_owner = :owner and rownum = 1), null, 0, 0) as IsIdentity FROM all_tab_columns WHERE all_tab_columns.table_name = :tableName AND all_tab_columns.owner = :owner";

            DataSet objDataSet = this.getDataSet(query, new OracleParameter("owner", this.UserId.ToUpper()), new OracleParameter("tableName", tableName.ToUpper()));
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
            XmlDocument doc = createXml(configObject);

            string resFile = "";
            // In one-file mode every table is appended to DatabaseName_packages.sql ("hr" gives
            // hr_packages.sql), and the name is recorded only while Procedures is empty, so it
            // appears once however many tables run.
            if (configObject.IsOneFile == true)
            {
                isAppend = true;
                resFile = configObject.DatabaseName + "_packages.sql";

                // add this file to procedure list for output
                if (configObject.Procedures.Count < 1)
                {
                    configObject.Procedures.Add(resFile);
                }
            }
            else
            {
                // Otherwise each table overwrites its own TableSchema_TableName_packages.sql and
                // adds that name, even when a repeat call adds it again.
                resFile = configObject.Table.TableSchema + "_" + configObject.Table.TableName + "_packages.sql";
                configObject.Procedures.Add(resFile);
            }

            // Paths are joined by plain concatenation, so PathName and OutputPath must each end
            // with a path separator.
            string xslFile = configObject.PathName + @"Template\Oracle\ORAMain.xsl";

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
