using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Caltatec.SPGenerator.Tests
{
	public class GenerateTests
	{
		[Fact]
		public void SqlServerWritesAScriptPerTableWithTheProceduresOfStep4()
		{
			using (WizardDriver driver = new WizardDriver())
			{
				driver.Connect("SQLServer");
				driver.Choose("customers", "orders");
				driver.Extract();
				Dictionary<string, string> files = driver.Generate();
				System.Console.WriteLine(string.Join("\n", driver.Dialogs));
				foreach (var f in files) System.Console.WriteLine(f.Key + "\n" + f.Value);
				Assert.Equal(new[] { "spgtest_customers_procedures.sql", "spgtest_orders_procedures.sql" }, files.Keys.OrderBy(k => k));
			}
		}

		[Fact]
		public void OracleWritesAPackagePerTable()
		{
			using (WizardDriver driver = new WizardDriver())
			{
				driver.Connect("Oracle");
				driver.Choose("customers", "orders");
				driver.Extract();
				Dictionary<string, string> files = driver.Generate();
				System.Console.WriteLine(string.Join("\n", driver.Dialogs));
				foreach (var f in files) System.Console.WriteLine(f.Key + "\n" + f.Value);
				Assert.Equal(new[] { "SPGORATEST_CUSTOMERS_packages.sql", "SPGORATEST_ORDERS_packages.sql" }, files.Keys.OrderBy(k => k));
			}
		}
	}
}
