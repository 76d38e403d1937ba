/*
 * A report filter tab that lists rows of the Scans table so the user can pick one scan or ask for
 * the newest. LoadData fills the list and restores the saved choice from a Filter, SaveData writes
 * "useLastScan" and "scanSession" back, and GetDataParam turns those saved properties into a SQL
 * condition on [Scans].[Session]. That condition is built only when the "tabPeriod" property
 * selectedType is 4. LoadData and ProcessMessage("UseSelection") decide whether the list and
 * checkbox can be used.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using ADODB;
using Microsoft.Win32;
using reporterCRMI;
using GfiLogging;
using AppPlugin;

namespace LNSSPlugIn
{
	/// <summary>
	/// The host reaches this control through PluginControl and labels its tab with GetLabel.
	/// </summary>
	public class TabScanSelection : System.Windows.Forms.UserControl, IEntityPlugin
	{
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ListView listViewScans;
		private System.Windows.Forms.CheckBox checkUseLastScan;
		private System.Windows.Forms.PictureBox pictureBox1;
		/// <summary>
		/// Set by LoadData and GetDataParam; supplies the connection string.
		/// </summary>
		private AppPlugIn m_appPlugin;
		private System.Windows.Forms.ColumnHeader columnTarget;
		private System.Windows.Forms.ColumnHeader columnProfile;
		private System.Windows.Forms.ColumnHeader columnDate;
		private System.Windows.Forms.ColumnHeader columnCompleted;
		/// <summary>
		/// ScanItem copies in the order the list was filled, so index i here is list item i when
		/// LoadData restores the selection.
		/// </summary>
		private System.Collections.ArrayList m_arrayScans;
		private System.Windows.Forms.ImageList imageList;
		/// <summary>
		/// Last clicked column; -1 means none yet, so the first click on any column sorts
		/// ascending.
		/// </summary>
		private int m_nSortColumn;

		public TabScanSelection()
		{
			// required for designer support
			InitializeComponent();

			// Initialize Members.
			m_nSortColumn = -1;

			// Initialize members.
			m_arrayScans = new ArrayList();
		}

		#region Dispose
		// clean up any resources being used
		protected override void Dispose (bool disposing)
		{
			if (disposing && components != null)	
				components.Dispose();
			base.Dispose(disposing);
		}
		#endregion


		#region Save/Load


		/// <summary>
		/// Selects "tabScanSelection" before setting properties, the same tab LoadData and
		/// GetDataParam read them from.
		/// </summary>
		public void SaveData(Filter p_filter)
		{
			// Select Scan Selection tab...
			p_filter.SelectTab("tabScanSelection");

			// Save UseLastScan...
			p_filter.SetProperty("useLastScan", true, checkUseLastScan.Checked.ToString());
			// MultiSelect is off, so one is the only non-empty count; with nothing picked an empty
			// scanSession is stored, which GetDataParam treats as no session.
			if (listViewScans.SelectedItems.Count == 1)
			{
				// Each list item carries its ScanItem, so the choice holds after a column sort too.
				ScanItem scan = (ScanItem)listViewScans.SelectedItems[0].Tag;
				p_filter.SetProperty("scanSession", true, scan.strScanId);
			}else{
				p_filter.SetProperty("scanSession", true, "");
			}		
		}

		/// <summary>
		/// Fails only when the checkbox is enabled, scans exist, Use Last Scan is off and nothing
		/// is picked; Silent hides the warning but still returns false.
		/// </summary>
		public bool ValidateData(bool Silent)
		{
			bool bOK = true;

			if (checkUseLastScan.Enabled == true &&
				listViewScans.Items.Count > 0 &&
				checkUseLastScan.Checked == false &&
				listViewScans.SelectedItems.Count == 0)
			{
				if (!Silent)
					MessageBox.Show(null, "At least one scan should be selected or the Use Last Scan option", "Scan Reporter", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
				bOK = false;
			}

			return bOK;
		}

		/// <summary>
		/// Reloads every scan, then, given a filter, disables the controls unless period type is 4
		/// and restores the saved check and selection. A database error is logged and leaves
		/// whatever rows were added before it.
		/// </summary>
		public void LoadData(AppPlugIn p_appPlugIn, Filter p_filter)
		{
			// Initialize.
			m_appPlugin = p_appPlugIn;
			listViewScans.Items.Clear();
			
			if (m_arrayScans != null)
				m_arrayScans.Clear();

			ADODB.Connection objConn = new Connection();
			try
			{
				string strConn = m_appPlugin.GetConnectionString();
		
				objConn.Open(strConn, "", "", 0);
				
				ADODB.Recordset objRst = new Recordset();
				// Newest first by CreatedOn, so list item 0 starts as the latest scan.
				objRst.Open("Select * From Scans ORDER By [CreatedOn] Desc" , objConn, ADODB.CursorTypeEnum.adOpenKeyset,	ADODB.LockTypeEnum.adLockOptimistic, 1); 

				objRst.MoveFirst();

				while (!objRst.EOF)
				{
					ScanItem scan;
					scan.strScanId = objRst.Fields["Session"].Value.ToString();
					scan.strScanTarget = objRst.Fields["ScanTarget"].Value.ToString();
					scan.strProfile = objRst.Fields["Profile"].Value.ToString();
					// CreatedOn is parsed from its string form, so the current culture applies.
					scan.dtScanDate = Convert.ToDateTime(objRst.Fields["CreatedOn"].Value.ToString());
					string strScansEnded = objRst.Fields["ScansEnded"].Value.ToString();
					// Only the value 1 marks a scan completed; 0 or 2 give false. An empty or
					// non-numeric value throws, ending the load at that row.
					if (strScansEnded != null && Convert.ToInt32(strScansEnded) == 1)
						scan.bCompleted= true;
					else
						scan.bCompleted= false;

					// Now add to the list.
					ListViewItem item = listViewScans.Items.Add(scan.strScanTarget, 0);
					
					item.SubItems.Add(scan.strProfile);
					item.SubItems.Add(scan.dtScanDate.ToString());
					item.SubItems.Add(scan.bCompleted.ToString());
					item.Tag = scan;
					m_arrayScans.Add(scan);

					objRst.MoveNext();
				}
			}
			catch (Exception ex)
			{
				GFILog.LogEntry(GFILogType.Error, ex.Message);
			}
			finally
			{
				// Closing the connection closes its recordset too.
				if (objConn.State == (int)ObjectStateEnum.adStateOpen)
					objConn.Close();
			}

			// With no filter nothing can be restored, so the controls stay disabled.
			if (p_filter == null)
			{
				checkUseLastScan.Enabled = false;
				listViewScans.Enabled = false;
			}
			else
			{
				// Whether it's Last Scan Result...
				p_filter.SelectTab("tabPeriod");
				int nType = Convert.ToInt32(p_filter.GetProperty("selectedType", true));			
				// This branch only disables; enabling is left to ProcessMessage.
				if (nType != 4) // Last Scan Result
				{
					checkUseLastScan.Enabled = false;
					listViewScans.Enabled = false;
				}

				// Restore all properties...
				p_filter.SelectTab("tabScanSelection");			
				string strUseLast = p_filter.GetProperty("useLastScan", true);
				string strScanSession = p_filter.GetProperty("scanSession", true);

				// A missing or empty value leaves the checkbox alone; checking it fires
				// checkUseLastScan_CheckedChanged, which disables the list.
				if (strUseLast != null &&
					strUseLast.Length > 0 &&
					Convert.ToBoolean(strUseLast))
					checkUseLastScan.Checked = true;

				if (m_arrayScans != null)
				{			
					// Matches by index, which holds because the list was just refilled in load
					// order; the first match wins and an unmatched session selects nothing.
					for (int i = 0;i<m_arrayScans.Count;i++)
					{
						if (((ScanItem)m_arrayScans[i]).strScanId.Equals(strScanSession))
						{
							listViewScans.Items[i].Selected = true;
							break;
						}
					}
				}
			}
		}

		public string GetLabel()
		{
			return "Scan Selection";
		}

		/// <summary>
		/// This tab supplies no report parameters.
		/// </summary>
		public string[,] GetParametersValues(AppPlugIn p_appPlugIn, Filter p_filter)
		{
			return null;
		}

		/// <summary>
		/// Builds a SQL fragment matching the chosen sessions, e.g. id S gives
		/// ([Scans].[Session]='S'). Returns empty when period type isn't 4, when no session is set,
		/// or on any error.
		/// </summary>
		public string GetDataParam(AppPlugIn p_appPlugIn, Filter p_filter)
		{
			m_appPlugin = p_appPlugIn;
			
			string sCondition = "";

			ADODB.Connection objConn = new Connection();
			try
			{
				p_filter.SelectTab("tabPeriod");
				int nType = Convert.ToInt32(p_filter.GetProperty("selectedType", true));			
				if (nType != 4) // Last Scan Result
					return sCondition;

				// Restore all properties...
				p_filter.SelectTab("tabScanSelection");			
				string strUseLast = p_filter.GetProperty("useLastScan", true);
				// Comma-separated ids: the newest scan's when useLastScan is true, else the saved
				// scanSession.
				string sSessions;
				if (strUseLast != null &&
					strUseLast.Length > 0 &&
					Convert.ToBoolean(strUseLast)){
					// Get the last one...

					string strConn = m_appPlugin.GetConnectionString();
		
					objConn.Open(strConn, "", "", 0);
				
					ADODB.Recordset objRst = new Recordset();
					objRst.Open("Select * From Scans ORDER By [CreatedOn] Desc" , objConn, ADODB.CursorTypeEnum.adOpenKeyset,	ADODB.LockTypeEnum.adLockOptimistic, 1); 

					objRst.MoveFirst();

					if (!objRst.EOF)
						sSessions = objRst.Fields["Session"].Value.ToString();
					else
						sSessions="";
					// Closed here because the same objConn is opened again below.
					objConn.Close();
				}else{
                    sSessions = p_filter.GetProperty("scanSession", true);
				}


				// A null or empty value from either branch skips the condition and returns empty.
				if (sSessions != null &&
					sSessions.Length > 0)
				{
					string strConn = m_appPlugin.GetConnectionString();
		
					objConn.Open(strConn, "", "", 0);
				
					ADODB.Recordset objRst = new Recordset();
					objRst.Open("Select * From Scans ORDER By [CreatedOn] Desc" , objConn, ADODB.CursorTypeEnum.adOpenKeyset,	ADODB.LockTypeEnum.adLockOptimistic, 1); 

					// Splitting on commas lets scanSession carry several ids, though SaveData
					// writes one.
					string[] arStrscanSessions = sSessions.Split(",".ToCharArray());				
					sCondition = "(";

					bool bFind=false;
					foreach (string strScanSession in arStrscanSessions)
					{
						bFind = false;
						// Single quotes are doubled to stay inside the SQL literal; ids A and B
						// end as ([Scans].[Session]='A' OR [Scans].[Session]='B').
						sCondition += "[Scans].[Session]='" + strScanSession.Replace("'", "''") + "' OR ";
						// Each id rescans the recordset from its first row to check that the
						// session exists.
						objRst.MoveFirst();
						while (!objRst.EOF)
						{
							string strSession = objRst.Fields["Session"].Value.ToString();
							if (strSession == strScanSession)
							{
								bFind = true;
								break;
							}
							objRst.MoveNext();
						}	

						// An unknown id is logged and ends the loop; the condition keeps that id
						// and drops any later ones.
						if (!bFind)
						{
							GFILog.LogEntry(GFILogType.Error, "The session #{0} was not found.", strScanSession);
							break;
						}
					}
					
					// Strips the trailing " OR " (four characters) added after the last term;
					// Split always yields at least one id, so one is there.
					sCondition = sCondition.Remove(sCondition.Length - 4, 4);
					sCondition += ")";
				}
			}
			catch (Exception ex)
			{
				GFILog.LogEntry(GFILogType.Error, ex.Message);
				// Any failure returns an empty condition rather than a partial one.
				sCondition = "";
			}
			finally
			{
				// Closing the connection closes its recordset too.
				if (objConn.State == (int)ObjectStateEnum.adStateOpen)
					objConn.Close();
			}

			return sCondition;
		}

		/// <summary>
		/// Needs only a connection string: returns the newest scan's condition, in the same form as
		/// GetDataParam, or empty when the table is empty or on error.
		/// </summary>
		public static string GetLastScanSelection(string sConnectionString)
		{
			string sCondition = "";
			string sSessions="";
			ADODB.Connection objConn = new Connection();
			try
			{	
				objConn.Open(sConnectionString, "", "", 0);
				
				ADODB.Recordset objRst = new Recordset();
				objRst.Open("Select * From Scans ORDER By [CreatedOn] Desc" , objConn, ADODB.CursorTypeEnum.adOpenKeyset,	ADODB.LockTypeEnum.adLockOptimistic, 1); 

				objRst.MoveFirst();

				if (!objRst.EOF)
					sSessions = objRst.Fields["Session"].Value.ToString();
				else
					sSessions="";

				// construct the condition...
				if (sSessions != null &&
					sSessions.Length > 0)
				{
					sCondition = "([Scans].[Session]='" + sSessions.Replace("'", "''") + "')";
				}
			}
			catch (Exception ex)
			{
				GFILog.LogEntry(GFILogType.Error, ex.Message);
			}
			finally
			{
				// Closing the connection closes its recordset too.
				if (objConn.State == (int)ObjectStateEnum.adStateOpen)
					objConn.Close();
			}

			return sCondition;
		}

		/// <summary>
		/// Acts only on "UseSelection" with a boolean first argument: false disables the tab; true
		/// enables the checkbox, checks it when no scan is selected, and enables the list only
		/// while unchecked.
		/// </summary>
		public void ProcessMessage(string p_strMessage, params object[] list)
		{
			if (p_strMessage != null && p_strMessage.Equals("UseSelection"))
			{
				if (list != null && list.Length > 0)
				{
					if (Convert.ToBoolean(list[0]) == false)
					{
						checkUseLastScan.Enabled = false;
						listViewScans.Enabled = false;
					}
					else
					{
						checkUseLastScan.Enabled = true;
						if (listViewScans.SelectedItems.Count == 0)
							checkUseLastScan.Checked = true;

						listViewScans.Enabled =!checkUseLastScan.Checked;
					}
				}
			}
		}

		#endregion



		#region Events



		/// <summary>
		/// Raised when the list selection changes and when Use Last Scan is unchecked.
		/// </summary>
		public event OnChangeEvent OnChange;
		public event OnNotifyTabEvent OnNotifyTab;

		/// <summary>
		/// The host places this control itself as the tab.
		/// </summary>
		System.Windows.Forms.UserControl IEntityPlugin.PluginControl
		{ 
			get 
			{
				return this;
			}
		}

		#endregion

		#region Events Handlers

		/// <summary>
		/// Checking disables the list and selects its first item (the newest scan unless sorted),
		/// which raises OnChange through SelectedIndexChanged; unchecking raises OnChange directly.
		/// </summary>
		private void checkUseLastScan_CheckedChanged(object sender, System.EventArgs e)
		{
			listViewScans.Enabled =!checkUseLastScan.Checked;
			
			if (checkUseLastScan.Checked)
			{
				if (listViewScans.Items.Count > 0)
					listViewScans.Items[0].Selected = true;
			}
			else
			{
				OnChange();
			}
		}

		#endregion

		#region Component Designer generated code
		/// <summary>
		/// required method for designer support - do not modify
		/// the contents of this method with the code editor
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(TabScanSelection));
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.listViewScans = new System.Windows.Forms.ListView();
			this.columnTarget = new System.Windows.Forms.ColumnHeader();
			this.columnProfile = new System.Windows.Forms.ColumnHeader();
			this.columnDate = new System.Windows.Forms.ColumnHeader();
			this.columnCompleted = new System.Windows.Forms.ColumnHeader();
			this.checkUseLastScan = new System.Windows.Forms.CheckBox();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.imageList = new System.Windows.Forms.ImageList(this.components);
			this.SuspendLayout();
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(48, 8);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(232, 32);
			this.label2.TabIndex = 21;
			this.label2.Text = "Select the scan results to use for report.";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label1
			// 
			this.label1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.label1.Location = new System.Drawing.Point(0, 48);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(384, 2);
			this.label1.TabIndex = 19;
			this.label1.Text = "label1";
			// 
			// listViewScans
			// 
			this.listViewScans.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																							 this.columnTarget,
																							 this.columnProfile,
																							 this.columnDate,
																							 this.columnCompleted});
			this.listViewScans.FullRowSelect = true;
			this.listViewScans.HideSelection = false;
			this.listViewScans.LargeImageList = this.imageList;
			this.listViewScans.Location = new System.Drawing.Point(8, 80);
			this.listViewScans.MultiSelect = false;
			this.listViewScans.Name = "listViewScans";
			this.listViewScans.Size = new System.Drawing.Size(368, 272);
			this.listViewScans.SmallImageList = this.imageList;
			this.listViewScans.TabIndex = 22;
			this.listViewScans.View = System.Windows.Forms.View.Details;
			this.listViewScans.EnabledChanged += new System.EventHandler(this.listViewScans_EnabledChanged);
			this.listViewScans.ColumnClick += new System.Windows.Forms.ColumnClickEventHandler(this.listViewScans_ColumnClick);
			this.listViewScans.SelectedIndexChanged += new System.EventHandler(this.listViewScans_SelectedIndexChanged);
			// 
			// columnTarget
			// 
			this.columnTarget.Text = "Target";
			this.columnTarget.Width = 90;
			// 
			// columnProfile
			// 
			this.columnProfile.Text = "Profile";
			this.columnProfile.Width = 88;
			// 
			// columnDate
			// 
			this.columnDate.Text = "Date";
			this.columnDate.Width = 108;
			// 
			// columnCompleted
			// 
			this.columnCompleted.Text = "Completed";
			this.columnCompleted.Width = 71;
			// 
			// checkUseLastScan
			// 
			this.checkUseLastScan.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.checkUseLastScan.Location = new System.Drawing.Point(8, 56);
			this.checkUseLastScan.Name = "checkUseLastScan";
			this.checkUseLastScan.TabIndex = 23;
			this.checkUseLastScan.Text = "&Use Last Scan";
			this.checkUseLastScan.CheckedChanged += new System.EventHandler(this.checkUseLastScan_CheckedChanged);
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(8, 8);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(32, 32);
			this.pictureBox1.TabIndex = 20;
			this.pictureBox1.TabStop = false;
			// 
			// imageList
			// 
			this.imageList.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList.ImageStream")));
			this.imageList.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// TabScanSelection
			// 
			this.Controls.Add(this.checkUseLastScan);
			this.Controls.Add(this.listViewScans);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.label1);
			this.Name = "TabScanSelection";
			this.Size = new System.Drawing.Size(384, 360);
			this.Load += new System.EventHandler(this.TabScanSelection_Load);
			this.ResumeLayout(false);

		}
		#endregion

		private void listViewScans_SelectedIndexChanged(object sender, EventArgs e)
		{
			OnChange();
		}

		/// <summary>
		/// Window colour when enabled, control colour when disabled, so the disabled state is
		/// visible.
		/// </summary>
		private void listViewScans_EnabledChanged(object sender, EventArgs e)
		{
			if (listViewScans.Enabled)
				listViewScans.BackColor = SystemColors.Window;
			else
				listViewScans.BackColor = SystemColors.Control;
		}

		/// <summary>
		/// A new column sorts ascending; clicking the same column again flips the order, e.g. two
		/// clicks on Date give ascending then descending. The list's Sorting property holds the
		/// current direction.
		/// </summary>
		private void listViewScans_ColumnClick(object sender, System.Windows.Forms.ColumnClickEventArgs e)
		{
			if (e.Column != m_nSortColumn)
			{
				m_nSortColumn = e.Column;
				listViewScans.Sorting = SortOrder.Ascending;
			}
			else
			{
				if (listViewScans.Sorting == SortOrder.Ascending)
					listViewScans.Sorting = SortOrder.Descending;
				else
					listViewScans.Sorting = SortOrder.Ascending;
			}

			ListViewItemComparer.SortList(listViewScans, e.Column, listViewScans.Sorting);
		}

		private void TabScanSelection_Load(object sender, System.EventArgs e)
		{
		
		}

		private void TabScanSelection_VisibleChanged(object sender, System.EventArgs e)
		{
		
		}





	}
}
