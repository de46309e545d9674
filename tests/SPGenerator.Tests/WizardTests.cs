/*
 * Drives the wizard through WizardDriver as a user would: paging next and back, cancelling through
 * a confirmation dialog, clicking the welcome links, and reopening with a saved configuration. The
 * link test puts an executable script named IExplore first on PATH, and the script appends its
 * arguments to a file, so the addresses the wizard launches can be read back.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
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

		[Fact]
		public void CancelAsksBeforeClosing()
		{
			using (WizardDriver driver = new WizardDriver())
			{
				driver.Press("cancel", "No");
				// Exactly one dialog was answered, with No, so the wizard stays open.
				Assert.Single(driver.Dialogs);
				Assert.True(driver.Wizard.Visible);
				driver.Press("cancel", "Yes");
				// Either outcome counts as closed: the form disposed or merely hidden.
				Assert.True(driver.Wizard.IsDisposed || !driver.Wizard.Visible);
			}
		}

		[Fact]
		public void WelcomeLinksStartTheBrowserWithTheirAddresses()
		{
			string browser = Path.Combine(Path.GetTempPath(), "spg-browser-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(browser);
			// Appends the launched address to a file named opened beside the script.
			File.WriteAllText(Path.Combine(browser, "IExplore"), "#!/bin/sh\necho \"$*\" >> \"$(dirname \"$0\")/opened\"\n");
			System.Diagnostics.Process.Start("chmod", "+x " + Path.Combine(browser, "IExplore")).WaitForExit();
			string path = Environment.GetEnvironmentVariable("PATH");
			// The colon separator and chmod assume a Unix-like system.
			Environment.SetEnvironmentVariable("PATH", browser + ":" + path);
			try
			{
				using (WizardDriver driver = new WizardDriver())
				{
					foreach (string link in new[] { "lklSupport", "lklUserGuide", "lklBuyOnline" })
					{
						LinkLabel label = driver.Control<LinkLabel>("Step1", link);
						// OnLinkClicked is protected, so it is invoked by reflection to raise
						// LinkClicked as a real click would.
						typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance)
							.Invoke(label, new object[] { new LinkLabelLinkClickedEventArgs(label.Links[0]) });
					}
					string opened = Path.Combine(browser, "opened");
					// The launches run as separate processes, so this waits up to ten seconds for
					// all three lines.
					driver.Pump(() => File.Exists(opened) && File.ReadAllLines(opened).Length == 3, 10000);
					// Sorting removes any dependence on launch order.
					string[] addresses = File.ReadAllLines(opened).Select(a => a.Trim()).OrderBy(a => a).ToArray();
					Assert.Equal(3, addresses.Length);
					Assert.Equal("http://www.lorrario.com", addresses[0]);
					Assert.StartsWith("http://www.lorrario.com/downloads/", addresses[1]);
					Assert.StartsWith("https://www.paypal.com/", addresses[2]);
				}
			}
			finally
			{
				Environment.SetEnvironmentVariable("PATH", path);
				Directory.Delete(browser, true);
			}
		}

		[Fact]
		public void DontShowWelcomeAgainOpensTheNextStartOnStep2()
		{
			string configuration;
			using (WizardDriver driver = new WizardDriver())
			{
				driver.Control<CheckBox>("Step1", "noShowWelcome").Checked = true;
				driver.Press("cancel", "Yes");
				// Read before Dispose deletes the folder.
				configuration = File.ReadAllText(Path.Combine(driver.Folder, "Configuration.xml"));
			}
			using (WizardDriver driver = new WizardDriver(configuration))
			{
				Assert.True(driver.Showing("Step2"));
				Assert.True(driver.Step<Step1>("Step1").NoShowWelcomeAgain);
			}
		}
	}
}
