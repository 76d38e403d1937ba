// Stand-in for the host's property sheet: one tab per page of the plug-in, loaded with the selected
// report's own filter or custom filter, or with none for a new filter. OK validates every page, then
// saves them all to the filter in the data file.
using System;
using System.Drawing;
using System.Windows.Forms;
using AppPlugin;
using reporterCRMI;

namespace Host
{
	public class PropertySheet : Form
	{
		private AppPlugIn m_appPlugIn;
		private IEntityPlugin[] m_pages;
		private TabControl m_tabControl;
		private FilterFramework m_filterFrame;
		/// <summary> The filter the pages load and save; made on OK for a new filter.</summary>
		public Filter m_filter;

		public PropertySheet(AppPlugIn p_appPlugIn, bool p_bAddFilter)
		{
			m_appPlugIn = p_appPlugIn;
			Text = p_appPlugIn.GetPropertyPageTitle(p_bAddFilter);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(400, 430);

			m_tabControl = new TabControl();
			m_tabControl.SetBounds(4, 4, 392, 388);
			Button buttonOK = new Button();
			buttonOK.Text = "OK";
			buttonOK.SetBounds(240, 398, 75, 24);
			buttonOK.Click += new EventHandler(buttonOK_Click);
			Button buttonCancel = new Button();
			buttonCancel.Text = "Cancel";
			buttonCancel.DialogResult = DialogResult.Cancel;
			buttonCancel.SetBounds(321, 398, 75, 24);
			Controls.AddRange(new Control[] { m_tabControl, buttonOK, buttonCancel });
			CancelButton = buttonCancel;

			Framework frFilter = new Framework();
			frFilter.SetXMLFileName(p_appPlugIn.m_strTemplatesPath + p_appPlugIn.m_strXMLFilter);
			m_filterFrame = frFilter.LNSSData;
			m_filterFrame.MoveToTool(p_appPlugIn.m_strItemId);
			if (!p_bAddFilter)
				m_filter = m_filterFrame.FindFilter(p_appPlugIn.m_strItemId);

			// the pages raise their events without a null check, so they are subscribed before loading
			m_pages = new IEntityPlugin[p_appPlugIn.TabPagesCount];
			for (int i = 0; i < m_pages.Length; i++)
			{
				m_pages[i] = p_appPlugIn.GetTabPage(i);
				m_pages[i].OnChange += new OnChangeEvent(Page_OnChange);
				m_pages[i].OnNotifyTab += new OnNotifyTabEvent(Page_OnNotifyTab);
				TabPage tabPage = new TabPage(m_pages[i].GetLabel());
				tabPage.Controls.Add(m_pages[i].PluginControl);
				m_tabControl.TabPages.Add(tabPage);
			}
		}

		/// <summary>
		/// Each page is shown as it loads, so that its controls exist. The Period page tells the Scan
		/// Selection page its state while it loads, so the pages are loaded last to first.
		/// </summary>
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			for (int i = m_pages.Length - 1; i >= 0; i--)
			{
				m_tabControl.SelectedIndex = i;
				m_pages[i].LoadData(m_appPlugIn, m_filter);
			}
		}

		private void Page_OnChange()
		{
		}

		/// <summary> Hands a page's message to the page whose class is named.</summary>
		private void Page_OnNotifyTab(string p_strTab, string p_strMessage, params object[] list)
		{
			foreach (IEntityPlugin page in m_pages)
				if (page.GetType().Name == p_strTab)
					page.ProcessMessage(p_strMessage, list);
		}

		private void buttonOK_Click(object sender, EventArgs e)
		{
			for (int i = 0; i < m_pages.Length; i++)
				if (!m_pages[i].ValidateData(false))
				{
					m_tabControl.SelectedIndex = i;
					return;
				}

			if (m_filter == null)
				m_filter = m_filterFrame.AddFilter(m_appPlugIn.m_strItemId, "");
			foreach (IEntityPlugin page in m_pages)
				page.SaveData(m_filter);
			m_filter.SaveFilters(m_appPlugIn.m_strTemplatesPath + m_appPlugIn.m_strXMLFilter);
			DialogResult = DialogResult.OK;
		}
	}
}
