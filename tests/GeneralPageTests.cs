/*
 * Exercises the TabGeneral page, both inside the host's PropertySheet and on its own. One test
 * edits the loaded conditions and, after OK, checks what the data file holds for each query.
 * Another builds the WHERE clause from queries written straight into the file, and a third checks
 * the filter-name validation. The page and its controls are private and are reached through Get,
 * and each sheet is closed at the end.
 */
using System.Windows.Forms;
using System.Xml;
using AppPlugin;
using Host;
using reporterCRMI;
using Xunit;

namespace LNSSPlugIn.Tests
{
	public class GeneralPageTests : Fixture
	{
		[Fact]
		public void SavesTheLoadedConditionsWithTheUsersChanges()
		{
			PlugInClass plugIn = NewPlugIn("filterPlugIn1");
			PropertySheet sheet = OpenSheet(plugIn, false);
			TabGeneral page = Get<IEntityPlugin[]>(sheet, "m_pages")[0] as TabGeneral;
			ListView listConditions = Get<ListView>(page, "listConditions");
			Assert.Equal("Web Servers", Get<TextBox>(page, "textFilterName").Text);
			Assert.Equal(" Open TCP port is open 80", listConditions.Items[0].Text);
			Assert.Equal(2, listConditions.Items[1].ImageIndex);

			// the first condition becomes per scan, the second an AND
			listConditions.Items[0].Selected = true;
			Get<CheckBox>(page, "checkPerScan").Checked = true;
			listConditions.Items[1].Selected = true;
			Get<RadioButton>(page, "radioAnd").Checked = true;
			Press(sheet, "OK");

			XmlNodeList xmlQueries = LoadFile("pluginLNSSData.xml").SelectNodes("//filter[@id='filterPlugIn1']/tab[@name='tabGeneral']/query");
			Assert.Equal(2, xmlQueries.Count);
			// Query flattens each saved element as
			// perscan|name|condition|stringcondition|operator|value; the first keeps an empty
			// operator with condition 0 for "is open", the second stores condition 1 for
			// "contains".
			Assert.Equal("True|Open TCP port|0|is open||80", Query(xmlQueries[0]));
			Assert.Equal("True|Computer name|1|contains|AND|web", Query(xmlQueries[1]));
			sheet.Close();
		}

		private static string Query(XmlNode p_xmlQuery)
		{
			XmlElement xmlQuery = (XmlElement)p_xmlQuery;
			return string.Join("|", xmlQuery.GetAttribute("perscan"), xmlQuery.GetAttribute("name"), xmlQuery.GetAttribute("condition"),
				xmlQuery.GetAttribute("stringcondition"), xmlQuery.GetAttribute("operator"), xmlQuery.InnerText);
		}

		[Fact]
		public void BuildsTheWhereClauseFromTheQueryTemplates()
		{
			// The first value holds a quote, brackets, a percent sign, an asterisk and a hash, so
			// the expected clause doubles the quote and wraps each of the others in brackets; the
			// query with an unknown name adds nothing to the clause.
			Filter filter = AddFilter("filterPlugIn9", "<tab name='tabGeneral'>" +
				"<query perscan='False' name='Computer name' stringcondition='is' operator=''>O'Neil [x] 50%*#</query>" +
				"<query perscan='True' name='Open TCP port' stringcondition='is open' operator='OR'>80</query>" +
				"<query perscan='True' name='Scan target' stringcondition='is' operator='AND'>srv</query>" +
				"<query perscan='False' name='No such query' stringcondition='is' operator='AND'>x</query></tab>");
			PlugInClass plugIn = NewPlugIn("filterPlugIn9");
			// Each query's operator goes before its own clause, and the whole result is wrapped in
			// one outer pair of parentheses.
			Assert.Equal("(([Scans].[ScanTarget] IN (SELECT [Target] FROM [Hosts] WHERE [ComputerName] = 'O''Neil [[]x[]] 50[%][*][#]'))" +
				"OR ([Scans].[Session] IN (SELECT [Session] FROM [Ports] WHERE [TCPPort] = 80))" +
				"AND ([Scans].[ScanTarget] = 'srv'))", new TabGeneral().GetDataParam(plugIn, filter));

			// A query with no perscan or operator attribute still yields its clause alone, in
			// parentheses.
			filter = AddFilter("filterPlugIn8", "<tab name='tabGeneral'><query name='Scan profile' stringcondition='is'>Full</query></tab>");
			Assert.Equal("([Scans].[Profile] = 'Full')", new TabGeneral().GetDataParam(plugIn, filter));
		}

		[Fact]
		public void RefusesAnEmptyOrDuplicateFilterName()
		{
			PlugInClass plugIn = NewPlugIn("repPlugIn1");
			// Opened with p_bAddFilter true, the sheet starts on a new filter whose name box reads
			// New filter.
			PropertySheet sheet = OpenSheet(plugIn, true);
			TabGeneral page = Get<IEntityPlugin[]>(sheet, "m_pages")[0] as TabGeneral;
			TextBox textFilterName = Get<TextBox>(page, "textFilterName");
			Assert.Equal("New filter", textFilterName.Text);
			// An existing filter's name and a blank name are both refused, and Answer presses OK
			// on the message that each refusal shows.
			foreach (string strName in new string[] { "Web Servers", " " })
			{
				textFilterName.Text = strName;
				using (Answer("OK"))
					Assert.False(page.ValidateData(false));
			}
			textFilterName.Text = "Mail Servers";
			Assert.True(page.ValidateData(false));
			sheet.Close();
		}
	}
}
