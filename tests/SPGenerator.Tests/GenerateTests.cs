/*
 * These tests run the wizard end to end through WizardDriver, from connecting to generating, and
 * inspect the scripts it writes. They cover one file per table or one for all, SQL Server
 * procedures and Oracle packages, and what renaming, unticking a column and choosing a sequence in
 * Step5 change. They also cover the Oracle long-name warning, the error dialog when extraction
 * fails, and the prefix saved per server type in Configuration.xml.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Xunit;

namespace Caltatec.SPGenerator.Tests
{
	public class GenerateTests
	{
		/// <summary>
		/// Gathers every procedure of every table held by Step4's Database.
		/// </summary>
		private static IEnumerable<StoredProcedure> Procedures(WizardDriver driver)
		{
			return driver.Step<Step4>("Step4").SetDatabase.Tables.Cast<Table>().SelectMany(t => t.StoredProcedures.Values.Cast<StoredProcedure>());
		}

		/// <summary>Chooses a procedure in Step5, as a click on it does.</summary>
		private static void Select(WizardDriver driver, string procedure)
		{
			driver.Control<ListView>("Step5", "lvProc").Items.Cast<ListViewItem>().Single(i => i.Text == procedure).Selected = true;
			// Selecting alone does not update Step5; pumping with a condition that never becomes
			// true lets the form handle the change before the test goes on.
			driver.Pump(() => false, 100);
		}

		[Fact]
		public void SqlServerWritesAScriptPerTableWithTheProceduresOfStep4ThenFinishCloses()
		{
			using (WizardDriver driver = new WizardDriver())
			{
				driver.Connect("SQLServer");
				driver.Choose("customers", "orders");
				driver.Extract();
				// Maps each written file name to its content.
				Dictionary<string, string> files = driver.Generate();

				Assert.Equal(new[] { "spgtest_customers_procedures.sql", "spgtest_orders_procedures.sql" }, files.Keys.OrderBy(k => k));
				Assert.Equal(files.Keys.OrderBy(k => k), driver.Control<ListBox>("Step6", "lstFiles").Items.Cast<string>().OrderBy(k => k));
				// Six procedures per table, ReadBycustomer_id coming from the foreign key on
				// customer_id.
				Assert.Equal(new[] { "usp_orders_Delete", "usp_orders_Insert", "usp_orders_Read", "usp_orders_ReadAll", "usp_orders_ReadBycustomer_id", "usp_orders_Update" },
					Procedures(driver).Where(p => p.TableName == "orders").Select(p => p.ProcName).OrderBy(n => n));
				foreach (StoredProcedure procedure in Procedures(driver))
					Assert.Contains("CREATE PROCEDURE [spgtest].[" + procedure.ProcName + "]", files["spgtest_" + procedure.TableName + "_procedures.sql"]);
				// The foreign-key read selects every column and filters on that key.
				Assert.Contains("\tSELECT [id], [customer_id], [placed] FROM [spgtest].[orders]\n\tWHERE [customer_id] = @customer_id\n", files["spgtest_orders_procedures.sql"]);

				driver.Press("next");
				Assert.True(driver.Showing("Step7"));
				driver.Press("next");
				// Finish on Step7 may dispose or just hide the wizard; either counts as closed.
				Assert.True(driver.Wizard.IsDisposed || !driver.Wizard.Visible);
				Assert.Empty(driver.Dialogs);
			}
		}

		[Fact]
		public void SqlServerScriptFollowsTheKeysTheIdentityAndTheReview()
		{
			using (WizardDriver driver = new WizardDriver())
			{
				driver.Connect("SQLServer");
				driver.Choose("customers");
				driver.Extract();
				ListView procedures = driver.Control<ListView>("Step5", "lvProc");
				int read = procedures.Items.Cast<ListViewItem>().Single(i => i.Text == "usp_customers_Read").Index;
				// OnAfterLabelEdit is protected, so it is invoked by reflection, as finishing an
				// in-place edit would, renaming usp_customers_Read to GetCustomer.
				typeof(ListView).GetMethod("OnAfterLabelEdit", BindingFlags.NonPublic | BindingFlags.Instance)
					.Invoke(procedures, new object[] { new LabelEditEventArgs(read, "GetCustomer") });
				Select(driver, "usp_customers_ReadAll");
				// Unticking balance while ReadAll is selected drops it from that select only;
				// Update and Insert still carry it.
				driver.Control<ListView>("Step5", "lvColumn").Items.Cast<ListViewItem>().Single(i => i.Text == "balance").Checked = false;
				string script = driver.Generate()["spgtest_customers_procedures.sql"];

				Assert.Contains("\tUPDATE [spgtest].[customers] SET\n\t\t[name] = @name,\n\t\t[email] = @email,\n\t\t[balance] = @balance\n\tWHERE [id] = @id\n", script);
				// id is the identity, so Insert takes no @id and returns SCOPE_IDENTITY() instead.
				Assert.Contains("CREATE PROCEDURE [spgtest].[usp_customers_Insert]\n\t@name varchar(50),\n\t@email varchar(100),\n\t@balance decimal(10, 2)\nAS", script);
				Assert.Contains("\tINSERT INTO [spgtest].[customers] ([name], [email], [balance])\n\tVALUES (@name, @email, @balance)\n\tSELECT SCOPE_IDENTITY()\n", script);
				Assert.Contains("CREATE PROCEDURE [spgtest].[GetCustomer]\n\t@id int\nAS", script);
				Assert.DoesNotContain("usp_customers_Read]", script);
				// The ReadAll select lists id, name, email and name_upper, without balance.
				Assert.Contains("\tSELECT [id], [name], [email], [name_upper] FROM [spgtest].[customers]\nEND", script);
			}
		}

		[Fact]
		public void OneFileModeWritesOneFileHoldingEveryTable()
		{
			using (WizardDriver driver = new WizardDriver())
			{
				driver.Connect("SQLServer");
				driver.Choose("customers", "orders");
				driver.Extract(oneFile: true);
				Dictionary<string, string> files = driver.Generate();

				// In one-file mode the name is the schema alone, and both tables' procedures share
				// that one file.
				Assert.Equal("spgtest_procedures.sql", files.Keys.Single());
				Assert.Contains("[spgtest].[usp_customers_ReadAll]", files.Values.Single());
				Assert.Contains("[spgtest].[usp_orders_ReadAll]", files.Values.Single());
			}
		}

		[Fact]
		public void OracleWritesAPackagePerTableWithTheChosenSequence()
		{
			using (WizardDriver driver = new WizardDriver())
			{
				driver.Connect("Oracle");
				driver.Choose("customers", "orders");
				driver.Extract();
				Select(driver, "p_ORDERS_Insert");
				// Chooses the sequence for the selected insert; the package then fills ID from
				// ORDERS_SEQ.NEXTVAL instead of taking a parameter for it.
				driver.Control<ComboBox>("Step5", "cboSequence").SelectedItem = "ORDERS_SEQ";
				Dictionary<string, string> files = driver.Generate();

				// Oracle writes _packages.sql files named by the upper-case schema and table.
				Assert.Equal(new[] { "SPGORATEST_CUSTOMERS_packages.sql", "SPGORATEST_ORDERS_packages.sql" }, files.Keys.OrderBy(k => k));
				string orders = files["SPGORATEST_ORDERS_packages.sql"];
				Assert.StartsWith("CREATE OR REPLACE PACKAGE SPGORATEST.ORDERS_PKG AS\n", orders);
				Assert.Contains("CREATE OR REPLACE PACKAGE BODY SPGORATEST.ORDERS_PKG AS\n", orders);
				// Parameters are typed with %TYPE of their column, and ID is left out of the
				// parameter list.
				Assert.Contains("\tPROCEDURE p_ORDERS_Insert(p_CUSTOMER_ID IN SPGORATEST.ORDERS.CUSTOMER_ID%TYPE, p_PLACED IN SPGORATEST.ORDERS.PLACED%TYPE) IS\n"
					+ "\tBEGIN\n\t\tINSERT INTO SPGORATEST.ORDERS (ID, CUSTOMER_ID, PLACED) VALUES (SPGORATEST.ORDERS_SEQ.NEXTVAL, p_CUSTOMER_ID, p_PLACED);\n", orders);
				Assert.Contains("\tPROCEDURE p_ORDERS_ReadByCUSTOMER_ID(p_CUSTOMER_ID IN SPGORATEST.ORDERS.CUSTOMER_ID%TYPE, p_cursor OUT SYS_REFCURSOR);\n", orders);
				Assert.Contains("UPDATE SPGORATEST.ORDERS SET CUSTOMER_ID = p_CUSTOMER_ID, PLACED = p_PLACED WHERE ID = p_ID;", orders);
			}
		}

		[Fact]
		public void OracleListsProcedureNamesOver30Characters()
		{
			using (WizardDriver driver = new WizardDriver())
			{
				driver.Connect("Oracle");
				driver.Choose("orders");
				// The prefix "generated_" yields names such as generated_ORDERS_ReadByCUSTOMER_ID,
				// which is 34 characters, over 30.
				driver.Extract(prefix: "generated_");
				driver.Pump(() => driver.Dialogs.Count > 0, 5000);
				Assert.StartsWith("Check Oracle Stored Procedures", Assert.Single(driver.Dialogs));
			}
		}

		[Fact]
		public void AnErrorWhileExtractingShowsTheErrorDialogAndStaysOnStep4()
		{
			using (WizardDriver driver = new WizardDriver())
			{
				driver.Connect("SQLServer");
				// Changing the password after connecting lets Step3 list tables but makes
				// extraction's own login fail.
				driver.Step<Step2>("Step2").Password = "wrong";
				driver.Choose("orders");
				driver.Control<Button>("Step4", "btnExtract").PerformClick();
				// Stops on whichever comes first, a dialog or Step5, so a passing extraction
				// cannot leave the test waiting.
				driver.Pump(() => driver.Dialogs.Count > 0 || driver.Showing("Step5"), 10000);

				Assert.True(driver.Showing("Step4"));
				Assert.StartsWith("Error: ", Assert.Single(driver.Dialogs));
				Assert.Contains("Access denied", driver.Dialogs[0]);
			}
		}

		[Fact]
		public void ExtractingSavesThePrefixAndNamesEveryProcedureWithIt()
		{
			using (WizardDriver driver = new WizardDriver())
			{
				driver.Connect("SQLServer");
				driver.Choose("orders");
				driver.Extract(prefix: "sp_");

				// Every procedure name must start with the new prefix followed by the table name.
				Assert.All(Procedures(driver), p => Assert.StartsWith("sp_orders_", p.ProcName));
				XmlDocument configuration = new XmlDocument();
				configuration.Load(Path.Combine(driver.Folder, "Configuration.xml"));
				// Only the SQL Server entry takes the new prefix; the Oracle entry keeps p_.
				Assert.Equal("sp_", configuration.SelectSingleNode("/databases/database[@type='SQLServer']/prefix").InnerText);
				Assert.Equal("p_", configuration.SelectSingleNode("/databases/database[@type='Oracle']/prefix").InnerText);
			}
		}
	}
}
