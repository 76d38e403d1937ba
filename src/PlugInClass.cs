/*
 * Provides a report plug-in for a host framework. It builds context and toolbar menus for the
 * selected tree item, picking them by the prefix of m_strItemId ("rep", "filter", or a "fav" form
 * of either), and sends each menu action to a handler. Handlers load XML files found under
 * m_strTemplatesPath (config, filter data, queries), open a CustomReportsWizard with a filled
 * WizardData, then save flags or send requests to the host to update its tree. Run actions strip
 * any "fav" prefix and call LoadReport. For last-scan, 7-day and 30-day runs, GetInstantParamList
 * builds the parameters by joining tab selections with AND.
 */
namespace LNSSPlugIn
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using ADODB;
	using CommInterface;
	using AppPlugin;
	using Reporter.CustomReports;
	using reporterCRMI;
	using GfiLogging;

	/// <summary>
	///This calss inherits all common behavier and attributes from class AppPlugin.(AppPlugIn is implemented
	///as an abstract class with virtual functions).
	///This clas also implement the IPlugin interface, which forgues on how a class should communicae
	///with the frameworkPlugin.
	/// </summary>
	public class PlugInClass : AppPlugIn, IPlugin
	{
		/// <summary>
		/// Name of the embedded icon resource without the "Icons." prefix. GetIcon sets it and the
		/// Icon getter reads it, so the two must run in that order; the empty start value makes
		/// Icon return null until GetIcon is called.
		/// </summary>
		private string m_strImageIndex;

		#region IPlugin interface
		Bitmap IPlugin.Icon
		{
			get
			{
				// An empty index gives no bitmap. Otherwise the Bitmap(Type, string) constructor
				// resolves "Icons.<index>" relative to PlugInClass's namespace in this assembly's
				// manifest resources, so an index of "RunLastScan.ico" loads
				// LNSSPlugIn.Icons.RunLastScan.ico.
				if (m_strImageIndex.Length > 0)
					return new Bitmap(typeof(LNSSPlugIn.PlugInClass), "Icons." + m_strImageIndex);
				else
					return null;
			}
		}

		/// <summary>
		/// Each read calls the base class's GetPluginControl again rather than caching a control
		/// here.
		/// </summary>
		System.Windows.Forms.UserControl IPlugin.PluginControl
		{
			get{ return GetPluginControl();}
		}

		/// <summary>
		/// Three pages, matching cases 0 to 2 in GetTabPage; GetInstantParamList also sizes its
		/// array as this count plus one.
		/// </summary>
		public override int TabPagesCount{get{ return 3;}}
		
		ActionsCollection IPlugin.ContextMenuActions
		{
			get
			{
				// Favorite nodes carry ids with a "fav" prefix and get the smaller favorites menu.
				// Every other id goes to NormalMenu, which then checks for "rep" and "filter".
				if( this.m_strItemId.StartsWith("fav"))
					return FavoriteReportsMenu( MenuType.Context);
				else
					return NormalMenu( MenuType.Context);
			}
		}

		ActionsCollection IPlugin.ToolbarActions
		{
			get
			{
				// Same prefix test as the context menu, so a node's toolbar and context menu
				// always come from the same builder.
				if( this.m_strItemId.StartsWith("fav"))
					return FavoriteReportsMenu( MenuType.Toolbar);
				else
					return NormalMenu( MenuType.Toolbar);
			}
		}

		/// <summary>
		/// Each call stores the index and loads a fresh bitmap through the Icon property; an empty
		/// index returns null.
		/// </summary>
		public override Bitmap GetIcon( string p_strImageIndex)
		{
			m_strImageIndex = p_strImageIndex;
			return ((IPlugin)this).Icon;
		}

		public PlugInClass(): base()
		{
			// These names are appended to m_strTemplatesPath throughout this class to form the
			// config, filter data and template file paths.
			m_sMainPluginId = "mainPluginLNSSId";
			m_strXMLFileName = "\\pluginLNSSConfig.xml";
			m_strXMLFilter = "\\pluginLNSSData.xml";
			m_strTemplatesPath = "\\Plug-ins\\LNSS\\";
			m_strImageIndex = "";
		}

		/// <summary>
		/// Nothing to set up here: the fixed values are set in the constructor, and each action
		/// handler opens its XML files anew.
		/// </summary>
		void IPlugin.Initialize()
		{
		}
		#endregion

		#region FavoriteReports Menu
		/// <summary>
		/// Builds actions for a favorite node. Ids starting with "favrep" get Run with three period
		/// sub-actions plus Remove; ids starting with "favfilter" get a single Run plus Remove. The
		/// action names matter: EventOnAction_RunReport switches on them to pick the run period,
		/// and "Custom:Run" and "TbCustom:Run" fall to its default case.
		/// </summary>
		private ActionsCollection FavoriteReportsMenu( MenuType menuType)
		{
			ActionsCollection actions = new ActionsCollection();
			// Only Context and Toolbar are handled; any other menu type returns an empty
			// collection.
			switch( menuType)
				{
				case MenuType.Context :

				if( m_strItemId.StartsWith("favrep"))
				{

					// The parent Run item has no handler; only its three sub-actions are wired to
					// EventOnAction_RunReport.
					ActionItem actionRun = actions.Add("Default:Run", "Run", false);
					actionRun.SubActions.Add("Default:RunForLastScan", "For Last Scan", false, new EventOnAction(EventOnAction_RunReport));
					actionRun.SubActions.Add("Default:RunForLast7Days", "For Last 7 Days", false, new EventOnAction(EventOnAction_RunReport));
					actionRun.SubActions.Add("Default:RunForLast30Days", "For Last 30 Days", false, new EventOnAction(EventOnAction_RunReport));
				
					actions.Add("Default:RemoveFromFavoritesList", "Remove From Favorites List", false, new EventOnAction(EventOnAction_RemoveFavoriteReport));
				}
				
				// Both checks run, but "favrep" and "favfilter" cannot both prefix one id, so at
				// most one block adds actions and any other id yields an empty menu.
				if( m_strItemId.StartsWith("favfilter"))
				{
					actions.Add("Custom:Run", "Run", false, new EventOnAction(EventOnAction_RunReport));
										
					actions.Add("Custom:RemoveFromFavoritesList", "Remove From Favorites List", false, new EventOnAction(EventOnAction_RemoveFavoriteReport));
				}

				break;

				case MenuType.Toolbar :

				if( m_strItemId.StartsWith("favrep"))
				{
					// Toolbar entries are flat, one button per period with its own embedded icon.
					// The names keep the same suffix as the context items, so RunReport maps the
					// "Tb" and plain names to the same condition.
					actions.Add("TbDefault:RunForLastScan", "Run For Last Scan", false, new Bitmap( typeof(PlugInClass), 
						"Icons.RunLastScan.ico"), new EventOnAction(EventOnAction_RunReport));
					actions.Add("TbDefault:RunForLast7Days", "Run For Last 7 Days", false, new Bitmap( typeof(PlugInClass), 
						"Icons.RunLast7Days.ico"), new EventOnAction(EventOnAction_RunReport));
					actions.Add("TbDefault:RunForLast30Days", "Run For Last 30 Days", false, new Bitmap( typeof(PlugInClass), 
						"Icons.RunLast30Days.ico"), new EventOnAction(EventOnAction_RunReport));

					actions.Add("TbDefault:RemoveFromFavoritesList", "Remove From Favorites List", false, new Bitmap( typeof(PlugInClass), 
						"Icons.RemoveFromFavorites.ico"), new EventOnAction(EventOnAction_RemoveFavoriteReport));
				}

				if( m_strItemId.StartsWith("favfilter"))
				{
					actions.Add("TbCustom:Run", "Run", false, new Bitmap( typeof(PlugInClass), 
						"Icons.RunCustomReport.ico"), new EventOnAction(EventOnAction_RunReport));
					
					actions.Add("TbCustom:RemoveFromFavoritesList", "Remove From Favorites List", false, new Bitmap( typeof(PlugInClass), 
						"Icons.RemoveFromFavorites.ico"), new EventOnAction(EventOnAction_RemoveFavoriteReport));
				}

				break;
			}

			return actions;
		}
		#endregion

		#region NormalMenu
		/// <summary>
		/// Builds actions for a non-favorite node. "rep" ids get run, add-to-favorites and new
		/// custom or scheduled report actions. "filter" ids get run, edit, delete, add-to-favorites
		/// and new scheduled report. An id with neither prefix gets an empty collection.
		/// </summary>
		private ActionsCollection NormalMenu( MenuType menuType)
		{
			ActionsCollection actions = new ActionsCollection();
			// As in the favorites builder, menu types other than Context and Toolbar produce no
			// actions.
			switch( menuType)
			{
				case MenuType.Context :

				if( m_strItemId.StartsWith("rep"))
                {

					ActionItem actionRun = actions.Add("Default:Run", "Run", false);
					actionRun.SubActions.Add("Default:RunForLastScan", "For Last Scan", false, new EventOnAction(EventOnAction_RunReport));
					actionRun.SubActions.Add("Default:RunForLast7Days", "For Last 7 Days", false, new EventOnAction(EventOnAction_RunReport));
					actionRun.SubActions.Add("Default:RunForLast30Days", "For Last 30 Days", false, new EventOnAction(EventOnAction_RunReport));
					
					
					actions.Add("Default:AddToFavoritesList", "Add To Favorites List", false, new EventOnAction(EventOnAction_AddFavoriteReport));

					ActionItem actionNew = actions.Add("Default:New", "New", true);
					actionNew.SubActions.Add("Default:NewCustomReport", "Custom Report", false, new EventOnAction(EventOnAction_NewCustomReport));
					actionNew.SubActions.Add("Default:NewScheduledReport", "Scheduled Report", false, new EventOnAction(EventOnAction_NewScheduledDefaultReport));
				}

				if( m_strItemId.StartsWith("filter"))
				{
					actions.Add("Custom:Run", "Run", false, new EventOnAction(EventOnAction_RunReport));
					
					actions.Add("Custom:Edit", "Edit", false, new EventOnAction(EventOnAction_EditCustomReport));

					actions.Add("Custom:Delete", "Delete", false, new EventOnAction(EventOnAction_DeleteCustomReport));

					actions.Add("Custom:AddtoFavoritesList", "Add To Favorites List", false, new EventOnAction(EventOnAction_AddFavoriteReport));

					ActionItem actionCustomNew = actions.Add("Custom:New", "New", true);
					actionCustomNew.SubActions.Add("Custom:NewScheduledReport", "Scheduled Report", false, new EventOnAction(EventOnAction_NewScheduledCustomReport));
				}

				break;
				//toolbar menu
				case MenuType.Toolbar :

				if( m_strItemId.StartsWith("rep"))
				{
					actions.Add("TbDefault:RunForLastScan", "Run For Last Scan", false, new Bitmap( typeof(PlugInClass), 
						"Icons.RunLastScan.ico"), new EventOnAction(EventOnAction_RunReport));
					actions.Add("TbDefault:RunForLast7Days", "Run For Last 7 Days", false, new Bitmap( typeof(PlugInClass), 
						"Icons.RunLast7Days.ico"), new EventOnAction(EventOnAction_RunReport));
					actions.Add("TbDefault:RunForLast30Days", "Run For Last 30 Days", false, new Bitmap( typeof(PlugInClass), 
						"Icons.RunLast30Days.ico"), new EventOnAction(EventOnAction_RunReport));
					
					actions.Add("TbDefault:AddToFavoritesList", "Add To Favorites List", false, new Bitmap( typeof(PlugInClass), 
						"Icons.AddToFavorites.ico"), new EventOnAction(EventOnAction_AddFavoriteReport));

					actions.Add("TbDefault:NewCustomReport", "New Custom Report", true, new Bitmap( typeof(PlugInClass), 
						"Icons.NewCustomReport.ico"), new EventOnAction(EventOnAction_NewCustomReport));
					actions.Add("TbDefault:NewScheduledReport", "New Scheduled Report", false, new Bitmap( typeof(PlugInClass), 
						"Icons.NewScheduledReport.ico"), new EventOnAction(EventOnAction_NewScheduledDefaultReport));
				}

				if( m_strItemId.StartsWith("filter"))
				{
					actions.Add("TbCustom:Run", "Run", false, new Bitmap( typeof(PlugInClass), 
						"Icons.RunCustomReport.ico"), new EventOnAction(EventOnAction_RunReport));
					
					actions.Add("TbCustom:Edit", "Edit", false, new Bitmap( typeof(PlugInClass), 
						"Icons.EditCustomReport.ico"), new EventOnAction(EventOnAction_EditCustomReport));

					actions.Add("TbCustom:Delete", "Delete", false, new Bitmap( typeof(PlugInClass), 
						"Icons.DeleteCustomReport.ico"), new EventOnAction(EventOnAction_DeleteCustomReport));
					
					actions.Add("TbCustom:AddToFavoritesList", "Add To Favorites List", false, new Bitmap( typeof(PlugInClass), 
						"Icons.AddToFavorites.ico"), new EventOnAction(EventOnAction_AddFavoriteReport));

					actions.Add("TbCustom:NewScheduledReport", "New Scheduled Report", true, new Bitmap( typeof(PlugInClass), 
						"Icons.NewScheduledReport.ico"), new EventOnAction(EventOnAction_NewScheduledCustomReport));
				}

				break;
			}

			return actions;
		}
		#endregion

		/// <summary>
		/// Joins every non-null, non-empty entry of p_list with " AND " and returns the string as
		/// the only element of a one-element array. Example: {"", "a", null, "b"} gives {"a AND
		/// b"}. If no entry has text, the element stays null. Empty entries are skipped both before
		/// and after the first text, so no leading or doubled AND appears.
		/// </summary>
		public override object[] GetCustomParamList( object[] p_list)
		{
			object[] paramList = new object[1];
			string param = null;
			for( int i = 0; i < p_list.Length; i++)
			{
				// param stays null until the first entry with text; that is what decides whether
				// to start the string or append with a separator.
				if( param != null)
				{
					if( p_list[i] != null && p_list[i].ToString().Length > 0)
						param += " AND " + p_list[i].ToString();
				}
				else
				{
					if( p_list[i] != null && p_list[i].ToString().Length > 0)
						param = p_list[i].ToString();
				}
			}

			paramList[0] = param;
			return paramList;
		}

		//the parameter list is built from calling all the parameter lists of the pages
		//of the dialog box implementing the filter. This method returns the parameter list
		//used for an "instant" report not instantiated in a wizard dialog box.
		//For example the report needs to be run for the last scan without showing the report dialog box to the user.
		public override object[] GetInstantParamList( RunCondition runCondition, string sConnectionString, bool bIsAccess)
		{
			// One slot per tab page plus one. Slot 0 is left empty, slot 1 takes the scan
			// selection and slot 2 the period; unused slots stay null and GetCustomParamList drops
			// them. Example: Last7Days fills only slot 2, so the result holds just that period
			// clause.
			object[] paramList = new object[TabPagesCount + 1];

			paramList[0] = "";
			// A RunCondition not listed here leaves every slot without text, so the returned
			// single element is null.
			switch( runCondition)
			{

				case RunCondition.LastScan:
					paramList[1] = TabScanSelection.GetLastScanSelection( sConnectionString);
					break;
				case RunCondition.Last7Days:
					// The cases show true selecting the 7-day range and false the 30-day range;
					// bIsAccess is passed on unchanged.
					paramList[2] = TabPeriod.GetLastDaysSelection( true, bIsAccess);
					break;
				case RunCondition.Last30Days:
					paramList[2] = TabPeriod.GetLastDaysSelection( false, bIsAccess);
					break;
			}

			// Collapses the slots into one AND-joined string, so the caller gets a single-element
			// array, not one entry per tab.
			return GetCustomParamList( paramList);
		}

		public override string GetPropertyPageTitle( bool bAddFilter)
		{
			if( !bAddFilter)
				return "LNSS Report Properties";
			else
				return "Add LNSS Report Filter";
		}

		//retreive the dialog boxes (ocx control) which implement the tabs.
		public override IEntityPlugin GetTabPage( int p_tabPageNumber)
		{
			// Page numbers 0 to 2 map to the three tabs, so callers that loop up to TabPagesCount
			// get exactly these pages; any other number returns null.
			switch( p_tabPageNumber)
			{
				case 0 : return new TabGeneral();
				case 1 : return new TabPeriod();
				case 2 : return new TabScanSelection();
				default : return null;
			}
		}

		//retreive the sql string related for a particular tool.
		//Get a reference to the tool for the tool ID passed in the parameter.
		//retreive the value for the property "sqlstring" which indicate that is a sql string.
		//if property not defned, retreive access string as it defaults to access string.
		public override string GetSQLTemplateString( string p_strToolID)
		{
			//create filter framework
			Framework frLNSS = new Framework();
			frLNSS.SetXMLFileName( m_strTemplatesPath + m_strXMLFilter);
			FilterFramework filterFrame = frLNSS.LNSSData;
			// The GetProperty calls below are made after MoveToTool, so they read the properties
			// of the tool chosen by p_strToolID.
			filterFrame.MoveToTool( p_strToolID);

			string tempString=null;
			try
			{
				if( !m_bIsAccess)
				{
					tempString = filterFrame.GetProperty( "sqlstring");

					if( tempString == null || tempString.Length == 0)
						tempString = filterFrame.GetProperty( "accessstring");
				}
				else
					tempString = filterFrame.GetProperty( "accessstring");
			}	
			catch(System.Exception exc)
			{
				// Failures are only logged, so the caller may receive null and must handle it.
				GFILog.LogEntry( GFILogType.Error, "Error getting the sql template string: {0}",exc.Message);
			}
			return tempString;
		}

		#region UI events handlers

		/// <summary>
		/// Opens the custom report wizard for the selected report. It loads the filter data,
		/// queries and config XML, then fills WizardData from the report record found by
		/// m_strItemId. On OK it looks up the filter the wizard created by wizardData.FilterId and
		/// adds it as a child node under the current item, using the report's icon for both images.
		/// Any other dialog result logs wizard.GetError(). Exceptions are logged and not rethrown.
		/// </summary>
		private void EventOnAction_NewCustomReport( object sender)
		{
			try
			{
				//string resources
				ResStrings stringResources = new ResStrings();
				stringResources.SetModule("Wizards");

				//get filter frame
				Framework frLNSS = new Framework();
				frLNSS.SetXMLFileName( m_strTemplatesPath + m_strXMLFilter);
				FilterFramework filterFrame = frLNSS.LNSSData;

				//get query frame
				Framework frQueries = new Framework();
				frQueries.SetXMLFileName( m_strTemplatesPath + "\\queries.xml");
				FilterQuery filterQuery = frQueries.LNSSFilterQuery;

				//get report record from FxConfigFramework
				Framework frLNSSConfig = new Framework();
				frLNSSConfig.SetXMLFileName( m_strTemplatesPath + m_strXMLFileName);
				// FindTool is given the item id directly, so the item must be a report record;
				// NormalMenu offers this action only on "rep" nodes.
				FxTool report = frLNSSConfig.MainTool.FindTool( this.m_strItemId);
			
				//initialize WizardData
				WizardData wizardData = new WizardData(WizardType.CustomReport);
				wizardData.FilterFramework = filterFrame;
				wizardData.FilterQuery = filterQuery;
				wizardData.ReportId = m_strItemId;
				wizardData.ReportName = report.GetProperty("name");
				wizardData.ReportDescription = report.GetProperty("description");
				wizardData.ReportIcon = GetIcon( report.GetProperty("imageIndex"));
				wizardData.DataFileName = m_strTemplatesPath + m_strXMLFilter;
				wizardData.DatabaseConnectionString = GetConnectionString();
				wizardData.ProductId = "LNSS";

				//call wizard
				CustomReportsWizard wizard = new CustomReportsWizard( stringResources, wizardData);
				if( wizard.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					//add node to the tree
					Filter filter = filterFrame.FindFilter( wizardData.FilterId);
					Bitmap iconBitMap = GetIcon( report.GetProperty("imageIndex"));
					_Framework.AddSubnodes( this, m_strItemId, 
						filter.GetProperty("name", false), wizardData.FilterId, 
						iconBitMap, iconBitMap);
				}
				else
					GFILog.LogEntry( GFILogType.Error, wizard.GetError());
			}
			catch(System.Exception exc)
			{
				GFILog.LogEntry( GFILogType.Error, exc.Message);
			}
		}

		/// <summary>
		/// Uses the same setup as creating a custom report, but the selected item is a filter.
		/// MoveToTool on the filter id comes before GetParentID, and the parent report found that
		/// way supplies the id, name, description and icon. WizardData gets the filter id as its
		/// second argument. On OK the filter is read back and base.RenameNodeOnly gets its current
		/// name.
		/// </summary>
		private void EventOnAction_EditCustomReport( object sender)
		{
			try
			{
				//string resources
				ResStrings stringResources = new ResStrings();
				stringResources.SetModule("Wizards");

				//get filter frame
				Framework frLNSS = new Framework();
				frLNSS.SetXMLFileName( m_strTemplatesPath + m_strXMLFilter);
				FilterFramework filterFrame = frLNSS.LNSSData;
				filterFrame.MoveToTool( m_strItemId);

				//get query frame
				Framework frQueries = new Framework();
				frQueries.SetXMLFileName( m_strTemplatesPath + "\\queries.xml");
				FilterQuery filterQuery = frQueries.LNSSFilterQuery;

				//get report record from FxConfigFramework
				Framework frLNSSConfig = new Framework();
				frLNSSConfig.SetXMLFileName( m_strTemplatesPath + m_strXMLFileName);
				// GetParentID is called after MoveToTool on the filter id, so the record looked up
				// here is the filter's owning report, not the filter itself.
				FxTool report = frLNSSConfig.MainTool.FindTool( filterFrame.GetParentID());

				//initialize wizard Data
				WizardData wizardData = new WizardData( WizardType.EditCustomReport, m_strItemId);
				wizardData.FilterFramework = filterFrame;
				wizardData.FilterQuery = filterQuery;
				wizardData.ReportId = report.GetProperty("id");
				wizardData.ReportName = report.GetProperty("name");
				wizardData.ReportDescription = report.GetProperty("description");
				wizardData.ReportIcon = GetIcon( report.GetProperty("imageIndex"));
				wizardData.DataFileName = m_strTemplatesPath + m_strXMLFilter;
				wizardData.DatabaseConnectionString = GetConnectionString();
				wizardData.ProductId = "LNSS";

				//call wizard
				CustomReportsWizard wizard = new CustomReportsWizard( stringResources, wizardData);
				if( wizard.ShowDialog() == System.Windows.Forms.DialogResult.OK)
				{
					//rename node
					Filter filter = filterFrame.FindFilter( m_strItemId);
					base.RenameNodeOnly( filter.GetProperty("name", false));
				}
				else
					GFILog.LogEntry( GFILogType.Error, wizard.GetError());
			}
			catch(System.Exception exc)
			{
				GFILog.LogEntry( GFILogType.Error, exc.Message);
			}
		}

		/// <summary>
		/// Needs a valid license key and a Yes answer, with No as the default button. The filter is
		/// removed and the data file saved before the tree node is deleted.
		/// </summary>
		public void EventOnAction_DeleteCustomReport( object sender)
		{
			try
			{
				if( !GetValidLicenseKey())
					return;

				string msg = "Are you sure you want to delete this custom report ?";
				string msgTitle = "Confirm Filter Remove";
				DialogResult dlgResult = MessageBox.Show(null,msg,msgTitle, MessageBoxButtons.YesNo , 
					MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
				if( dlgResult == DialogResult.Yes)
				{
					//create filter framework
					Framework frFilter = new Framework();
					frFilter.SetXMLFileName( m_strTemplatesPath + m_strXMLFilter);
					FilterFramework filterFrame = frFilter.LNSSData;
					filterFrame.MoveToTool( m_strItemId);
				
					// SaveFilters writes the framework back to the same path it was loaded from,
					// so the removal is persisted.
					filterFrame.RemoveFilter( m_strItemId);
					filterFrame.SaveFilters( m_strTemplatesPath + m_strXMLFilter);

					//update node
					_Framework.DeleteNode( m_strItemId);
					// The host is also asked to remove the node with id "fav" + m_strItemId, the
					// id the add-favorite handler gives a favorited filter.
					_Framework.SendRequest( this, "MainApp", "RemoveFavoriteReport", false, 
						"fav" + m_strItemId);
				}
			}
			catch(System.Exception exc)
			{
				GFILog.LogEntry( GFILogType.Error, exc.Message);
			}
		}

		/// <summary>
		/// Runs the report for the selected node. A null sender, no valid license key, or a
		/// scheduling service that is not running ends the handler before LoadReport; the finally
		/// block still runs in that case.
		/// </summary>
		public void EventOnAction_RunReport( object sender)
		{
			try
			{
				if( sender == null || !GetValidLicenseKey() || !IsSchedulingServiceRunning())
					return;

				// m_bLoading stays true while the report loads. The finally block clears it and
				// sends UpdateToolbar and RefreshNodeAfter even when loading throws, pairing with
				// the RefreshNodeBefore request sent below.
				this.m_bLoading = true;

				string strReportId;
				// Favorite ids lose their three-character "fav" prefix, so "favrep12" becomes
				// "rep12" and a favorite loads the same report as the original node.
				if( m_strItemId.StartsWith("fav"))
					strReportId = m_strItemId.Remove(0,3);
				else
					strReportId = m_strItemId;

				_Framework.SendRequest( null, "MainApp", "RefreshNodeBefore", false);

				// The sender is cast to ActionItem, and its Name picks the period. The plain and
				// "Tb" names share a case; "Custom:Run" and "TbCustom:Run" reach the default,
				// which calls LoadReport without a condition.
				ActionItem action = (ActionItem) sender;
				switch( action.Name)
				{
					case "Default:RunForLastScan":
					case "TbDefault:RunForLastScan" :
						LoadReport( strReportId, RunCondition.LastScan);
						break;
					case "Default:RunForLast7Days":
					case "TbDefault:RunForLast7Days" :
						LoadReport( strReportId, RunCondition.Last7Days);
						break;
					case "Default:RunForLast30Days":
					case "TbDefault:RunForLast30Days" :
						LoadReport( strReportId, RunCondition.Last30Days);
						break;
					default:
						LoadReport( strReportId);
						break;
				}
			}
			catch(System.Exception exc)
			{
				// Unlike the other handlers, this one also shows the failure to the user before
				// logging it.
				MessageBox.Show( exc.Message, "EventOnAction_RunReport");
				GFILog.LogEntry( GFILogType.Error, exc.Message);
			}
			finally
			{
				m_bLoading = false;
				_Framework.SendRequest( this, "MainApp", "UpdateToolbar", false);
				_Framework.SendRequest( null, "MainApp", "RefreshNodeAfter", false);
			}
		}

		/// <summary>
		/// Opens the wizard to schedule a default report. The report record for m_strItemId gives
		/// the name, description and icon, and GetScheduleFileName(false) gives the schedule file.
		/// On OK the host gets an "AddNewScheduledReport" request addressed to "ScheduledReport";
		/// any other result logs the wizard's error.
		/// </summary>
		public void EventOnAction_NewScheduledDefaultReport( object sender)
		{
			try
			{
				//string resources
				ResStrings stringResources = new ResStrings();
				stringResources.SetModule("Wizards");

				//get query frame
				Framework frQueries = new Framework();
				frQueries.SetXMLFileName( m_strTemplatesPath + "\\queries.xml");
				FilterQuery filterQuery = frQueries.LNSSFilterQuery;

				//get report record from FxConfigFramework
				Framework frLNSSConfig = new Framework();
				frLNSSConfig.SetXMLFileName( m_strTemplatesPath + m_strXMLFileName);
				FxTool report = frLNSSConfig.MainTool.FindTool( this.m_strItemId);
			
				//initialize data
				WizardData wizardData = new WizardData( WizardType.NewScheduledDefaultReport);
				wizardData.ScheduleFileName = GetScheduleFileName( false);
				wizardData.DataFileName = m_strTemplatesPath + m_strXMLFilter;
				wizardData.DatabaseConnectionString = GetConnectionString();
				wizardData.FilterQuery = filterQuery;
				wizardData.ReportId = this.m_strItemId;
				wizardData.ReportName = report.GetProperty("name");
				wizardData.ReportDescription = report.GetProperty("description");
				wizardData.ReportIcon = GetIcon( report.GetProperty("imageIndex"));
				wizardData.ApplicationId = this.m_sMainPluginId;
				wizardData.ApplicationName = GetMainPluginName();
				wizardData.ProductId = "LNSS";

				//call wizard
				CustomReportsWizard wizard = new CustomReportsWizard( stringResources, wizardData);
				if( wizard.ShowDialog() == System.Windows.Forms.DialogResult.OK)
					_Framework.SendRequest( this, "ScheduledReport", 
						"AddNewScheduledReport", false);
				else
					GFILog.LogEntry( GFILogType.Error, wizard.GetError());
			}
			catch(System.Exception exc)
			{
				GFILog.LogEntry( GFILogType.Error, exc.Message);
			}
		}

		/// <summary>
		/// Schedules a custom report. The filter id becomes the ReportId, and only the icon comes
		/// from the parent report found through GetParentID. No name, description, query or
		/// connection string is set on WizardData in this handler.
		/// </summary>
		public void EventOnAction_NewScheduledCustomReport( object sender)
		{
			try
			{
				//string resources
				ResStrings stringResources = new ResStrings();
				stringResources.SetModule("Wizards");

				//get filter frame
				Framework frLNSS = new Framework();
				frLNSS.SetXMLFileName( m_strTemplatesPath + m_strXMLFilter);
				FilterFramework filterFrame = frLNSS.LNSSData;
				filterFrame.MoveToTool( m_strItemId);

				//get report record from FxConfigFramework
				Framework frLNSSConfig = new Framework();
				frLNSSConfig.SetXMLFileName( m_strTemplatesPath + m_strXMLFileName);
				// The filter framework was moved to m_strItemId first, so GetParentID returns the
				// owning report used for the icon.
				FxTool report = frLNSSConfig.MainTool.FindTool( filterFrame.GetParentID());
			
				//initialize data
				WizardData wizardData = new WizardData( WizardType.NewScheduledCustomReport);
				wizardData.ScheduleFileName = GetScheduleFileName( false);
				wizardData.DataFileName = m_strTemplatesPath + m_strXMLFilter;
				wizardData.ReportId = m_strItemId;
				wizardData.ReportIcon = GetIcon( report.GetProperty("imageIndex"));
				wizardData.ApplicationId = this.m_sMainPluginId;
				wizardData.ApplicationName = GetMainPluginName();
				wizardData.ProductId = "LNSS";

				//call wizard
				CustomReportsWizard wizard = new CustomReportsWizard( stringResources, wizardData);
				if( wizard.ShowDialog() == System.Windows.Forms.DialogResult.OK)
					_Framework.SendRequest( this, "ScheduledReport", 
						"AddNewScheduledReport", false);
				else
					GFILog.LogEntry( GFILogType.Error, wizard.GetError());
			}
			catch(System.Exception exc)
			{
				GFILog.LogEntry( GFILogType.Error, exc.Message);
			}
		}

		/// <summary>
		/// Branches on the id prefix. "rep" ids flag the record in the config file; every other id
		/// is treated as a filter and flagged in the filter data file. In both branches a favorite
		/// value of "1" means the item is already listed, and the handler stops with a notice.
		/// </summary>
		public void EventOnAction_AddFavoriteReport( object sender)
		{
			try
			{
				if( this.m_strItemId.StartsWith("rep"))
				{

					Framework frLNSSConfig = new Framework();
					frLNSSConfig.SetXMLFileName( m_strTemplatesPath + m_strXMLFileName);
					FxTool report = frLNSSConfig.MainTool.FindTool( m_strItemId);

					// Compared as text, so any value other than "1" counts as not yet a favorite.
					if( report.GetProperty("favorite") == "1")
					{
						MessageBox.Show("This report is already in the Favorite Reports list.", "Favorite Report",
							MessageBoxButtons.OK, MessageBoxIcon.Information);
						return;
					}

					if( MessageBox.Show("Are you sure you want to add this report to the Favorite Reports list?",
						"Favorite Report", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
					{
						Bitmap iconBitMap = GetIcon( report.GetProperty("imageIndex"));

						// The new node's id is "fav" + m_strItemId, the prefix the menu getters
						// and RunReport test for. The flag is set to "1" and saved only after this
						// request.
						_Framework.SendRequest( this, "MainApp", "AddFavoriteReport", false, 
							new object[]{this, report.GetProperty("name"), "fav" + m_strItemId, iconBitMap, iconBitMap});

						report.SetProperty( "favorite", "1");
						report.SaveConfig( m_strTemplatesPath + m_strXMLFileName);
					}
				}
				else
				{
					//create filter framework
					Framework frLNSS = new Framework();
					frLNSS.SetXMLFileName( m_strTemplatesPath + m_strXMLFilter);
					FilterFramework filterFrame = frLNSS.LNSSData;
					filterFrame.MoveToTool( m_strItemId);
					Filter filter = filterFrame.FindFilter( m_strItemId);

					if( filter.GetProperty("favorite", false) == "1")
					{
						MessageBox.Show("This report is already in the Favorite Reports list.", "Favorite Report",
							MessageBoxButtons.OK, MessageBoxIcon.Information);
						return;
					}

					if( MessageBox.Show("Are you sure you want to add this report to the Favorite Reports list?",
						"Favorite Report", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
					{
						Framework frLNSSConfig = new Framework();
						frLNSSConfig.SetXMLFileName( m_strTemplatesPath + m_strXMLFileName);
						// Filters take their icon from the parent report, so the report record is
						// loaded only here, after the user confirms.
						FxTool report = frLNSSConfig.MainTool.FindTool( filterFrame.GetParentID());
						Bitmap iconBitMap = GetIcon( report.GetProperty("imageIndex"));

						_Framework.SendRequest( this, "MainApp", "AddFavoriteReport", false, 
							new object[]{this, filter.GetProperty("name", false), "fav" + m_strItemId, iconBitMap, iconBitMap});

						filter.SetProperty( "favorite", false, "1");
						filter.SaveFilters( m_strTemplatesPath + m_strXMLFilter);
					}
				}
			}
			catch(System.Exception exc)
			{
				GFILog.LogEntry( GFILogType.Error, exc.Message);
			}
		}

		/// <summary>
		/// Expects a "fav"-prefixed id. After a Yes, "favrep" ids set the config record's favorite
		/// flag to "0"; other ids set the filter's flag to "0" in the data file. Each branch saves
		/// its file.
		/// </summary>
		public void EventOnAction_RemoveFavoriteReport( object sender)
		{
			try
			{
				if( MessageBox.Show("Are you sure you want to remove this report from the Favorite Reports list?",
					"Favorite Report", MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
				{
					if( this.m_strItemId.StartsWith("favrep"))
					{
						//set as not favorites report.
						Framework frLNSSConfig = new Framework();
						frLNSSConfig.SetXMLFileName( m_strTemplatesPath + m_strXMLFileName);
						// Remove(0,3) drops "fav", so "favrep12" looks up the "rep12" record.
						FxTool report = frLNSSConfig.MainTool.FindTool( m_strItemId.Remove(0,3));
						report.SetProperty( "favorite", "0");
						report.SaveConfig( m_strTemplatesPath + m_strXMLFileName);
					}
					else
					{
						//set as not favorites report.
						Framework frLNSS = new Framework();
						frLNSS.SetXMLFileName( m_strTemplatesPath + m_strXMLFilter);
						FilterFramework filterFrame = frLNSS.LNSSData;
						filterFrame.MoveToTool( m_strItemId.Remove(0,3));
						Filter filter = filterFrame.FindFilter( m_strItemId.Remove(0,3));
						filter.SetProperty( "favorite", false, "0");
						filter.SaveFilters( m_strTemplatesPath + m_strXMLFilter);
					}

					// Sends the full prefixed id, the same id the favorite node was created with.
					_Framework.SendRequest( this, "MainApp", "RemoveFavoriteReport", false, m_strItemId);
				}
			}
			catch(System.Exception exc)
			{
				GFILog.LogEntry( GFILogType.Error, exc.Message);
			}
		}

		#endregion

		//edit the schedule parameters of a default LNSS report
		public override int EditScheduledDefaultReportSettings( string sScheduleId)
		{
			// Returns 1 when the wizard ends with OK, 0 on any other result after logging the
			// wizard's error, and -1 if an exception occurs. sScheduleId selects the schedule to
			// edit; the report record for m_strItemId supplies only the icon.
			try
			{
				//string resources
				ResStrings stringResources = new ResStrings();
				stringResources.SetModule("Wizards");

				//get query frame
				Framework frQueries = new Framework();
				frQueries.SetXMLFileName( m_strTemplatesPath + "\\queries.xml");
				FilterQuery filterQuery = frQueries.LNSSFilterQuery;

				//get report record from FxConfigFramework
				Framework frLNSSConfig = new Framework();
				frLNSSConfig.SetXMLFileName( m_strTemplatesPath + m_strXMLFileName);
				FxTool report = frLNSSConfig.MainTool.FindTool( this.m_strItemId);
			
				//initialize data
				WizardData wizardData = new WizardData( WizardType.EditScheduledDefaultReport);
				wizardData.ScheduleFileName = GetScheduleFileName( false);
				wizardData.DataFileName = m_strTemplatesPath + m_strXMLFilter;
				wizardData.DatabaseConnectionString = GetConnectionString();
				wizardData.FilterQuery = filterQuery;
				wizardData.ScheduleId = sScheduleId;
				wizardData.ReportIcon = GetIcon( report.GetProperty("imageIndex"));
				wizardData.ApplicationId = this.m_sMainPluginId;
				wizardData.ApplicationName = GetMainPluginName();
				wizardData.ProductId = "LNSS";

				//call wizard
				CustomReportsWizard wizard = new CustomReportsWizard( stringResources, wizardData);
				if( wizard.ShowDialog() == System.Windows.Forms.DialogResult.OK)
					return 1;

				GFILog.LogEntry( GFILogType.Error, wizard.GetError());
				return 0;
			}
			catch(System.Exception exc)
			{
				GFILog.LogEntry( GFILogType.Error, exc.Message);
				return -1;
			}
		}

		/// <summary>
		/// Returns the same codes as the default variant: 1 on OK, 0 on any other dialog result,
		/// and -1 on an exception. The icon comes from the parent report of the filter in
		/// m_strItemId, reached through MoveToTool and GetParentID.
		/// </summary>
		public override int EditScheduledCustomReportSettings( string sScheduleId)
		{
			try
			{
				//string resources
				ResStrings stringResources = new ResStrings();
				stringResources.SetModule("Wizards");

				//get filter frame
				Framework frLNSS = new Framework();
				frLNSS.SetXMLFileName( m_strTemplatesPath + m_strXMLFilter);
				FilterFramework filterFrame = frLNSS.LNSSData;
				filterFrame.MoveToTool( m_strItemId);

				//get report record from FxConfigFramework
				Framework frLNSSConfig = new Framework();
				frLNSSConfig.SetXMLFileName( m_strTemplatesPath + m_strXMLFileName);
				FxTool report = frLNSSConfig.MainTool.FindTool( filterFrame.GetParentID());
			
				//initialize data
				WizardData wizardData = new WizardData( WizardType.EditScheduledCustomReport);
				wizardData.ScheduleFileName = GetScheduleFileName( false);
				wizardData.DataFileName = m_strTemplatesPath + m_strXMLFilter;
				wizardData.ScheduleId = sScheduleId;
				wizardData.ReportIcon = GetIcon( report.GetProperty("imageIndex"));
				wizardData.ApplicationId = this.m_sMainPluginId;
				wizardData.ApplicationName = GetMainPluginName();
				wizardData.ProductId = "LNSS";

				//call wizard
				CustomReportsWizard wizard = new CustomReportsWizard( stringResources, wizardData);
				if( wizard.ShowDialog() == System.Windows.Forms.DialogResult.OK)
					return 1;

				GFILog.LogEntry( GFILogType.Error, wizard.GetError());
				return 0;
			}
			catch(System.Exception exc)
			{
				GFILog.LogEntry( GFILogType.Error, exc.Message);
				return -1;
			}
		}

		/// <summary>
		/// Explicit interface member that passes every request unchanged to the base class's
		/// OnRequest and returns its result.
		/// </summary>
		int IPlugin.OnRequest( IPlugin sender, string request, object[] inData)
		{
			return base.OnRequest( sender, request, inData);
		}
	}
}
