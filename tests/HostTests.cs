/*
 * Drives the host's MainForm with the plug-in loaded, covering the report tree, the toolbar and
 * the context menus for each kind of node, favorites, run and delete, and the property sheet.
 * Click rebuilds the selected node's context menu and walks it by item text. Dialogs that open are
 * answered by OnDialog or Answer timers, which are set up before the click. Results are checked in
 * the data and config files on disk, in the tree, in the report view's first control and in the
 * captured log.
 */
using System.Windows.Forms;
using System.Xml;
using AppPlugin;
using CommInterface;
using Host;
using Xunit;

namespace LNSSPlugIn.Tests
{
	public class HostTests : Fixture
	{
		/// <summary>
		/// Setting SelectedNode is how each test changes the item that the menus and toolbar are
		/// built for.
		/// </summary>
		private static void Select(MainForm p_form, string p_strId)
		{
			p_form.m_treeReports.SelectedNode = p_form.FindNode(p_strId);
		}

		/// <summary>
		/// Flattens a menu into one line: a separator becomes |, a submenu follows its item in
		/// brackets, and items are joined by spaces, so Run with three children reads Run[For Last
		/// Scan For Last 7 Days For Last 30 Days].
		/// </summary>
		private static string Texts(ToolStripItemCollection p_items)
		{
			string strTexts = "";
			foreach (ToolStripItem item in p_items)
			{
				strTexts += item is ToolStripSeparator ? "|" : item.Text;
				if (item is ToolStripMenuItem && ((ToolStripMenuItem)item).DropDownItems.Count > 0)
					strTexts += "[" + Texts(((ToolStripMenuItem)item).DropDownItems) + "]";
				strTexts += " ";
			}
			return strTexts.Trim();
		}

		/// <summary> Clicks a context menu item of the selected node, found by its path of texts.</summary>
		protected static void Click(MainForm p_form, params string[] p_path)
		{
			// The menu is rebuilt on each call, so it matches the node selected at that moment.
			ToolStripItemCollection items = p_form.BuildContextMenu().Items;
			for (int i = 0; i < p_path.Length; i++)
				foreach (ToolStripItem item in items)
					if (item.Text == p_path[i])
					{
						// Only the last text in the path is clicked, and each earlier one moves
						// the search into its submenu; if the last text is not found, nothing is
						// clicked.
						if (i == p_path.Length - 1)
							item.PerformClick();
						else
							items = ((ToolStripMenuItem)item).DropDownItems;
						break;
					}
		}

		private static string ReportText(MainForm p_form)
		{
			return ((IPlugin)p_form.m_appPlugIn).PluginControl.Controls[0].Text;
		}

		[Fact]
		public void TreeMenusAndToolbarFollowTheSelectedNode()
		{
			// repPlugIn3 is marked favorite in the config file before the host opens, so it shows
			// under Favorite Reports as favrepPlugIn3, carrying its report's name.
			XmlDocument xmlConfig = LoadFile("pluginLNSSConfig.xml");
			((XmlElement)xmlConfig.SelectSingleNode("//tool[@id='repPlugIn3']")).SetAttribute("favorite", "1");
			xmlConfig.Save(m_strDataDir + "/pluginLNSSConfig.xml");
			MainForm form = OpenHost("repPlugIn1");

			string strRoots = "";
			foreach (TreeNode node in form.m_treeReports.Nodes)
				strRoots += node.Text + ";";
			Assert.Equal("Scan History;Latest Scan;Scans by Profile;Favorite Reports;Scheduled Reports;", strRoots);
			Assert.Equal("repPlugIn1", form.m_treeReports.Nodes[0].ImageKey);
			Assert.Equal("Web Servers", form.m_treeReports.Nodes[0].Nodes["filterPlugIn1"].Text);
			Assert.Equal("Scans by Profile", form.m_treeReports.Nodes[3].Nodes["favrepPlugIn3"].Text);

			Assert.Equal("repPlugIn1", form.m_appPlugIn.m_strItemId);
			Assert.Equal("Run For Last Scan Run For Last 7 Days Run For Last 30 Days Add To Favorites List | New Custom Report New Scheduled Report",
				Texts(form.m_toolBar.Items));
			// A report node's menu adds Add Filter and Properties, a filter's menu offers Edit and
			// Delete, and a favorite's menu only runs or removes it; the toolbar follows the same
			// selection.
			Assert.Equal("Run[For Last Scan For Last 7 Days For Last 30 Days] Add To Favorites List | New[Custom Report Scheduled Report] | Add Filter... Properties...",
				Texts(form.BuildContextMenu().Items));
			Select(form, "filterPlugIn1");
			Assert.Equal("Run Edit Delete Add To Favorites List | New[Scheduled Report] | Properties...", Texts(form.BuildContextMenu().Items));
			Select(form, "favrepPlugIn3");
			Assert.Equal("Run[For Last Scan For Last 7 Days For Last 30 Days] Remove From Favorites List", Texts(form.BuildContextMenu().Items));
			Assert.Equal("Run For Last Scan Run For Last 7 Days Run For Last 30 Days Remove From Favorites List", Texts(form.m_toolBar.Items));
			form.Close();
		}

		[Fact]
		public void FavoritesAreAddedAndRemoved()
		{
			MainForm form = OpenHost("repPlugIn1");
			TreeNode nodeFavorites = form.m_treeReports.Nodes[3];
			foreach (string strId in new string[] { "repPlugIn1", "filterPlugIn1" })
			{
				Select(form, strId);
				// Each add is confirmed with Yes. A second add is answered with OK and must still
				// leave a single fav node. Removal is confirmed with Yes and resets favorite to 0.
				using (Answer("Yes"))
					Click(form, "Add To Favorites List");
				Assert.Equal("1", Favorite(strId));
				Assert.Equal(1, nodeFavorites.Nodes.Find("fav" + strId, false).Length);
				using (Answer("OK"))
					Click(form, "Add To Favorites List");
				Assert.Equal(1, nodeFavorites.Nodes.Find("fav" + strId, false).Length);

				Select(form, "fav" + strId);
				using (Answer("Yes"))
					Click(form, "Remove From Favorites List");
				Assert.Equal("0", Favorite(strId));
				Assert.Empty(nodeFavorites.Nodes.Find("fav" + strId, false));
			}
			form.Close();
		}

		private static string Favorite(string p_strId)
		{
			// Report favorites are kept on the tool element in the config file and filter
			// favorites on the filter in the data file; an id starting with rep selects the first.
			if (p_strId.StartsWith("rep"))
				return ((XmlElement)LoadFile("pluginLNSSConfig.xml").SelectSingleNode("//tool[@id='" + p_strId + "']")).GetAttribute("favorite");
			return FilterAttribute(p_strId, "favorite");
		}

		[Fact]
		public void RunAndDeleteStopAtTheLicenceCheck()
		{
			// The one scan row carries session 7, which the last-scan clause below must pick up.
			UseDatabase("7, 'web2', 'Quick', '2026-02-01 09:30:00', 0");
			MainForm form = OpenHost("repPlugIn1");
			// Run from the menu leaves the report view empty and only logs requests to MainApp,
			// and Delete keeps the filter in both the file and the tree.
			Click(form, "Run", "For Last Scan");
			Assert.Equal("", ReportText(form));
			Assert.Contains("Request UpdateToolbar to MainApp", m_log.ToString());
			Assert.Contains("Request RefreshNodeAfter to MainApp", m_log.ToString());

			Select(form, "filterPlugIn1");
			Click(form, "Delete");
			Assert.Equal("Web Servers", FilterAttribute("filterPlugIn1", "name"));
			Assert.NotNull(form.FindNode("filterPlugIn1"));

			// behind the licence check, a run puts the report's SQL in the report view
			string strTemplate = form.m_appPlugIn.GetSQLTemplateString("repPlugIn1");
			// Called directly, LoadReport appends a WHERE clause to the template. LastScan gives
			// the row's session, 7, and Last30Days compares int of CreatedOn. The filter joins its
			// tabGeneral clause with an AND of a month comparison.
			form.m_appPlugIn.LoadReport("repPlugIn1", RunCondition.LastScan);
			Assert.Equal(strTemplate + " WHERE ([Scans].[Session]='7')", ReportText(form));
			form.m_appPlugIn.LoadReport("repPlugIn1", RunCondition.Last30Days);
			Assert.StartsWith(strTemplate + " WHERE ((int([Scans].[CreatedOn])>=int(", ReportText(form));
			form.m_appPlugIn.LoadReport("filterPlugIn1");
			Assert.StartsWith(strTemplate + " WHERE (([Scans].[ScanTarget] IN (SELECT [Target] FROM [Ports] WHERE [TCPPort] = 80))OR (", ReportText(form));
			Assert.Contains(")) AND ((datepart(\"m\", [Scans].[CreatedOn]) = datepart(\"m\", ", ReportText(form));
			form.Close();
		}

		[Fact]
		public void PropertySheetSavesOnOkOnly()
		{
			MainForm form = OpenHost("repPlugIn1");
			// OnDialog is armed before the click, because Properties opens the sheet modally and
			// Click returns only after the sheet closes.
			using (OnDialog(delegate(Form sheet)
			{
				Assert.Equal("LNSS Report Properties", sheet.Text);
				Assert.Equal(3, Get<TabControl>(sheet, "m_tabControl").TabCount);
				// Index 4 of comboRelative on the second page is saved as relativeVal 4 on
				// tabPeriod.
				Get<ComboBox>(Get<IEntityPlugin[]>(sheet, "m_pages")[1], "comboRelative").SelectedIndex = 4;
				Press(sheet, "OK");
			}))
				Click(form, "Properties...");
			Assert.Equal("4", FilterTab("repPlugIn1", "tabPeriod", "relativeVal"));

			Select(form, "filterPlugIn1");
			using (OnDialog(delegate(Form sheet)
			{
				Get<TextBox>(Get<IEntityPlugin[]>(sheet, "m_pages")[0], "textFilterName").Text = "Renamed";
				// Cancel discards the rename, so the file keeps the name Web Servers.
				Press(sheet, "Cancel");
			}))
				Click(form, "Properties...");
			Assert.Equal("Web Servers", FilterAttribute("filterPlugIn1", "name"));

			Select(form, "repPlugIn1");
			using (OnDialog(delegate(Form sheet)
			{
				Assert.Equal("Add LNSS Report Filter", sheet.Text);
				Get<TextBox>(Get<IEntityPlugin[]>(sheet, "m_pages")[0], "textFilterName").Text = "Mail Servers";
				// The added filter is stored as filterPlugIn2, both in the file and as a node
				// under its report.
				Press(sheet, "OK");
			}))
				Click(form, "Add Filter...");
			Assert.Equal("Mail Servers", FilterAttribute("filterPlugIn2", "name"));
			Assert.Equal("Mail Servers", form.FindNode("repPlugIn1").Nodes["filterPlugIn2"].Text);
			form.Close();
		}
	}
}
