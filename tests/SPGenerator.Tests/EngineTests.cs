/*
 * These tests call the engines directly, as the wizard steps do, against the test databases. They
 * check the tables, views and columns each engine reports, the key, identity, computed and unique
 * flags, the lengths and precisions, and Oracle's sequences. Columns of a same-named table in
 * another schema must not leak in. A wrong password must surface the server's own message.
 */
using System;
using System.Data;
using System.Linq;
using Xunit;

namespace Caltatec.SPGenerator.Tests
{
	/// <summary>
	/// The engines as Step3, Step4 and Step5 call them, through the stand-ins on the test database.
	/// </summary>
	public class EngineTests
	{
		/// <summary>
		/// Builds an engine from the SPGenerator factory, pointed at 127.0.0.1. The user and
		/// catalog are both the test database's name, and the password defaults to that same name
		/// unless one is given.
		/// </summary>
		private static IEngine Engine(string serverType, string password = null)
		{
			IEngine engine = SPGenerator.Instance.Create(serverType);
			engine.ServerName = "127.0.0.1";
			engine.CatalogName = engine.UserId = serverType == "Oracle" ? "spgoratest" : "spgtest";
			engine.Password = password ?? engine.UserId;
			// Oracle connects on port 3306 and SQL Server on 1433.
			engine.Port = serverType == "Oracle" ? "3306" : "1433";
			return engine;
		}

		/// <summary>
		/// Renders each row as column_name, a colon and the named fields joined by commas, with
		/// rows separated by spaces; DBNull renders as empty, e.g. "name:50,50,,".
		/// </summary>
		private static string Flags(DataTable columns, params string[] names)
		{
			return string.Join(" ", columns.Rows.Cast<DataRow>().Select(r => r["column_name"] + ":"
				+ string.Join(",", names.Select(n => Convert.ToString(r[n])))));
		}

		[Fact]
		public void SqlServerListsTablesViewsAndColumnsWithTheirKeysAndLengths()
		{
			IEngine engine = Engine("SQLServer");
			Assert.Equal(new[] { "customers", "orders" }, engine.GetTables().Rows.Cast<DataRow>()
				.Where(r => (string)r["TABLE_SCHEMA"] == "spgtest").Select(r => (string)r["TABLE_NAME"]));
			Assert.Equal(new[] { "customer_orders" }, engine.GetViews().Rows.Cast<DataRow>().Select(r => (string)r["TABLE_NAME"]));

			DataTable customers = engine.GetTableColumns("spgtest", "customers", "spgtest");
			// The flags are primary key, foreign key, identity, computed and unique: id is the
			// identity key, email the unique column and name_upper the computed one.
			Assert.Equal("id:1,0,1,0,0 name:0,0,0,0,0 email:0,0,0,0,1 balance:0,0,0,0,0 name_upper:0,0,0,1,0",
				Flags(customers, "IsPrimaryKey", "IsForeignKey", "IsIdentity", "IsComputed", "HasUniqueConstraint"));
			// Numeric columns carry no length but a precision, e.g. balance: Data_Length 9,
			// precision 10, scale 2.
			Assert.Equal("id:,4,10,0 name:50,50,, email:100,100,, balance:,9,10,2 name_upper:50,50,,",
				Flags(customers, "length", "Data_Length", "data_precision", "data_scale"));
			// the key of spgother.orders, customer_id, is not taken for this one
			Assert.Equal("id:1,0 customer_id:0,1 placed:0,0",
				Flags(engine.GetTableColumns("spgtest", "orders", "spgtest"), "IsPrimaryKey", "IsForeignKey"));
		}

		[Fact]
		public void OracleListsTablesViewsColumnsAndSequences()
		{
			OracleEngine engine = (OracleEngine)Engine("Oracle");
			Assert.Equal(new[] { "CUSTOMERS", "ORDERS" }, engine.GetTables().Rows.Cast<DataRow>().Select(r => (string)r["TABLE_NAME"]));
			Assert.Equal(new[] { "CUSTOMER_ORDERS SPGORATEST" }, engine.GetViews().Rows.Cast<DataRow>().Select(r => r[0] + " " + r["TABLE_SCHEMA"]));
			// Flags are key, foreign key and unique, then data_length and data_precision; only the
			// numeric ID and BALANCE have a precision (10).
			Assert.Equal("ID:1,0,0,22,10 NAME:0,0,0,50, EMAIL:0,0,1,100, BALANCE:0,0,0,22,10 NAME_UPPER:0,0,0,50,",
				Flags(engine.GetTableColumns("spgoratest", "customers", "SPGORATEST"), "IsPrimaryKey", "IsForeignKey", "HasUniqueConstraint", "data_length", "data_precision"));
			// SPGOTHER.ORDERS, of another owner, adds no columns
			Assert.Equal("ID:1,0 CUSTOMER_ID:0,1 PLACED:0,0",
				Flags(engine.GetTableColumns("spgoratest", "orders", "SPGORATEST"), "IsPrimaryKey", "IsForeignKey"));
			Assert.Equal(new[] { "ORDERS_SEQ" }, engine.GetSequences().Rows.Cast<DataRow>().Select(r => (string)r["name"]));
		}

		[Theory]
		[InlineData("SQLServer")]
		[InlineData("Oracle")]
		public void AWrongPasswordFailsWithTheServersMessage(string serverType)
		{
			// ThrowsAny accepts any exception type, since each engine raises its own; only the
			// message text is compared.
			Exception error = Assert.ThrowsAny<Exception>(() => Engine(serverType, "wrong").GetTables());
			Assert.Contains("Access denied for user", error.Message);
		}
	}
}
