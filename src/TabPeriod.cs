/*
 * A WinForms plug-in tab lets the user pick a report period and turns it into a SQL condition on
 * [Scans].[CreatedOn]. LoadData fills the controls from the filter stored in the XML template, and
 * SaveData writes every control back into the filter's "tabPeriod" properties. GetDataParam then
 * reads those properties, not the controls, to build the condition. The selectedType property
 * picks the mode: 0 relative, 1 day, 2 month, 3 date range, 4 scan selection. Dates travel as OLE
 * Automation day numbers; for a non-Access database they are moved back two days to match SQL
 * Server's float day count, which starts two days later.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using AppPlugin;
using reporterCRMI;
using System.Reflection;
using System.Globalization;

namespace LNSSPlugIn
{
 /// <summary>
 /// Summary description for TabPeriod.
 /// </summary>
 public class TabPeriod : System.Windows.Forms.UserControl, IEntityPlugin
 {
  private System.Windows.Forms.DateTimePicker dateDay;
  private System.Windows.Forms.DateTimePicker dateToTime;
  private System.Windows.Forms.DateTimePicker dateToDate;
  private System.Windows.Forms.Label labelTo;
  private System.Windows.Forms.DateTimePicker dateFromTime;
  private System.Windows.Forms.DateTimePicker dateFromDate;
  private System.Windows.Forms.Label labelFrom;
  private System.Windows.Forms.Label labelYear;
  private System.Windows.Forms.RadioButton radioDateRange;
  private System.Windows.Forms.NumericUpDown numericUpDownYear;
  private System.Windows.Forms.ComboBox comboMonth;
  private System.Windows.Forms.RadioButton radioMonth;
  private System.Windows.Forms.RadioButton radioDay;
  private System.Windows.Forms.ComboBox comboRelative;
  private System.Windows.Forms.RadioButton radioRelative;
  private System.Windows.Forms.Label label10;
  private System.Windows.Forms.Label label9;
  private System.Windows.Forms.Label label8;
  private System.Windows.Forms.PictureBox pictureBox3;
  private System.Windows.Forms.RadioButton radioButtonUseScan;
  /// <summary>
  /// Required designer variable.
  /// </summary>
  private System.ComponentModel.Container components = null;
  /// <summary>
  /// Set by GetDataParam and LoadData; it supplies the database kind, the template path and the
  /// current item id.
  /// </summary>
  private AppPlugIn m_appPlugin = null;

  /// <summary>
  /// Both events are invoked without a null check, so handlers must be attached before any control
  /// changes value, or the call throws a NullReferenceException.
  /// </summary>
  public event OnChangeEvent OnChange;
  public event OnNotifyTabEvent OnNotifyTab;

  UserControl IEntityPlugin.PluginControl
  {
   get {return this;}
  }
  
  public TabPeriod()
  {
   InitializeComponent();
  }

  public string GetLabel() {return "Period";}

  /// <summary>
  /// Always returns null.
  /// </summary>
  public string [,] GetParametersValues(AppPlugIn p_appPlugIn, Filter p_filter)
  {
   return null;
  }

  /// <summary>
  /// Returns the parsed number rendered again with a point for the decimals, as SQL reads it, or the
  /// literal NULL when the text does not parse as a double.
  /// </summary>
  private static string ToSqlNumber(string p_strValue)
  {
   double dValue;
   if (double.TryParse(p_strValue, out dValue))
    return dValue.ToString(CultureInfo.InvariantCulture);
   return "NULL";
  }

  /// <summary>
  /// Builds the WHERE fragment from the saved filter properties, so SaveData must run first for the
  /// fragment to reflect the current controls. It returns null for scan selection (type 4), for an
  /// unknown type, or for an unknown relative index.
  /// </summary>
  public string GetDataParam(AppPlugIn p_appPlugIn, Filter p_filter)
  {
   m_appPlugin = p_appPlugIn;
   bool bIsAccess = m_appPlugin.GetIsAccess();
   string strSQL = "";
   p_filter.SelectTab("tabPeriod");
   double dFromDate;
   double dToDate;
   int nMonth;
   switch (Convert.ToInt32(p_filter.GetProperty("selectedType", true)))
   {
    case 0:
     // The relative index follows the item order of comboRelative: Today, Yesterday, Last seven
     // days, This month, Last month.
     int nPeriod = Convert.ToInt32(p_filter.GetProperty("relativeVal", true));
     DateTime dt = DateTime.Now;
     switch (nPeriod)
     {
      case 0:    // Today
       // Both branches compare whole days. For example, if now is OA 45000.6, Access tests
       // int(CreatedOn)=int(45000.6)=45000, while SQL Server tests floor(cast(CreatedOn as
       // float))=floor(44998.6)=44998, which is the same calendar day in its own count.
       if (bIsAccess)
        strSQL += "(int([Scans].[CreatedOn])=int(" + dt.ToOADate().ToString(CultureInfo.InvariantCulture) + "))";
       else
        strSQL += "(floor(cast([Scans].[CreatedOn] as float))=floor(" + dt.AddDays(-2).ToOADate().ToString(CultureInfo.InvariantCulture) + "))";
       break;
      case 1:    // Yesterday
       if (bIsAccess)
        strSQL += "(int([Scans].[CreatedOn])=int(" + dt.AddDays(-1).ToOADate().ToString(CultureInfo.InvariantCulture) + "))";
       else
        strSQL += "(floor(cast([Scans].[CreatedOn] as float))=floor(" + dt.AddDays(-3).ToOADate().ToString(CultureInfo.InvariantCulture) + "))";
       break;
      case 2:    // Last seven days
       // Seven days inclusive: today and the six days before it (Access -6..0, SQL Server -8..-2
       // after the two-day shift).
       if (bIsAccess)
       {
        strSQL += "((int([Scans].[CreatedOn])>=int(" + dt.AddDays(-6).
         ToOADate().ToString(CultureInfo.InvariantCulture) + ")) AND (int([Scans].[CreatedOn])<=int(" +
         dt.ToOADate().ToString(CultureInfo.InvariantCulture) + ")))";
       }
       else
       {
        strSQL += "((floor(cast([Scans].[CreatedOn] as float))>=floor(" +
         dt.AddDays(-8).ToOADate().ToString(CultureInfo.InvariantCulture) + ")) AND " +
         "(floor(cast([Scans].[CreatedOn] as float))<=floor(" +
         dt.AddDays(-2).ToOADate().ToString(CultureInfo.InvariantCulture) + ")))";
       }
       break;
      case 3:   // Current month
       // Matches both month and year, so the same month in another year is excluded.
       if (bIsAccess)
       {
        strSQL += "((datepart(\"m\", [Scans].[CreatedOn]) = datepart(\"m\", " +
         dt.ToOADate().ToString(CultureInfo.InvariantCulture) + ")) AND " +
         "(datepart(\"yyyy\", [Scans].[CreatedOn]) = " +
         "datepart(\"yyyy\", " + dt.ToOADate().ToString(CultureInfo.InvariantCulture) + ")))";
       }
       else
       {
        strSQL += "((datepart(\"m\", [Scans].[CreatedOn]) = datepart(\"m\", " +
         dt.AddDays(-2).ToOADate().ToString(CultureInfo.InvariantCulture) + ")) AND " +
         "(datepart(\"yyyy\", [Scans].[CreatedOn]) = " +
         "datepart(\"yyyy\", " + dt.AddDays(-2).ToOADate().ToString(CultureInfo.InvariantCulture) + ")))";
       }
       break;
      case 4:    // Last month
       if (bIsAccess)
       {
        strSQL += "((datepart(\"m\", [Scans].[CreatedOn]) = datepart(\"m\", " +
         dt.AddMonths(-1).ToOADate().ToString(CultureInfo.InvariantCulture) +
         ")) AND (datepart(\"yyyy\", [Scans].[CreatedOn]) = " +
         "datepart(\"yyyy\", " + dt.AddMonths(-1).ToOADate().ToString(CultureInfo.InvariantCulture) + ")))";
       }
       else
       {
        // The month is gone back first and the two-day shift applied after, so the shifted
        // number still falls in the previous month on the first days of a month.
        strSQL += "((datepart(\"m\", [Scans].[CreatedOn]) = datepart(\"m\", " +
         dt.AddMonths(-1).AddDays(-2).ToOADate().ToString(CultureInfo.InvariantCulture) +
         ")) AND (datepart(\"yyyy\", [Scans].[CreatedOn]) = " +
         "datepart(\"yyyy\", " + dt.AddMonths(-1).AddDays(-2).ToOADate().ToString(CultureInfo.InvariantCulture) +
         ")))";
       }
       break;
      default:
       strSQL = null;
       break;
     }
     break;
    case 1:    // Day
     if (bIsAccess)      
      strSQL += "(int([Scans].[CreatedOn])=int(" + ToSqlNumber(p_filter.GetProperty("dayDate", true)) + "))";
     else
     {
      dFromDate = Convert.ToDouble(p_filter.GetProperty("dayDate", true));
      DateTime dtFromDate = DateTime.FromOADate(dFromDate);
      strSQL += "(floor(cast([Scans].[CreatedOn] as float))=floor(" +
       dtFromDate.AddDays(-2).ToOADate().ToString(CultureInfo.InvariantCulture) + "))";
     }
     break;
    case 2:    // Month
     // Adds one because combo index 0 is January; a stored monthMonth of "2" gives datepart month
     // 3 (March). No database split is made here.
     nMonth = Convert.ToInt16(p_filter.GetProperty("monthMonth", true)) + 1;
     strSQL += "((datepart(\"m\", [Scans].[CreatedOn]) = " + nMonth.ToString() +
      ") AND (datepart(\"yyyy\", [Scans].[CreatedOn]) = " +
      Convert.ToInt16(p_filter.GetProperty("monthYear", true)).ToString() + "))";
     break;
    case 3:    // Date Range
     // Compares the raw CreatedOn values rather than whole days, so the stored times of day count
     // and both ends are inclusive.
     if (bIsAccess)
     {
      strSQL += "(([Scans].[CreatedOn]>=" + ToSqlNumber(p_filter.GetProperty("rangeFirst", true)) +
       ") AND ([Scans].[CreatedOn]<=" +
       ToSqlNumber(p_filter.GetProperty("rangeLast", true)) + "))";
     }
     else
     {
      dFromDate = Convert.ToDouble(p_filter.GetProperty("rangeFirst", true));
      DateTime dtFromDate = DateTime.FromOADate(dFromDate);
      dToDate = Convert.ToDouble(p_filter.GetProperty("rangeLast", true));
      DateTime dtToDate = DateTime.FromOADate(dToDate);
      strSQL += "(([Scans].[CreatedOn]>=" + dtFromDate.AddDays(-2).ToOADate().ToString(CultureInfo.InvariantCulture) +
       ") AND ([Scans].[CreatedOn]<=" +
       dtToDate.AddDays(-2).ToOADate().ToString(CultureInfo.InvariantCulture) + "))";
     }
     break;
    default:
     strSQL = null;
     break;
   }
   return strSQL;
  }

  /// <summary>
  /// Static helper that builds the same whole-day condition as the relative cases without a filter.
  /// true gives the last seven days, false the last thirty (Access -29..0, SQL Server -31..-2).
  /// </summary>
  public static string GetLastDaysSelection(bool bLast7Days, bool bIsAccess)
  {
   string strSQL = "";
   DateTime dt = DateTime.Now;
   if (bLast7Days)
   {
    if (bIsAccess)
    {
     strSQL += "((int([Scans].[CreatedOn])>=int(" + dt.AddDays(-6).
      ToOADate().ToString(CultureInfo.InvariantCulture) + ")) AND (int([Scans].[CreatedOn])<=int(" +
      dt.ToOADate().ToString(CultureInfo.InvariantCulture) + ")))";
    }
    else
    {
     strSQL += "((floor(cast([Scans].[CreatedOn] as float))>=floor(" +
      dt.AddDays(-8).ToOADate().ToString(CultureInfo.InvariantCulture) + ")) AND " +
      "(floor(cast([Scans].[CreatedOn] as float))<=floor(" +
      dt.AddDays(-2).ToOADate().ToString(CultureInfo.InvariantCulture) + ")))";
    }
   } 
   else
   {
    if (bIsAccess)
    {
     strSQL += "((int([Scans].[CreatedOn])>=int(" + dt.AddDays(-29).
      ToOADate().ToString(CultureInfo.InvariantCulture) + ")) AND (int([Scans].[CreatedOn])<=int(" +
      dt.ToOADate().ToString(CultureInfo.InvariantCulture) + ")))";
    }
    else
    {
     strSQL += "((floor(cast([Scans].[CreatedOn] as float))>=floor(" +
      dt.AddDays(-31).ToOADate().ToString(CultureInfo.InvariantCulture) + ")) AND " +
      "(floor(cast([Scans].[CreatedOn] as float))<=floor(" +
      dt.AddDays(-2).ToOADate().ToString(CultureInfo.InvariantCulture) + ")))";
    }
   }
   return strSQL;
  }

  public void SaveData(Filter p_filter)
  {
   p_filter.SelectTab("tabPeriod");
   p_filter.SetProperty("relativeVal", true, comboRelative.SelectedIndex.ToString());
   p_filter.SetProperty("monthMonth", true, (comboMonth.SelectedIndex).ToString());
   p_filter.SetProperty("monthYear", true, (numericUpDownYear.Value).ToString());
   // Stays 0 (relative) when radioRelative is checked or when no radio button is checked.
   int nSelectedType = 0;
   if (radioDay.Checked)
    nSelectedType = 1;
   else if (radioMonth.Checked)
    nSelectedType = 2;
   else if (radioDateRange.Checked)
    nSelectedType = 3;
   else if (radioButtonUseScan.Checked)
    nSelectedType = 4;
   p_filter.SetProperty("selectedType", true, nSelectedType.ToString());
   p_filter.SetProperty("dayDate", true, dateDay.Value.ToOADate().ToString());

   // Merges the date from the date picker with the time from the time picker, and writes the
   // result back so that rangeFirst holds both. For example, a date of 3 May and a time of 14:30
   // save 3 May 14:30.
   dateFromTime.Value = dateFromDate.Value.Date.Add(dateFromTime.Value.TimeOfDay);
   p_filter.SetProperty("rangeFirst", true, dateFromTime.Value.ToOADate().ToString());

   dateToTime.Value = dateToDate.Value.Date.Add(dateToTime.Value.TimeOfDay);
   p_filter.SetProperty("rangeLast", true, dateToTime.Value.ToOADate().ToString());
  }

  /// <summary>
  /// Fails only in date-range mode when the start is later than the end. Equal times pass. Silent
  /// suppresses the warning box but still returns false.
  /// </summary>
  public bool ValidateData(bool Silent)
  {
    bool bRetVal = true;
    DateTime dtFrom = dateFromDate.Value.Date.Add(dateFromTime.Value.TimeOfDay);
    DateTime dtTo = dateToDate.Value.Date.Add(dateToTime.Value.TimeOfDay);
    if (dtFrom.CompareTo(dtTo) > 0 && radioDateRange.Checked)
    {
      if (!Silent)
        MessageBox.Show(null, "The starting date must always be earlier than the ending date", 
          "LANDETROReporter", MessageBoxButtons.OK, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button1);
      bRetVal = false;
    }
    return bRetVal;
  }

  public void LoadData(AppPlugIn p_appPlugIn, Filter p_filter)
  {
   // Builds a fresh Framework from the template path plus the filter file name, then moves it to
   // the current item's tool.
   m_appPlugin = p_appPlugIn;
   Framework pFW = new Framework();
   pFW.SetXMLFileName(m_appPlugin.m_strTemplatesPath + m_appPlugin.m_strXMLFilter);
   FilterFramework pFF = pFW.LNSSData;
   pFF.MoveToTool(m_appPlugin.m_strItemId);
   // Defaults are set first, so any mode not stored in the filter still shows today's date, the
   // current month and the current year. Each assignment raises a change handler and therefore
   // OnChange.
   numericUpDownYear.Value = (System.DateTime.Now).Year; 
   comboRelative.SelectedIndex = 0;
   comboMonth.SelectedIndex = System.DateTime.Today.Month-1;
   radioRelative.Checked = true;
   numericUpDownYear.Value = System.DateTime.Today.Year;
   dateDay.Value = System.DateTime.Today;
   dateFromDate.Value = System.DateTime.Today;
   dateFromTime.Value = System.DateTime.Today;
   dateToDate.Value = System.DateTime.Today;
   dateToTime.Value = System.DateTime.Today;

   if (p_filter == null)
    EnablePeriodGroups(true, false, false, false);
   else
   {
    // The filter passed in only decides, by being null or not, whether to read; the filter
    // actually read comes from the XML framework. Ids starting with "repPlugIn" use the tool's own
    // filter, and others are looked up by id.
    if (m_appPlugin.m_strItemId.StartsWith("repPlugIn"))
     p_filter = pFF.GetToolFilter();
    else
     p_filter = pFF.FindFilter(m_appPlugin.m_strItemId);
    p_filter.SelectTab("tabPeriod");
    // An unknown type leaves the defaults and the Relative selection with no group enable change.
    switch (Convert.ToInt16(p_filter.GetProperty("selectedType", true)))
    {
     case 0: // Relative
      comboRelative.SelectedIndex = Convert.ToInt16(p_filter.GetProperty("relativeVal", true));
      radioRelative.Checked = true;
      EnablePeriodGroups(true, false, false, false);
      break;
     case 1: // Day
      dateDay.Value = DateTime.FromOADate(Convert.ToDouble(p_filter.GetProperty("dayDate", true)));
      radioDay.Checked = true;
      EnablePeriodGroups(false, true, false, false);
      break;
     case 2: // Month
      comboMonth.SelectedIndex = Convert.ToInt16(p_filter.GetProperty("monthMonth", true));
      numericUpDownYear.Value = Convert.ToInt16(p_filter.GetProperty("monthYear", true));
      radioMonth.Checked = true;
      EnablePeriodGroups(false, false, true, false);
      break;
     case 3: // Range
      dateFromDate.Value = DateTime.FromOADate(Convert.ToDouble(p_filter.GetProperty("rangeFirst", true)));
      // The same OA value is given to both pickers; the date picker shows its date part and the
      // time picker its time part.
      dateFromTime.Value = DateTime.FromOADate(Convert.ToDouble(p_filter.GetProperty("rangeFirst", true)));
      dateToDate.Value = DateTime.FromOADate(Convert.ToDouble(p_filter.GetProperty("rangeLast", true)));
      dateToTime.Value = DateTime.FromOADate(Convert.ToDouble(p_filter.GetProperty("rangeLast", true)));
      radioDateRange.Checked = true;
      EnablePeriodGroups(false, false, false, true);
      break;
     case 4: // Scan Selection
      radioButtonUseScan.Checked = true;
      EnablePeriodGroups(false, false, false, false);
      break;
     default:
      break;
    }
   }

  }

  /// <summary>
  /// Each flag enables one group of controls. Scan selection passes all false, leaving only the
  /// radio buttons usable.
  /// </summary>
  private void EnablePeriodGroups(bool p_bRelative, bool p_bDay,
   bool p_bMonth, bool p_bDateRange)
  {
   comboRelative.Enabled = p_bRelative;
   dateDay.Enabled = p_bDay;
   comboMonth.Enabled = p_bMonth;
   labelYear.Enabled = p_bMonth;
   numericUpDownYear.Enabled = p_bMonth;
   labelFrom.Enabled = p_bDateRange;
   labelTo.Enabled = p_bDateRange;
   dateFromDate.Enabled = p_bDateRange;
   dateFromTime.Enabled = p_bDateRange;
   dateToDate.Enabled = p_bDateRange;
   dateToTime.Enabled = p_bDateRange;
  }

  /// <summary>
  /// Clean up any resources being used.
  /// </summary>
  protected override void Dispose( bool disposing )
  {
   // components is only disposed when disposing is true, that is, on an explicit Dispose rather
   // than finalization.
   if (disposing)
   {
    if (components != null) 
    {
     components.Dispose();
    }
   }
   base.Dispose(disposing);
  }

  #region Component Designer generated code
  /// <summary>
  /// Required method for Designer support - do not modify 
  /// the contents of this method with the code editor.
  /// </summary>
  private void InitializeComponent()
  {
   System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TabPeriod));
   this.dateDay = new System.Windows.Forms.DateTimePicker();
   this.dateToTime = new System.Windows.Forms.DateTimePicker();
   this.dateToDate = new System.Windows.Forms.DateTimePicker();
   this.labelTo = new System.Windows.Forms.Label();
   this.dateFromTime = new System.Windows.Forms.DateTimePicker();
   this.dateFromDate = new System.Windows.Forms.DateTimePicker();
   this.labelFrom = new System.Windows.Forms.Label();
   this.labelYear = new System.Windows.Forms.Label();
   this.radioDateRange = new System.Windows.Forms.RadioButton();
   this.numericUpDownYear = new System.Windows.Forms.NumericUpDown();
   this.comboMonth = new System.Windows.Forms.ComboBox();
   this.radioMonth = new System.Windows.Forms.RadioButton();
   this.radioDay = new System.Windows.Forms.RadioButton();
   this.comboRelative = new System.Windows.Forms.ComboBox();
   this.radioRelative = new System.Windows.Forms.RadioButton();
   this.label10 = new System.Windows.Forms.Label();
   this.label9 = new System.Windows.Forms.Label();
   this.label8 = new System.Windows.Forms.Label();
   this.pictureBox3 = new System.Windows.Forms.PictureBox();
   this.radioButtonUseScan = new System.Windows.Forms.RadioButton();
   ((System.ComponentModel.ISupportInitialize)(this.numericUpDownYear)).BeginInit();
   this.SuspendLayout();
   // 
   // dateDay
   // 
   this.dateDay.Location = new System.Drawing.Point(80, 120);
   this.dateDay.Name = "dateDay";
   this.dateDay.Size = new System.Drawing.Size(296, 20);
   this.dateDay.TabIndex = 6;
   this.dateDay.Value = new System.DateTime(2004, 9, 16, 10, 53, 22, 265);
   this.dateDay.ValueChanged += new System.EventHandler(this.dateDay_ValueChanged);
   // 
   // dateToTime
   // 
   this.dateToTime.Format = System.Windows.Forms.DateTimePickerFormat.Time;
   this.dateToTime.Location = new System.Drawing.Point(216, 248);
   this.dateToTime.Name = "dateToTime";
   this.dateToTime.Size = new System.Drawing.Size(88, 20);
   this.dateToTime.TabIndex = 15;
   this.dateToTime.Value = new System.DateTime(2004, 9, 16, 10, 53, 22, 281);
   this.dateToTime.ValueChanged += new System.EventHandler(this.dateToTime_ValueChanged);
   // 
   // dateToDate
   // 
   this.dateToDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
   this.dateToDate.Location = new System.Drawing.Point(120, 248);
   this.dateToDate.Name = "dateToDate";
   this.dateToDate.Size = new System.Drawing.Size(88, 20);
   this.dateToDate.TabIndex = 14;
   this.dateToDate.Value = new System.DateTime(2004, 9, 16, 10, 53, 22, 281);
   this.dateToDate.ValueChanged += new System.EventHandler(this.dateToDate_ValueChanged);
   // 
   // labelTo
   // 
   this.labelTo.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
   this.labelTo.Location = new System.Drawing.Point(80, 248);
   this.labelTo.Name = "labelTo";
   this.labelTo.Size = new System.Drawing.Size(32, 20);
   this.labelTo.TabIndex = 13;
   this.labelTo.Text = "To:";
   this.labelTo.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
   // 
   // dateFromTime
   // 
   this.dateFromTime.Format = System.Windows.Forms.DateTimePickerFormat.Time;
   this.dateFromTime.Location = new System.Drawing.Point(216, 216);
   this.dateFromTime.Name = "dateFromTime";
   this.dateFromTime.Size = new System.Drawing.Size(88, 20);
   this.dateFromTime.TabIndex = 12;
   this.dateFromTime.Value = new System.DateTime(2004, 9, 16, 10, 53, 22, 296);
   this.dateFromTime.ValueChanged += new System.EventHandler(this.dateFromTime_ValueChanged);
   // 
   // dateFromDate
   // 
   this.dateFromDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
   this.dateFromDate.Location = new System.Drawing.Point(120, 216);
   this.dateFromDate.Name = "dateFromDate";
   this.dateFromDate.Size = new System.Drawing.Size(88, 20);
   this.dateFromDate.TabIndex = 11;
   this.dateFromDate.Value = new System.DateTime(2004, 9, 16, 10, 53, 22, 296);
   this.dateFromDate.ValueChanged += new System.EventHandler(this.dateFromDate_ValueChanged);
   // 
   // labelFrom
   // 
   this.labelFrom.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
   this.labelFrom.Location = new System.Drawing.Point(80, 216);
   this.labelFrom.Name = "labelFrom";
   this.labelFrom.Size = new System.Drawing.Size(40, 20);
   this.labelFrom.TabIndex = 10;
   this.labelFrom.Text = "From:";
   this.labelFrom.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
   // 
   // labelYear
   // 
   this.labelYear.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
   this.labelYear.Location = new System.Drawing.Point(272, 152);
   this.labelYear.Name = "labelYear";
   this.labelYear.Size = new System.Drawing.Size(32, 20);
   this.labelYear.TabIndex = 8;
   this.labelYear.Text = "Year:";
   this.labelYear.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
   // 
   // radioDateRange
   // 
   this.radioDateRange.FlatStyle = System.Windows.Forms.FlatStyle.System;
   this.radioDateRange.Location = new System.Drawing.Point(8, 184);
   this.radioDateRange.Name = "radioDateRange";
   this.radioDateRange.Size = new System.Drawing.Size(88, 21);
   this.radioDateRange.TabIndex = 3;
   this.radioDateRange.TabStop = true;
   this.radioDateRange.Text = "Date ran&ge";
   this.radioDateRange.CheckedChanged += new System.EventHandler(this.radioDateRange_CheckedChanged);
   // 
   // numericUpDownYear
   // 
   this.numericUpDownYear.Location = new System.Drawing.Point(304, 152);
   this.numericUpDownYear.Maximum = new System.Decimal(new int[] {
                                                                  2200,
                                                                  0,
                                                                  0,
                                                                  0});
   this.numericUpDownYear.Minimum = new System.Decimal(new int[] {
                                                                  1700,
                                                                  0,
                                                                  0,
                                                                  0});
   this.numericUpDownYear.Name = "numericUpDownYear";
   this.numericUpDownYear.Size = new System.Drawing.Size(72, 20);
   this.numericUpDownYear.TabIndex = 9;
   this.numericUpDownYear.Value = new System.Decimal(new int[] {
                                                                1700,
                                                                0,
                                                                0,
                                                                0});
   this.numericUpDownYear.ValueChanged += new System.EventHandler(this.numericUpDownYear_ValueChanged);
   // 
   // comboMonth
   // 
   this.comboMonth.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
   this.comboMonth.Items.AddRange(new object[] {
                                                "January",
                                                "February",
                                                "March",
                                                "April",
                                                "May",
                                                "June",
                                                "July",
                                                "August",
                                                "September",
                                                "October",
                                                "November",
                                                "December"});
   this.comboMonth.Location = new System.Drawing.Point(80, 152);
   this.comboMonth.Name = "comboMonth";
   this.comboMonth.Size = new System.Drawing.Size(184, 21);
   this.comboMonth.TabIndex = 7;
   this.comboMonth.SelectedIndexChanged += new System.EventHandler(this.comboMonth_SelectedIndexChanged);
   // 
   // radioMonth
   // 
   this.radioMonth.FlatStyle = System.Windows.Forms.FlatStyle.System;
   this.radioMonth.Location = new System.Drawing.Point(8, 152);
   this.radioMonth.Name = "radioMonth";
   this.radioMonth.Size = new System.Drawing.Size(64, 21);
   this.radioMonth.TabIndex = 2;
   this.radioMonth.TabStop = true;
   this.radioMonth.Text = "Mont&h";
   this.radioMonth.CheckedChanged += new System.EventHandler(this.radioMonth_CheckedChanged);
   // 
   // radioDay
   // 
   this.radioDay.FlatStyle = System.Windows.Forms.FlatStyle.System;
   this.radioDay.Location = new System.Drawing.Point(8, 120);
   this.radioDay.Name = "radioDay";
   this.radioDay.Size = new System.Drawing.Size(64, 21);
   this.radioDay.TabIndex = 1;
   this.radioDay.TabStop = true;
   this.radioDay.Text = "Da&y";
   this.radioDay.CheckedChanged += new System.EventHandler(this.radioDay_CheckedChanged);
   // 
   // comboRelative
   // 
   this.comboRelative.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
   this.comboRelative.Items.AddRange(new object[] {
                                                  "Today",
                                                  "Yesterday",
                                                  "Last seven days",
                                                  "This month",
                                                  "Last month"});
   this.comboRelative.Location = new System.Drawing.Point(80, 88);
   this.comboRelative.Name = "comboRelative";
   this.comboRelative.Size = new System.Drawing.Size(296, 21);
   this.comboRelative.TabIndex = 5;
   this.comboRelative.SelectedIndexChanged += new System.EventHandler(this.comboRelative_SelectedIndexChanged);
   // 
   // radioRelative
   // 
   this.radioRelative.FlatStyle = System.Windows.Forms.FlatStyle.System;
   this.radioRelative.Location = new System.Drawing.Point(8, 88);
   this.radioRelative.Name = "radioRelative";
   this.radioRelative.Size = new System.Drawing.Size(64, 21);
   this.radioRelative.TabIndex = 0;
   this.radioRelative.TabStop = true;
   this.radioRelative.Text = "Relati&ve";
   this.radioRelative.CheckedChanged += new System.EventHandler(this.radioRelative_CheckedChanged);
   // 
   // label10
   // 
   this.label10.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
   this.label10.Location = new System.Drawing.Point(8, 56);
   this.label10.Name = "label10";
   this.label10.Size = new System.Drawing.Size(368, 28);
   this.label10.TabIndex = 18;
   this.label10.Text = "Events occuring within the date/time period you specify will be included in this report.";
   // 
   // label9
   // 
   this.label9.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
   this.label9.Location = new System.Drawing.Point(0, 48);
   this.label9.Name = "label9";
   this.label9.Size = new System.Drawing.Size(384, 2);
   this.label9.TabIndex = 17;
   this.label9.Text = "label9";
   // 
   // label8
   // 
   this.label8.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
   this.label8.Location = new System.Drawing.Point(48, 16);
   this.label8.Name = "label8";
   this.label8.Size = new System.Drawing.Size(232, 16);
   this.label8.TabIndex = 16;
   this.label8.Text = "Select the date range for the current report";
   // 
   // pictureBox3
   // 
   this.pictureBox3.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox3.Image")));
   this.pictureBox3.Location = new System.Drawing.Point(8, 8);
   this.pictureBox3.Name = "pictureBox3";
   this.pictureBox3.Size = new System.Drawing.Size(32, 32);
   this.pictureBox3.TabIndex = 20;
   this.pictureBox3.TabStop = false;
   // 
   // radioButtonUseScan
   // 
   this.radioButtonUseScan.FlatStyle = System.Windows.Forms.FlatStyle.System;
   this.radioButtonUseScan.Location = new System.Drawing.Point(8, 280);
   this.radioButtonUseScan.Name = "radioButtonUseScan";
   this.radioButtonUseScan.Size = new System.Drawing.Size(136, 21);
   this.radioButtonUseScan.TabIndex = 4;
   this.radioButtonUseScan.TabStop = true;
   this.radioButtonUseScan.Text = "&Use Scan Selection";
   this.radioButtonUseScan.CheckedChanged += new System.EventHandler(this.radioButtonUseScan_CheckedChanged);
   // 
   // TabPeriod
   // 
   this.Controls.AddRange(new System.Windows.Forms.Control[] {
                                                               this.radioButtonUseScan,
                                                               this.dateDay,
                                                               this.dateToTime,
                                                               this.dateToDate,
                                                               this.labelTo,
                                                               this.dateFromTime,
                                                               this.dateFromDate,
                                                               this.labelFrom,
                                                               this.labelYear,
                                                               this.radioDateRange,
                                                               this.numericUpDownYear,
                                                               this.comboMonth,
                                                               this.radioMonth,
                                                               this.radioDay,
                                                               this.comboRelative,
                                                               this.radioRelative,
                                                               this.label10,
                                                               this.label9,
                                                               this.label8,
                                                               this.pictureBox3});
   this.Name = "TabPeriod";
   this.Size = new System.Drawing.Size(384, 360);
   ((System.ComponentModel.ISupportInitialize)(this.numericUpDownYear)).EndInit();
   this.ResumeLayout(false);

  }
  #endregion

  private void radioRelative_CheckedChanged(object sender, System.EventArgs e)
  {
   // CheckedChanged fires both on the button losing its check and on the one gaining it. Acting
   // only on the checked button gives one group update and one OnChange per switch.
   if ((sender as RadioButton).Checked)
   {
    EnablePeriodGroups(true, false, false, false);
    OnChange();
   }
  }

  private void radioDay_CheckedChanged(object sender, System.EventArgs e)
  {
   if ((sender as RadioButton).Checked)
   {
    EnablePeriodGroups(false, true, false, false);
    OnChange();
   }
  }

  private void radioMonth_CheckedChanged(object sender, System.EventArgs e)
  {
   if ((sender as RadioButton).Checked)
   {
    EnablePeriodGroups(false, false, true, false);
    OnChange();
   }
  }

  private void radioDateRange_CheckedChanged(object sender, System.EventArgs e)
  {
   if ((sender as RadioButton).Checked)
   {
    EnablePeriodGroups(false, false, false, true);
    OnChange();
   }
  }

  /// <summary>
  /// Each value-change handler only forwards to OnChange, so any edit, including one made by
  /// LoadData, notifies the host.
  /// </summary>
  private void comboRelative_SelectedIndexChanged(object sender, System.EventArgs e)
  {
   OnChange();
  }

  private void dateDay_ValueChanged(object sender, System.EventArgs e)
  {
   OnChange();
  }

  private void comboMonth_SelectedIndexChanged(object sender, System.EventArgs e)
  {
   OnChange();
  }

  private void numericUpDownYear_ValueChanged(object sender, System.EventArgs e)
  {
   OnChange();
  }

  private void dateFromDate_ValueChanged(object sender, System.EventArgs e)
  {
   OnChange();
  }

  private void dateFromTime_ValueChanged(object sender, System.EventArgs e)
  {
   OnChange();
  }

  private void dateToDate_ValueChanged(object sender, System.EventArgs e)
  {
   OnChange();
  }

  private void dateToTime_ValueChanged(object sender, System.EventArgs e)
  {
   OnChange();
  }

  private void radioButtonUseScan_CheckedChanged(object sender, System.EventArgs e)
  {
   // Unlike the other radio handlers, this one notifies on both check and uncheck.
   if ((sender as RadioButton).Checked)
   {
    EnablePeriodGroups(false, false, false, false);
    OnChange();
   }
   // Tells the "TabScanSelection" tab whether to use its selection, passing false when the user
   // switches to another mode.
   OnNotifyTab("TabScanSelection", "UseSelection", (sender as RadioButton).Checked);
  }

  /// <summary>
  /// Ignores every message.
  /// </summary>
  public void ProcessMessage(string p_strMessage, params object [] list)
  {
   return;
  }

 }
} // namespace LNSSPlugIn
