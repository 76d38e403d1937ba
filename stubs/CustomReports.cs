// Stand-in for the host's report wizard (Reporter.CustomReports): one small dialog with a name box,
// OK and Cancel. On OK it does its type's file work: a new custom filter under the report in the data
// file, a renamed filter, or a schedule entry added to or changed in the schedules file
// (<schedules><schedule id kind reportId name/></schedules>).
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using reporterCRMI;

namespace Reporter.CustomReports
{
	public class ResStrings
	{
		public void SetModule(string p_strModule)
		{
		}
	}

	public enum WizardType
	{
		CustomReport,
		EditCustomReport,
		NewScheduledDefaultReport,
		NewScheduledCustomReport,
		EditScheduledDefaultReport,
		EditScheduledCustomReport
	}

	public class WizardData
	{
		public WizardData(WizardType p_wizardType)
		{
			Type = p_wizardType;
		}

		public WizardData(WizardType p_wizardType, string p_strFilterId)
		{
			Type = p_wizardType;
			FilterId = p_strFilterId;
		}

		public WizardType Type { get; private set; }
		public string FilterId { get; set; }
		public FilterFramework FilterFramework { get; set; }
		public FilterQuery FilterQuery { get; set; }
		public string ReportId { get; set; }
		public string ReportName { get; set; }
		public string ReportDescription { get; set; }
		public Bitmap ReportIcon { get; set; }
		public string DataFileName { get; set; }
		public string DatabaseConnectionString { get; set; }
		public string ProductId { get; set; }
		public string ScheduleFileName { get; set; }
		public string ScheduleId { get; set; }
		public string ApplicationId { get; set; }
		public string ApplicationName { get; set; }
	}

	public class CustomReportsWizard : Form
	{
		private WizardData m_wizardData;
		private XmlDocument m_xmlSchedules;
		private string m_strError = "The wizard was cancelled.";
		public TextBox textName;

		public CustomReportsWizard(ResStrings p_resStrings, WizardData p_wizardData)
		{
			m_wizardData = p_wizardData;
			Text = p_wizardData.ProductId + " " + p_wizardData.Type;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(320, 96);

			Label labelName = new Label();
			labelName.Text = "&Name:";
			labelName.SetBounds(8, 12, 64, 20);
			textName = new TextBox();
			textName.SetBounds(80, 8, 232, 20);
			Button buttonOK = new Button();
			buttonOK.Text = "OK";
			buttonOK.SetBounds(156, 60, 75, 24);
			buttonOK.Click += new EventHandler(buttonOK_Click);
			Button buttonCancel = new Button();
			buttonCancel.Text = "Cancel";
			buttonCancel.DialogResult = DialogResult.Cancel;
			buttonCancel.SetBounds(237, 60, 75, 24);
			Controls.AddRange(new Control[] { labelName, textName, buttonOK, buttonCancel });
			AcceptButton = buttonOK;
			CancelButton = buttonCancel;

			// the name box starts with the name being edited, or the report's name
			switch (p_wizardData.Type)
			{
				case WizardType.EditCustomReport:
					textName.Text = p_wizardData.FilterFramework.FindFilter(p_wizardData.FilterId).GetProperty("name", false);
					break;
				case WizardType.EditScheduledDefaultReport:
				case WizardType.EditScheduledCustomReport:
					textName.Text = Schedule().GetAttribute("name");
					break;
				default:
					textName.Text = p_wizardData.ReportName;
					break;
			}
		}

		public string GetError()
		{
			return m_strError;
		}

		/// <summary> The schedule entry being edited; an error when the file holds no such entry.</summary>
		private XmlElement Schedule()
		{
			foreach (XmlElement xmlSchedule in Schedules().DocumentElement.ChildNodes)
				if (xmlSchedule.GetAttribute("id") == m_wizardData.ScheduleId)
					return xmlSchedule;
			throw new ArgumentException("The schedule " + m_wizardData.ScheduleId + " was not found.");
		}

		private XmlDocument Schedules()
		{
			if (m_xmlSchedules == null)
			{
				m_xmlSchedules = new XmlDocument();
				string strPath = Framework.ResolvePath(m_wizardData.ScheduleFileName);
				if (File.Exists(strPath))
					m_xmlSchedules.Load(strPath);
				else
					m_xmlSchedules.LoadXml("<schedules/>");
			}
			return m_xmlSchedules;
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			try
			{
				Filter filter;
				switch (m_wizardData.Type)
				{
					case WizardType.CustomReport:
						filter = m_wizardData.FilterFramework.AddFilter(m_wizardData.ReportId, textName.Text);
						m_wizardData.FilterId = filter.GetProperty("id", false);
						filter.SaveFilters(m_wizardData.DataFileName);
						break;
					case WizardType.EditCustomReport:
						filter = m_wizardData.FilterFramework.FindFilter(m_wizardData.FilterId);
						filter.SetProperty("name", false, textName.Text);
						filter.SaveFilters(m_wizardData.DataFileName);
						break;
					case WizardType.NewScheduledDefaultReport:
					case WizardType.NewScheduledCustomReport:
						XmlElement xmlSchedule = Schedules().CreateElement("schedule");
						xmlSchedule.SetAttribute("id", "schedule" + (Schedules().DocumentElement.ChildNodes.Count + 1));
						xmlSchedule.SetAttribute("kind", m_wizardData.Type == WizardType.NewScheduledDefaultReport ? "default" : "custom");
						xmlSchedule.SetAttribute("reportId", m_wizardData.ReportId);
						xmlSchedule.SetAttribute("name", textName.Text);
						Schedules().DocumentElement.AppendChild(xmlSchedule);
						Schedules().Save(Framework.ResolvePath(m_wizardData.ScheduleFileName));
						break;
					default:
						Schedule().SetAttribute("name", textName.Text);
						Schedules().Save(Framework.ResolvePath(m_wizardData.ScheduleFileName));
						break;
				}
				DialogResult = DialogResult.OK;
			}
			catch (Exception exc)
			{
				m_strError = exc.Message;
				DialogResult = DialogResult.Abort;
			}
		}
	}
}
