// Stand-in for the host's plug-in base (AppPlugin): the fields and overridables a report plug-in
// shares with the host, the run of a report, and the host services a plug-in calls. The report
// renderer is not rebuilt: a run puts the composed SQL in the report view and the log.
using System;
using System.Data.Common;
using System.Drawing;
using System.Windows.Forms;
using CommInterface;
using GfiLogging;
using reporterCRMI;

namespace AppPlugin
{
	public delegate void OnChangeEvent();

	public delegate void OnNotifyTabEvent(string p_strTab, string p_strMessage, params object[] list);

	public enum RunCondition { LastScan, Last7Days, Last30Days }

	/// <summary>
	/// One page of the property sheet.
	/// </summary>
	public interface IEntityPlugin
	{
		UserControl PluginControl { get; }
		event OnChangeEvent OnChange;
		event OnNotifyTabEvent OnNotifyTab;
		string GetLabel();
		string[,] GetParametersValues(AppPlugIn p_appPlugIn, Filter p_filter);
		string GetDataParam(AppPlugIn p_appPlugIn, Filter p_filter);
		void SaveData(Filter p_filter);
		bool ValidateData(bool Silent);
		void LoadData(AppPlugIn p_appPlugIn, Filter p_filter);
		void ProcessMessage(string p_strMessage, params object[] list);
	}

	public abstract class AppPlugIn : FrameworkPlugin
	{
		/// <summary> The ADO connection string the host was started with.</summary>
		public static string s_strConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=LNSS.db";

		public string m_sMainPluginId;
		public string m_strXMLFileName;
		public string m_strXMLFilter;
		public string m_strTemplatesPath;
		/// <summary> Id of the node selected in the host's tree.</summary>
		public string m_strItemId = "";
		public string m_strFiltername;
		public bool m_bIsAccess;
		public bool m_bLoading;

		private TextBox m_textReport;
		private UserControl m_reportView;

		public AppPlugIn()
		{
			m_bIsAccess = GetIsAccess();
		}

		public abstract int TabPagesCount { get; }
		public abstract Bitmap GetIcon(string p_strImageIndex);
		public abstract object[] GetCustomParamList(object[] p_list);
		public abstract object[] GetInstantParamList(RunCondition runCondition, string sConnectionString, bool bIsAccess);
		public abstract string GetPropertyPageTitle(bool bAddFilter);
		public abstract IEntityPlugin GetTabPage(int p_tabPageNumber);
		public abstract string GetSQLTemplateString(string p_strToolID);
		public abstract int EditScheduledDefaultReportSettings(string sScheduleId);
		public abstract int EditScheduledCustomReportSettings(string sScheduleId);

		public virtual int OnRequest(IPlugin sender, string request, object[] inData)
		{
			return 0;
		}

		public string GetConnectionString()
		{
			return s_strConnectionString;
		}

		/// <summary> True when the connection string's provider is Microsoft Jet (Access).</summary>
		public bool GetIsAccess()
		{
			DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
			builder.ConnectionString = s_strConnectionString;
			return builder.ContainsKey("Provider") && builder["Provider"].ToString().StartsWith("Microsoft.Jet");
		}

		/// <summary> Licence stand-in: there is no licence server here, so no key is ever valid.</summary>
		public bool GetValidLicenseKey()
		{
			return false;
		}

		public bool IsSchedulingServiceRunning()
		{
			return true;
		}

		/// <summary> The report view: one multi-line text box holding the last report's SQL.</summary>
		public UserControl GetPluginControl()
		{
			if (m_reportView == null)
			{
				m_textReport = new TextBox();
				m_textReport.Multiline = true;
				m_textReport.ReadOnly = true;
				m_textReport.ScrollBars = ScrollBars.Both;
				m_textReport.Dock = DockStyle.Fill;
				m_reportView = new UserControl();
				m_reportView.Controls.Add(m_textReport);
			}
			return m_reportView;
		}

		/// <summary> Runs a report for one of the instant periods.</summary>
		public void LoadReport(string p_strReportId, RunCondition p_runCondition)
		{
			ShowReport(p_strReportId, GetInstantParamList(p_runCondition, GetConnectionString(), m_bIsAccess));
		}

		/// <summary> Runs a report with its own filter, or a custom filter, with the saved pages.</summary>
		public void LoadReport(string p_strFilterId)
		{
			Framework frFilter = new Framework();
			frFilter.SetXMLFileName(m_strTemplatesPath + m_strXMLFilter);
			FilterFramework filterFrame = frFilter.LNSSData;
			filterFrame.MoveToTool(p_strFilterId);
			Filter filter = filterFrame.FindFilter(p_strFilterId);

			object[] paramList = new object[TabPagesCount];
			for (int i = 0; i < TabPagesCount; i++)
			{
				IEntityPlugin page = GetTabPage(i);
				paramList[i] = page.GetDataParam(this, filter);
				page.PluginControl.Dispose();
			}
			ShowReport(p_strFilterId, GetCustomParamList(paramList));
		}

		private void ShowReport(string p_strId, object[] p_paramList)
		{
			string strSQL = GetSQLTemplateString(p_strId);
			if (p_paramList[0] != null && p_paramList[0].ToString().Length > 0)
				strSQL += " WHERE " + p_paramList[0];
			GetPluginControl();
			m_textReport.Text = strSQL;
			GFILog.LogEntry(GFILogType.Detail, "Report {0}: {1}", p_strId, strSQL);
		}

		/// <summary> Renames the selected node in the host's tree.</summary>
		public void RenameNodeOnly(string p_strText)
		{
			_Framework.SendRequest((IPlugin)this, "MainApp", "RenameNode", false, m_strItemId, p_strText);
		}

		/// <summary> The schedules file in the templates folder, resolved to a full path when asked.</summary>
		public string GetScheduleFileName(bool p_bFullPath)
		{
			string strFileName = m_strTemplatesPath + "\\schedules.xml";
			return p_bFullPath ? Framework.ResolvePath(strFileName) : strFileName;
		}

		public string GetMainPluginName()
		{
			Framework frConfig = new Framework();
			frConfig.SetXMLFileName(m_strTemplatesPath + m_strXMLFileName);
			return frConfig.MainTool.GetProperty("name");
		}
	}
}
