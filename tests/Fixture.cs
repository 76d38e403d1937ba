using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using AppPlugin;
using Host;
using LNSSPlugIn;
using Mono.Data.Sqlite;
using reporterCRMI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LNSSPlugIn.Tests
{
	/// <summary>
	/// Each test starts on fresh copies of the plug-in's data files in the output's Plug-ins/LNSS/,
	/// with a scans database of its own, and the log (stderr) captured.
	/// </summary>
	public class Fixture : IDisposable
	{
		protected static readonly string m_strBaseDir = AppDomain.CurrentDomain.BaseDirectory;
		protected static readonly string m_strDataDir = Path.Combine(m_strBaseDir, "Plug-ins", "LNSS");
		protected StringWriter m_log = new StringWriter();
		private TextWriter m_oldError = Console.Error;

		public Fixture()
		{
			foreach (string strFile in Directory.GetFiles(Path.Combine(m_strBaseDir, "Data")))
				File.Copy(strFile, Path.Combine(m_strDataDir, Path.GetFileName(strFile)), true);
			File.Delete(Path.Combine(m_strDataDir, "schedules.xml"));
			UseDatabase();
			Console.SetError(m_log);
		}

		public void Dispose()
		{
			Console.SetError(m_oldError);
		}

		/// <summary> Makes a scans database from stubs/scans.sql with the given rows and points the plug-in at it.</summary>
		protected static void UseDatabase(params string[] p_rows)
		{
			string strPath = Path.Combine(Path.GetTempPath(), "LNSS-" + Guid.NewGuid().ToString("N") + ".db");
			using (SqliteConnection connection = new SqliteConnection("Data Source=" + strPath))
			{
				connection.Open();
				new SqliteCommand(File.ReadAllText(Path.Combine(m_strBaseDir, "scans.sql")), connection).ExecuteNonQuery();
				foreach (string strRow in p_rows)
					new SqliteCommand("INSERT INTO Scans VALUES (" + strRow + ")", connection).ExecuteNonQuery();
			}
			AppPlugIn.s_strConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + strPath;
		}

		protected static PlugInClass NewPlugIn(string p_strItemId)
		{
			PlugInClass plugIn = new PlugInClass();
			plugIn.m_strItemId = p_strItemId;
			return plugIn;
		}

		/// <summary> Adds a filter with the given tabs under repPlugIn1 in the data file.</summary>
		protected static Filter AddFilter(string p_strId, string p_strTabs)
		{
			XmlDocument xmlDoc = LoadFile("pluginLNSSData.xml");
			XmlElement xmlTool = (XmlElement)xmlDoc.SelectSingleNode("//tool[@id='repPlugIn1']");
			xmlTool.InnerXml += "<filter id='" + p_strId + "' name='" + p_strId + "' favorite='0'>" + p_strTabs + "</filter>";
			xmlDoc.Save(Path.Combine(m_strDataDir, "pluginLNSSData.xml"));
			Framework frFilter = new Framework();
			frFilter.SetXMLFileName("\\Plug-ins\\LNSS\\\\pluginLNSSData.xml");
			return frFilter.LNSSData.FindFilter(p_strId);
		}

		/// <summary> The host's main window, shown, with a node selected.</summary>
		protected static MainForm OpenHost(string p_strSelectedId)
		{
			MainForm form = new MainForm();
			form.Show();
			form.m_treeReports.SelectedNode = form.FindNode(p_strSelectedId);
			return form;
		}

		/// <summary> The host's property sheet on the plug-in's selected node, shown.</summary>
		protected static PropertySheet OpenSheet(PlugInClass p_plugIn, bool p_bAddFilter)
		{
			PropertySheet sheet = new PropertySheet(p_plugIn, p_bAddFilter);
			sheet.Show();
			return sheet;
		}

		protected static XmlDocument LoadFile(string p_strName)
		{
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.Load(Path.Combine(m_strDataDir, p_strName));
			return xmlDoc;
		}

		protected static string FilterAttribute(string p_strFilterId, string p_strAttribute)
		{
			XmlElement xmlFilter = (XmlElement)LoadFile("pluginLNSSData.xml").SelectSingleNode("//filter[@id='" + p_strFilterId + "']");
			return xmlFilter == null ? null : xmlFilter.GetAttribute(p_strAttribute);
		}

		protected static string FilterTab(string p_strFilterId, string p_strTab, string p_strAttribute)
		{
			XmlElement xmlTab = (XmlElement)LoadFile("pluginLNSSData.xml").SelectSingleNode("//filter[@id='" + p_strFilterId + "']/tab[@name='" + p_strTab + "']");
			return xmlTab.GetAttribute(p_strAttribute);
		}

		/// <summary> Runs the action on the next modal dialog that opens, as a user would act on it.</summary>
		protected static IDisposable OnDialog(Action<Form> p_action)
		{
			Timer timer = new Timer();
			timer.Interval = 50;
			timer.Tick += delegate
			{
				foreach (Form form in Application.OpenForms)
					if (form.Modal && form.Visible)
					{
						timer.Stop();
						p_action(form);
						return;
					}
			};
			timer.Start();
			return timer;
		}

		/// <summary> Presses a button, found by its text, on the next dialog that opens.</summary>
		protected static IDisposable Answer(string p_strButton)
		{
			return OnDialog(delegate(Form form) { Press(form, p_strButton); });
		}

		protected static void Press(Control p_parent, string p_strButton)
		{
			foreach (Control control in p_parent.Controls)
			{
				if (control is Button && control.Text.Replace("&", "") == p_strButton)
				{
					((Button)control).PerformClick();
					return;
				}
				Press(control, p_strButton);
			}
		}

		protected static T Get<T>(object p_object, string p_strField)
		{
			return (T)p_object.GetType().GetField(p_strField, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(p_object);
		}

		protected static object Call(object p_object, string p_strMethod, params object[] p_args)
		{
			return p_object.GetType().GetMethod(p_strMethod, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(p_object, p_args);
		}
	}
}
