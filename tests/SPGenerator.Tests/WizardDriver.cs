using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Caltatec.SPGenerator.Tests
{
	/// <summary>
	/// Opens the wizard as clsMain does, in a working folder of its own whose Configuration.xml
	/// names the test databases (tests/schema.sql, made by the README's test command), and works
	/// its controls as a user does.
	/// </summary>
	internal sealed class WizardDriver : IDisposable
	{
		public readonly string Folder = Path.Combine(Path.GetTempPath(), "spg-" + Guid.NewGuid().ToString("N"));
		public readonly frmMain Wizard;
		/// <summary>The texts of the dialogs that were answered.</summary>
		public readonly List<string> Dialogs = new List<string>();
		private string answer = "OK";

		public WizardDriver(string configuration = null)
		{
			Directory.CreateDirectory(Folder);
			Environment.CurrentDirectory = Folder;
			File.WriteAllText("Configuration.xml", configuration ?? TestConfiguration());
			Wizard = new frmMain();
			Wizard.Show();
			System.Windows.Forms.Timer dialogs = new System.Windows.Forms.Timer { Interval = 100 };
			dialogs.Tick += (s, e) => AnswerDialogs();
			dialogs.Start();
			Wizard.Disposed += (s, e) => dialogs.Dispose();
		}

		public static string TestConfiguration()
		{
			return File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Configuration.xml"))
				.Replace("spgdemo", "spgtest").Replace("spgora", "spgoratest");
		}

		public T Step<T>(string name) where T : BaseStep
		{
			return (T)Wizard.GetStep(name);
		}

		public T Control<T>(string step, string name) where T : Control
		{
			return (T)Wizard.GetStep(step).Controls.Find(name, true).Single();
		}

		public bool Showing(string step)
		{
			return Wizard.GetStep(step).Visible;
		}

		/// <summary>Presses a button of the wizard (next, back, cancel), answering the dialogs
		/// that it opens with the given button.</summary>
		public void Press(string button, string answer = "OK")
		{
			this.answer = answer;
			((Button)Wizard.Controls.Find(button, true).Single()).PerformClick();
			Pump(() => false, 300);
		}

		/// <summary>Lets the wizard run until the condition holds.</summary>
		public void Pump(Func<bool> until, int milliseconds = 60000)
		{
			DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
			while (!until() && DateTime.Now < end)
			{
				Application.DoEvents();
				Thread.Sleep(10);
			}
		}

		/// <summary>Goes from Step2 to Step3 with the server type chosen.</summary>
		public void Connect(string serverType, string password = null)
		{
			if (!Showing("Step2"))
				Press("next");
			Step<Step2>("Step2").ServerType = serverType;
			if (password != null)
				Step<Step2>("Step2").Password = password;
			Press("next");
		}

		/// <summary>Ticks the named tables and views of the test database's schema in Step3 and
		/// goes on to Step4.</summary>
		public void Choose(params string[] names)
		{
			foreach (ListViewItem item in Control<ListView>("Step3", "lvTable").Items)
				item.Checked = names.Contains(item.Text, StringComparer.OrdinalIgnoreCase)
					&& item.SubItems[2].Text.Equals(Step<Step2>("Step2").CatalogName, StringComparison.OrdinalIgnoreCase);
			Press("next");
		}

		/// <summary>Extracts in Step4 into the output folder, and waits for Step5.</summary>
		public void Extract(bool oneFile = false, string prefix = null)
		{
			Control<TextBox>("Step4", "txtSQLOutputPath").Text = Path.Combine(Folder, "out");
			Control<CheckBox>("Step4", "chkOneFile").Checked = oneFile;
			if (prefix != null)
				Control<TextBox>("Step4", "txtPrefix").Text = prefix;
			Control<Button>("Step4", "btnExtract").PerformClick();
			Pump(() => Showing("Step5"));
		}

		/// <summary>Generates in Step6 and returns the scripts written, by file name.</summary>
		public Dictionary<string, string> Generate()
		{
			if (!Showing("Step6"))
				Press("next");
			Control<Button>("Step6", "btnGenerate").PerformClick();
			return Directory.GetFiles(Path.Combine(Folder, "out")).ToDictionary(Path.GetFileName, File.ReadAllText);
		}

		private void AnswerDialogs()
		{
			foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
			{
				if (form == Wizard)
					continue;
				Dialogs.Add(form.Text + ": " + string.Join(" ", Texts(form)));
				Button button = Buttons(form).FirstOrDefault(b => b.Text.Replace("&", "") == answer);
				if (button != null)
					button.PerformClick();
				else
					form.Close();
			}
		}

		private static IEnumerable<string> Texts(Control control)
		{
			foreach (Control child in control.Controls)
			{
				if (child is Label || child is TextBoxBase)
					yield return child.Text;
				foreach (string text in Texts(child))
					yield return text;
			}
		}

		private static IEnumerable<Button> Buttons(Control control)
		{
			foreach (Control child in control.Controls)
			{
				if (child is Button)
					yield return (Button)child;
				foreach (Button button in Buttons(child))
					yield return button;
			}
		}

		public void Dispose()
		{
			if (!Wizard.IsDisposed)
			{
				Wizard.AllowClose = AllowClose.AlwaysAllow;
				Wizard.Close();
				Wizard.Dispose();
			}
			Environment.CurrentDirectory = Path.GetTempPath();
			Directory.Delete(Folder, true);
		}
	}
}
