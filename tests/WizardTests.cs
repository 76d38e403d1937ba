/*
 * Drives the host's main form through its toolbar and wizards, then checks the stored filters,
 * schedules.xml and the report tree. Wizard registers a handler that fills the dialog's name box
 * and presses a button. It is disposed around the click that opens the wizard, so it must be set
 * up before that click. Schedules reads the file again on each call, so every assertion sees what
 * the host last saved.
 */
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Host;
using Reporter.CustomReports;
using Xunit;

namespace LNSSPlugIn.Tests
{
	public class WizardTests : Fixture
	{
		/// <summary> Clicks the selected node's toolbar button of that text.</summary>
		private static void Click(MainForm p_form, string p_strButton)
		{
			// Every item whose text matches is clicked, not just the first.
			foreach (ToolStripItem item in p_form.m_toolBar.Items)
				if (item.Text == p_strButton)
					item.PerformClick();
		}

		/// <summary> Types the name in the wizard that opens next and presses the button.</summary>
		private static System.IDisposable Wizard(string p_strName, string p_strButton)
		{
			return OnDialog(delegate(Form form)
			{
				((CustomReportsWizard)form).textName.Text = p_strName;
				Press(form, p_strButton);
			});
		}

		private static XmlNodeList Schedules()
		{
			return LoadFile("schedules.xml").SelectNodes("/schedules/schedule");
		}

		[Fact]
		public void NewCustomReportAddsAFilterUnderTheReport()
		{
			MainForm form = OpenHost("repPlugIn1");
			using (Wizard("Mail Servers", "Cancel"))
				Click(form, "New Custom Report");
			// Cancelling leaves no filterPlugIn2 and logs the cancel.
			Assert.Null(FilterAttribute("filterPlugIn2", "name"));
			Assert.Contains("The wizard was cancelled.", m_log.ToString());

			using (Wizard("Mail Servers", "OK"))
				Click(form, "New Custom Report");
			Assert.Equal("Mail Servers", FilterAttribute("filterPlugIn2", "name"));
			// The new filter is placed under the report node, with its id as both node key and
			// image key.
			TreeNode node = form.FindNode("repPlugIn1").Nodes["filterPlugIn2"];
			Assert.Equal("Mail Servers", node.Text);
			Assert.Equal("filterPlugIn2", node.ImageKey);
			form.Close();
		}

		[Fact]
		public void EditRenamesTheCustomReport()
		{
			MainForm form = OpenHost("filterPlugIn1");
			using (Wizard("Web Farm", "OK"))
				Click(form, "Edit");
			Assert.Equal("Web Farm", FilterAttribute("filterPlugIn1", "name"));
			Assert.Equal("Web Farm", form.FindNode("filterPlugIn1").Text);
			form.Close();
		}

		[Fact]
		public void NewScheduledReportsAreSavedAndListed()
		{
			MainForm form = OpenHost("repPlugIn1");
			using (Wizard("Nightly", "OK"))
				Click(form, "New Scheduled Report");
			// Selecting the custom report before the second click makes that schedule custom and
			// links it to filterPlugIn1.
			form.m_treeReports.SelectedNode = form.FindNode("filterPlugIn1");
			using (Wizard("Weekly", "OK"))
				Click(form, "New Scheduled Report");

			XmlNodeList xmlSchedules = Schedules();
			Assert.Equal("default repPlugIn1 Nightly", Schedule(xmlSchedules[0]));
			Assert.Equal("custom filterPlugIn1 Weekly", Schedule(xmlSchedules[1]));
			Assert.Contains("Request AddNewScheduledReport to ScheduledReport", m_log.ToString());
			// The fifth top-level node holds the schedules in the order they were saved.
			Assert.Equal("Weekly", form.m_treeReports.Nodes[4].Nodes[1].Text);
			form.Close();
		}

		private static string Schedule(XmlNode p_xmlSchedule)
		{
			XmlElement xmlSchedule = (XmlElement)p_xmlSchedule;
			// Gives kind, reportId and name joined by spaces, for example default repPlugIn1
			// Nightly.
			return xmlSchedule.GetAttribute("kind") + " " + xmlSchedule.GetAttribute("reportId") + " " + xmlSchedule.GetAttribute("name");
		}

		[Fact]
		public void EditScheduleChangesTheEntryOnOkOnly()
		{
			File.WriteAllText(Path.Combine(m_strDataDir, "schedules.xml"), "<schedules>" +
				"<schedule id='schedule1' kind='default' reportId='repPlugIn1' name='Nightly'/>" +
				"<schedule id='schedule2' kind='custom' reportId='filterPlugIn1' name='Weekly'/>" +
				"<schedule id='schedule3' kind='default' reportId='repPlugIn9' name='Lost'/></schedules>");
			MainForm form = OpenHost("repPlugIn1");
			TreeNode nodeSchedules = form.m_treeReports.Nodes[4];

			for (int i = 0; i < 2; i++)
			{
				using (Wizard("Changed", "Cancel"))
					Assert.Equal(0, form.EditSchedule(nodeSchedules.Nodes[i]));
				using (Wizard("Changed" + i, "OK"))
					Assert.Equal(1, form.EditSchedule(nodeSchedules.Nodes[i]));
				Assert.Equal("Changed" + i, ((XmlElement)Schedules()[i]).GetAttribute("name"));
			}
			// After editing the custom schedule, the app plug-in's item id is left at that
			// schedule's report.
			Assert.Equal("filterPlugIn1", form.m_appPlugIn.m_strItemId);
			// The third entry, pointing at repPlugIn9, gives -1.
			Assert.Equal(-1, form.EditSchedule(nodeSchedules.Nodes[2]));
			form.Close();
		}
	}
}
