/*
 * These tests drive the wizard's table-choosing step through WizardDriver. They check what Step3
 * lists for each server type and that the ticked tables reach Step4's Database and list. They also
 * check the message shown when nothing is ticked, that ticks survive going back from Step4, and
 * the error dialog after a failed login.
 */
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Caltatec.SPGenerator.Tests
{
	public class ChooseTablesTests
	{
		[Theory]
		[InlineData("SQLServer", "spgtest", "customers", "customer_orders")]
		[InlineData("Oracle", "SPGORATEST", "CUSTOMERS", "CUSTOMER_ORDERS")]
		public void Step3ListsTablesAndViewsAndHandsTheTickedOnesToStep4(string serverType, string schema, string table, string view)
		{
			using (WizardDriver driver = new WizardDriver())
			{
				driver.Connect(serverType);
				// Keeps only the items of the test schema (third column) and renders each as its
				// name plus its type from the second column, e.g. "orders TABLE".
				string[] listed = driver.Control<ListView>("Step3", "lvTable").Items.Cast<ListViewItem>()
					.Where(i => i.SubItems[2].Text == schema).Select(i => i.Text + " " + i.SubItems[1].Text).ToArray();
				// Oracle names come back upper case, so the expected orders name is switched on
				// whether the table name given is lower case.
				Assert.Equal(new[] { table + " TABLE", (table == "customers" ? "orders" : "ORDERS") + " TABLE", view + " VIEW" }, listed);

				driver.Choose(table, view);
				Assert.True(driver.Showing("Step4"));
				Database database = driver.Step<Step3>("Step3").SetDatabase;
				// The Oracle database name is expected in lower case even though its schema is
				// upper case.
				Assert.Equal(serverType == "Oracle" ? "spgoratest" : "spgtest", database.DatabaseName);
				Assert.Equal(new[] { table + " TABLE " + schema, view + " VIEW " + schema },
					database.Tables.Cast<Table>().Select(t => t.TableName + " " + t.TableType + " " + t.TableSchema));
				Assert.Equal(2, driver.Control<ListView>("Step4", "lvTable").Items.Count);
			}
		}

		[Fact]
		public void NextWithNothingTickedSaysSoAndStays()
		{
			using (WizardDriver driver = new WizardDriver())
			{
				driver.Connect("SQLServer");
				driver.Choose();
				Assert.True(driver.Showing("Step3"));
				// Assert.Single also fails if more or fewer than one dialog appeared.
				Assert.StartsWith("Choose tables and views", Assert.Single(driver.Dialogs));
			}
		}

		[Fact]
		public void BackFromStep4KeepsTheTicks()
		{
			using (WizardDriver driver = new WizardDriver())
			{
				driver.Connect("SQLServer");
				driver.Choose("orders");
				driver.Press("back");
				Assert.True(driver.Showing("Step3"));
				Assert.Equal(new[] { "orders" }, driver.Control<ListView>("Step3", "lvTable").CheckedItems.Cast<ListViewItem>().Select(i => i.Text));
			}
		}

		[Fact]
		public void AWrongPasswordShowsTheErrorDialog()
		{
			using (WizardDriver driver = new WizardDriver())
			{
				// With the wrong password the wizard still ends on Step3, and the server's
				// access-denied text reaches a dialog that starts with "Error: ".
				driver.Connect("SQLServer", "wrong");
				Assert.True(driver.Showing("Step3"));
				Assert.Contains(driver.Dialogs, d => d.StartsWith("Error: ") && d.Contains("Access denied"));
			}
		}
	}
}
