using Xunit;

namespace Caltatec.SPGenerator.Tests
{
	public class WizardTests
	{
		[Fact]
		public void OpensOnTheWelcomePageAndMovesNextAndBack()
		{
			using (WizardDriver driver = new WizardDriver())
			{
				Assert.True(driver.Showing("Step1"));
				driver.Press("next");
				Assert.True(driver.Showing("Step2"));
				Assert.False(driver.Showing("Step1"));
				driver.Press("back");
				Assert.True(driver.Showing("Step1"));
			}
		}
	}
}
