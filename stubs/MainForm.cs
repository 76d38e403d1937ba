// Stand-in for the host reporting application's main window (Host.exe): loads LNSSPlugIn.dll from its
// own folder, shows the plug-in's reports, custom filters, favourites and schedules in a tree, fills
// the toolbar and context menu from the plug-in's actions, opens the property sheet, and shows the
// plug-in's report view. It answers the plug-in's requests on the tree.
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using AppPlugin;
using CommInterface;
using GfiLogging;
using reporterCRMI;

namespace Host
{
	public class MainForm : Form, IFramework
	{
		public AppPlugIn m_appPlugIn;
		public TreeView m_treeReports;
		public ToolStrip m_toolBar;
		private ImageList m_imageList;
		private TreeNode m_nodeFavorites;
		private TreeNode m_nodeSchedules;

		[STAThread]
		public static void Main(string[] args)
		{
			if (args.Length > 0)
				AppPlugIn.s_strConnectionString = args[0];
			Application.EnableVisualStyles();
			Application.Run(new MainForm());
		}

		public MainForm()
		{
			Text = "Reports";
			ClientSize = new Size(800, 520);
			m_imageList = new ImageList();
			m_treeReports = new TreeView();
			m_treeReports.Dock = DockStyle.Left;
			m_treeReports.Width = 260;
			m_treeReports.HideSelection = false;
			m_treeReports.ImageList = m_imageList;
			m_treeReports.AfterSelect += new TreeViewEventHandler(treeReports_AfterSelect);
			m_treeReports.NodeMouseClick += new TreeNodeMouseClickEventHandler(treeReports_NodeMouseClick);
			m_toolBar = new ToolStrip();

			Assembly assemblyPlugIn = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "LNSSPlugIn.dll"));
			m_appPlugIn = (AppPlugIn)assemblyPlugIn.CreateInstance("LNSSPlugIn.PlugInClass");
			m_appPlugIn._Framework = this;
			((IPlugin)m_appPlugIn).Initialize();
			GFILog.LogEntry(GFILogType.Detail, "Loaded {0}", m_appPlugIn.GetType().FullName);

			Control reportView = ((IPlugin)m_appPlugIn).PluginControl;
			reportView.Dock = DockStyle.Fill;
			Controls.AddRange(new Control[] { reportView, m_treeReports, m_toolBar });
			FillTree();
		}

		/// <summary> Reports with their custom filters, then the favourites and the schedules.</summary>
		private void FillTree()
		{
			m_treeReports.Nodes.Clear();
			m_nodeFavorites = new TreeNode("Favorite Reports");
			Framework frConfig = new Framework();
			frConfig.SetXMLFileName(m_appPlugIn.m_strTemplatesPath + m_appPlugIn.m_strXMLFileName);
			Framework frFilter = new Framework();
			frFilter.SetXMLFileName(m_appPlugIn.m_strTemplatesPath + m_appPlugIn.m_strXMLFilter);
			FilterFramework filterFrame = frFilter.LNSSData;
			foreach (FxTool report in frConfig.MainTool.GetTools())
			{
				string strId = report.GetProperty("id");
				Bitmap icon = m_appPlugIn.GetIcon(report.GetProperty("imageIndex"));
				TreeNode nodeReport = AddNode(m_treeReports.Nodes, strId, report.GetProperty("name"), icon);
				if (report.GetProperty("favorite") == "1")
					AddNode(m_nodeFavorites.Nodes, "fav" + strId, report.GetProperty("name"), icon);
				filterFrame.MoveToTool(strId);
				foreach (Filter filter in filterFrame.GetFilters())
				{
					string strFilterId = filter.GetProperty("id", false);
					if (strFilterId == strId)
						continue;
					AddNode(nodeReport.Nodes, strFilterId, filter.GetProperty("name", false), icon);
					if (filter.GetProperty("favorite", false) == "1")
						AddNode(m_nodeFavorites.Nodes, "fav" + strFilterId, filter.GetProperty("name", false), icon);
				}
			}
			m_treeReports.Nodes.Add(m_nodeFavorites);
			m_nodeSchedules = m_treeReports.Nodes.Add("Scheduled Reports");
			FillSchedules();
		}

		private void FillSchedules()
		{
			m_nodeSchedules.Nodes.Clear();
			string strPath = m_appPlugIn.GetScheduleFileName(true);
			if (!File.Exists(strPath))
				return;
			XmlDocument xmlSchedules = new XmlDocument();
			xmlSchedules.Load(strPath);
			foreach (XmlElement xmlSchedule in xmlSchedules.DocumentElement.ChildNodes)
				AddNode(m_nodeSchedules.Nodes, xmlSchedule.GetAttribute("id"), xmlSchedule.GetAttribute("name"), null).Tag = xmlSchedule;
		}

		private TreeNode AddNode(TreeNodeCollection p_nodes, string p_strId, string p_strText, Bitmap p_image)
		{
			TreeNode node = p_nodes.Add(p_strId, p_strText);
			if (p_image != null)
			{
				m_imageList.Images.Add(p_strId, p_image);
				node.ImageKey = p_strId;
				node.SelectedImageKey = p_strId;
			}
			return node;
		}

		public TreeNode FindNode(string p_strId)
		{
			TreeNode[] nodes = m_treeReports.Nodes.Find(p_strId, true);
			return nodes.Length > 0 ? nodes[0] : null;
		}

		private bool IsPlugInNode(TreeNode p_node)
		{
			return p_node.Name.StartsWith("rep") || p_node.Name.StartsWith("filter") || p_node.Name.StartsWith("fav");
		}

		private void treeReports_AfterSelect(object sender, TreeViewEventArgs e)
		{
			m_appPlugIn.m_strItemId = e.Node.Name;
			UpdateToolbar();
		}

		private void UpdateToolbar()
		{
			m_toolBar.Items.Clear();
			if (m_treeReports.SelectedNode == null || !IsPlugInNode(m_treeReports.SelectedNode))
				return;
			foreach (ActionItem action in ((IPlugin)m_appPlugIn).ToolbarActions)
			{
				if (action.BeginGroup && m_toolBar.Items.Count > 0)
					m_toolBar.Items.Add(new ToolStripSeparator());
				ToolStripButton button = new ToolStripButton(action.Text, action.Image, ActionClick(action));
				button.DisplayStyle = ToolStripItemDisplayStyle.Image;
				m_toolBar.Items.Add(button);
			}
		}

		private EventHandler ActionClick(ActionItem p_action)
		{
			return delegate
			{
				if (p_action.OnAction != null)
					p_action.OnAction(p_action);
			};
		}

		/// <summary> The plug-in's context menu of the selected node, with the host's own items after it.</summary>
		public ContextMenuStrip BuildContextMenu()
		{
			ContextMenuStrip menu = new ContextMenuStrip();
			TreeNode node = m_treeReports.SelectedNode;
			if (IsPlugInNode(node))
				AddActions(menu.Items, ((IPlugin)m_appPlugIn).ContextMenuActions);
			if (node.Name.StartsWith("rep") || node.Name.StartsWith("filter"))
			{
				menu.Items.Add(new ToolStripSeparator());
				if (node.Name.StartsWith("rep"))
					menu.Items.Add("Add Filter...", null, delegate { ShowProperties(true); });
				menu.Items.Add("Properties...", null, delegate { ShowProperties(false); });
			}
			if (node.Parent == m_nodeSchedules)
				menu.Items.Add("Edit Schedule...", null, delegate { EditSchedule(node); });
			return menu;
		}

		private void AddActions(ToolStripItemCollection p_items, ActionsCollection p_actions)
		{
			foreach (ActionItem action in p_actions)
			{
				if (action.BeginGroup && p_items.Count > 0)
					p_items.Add(new ToolStripSeparator());
				ToolStripMenuItem item = new ToolStripMenuItem(action.Text, action.Image);
				if (action.SubActions.Count > 0)
					AddActions(item.DropDownItems, action.SubActions);
				else
					item.Click += ActionClick(action);
				p_items.Add(item);
			}
		}

		private void treeReports_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
		{
			if (e.Button != MouseButtons.Right)
				return;
			m_treeReports.SelectedNode = e.Node;
			BuildContextMenu().Show(m_treeReports, e.Location);
		}

		/// <summary> The property sheet of the selected report or custom filter, or of a new filter.</summary>
		public void ShowProperties(bool p_bAddFilter)
		{
			if (p_bAddFilter)
				m_appPlugIn.m_strFiltername = null;
			using (PropertySheet sheet = new PropertySheet(m_appPlugIn, p_bAddFilter))
			{
				if (sheet.ShowDialog(this) == DialogResult.OK && p_bAddFilter)
				{
					TreeNode nodeReport = m_treeReports.SelectedNode;
					AddNode(nodeReport.Nodes, sheet.m_filter.GetProperty("id", false), sheet.m_filter.GetProperty("name", false),
						m_imageList.Images.ContainsKey(nodeReport.Name) ? (Bitmap)m_imageList.Images[nodeReport.Name] : null);
				}
			}
		}

		/// <summary> Opens the wizard on a schedule entry, by its kind, for its report or filter.</summary>
		public int EditSchedule(TreeNode p_nodeSchedule)
		{
			XmlElement xmlSchedule = (XmlElement)p_nodeSchedule.Tag;
			m_appPlugIn.m_strItemId = xmlSchedule.GetAttribute("reportId");
			int nResult;
			if (xmlSchedule.GetAttribute("kind") == "default")
				nResult = m_appPlugIn.EditScheduledDefaultReportSettings(p_nodeSchedule.Name);
			else
				nResult = m_appPlugIn.EditScheduledCustomReportSettings(p_nodeSchedule.Name);
			GFILog.LogEntry(GFILogType.Detail, "Edit schedule {0}: {1}", p_nodeSchedule.Name, nResult);
			FillSchedules();
			return nResult;
		}

		#region IFramework
		public int SendRequest(IPlugin sender, string target, string request, bool bWait, params object[] data)
		{
			GFILog.LogEntry(GFILogType.Detail, "Request {0} to {1}", request, target);
			switch (request)
			{
				case "AddFavoriteReport":
					// data: the plug-in, the name, the favourite's id, its image and selected image
					AddNode(m_nodeFavorites.Nodes, (string)data[2], (string)data[1], (Bitmap)data[3]);
					return 1;
				case "RemoveFavoriteReport":
					DeleteNode((string)data[0]);
					return 1;
				case "RenameNode":
					foreach (TreeNode node in m_treeReports.Nodes.Find((string)data[0], true))
						node.Text = (string)data[1];
					return 1;
				case "UpdateToolbar":
					UpdateToolbar();
					return 1;
				case "AddNewScheduledReport":
					FillSchedules();
					return 1;
				case "RefreshNodeBefore":
					Cursor = Cursors.WaitCursor;
					return 1;
				case "RefreshNodeAfter":
					Cursor = Cursors.Default;
					return 1;
			}
			return 0;
		}

		public void DeleteNode(string id)
		{
			foreach (TreeNode node in m_treeReports.Nodes.Find(id, true))
				node.Remove();
		}

		public void AddSubnodes(IPlugin plugin, string parentId, string text, string id, Bitmap image, Bitmap selectedImage)
		{
			TreeNode nodeParent = FindNode(parentId);
			if (nodeParent != null)
				AddNode(nodeParent.Nodes, id, text, image);
		}
		#endregion
	}
}
