/*
 * Tests the scan selection tab against a seeded scan table, covering listing, validation, its link
 * to the period tab, the session condition, instant runs, and column sorting. Each test starts
 * from the three rows the constructor gives UseDatabase. The sheet tests work on the listed items
 * and check what OK stores, while the condition tests call GetDataParam or GetInstantParamList
 * directly. Tests that call UseDatabase again or change the connection string check how an empty
 * or missing database is handled.
 */
using System;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using AppPlugin;
using Host;
using reporterCRMI;
using Xunit;

namespace LNSSPlugIn.Tests
{
	public class ScanSelectionTests : Fixture
	{
		public ScanSelectionTests()
		{
			// Each row holds session, name, type, creation time and a flag. By time the newest is
			// web2 (session 7), then db1 (5), then srv1 (3).
			UseDatabase("3, 'srv1', 'Full', '2025-12-20 10:00:00', 1", "7, 'web2', 'Quick', '2026-02-01 09:30:00', 0",
				"5, 'db1', 'Default', '2026-01-05 08:00:00', 1");
		}

		private static TabScanSelection ScanPage(PropertySheet p_sheet)
		{
			return Get<IEntityPlugin[]>(p_sheet, "m_pages")[2] as TabScanSelection;
		}

		/// <summary>
		/// Builds the two stored tabs: the period type, where 4 means use scan selection, plus the
		/// use-last-scan flag and a comma-separated session list.
		/// </summary>
		private static string Tabs(string p_strType, string p_strUseLast, string p_strSessions)
		{
			return "<tab name='tabPeriod' selectedType='" + p_strType + "'/><tab name='tabScanSelection' useLastScan='" + p_strUseLast +
				"' scanSession='" + p_strSessions + "'/>";
		}

		/// <summary>
		/// Joins one column's text over all items in list order, so an assertion reads both the
		/// values and their order.
		/// </summary>
		private static string Texts(ListView p_list, int p_nColumn)
		{
			string strTexts = "";
			foreach (ListViewItem item in p_list.Items)
				strTexts += item.SubItems[p_nColumn].Text + " ";
			return strTexts.Trim();
		}

		[Fact]
		public void ListsTheScansNewestFirstAndSavesTheChoice()
		{
			AddFilter("filterPlugIn9", Tabs("4", "False", "5"));
			PropertySheet sheet = OpenSheet(NewPlugIn("filterPlugIn9"), false);
			ListView listViewScans = Get<ListView>(ScanPage(sheet), "listViewScans");
			// Items are newest first, and the flag column shows as False and True.
			Assert.Equal("web2 db1 srv1", Texts(listViewScans, 0));
			Assert.Equal("Quick Default Full", Texts(listViewScans, 1));
			Assert.Equal(new DateTime(2026, 2, 1, 9, 30, 0), DateTime.Parse(listViewScans.Items[0].SubItems[2].Text));
			Assert.Equal("False True True", Texts(listViewScans, 3));
			Assert.True(listViewScans.Enabled);
			// The stored session 5 is db1, second in the list, so it comes back selected.
			Assert.True(listViewScans.Items[1].Selected);

			listViewScans.Items[0].Selected = true;
			Press(sheet, "OK");
			// The saved session is web2's id, 7, not its list index.
			Assert.Equal("7", FilterTab("filterPlugIn9", "tabScanSelection", "scanSession"));
			Assert.Equal("False", FilterTab("filterPlugIn9", "tabScanSelection", "useLastScan"));
			sheet.Close();

			AddFilter("filterPlugIn8", Tabs("4", "True", ""));
			sheet = OpenSheet(NewPlugIn("filterPlugIn8"), false);
			Assert.True(Get<CheckBox>(ScanPage(sheet), "checkUseLastScan").Checked);
			sheet.Close();
		}

		[Fact]
		public void AScanOrUseLastScanMustBeChosenWhenThePageIsActive()
		{
			AddFilter("filterPlugIn9", Tabs("4", "False", ""));
			PropertySheet sheet = OpenSheet(NewPlugIn("filterPlugIn9"), false);
			TabScanSelection page = ScanPage(sheet);
			CheckBox checkUseLastScan = Get<CheckBox>(page, "checkUseLastScan");
			// With no stored session the page turns Use Last Scan on when it opens.
			Assert.True(checkUseLastScan.Checked);
			// the user clears Use Last Scan, and the newest scan that it selected
			checkUseLastScan.Checked = false;
			Get<ListView>(page, "listViewScans").Items[0].Selected = false;
			using (Answer("OK"))
				Assert.False(page.ValidateData(false));
			Get<ListView>(page, "listViewScans").Items[2].Selected = true;
			Assert.True(page.ValidateData(false));
			sheet.Close();

			sheet = OpenSheet(NewPlugIn("repPlugIn1"), false);
			// On repPlugIn1 the period type is not use-scan, so the page passes without a choice.
			Assert.True(ScanPage(sheet).ValidateData(false));
			sheet.Close();
		}

		[Fact]
		public void UseScanSelectionOnThePeriodPageTurnsTheScanPageOnAndOff()
		{
			PropertySheet sheet = OpenSheet(NewPlugIn("repPlugIn1"), false);
			TabPeriod periodPage = Get<IEntityPlugin[]>(sheet, "m_pages")[1] as TabPeriod;
			CheckBox checkUseLastScan = Get<CheckBox>(ScanPage(sheet), "checkUseLastScan");
			Assert.False(checkUseLastScan.Enabled);

			Get<RadioButton>(periodPage, "radioButtonUseScan").Checked = true;
			Assert.True(checkUseLastScan.Enabled);
			// Choosing use-scan turns Use Last Scan on, and while it is on the list stays
			// disabled.
			Assert.True(checkUseLastScan.Checked);
			Assert.False(Get<ListView>(ScanPage(sheet), "listViewScans").Enabled);

			Get<RadioButton>(periodPage, "radioRelative").Checked = true;
			Assert.False(checkUseLastScan.Enabled);
			sheet.Close();
		}

		[Fact]
		public void BuildsTheSessionCondition()
		{
			PlugInClass plugIn = NewPlugIn("repPlugIn1");
			TabScanSelection page = new TabScanSelection();
			// Any period type other than 4 gives an empty condition, whatever sessions are stored.
			Assert.Equal("", page.GetDataParam(plugIn, AddFilter("filterPlugIn9", Tabs("0", "False", "3"))));
			Assert.Equal("([Scans].[Session]='3')", page.GetDataParam(plugIn, AddFilter("filterPlugIn8", Tabs("4", "False", "3"))));
			// Several sessions are joined with OR in the stored order.
			Assert.Equal("([Scans].[Session]='3' OR [Scans].[Session]='7')", page.GetDataParam(plugIn, AddFilter("filterPlugIn7", Tabs("4", "False", "3,7"))));
			// Use Last Scan ignores the stored 3 and takes the newest session, 7.
			Assert.Equal("([Scans].[Session]='7')", page.GetDataParam(plugIn, AddFilter("filterPlugIn6", Tabs("4", "True", "3"))));

			// With the list 9,3 the expected condition holds session 9 alone, and the log names 9
			// as missing.
			Assert.Equal("([Scans].[Session]='9')", page.GetDataParam(plugIn, AddFilter("filterPlugIn5", Tabs("4", "False", "9,3"))));
			Assert.Contains("The session #9 was not found.", m_log.ToString());

			// an error half way through the condition gives no condition
			UseDatabase();
			Assert.Equal("", page.GetDataParam(plugIn, AddFilter("filterPlugIn4", Tabs("4", "False", "3"))));
		}

		[Fact]
		public void InstantRunsTakeTheLastScanOrTheLastDays()
		{
			PlugInClass plugIn = NewPlugIn("repPlugIn1");
			Assert.Equal(new object[] { "([Scans].[Session]='7')" }, plugIn.GetInstantParamList(RunCondition.LastScan, plugIn.GetConnectionString(), true));
			foreach (int nDays in new int[] { 7, 30 })
			{
				// The day windows are built with an empty connection string.
				string strWindow = (string)plugIn.GetInstantParamList(nDays == 7 ? RunCondition.Last7Days : RunCondition.Last30Days, "", true)[0];
				// The number groups accept a point or a comma, since how the OLE date is printed
				// may follow the current culture.
				Match match = Regex.Match(strWindow, @"^\(\(int\(\[Scans\]\.\[CreatedOn\]\)>=int\(([\d.,]+)\)\) AND \(int\(\[Scans\]\.\[CreatedOn\]\)<=int\(([\d.,]+)\)\)\)$");
				Assert.True(match.Success, strWindow);
				// The window covers nDays whole days ending today: for 7 it starts 1 - 7 = -6 days
				// from today.
				Assert.Equal(DateTime.Today.AddDays(1 - nDays), DateTime.FromOADate(double.Parse(match.Groups[1].Value)).Date);
				Assert.Equal(DateTime.Today, DateTime.FromOADate(double.Parse(match.Groups[2].Value)).Date);
			}

			UseDatabase();
			// With no rows there is no last scan, so the list holds a single null.
			Assert.Equal(new object[] { null }, plugIn.GetInstantParamList(RunCondition.LastScan, plugIn.GetConnectionString(), true));
		}

		[Fact]
		public void ColumnClicksSortTheScansAndSetTheHeaderImages()
		{
			AddFilter("filterPlugIn9", Tabs("4", "False", ""));
			PropertySheet sheet = OpenSheet(NewPlugIn("filterPlugIn9"), false);
			TabScanSelection page = ScanPage(sheet);
			ListView listViewScans = Get<ListView>(page, "listViewScans");
			// Makes the scan tab the selected one before its header is clicked.
			Get<TabControl>(sheet, "m_tabControl").SelectedIndex = 2;

			// The private click handler is called directly. The first click on the date column
			// sorts oldest first; the clicked header gets image 1 and the others image 3.
			Call(page, "listViewScans_ColumnClick", listViewScans, new ColumnClickEventArgs(2));
			Assert.Equal("srv1 db1 web2", Texts(listViewScans, 0));
			Assert.Equal(new int[] { 3, 3, 1, 3 }, new int[] { listViewScans.Columns[0].ImageIndex, listViewScans.Columns[1].ImageIndex,
				listViewScans.Columns[2].ImageIndex, listViewScans.Columns[3].ImageIndex });
			// A second click on the same column reverses the order and switches its image to 2.
			Call(page, "listViewScans_ColumnClick", listViewScans, new ColumnClickEventArgs(2));
			Assert.Equal("web2 db1 srv1", Texts(listViewScans, 0));
			Assert.Equal(2, listViewScans.Columns[2].ImageIndex);
			Call(page, "listViewScans_ColumnClick", listViewScans, new ColumnClickEventArgs(1));
			// Sorting by type gives Default, Full, Quick.
			Assert.Equal("db1 srv1 web2", Texts(listViewScans, 0));

			// the saved choice is the scan that was selected in the sorted list
			listViewScans.Items[1].Selected = true;
			Press(sheet, "OK");
			// srv1 is second after that sort, and its session 3 is saved.
			Assert.Equal("3", FilterTab("filterPlugIn9", "tabScanSelection", "scanSession"));
			sheet.Close();
		}

		[Fact]
		public void AMissingDatabaseIsLoggedAndLeavesTheListEmpty()
		{
			// Points the static connection string at a database that does not exist; the sheet
			// still opens.
			AppPlugIn.s_strConnectionString = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=/nonexistent/LNSS.db";
			PropertySheet sheet = OpenSheet(NewPlugIn("repPlugIn1"), false);
			Assert.Empty(Get<ListView>(ScanPage(sheet), "listViewScans").Items);
			Assert.Contains("Error: ", m_log.ToString());
			sheet.Close();
		}
	}
}
