/*
 * Tests the period tab of the report property sheet. The sheet tests set its controls, press OK,
 * and check what is stored and reloaded. The condition tests call GetDataParam on a new TabPeriod
 * with a stored filter and compare the SQL text. AppPlugIn.s_strConnectionString is static and
 * picks the SQL dialect, so changing it affects every later call.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using AppPlugin;
using Host;
using reporterCRMI;
using Xunit;

namespace LNSSPlugIn.Tests
{
	public class PeriodPageTests : Fixture
	{
		/// <summary>
		/// Takes the second entry of the sheet's private page array; the cast gives null if that
		/// page is not a TabPeriod.
		/// </summary>
		private static TabPeriod PeriodPage(PropertySheet p_sheet)
		{
			return Get<IEntityPlugin[]>(p_sheet, "m_pages")[1] as TabPeriod;
		}

		[Fact]
		public void SavesAndReloadsEachPeriodType()
		{
			DateTime dtDay = new DateTime(2025, 3, 4);
			// The saved selectedType is the radio's index in this array, so the order must match
			// the stored numbers 0 to 4.
			string[] radios = { "radioRelative", "radioDay", "radioMonth", "radioDateRange", "radioButtonUseScan" };
			for (int nType = 0; nType < radios.Length; nType++)
			{
				PropertySheet sheet = OpenSheet(NewPlugIn("repPlugIn1"), false);
				TabPeriod page = PeriodPage(sheet);
				// Every control gets a value whichever radio is chosen, so the reload checks show
				// the chosen type's value is kept.
				Get<ComboBox>(page, "comboRelative").SelectedIndex = 3;
				Get<DateTimePicker>(page, "dateDay").Value = dtDay;
				Get<ComboBox>(page, "comboMonth").SelectedIndex = 5;
				Get<NumericUpDown>(page, "numericUpDownYear").Value = 2025;
				Get<DateTimePicker>(page, "dateFromDate").Value = dtDay;
				Get<DateTimePicker>(page, "dateToDate").Value = dtDay.AddDays(2);
				Get<RadioButton>(page, radios[nType]).Checked = true;
				Press(sheet, "OK");
				sheet.Close();

				Assert.Equal(nType.ToString(), FilterTab("repPlugIn1", "tabPeriod", "selectedType"));
				sheet = OpenSheet(NewPlugIn("repPlugIn1"), false);
				page = PeriodPage(sheet);
				Assert.True(Get<RadioButton>(page, radios[nType]).Checked);
				Assert.Equal(nType == 0, Get<ComboBox>(page, "comboRelative").Enabled);
				if (nType == 0)
					Assert.Equal(3, Get<ComboBox>(page, "comboRelative").SelectedIndex);
				if (nType == 1)
					Assert.Equal(dtDay, Get<DateTimePicker>(page, "dateDay").Value);
				if (nType == 2)
					Assert.Equal(5, Get<ComboBox>(page, "comboMonth").SelectedIndex);
				if (nType == 3)
					Assert.Equal(dtDay.AddDays(2), Get<DateTimePicker>(page, "dateToDate").Value.Date);
				sheet.Close();
			}
		}

		[Fact]
		public void BuildsTheDateConditionForAccessAndSqlServer()
		{
			// Day and range values are OLE Automation dates, as the ToOADate check below relies
			// on; monthMonth is zero based, so 5 becomes datepart month 6.
			Filter filter = AddFilter("filterPlugIn9", "<tab name='tabPeriod' selectedType='1' dayDate='46000.5' monthMonth='5' monthYear='2025' rangeFirst='46000.25' rangeLast='46002.75' relativeVal='2'/>");
			PlugInClass plugIn = NewPlugIn("filterPlugIn9");
			TabPeriod page = new TabPeriod();
			string strJet = AppPlugIn.s_strConnectionString;
			string strDay = 46000.5.ToString(), strDayBefore = 45998.5.ToString();
			string strMonth = "((datepart(\"m\", [Scans].[CreatedOn]) = 6) AND (datepart(\"yyyy\", [Scans].[CreatedOn]) = 2025))";

			// Jet compares whole days with int on both sides, so any time on day 46000 matches
			// 46000.5.
			Assert.Equal("(int([Scans].[CreatedOn])=int(" + strDay + "))", page.GetDataParam(plugIn, filter));
			AppPlugIn.s_strConnectionString = "Provider=SQLOLEDB;Data Source=scans";
			// Under SQL Server every value is two lower (46000.5 becomes 45998.5), because a float
			// cast of a datetime counts days from 1900-01-01 while OLE dates count from
			// 1899-12-30.
			Assert.Equal("(floor(cast([Scans].[CreatedOn] as float))=floor(" + strDayBefore + "))", page.GetDataParam(plugIn, filter));

			filter.SetProperty("selectedType", true, "2");
			Assert.Equal(strMonth, page.GetDataParam(plugIn, filter));
			filter.SetProperty("selectedType", true, "3");
			Assert.Equal("(([Scans].[CreatedOn]>=" + 45998.25 + ") AND ([Scans].[CreatedOn]<=" + 46000.75 + "))", page.GetDataParam(plugIn, filter));
			filter.SetProperty("selectedType", true, "0");
			// Type 0 with relativeVal 2 starts its window six days before now; only the first five
			// characters, the whole day number, are matched, so the time of day is ignored.
			Assert.StartsWith("((floor(cast([Scans].[CreatedOn] as float))>=floor(", page.GetDataParam(plugIn, filter));
			filter.SetProperty("selectedType", true, "4");
			// Type 4 leaves the period to the scan page, so no date condition comes back.
			Assert.Null(page.GetDataParam(plugIn, filter));

			AppPlugIn.s_strConnectionString = strJet;
			filter.SetProperty("selectedType", true, "2");
			Assert.Equal(strMonth, page.GetDataParam(plugIn, filter));
			filter.SetProperty("selectedType", true, "3");
			Assert.Equal("(([Scans].[CreatedOn]>=" + 46000.25 + ") AND ([Scans].[CreatedOn]<=" + 46002.75 + "))", page.GetDataParam(plugIn, filter));
			filter.SetProperty("selectedType", true, "0");
			Assert.StartsWith("((int([Scans].[CreatedOn])>=int(" + DateTime.Now.AddDays(-6).ToOADate().ToString().Substring(0, 5), page.GetDataParam(plugIn, filter));
		}

		[Fact]
		public void WritesNumbersWithAPointUnderACommaLocale()
		{
			// The range is stored with a comma, as de-DE writes it, while the expected conditions
			// use a point, so the value is read under the current culture but written with a
			// point.
			Filter filter = AddFilter("filterPlugIn9", "<tab name='tabPeriod' selectedType='3' rangeFirst='46000,25' rangeLast='46002,75'/>");
			PlugInClass plugIn = NewPlugIn("filterPlugIn9");
			CultureInfo oldCulture = Thread.CurrentThread.CurrentCulture;
			Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
			try
			{
				Assert.Equal("(([Scans].[CreatedOn]>=46000.25) AND ([Scans].[CreatedOn]<=46002.75))", new TabPeriod().GetDataParam(plugIn, filter));
				AppPlugIn.s_strConnectionString = "Provider=SQLOLEDB;Data Source=scans";
				Assert.Equal("(([Scans].[CreatedOn]>=45998.25) AND ([Scans].[CreatedOn]<=46000.75))", new TabPeriod().GetDataParam(plugIn, filter));
			}
			finally
			{
				// Restored even when an assertion fails, since the culture stays set for whatever
				// runs next on this thread.
				Thread.CurrentThread.CurrentCulture = oldCulture;
			}
		}

		[Fact]
		public void RefusesARangeThatEndsBeforeItStarts()
		{
			PropertySheet sheet = OpenSheet(NewPlugIn("repPlugIn1"), false);
			TabPeriod page = PeriodPage(sheet);
			Get<RadioButton>(page, "radioDateRange").Checked = true;
			Get<DateTimePicker>(page, "dateFromDate").Value = new DateTime(2025, 3, 4);
			Get<DateTimePicker>(page, "dateToDate").Value = new DateTime(2025, 3, 3);
			// The refusal is expected to raise a message that Answer settles with OK; the valid
			// call after it runs without one.
			using (Answer("OK"))
				Assert.False(page.ValidateData(false));
			Get<DateTimePicker>(page, "dateToDate").Value = new DateTime(2025, 3, 5);
			Assert.True(page.ValidateData(false));
			sheet.Close();
		}
	}
}
