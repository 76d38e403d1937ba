/*
 * Checks the plug-in's data side on a fresh PlugInClass for each test: its three tab pages with
 * their labels, controls and image lists, the SQL template chosen by the m_bIsAccess flag, and an
 * icon looked up by name.
 */
using System.Drawing;
using System.Windows.Forms;
using AppPlugin;
using reporterCRMI;
using Xunit;

namespace LNSSPlugIn.Tests
{
	public class DataTests : Fixture
	{
		[Fact]
		public void TabPagesOpenWithTheirResources()
		{
			PlugInClass plugIn = NewPlugIn("repPlugIn1");
			string[] labels = { "General", "Period", "Scan Selection" };
			for (int i = 0; i < plugIn.TabPagesCount; i++)
			{
				IEntityPlugin page = plugIn.GetTabPage(i);
				Assert.Equal(labels[i], page.GetLabel());
				Assert.NotNull(page.PluginControl);
			}
			// The image lists are private fields read by reflection through Get, and the counts
			// fix how many images each page loads.
			Assert.Equal(3, Get<ImageList>(plugIn.GetTabPage(0), "imageListQueries").Images.Count);
			Assert.Equal(4, Get<ImageList>(plugIn.GetTabPage(2), "imageList").Images.Count);
		}

		[Fact]
		public void SqlTemplateFallsBackToAccessString()
		{
			PlugInClass plugIn = NewPlugIn("repPlugIn1");
			// The same item id must switch between the Access form of the template and the
			// CONVERT(varchar form as the flag changes.
			plugIn.m_bIsAccess = true;
			Assert.StartsWith("SELECT [Scans].[Session], [Scans].[ScanTarget], [Scans].[Profile], [Scans].[CreatedOn]", plugIn.GetSQLTemplateString("repPlugIn1"));
			plugIn.m_bIsAccess = false;
			Assert.Contains("CONVERT(varchar", plugIn.GetSQLTemplateString("repPlugIn1"));
			Assert.Contains("CONVERT(varchar", plugIn.GetSQLTemplateString("filterPlugIn1"));
			Assert.EndsWith("[Scans].[ScansEnded] FROM [Scans]", plugIn.GetSQLTemplateString("repPlugIn2"));
		}

		[Fact]
		public void IconComesFromTheImageIndex()
		{
			PlugInClass plugIn = NewPlugIn("repPlugIn1");
			Bitmap icon = plugIn.GetIcon("Report.ico");
			Assert.Equal(16, icon.Width);
			// An empty icon name gives null rather than an exception.
			Assert.Null(plugIn.GetIcon(""));
		}
	}
}
