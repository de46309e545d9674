// Stand-in for Oracle.DataAccess.Client (Oracle's unmanaged ODP.NET client), which is not served
// for net48 and cannot load here. It holds only the members that OracleEngine calls and hands the
// work to a MariaDB server through MySqlConnector: HOST, PORT and SERVICE_NAME of the connect
// descriptor name the server and the database, the session runs in sql_mode=ORACLE, and :name
// parameters are bound by name.
using System;
using System.Collections.Generic;
using System.Data;
using System.Text.RegularExpressions;
using MySqlConnector;

namespace Oracle.DataAccess.Client
{
	/// <summary>
	/// A connection to the MariaDB database that the connect descriptor names.
	/// </summary>
	public class OracleConnection : IDisposable
	{
		internal readonly MySqlConnection Connection;

		public OracleConnection(string connectionString)
		{
			MySqlConnectionStringBuilder builder = new MySqlConnectionStringBuilder();
			builder.Server = Part(connectionString, @"\(\s*HOST\s*=\s*([^)\s]*)");
			builder.Port = uint.Parse(Part(connectionString, @"\(\s*PORT\s*=\s*([^)\s]*)"));
			builder.Database = Part(connectionString, @"\(\s*SERVICE_NAME\s*=\s*([^)\s]*)");
			builder.UserID = Part(connectionString, @"User Id\s*=\s*([^;]*)").Trim();
			builder.Password = Part(connectionString, @"Password\s*=\s*([^;]*)").Trim();
			Connection = new MySqlConnection(builder.ConnectionString);
		}

		private static string Part(string connectionString, string pattern)
		{
			return Regex.Match(connectionString, pattern, RegexOptions.IgnoreCase).Groups[1].Value;
		}

		public void Open()
		{
			Connection.Open();
			using (MySqlCommand command = new MySqlCommand("SET SESSION sql_mode = 'ORACLE'", Connection))
			{
				command.ExecuteNonQuery();
			}
		}

		public void Dispose()
		{
			Connection.Dispose();
		}
	}

	/// <summary>
	/// A value bound to a :name placeholder.
	/// </summary>
	public class OracleParameter
	{
		public string ParameterName;
		public object Value;

		public OracleParameter(string parameterName, object value)
		{
			ParameterName = parameterName;
			Value = value;
		}
	}

	/// <summary>
	/// The parameters of a command.
	/// </summary>
	public class OracleParameterCollection : List<OracleParameter>
	{
	}

	/// <summary>
	/// A query whose :name placeholders are bound by name.
	/// </summary>
	public class OracleCommand : IDisposable
	{
		private readonly string commandText;
		private readonly OracleConnection connection;

		public CommandType CommandType { get; set; }
		public bool BindByName { get; set; }
		public OracleParameterCollection Parameters { get; } = new OracleParameterCollection();

		public OracleCommand(string commandText, OracleConnection connection)
		{
			this.commandText = commandText;
			this.connection = connection;
		}

		/// <summary>
		/// Turns each :name outside string literals into MySqlConnector's @name and binds the
		/// parameter of that name.
		/// </summary>
		internal MySqlCommand ToMySqlCommand()
		{
			string text = Regex.Replace(commandText, @"('[^']*')|:(\w+)",
				m => m.Groups[1].Success ? m.Value : "@" + m.Groups[2].Value);
			MySqlCommand command = new MySqlCommand(text, connection.Connection);
			foreach (OracleParameter parameter in Parameters)
			{
				command.Parameters.AddWithValue("@" + parameter.ParameterName, parameter.Value);
			}
			return command;
		}

		public void Dispose()
		{
		}
	}

	/// <summary>
	/// Fills a DataSet with the rows of a command.
	/// </summary>
	public class OracleDataAdapter
	{
		private readonly OracleCommand command;

		public OracleDataAdapter(OracleCommand command)
		{
			this.command = command;
		}

		public int Fill(DataSet dataSet)
		{
			using (MySqlCommand mySqlCommand = command.ToMySqlCommand())
			{
				return new MySqlDataAdapter(mySqlCommand).Fill(dataSet);
			}
		}
	}
}
