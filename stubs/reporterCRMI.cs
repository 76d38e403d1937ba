// Stand-in for the host's XML data layer (reporterCRMI): the plug-in's config, data and query files,
// read and written for real. Names are the plug-in's Windows-style relative names
// ("\Plug-ins\LNSS\\pluginLNSSData.xml"), resolved against the host's own folder. Favourite nodes
// carry "fav" before the item's id; lookups by id take "fav<id>" as "<id>".
using System;
using System.Collections;
using System.IO;
using System.Xml;

namespace reporterCRMI
{
	public class Framework
	{
		private string m_strFileName;

		public void SetXMLFileName(string p_strFileName)
		{
			m_strFileName = p_strFileName;
		}

		/// <summary> The filter data file (tools holding their filters).</summary>
		public FilterFramework LNSSData
		{
			get { return new FilterFramework(Load(m_strFileName)); }
		}

		/// <summary> The query templates file.</summary>
		public FilterQuery LNSSFilterQuery
		{
			get { return new FilterQuery(Load(m_strFileName).DocumentElement); }
		}

		/// <summary> The config file's root tool.</summary>
		public FxTool MainTool
		{
			get { return new FxTool(Load(m_strFileName).DocumentElement); }
		}

		internal static string ResolvePath(string p_strFileName)
		{
			string strRelative = p_strFileName.Replace('\\', Path.DirectorySeparatorChar).TrimStart(Path.DirectorySeparatorChar);
			return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, strRelative);
		}

		internal static XmlDocument Load(string p_strFileName)
		{
			XmlDocument xmlDoc = new XmlDocument();
			xmlDoc.Load(ResolvePath(p_strFileName));
			return xmlDoc;
		}

		internal static void Save(XmlDocument p_xmlDoc, string p_strFileName)
		{
			p_xmlDoc.Save(ResolvePath(p_strFileName));
		}

		internal static string StripFav(string p_strId)
		{
			return p_strId.StartsWith("fav") ? p_strId.Substring(3) : p_strId;
		}

		/// <summary> The attribute's value, or null when the element or the attribute is missing.</summary>
		internal static string Attribute(XmlElement p_xmlElement, string p_strName)
		{
			if (p_xmlElement == null || !p_xmlElement.HasAttribute(p_strName))
				return null;
			return p_xmlElement.GetAttribute(p_strName);
		}

		/// <summary> The child elements of one tag, in document order.</summary>
		internal static ArrayList Children(XmlNode p_xmlParent, string p_strTag)
		{
			ArrayList arrayChildren = new ArrayList();
			if (p_xmlParent != null)
				foreach (XmlNode xmlNode in p_xmlParent.ChildNodes)
					if (xmlNode is XmlElement && xmlNode.Name == p_strTag)
						arrayChildren.Add(xmlNode);
			return arrayChildren;
		}

		/// <summary> The first child element of a tag, or null.</summary>
		internal static XmlElement First(XmlNode p_xmlParent, string p_strTag)
		{
			ArrayList arrayChildren = Children(p_xmlParent, p_strTag);
			return arrayChildren.Count > 0 ? (XmlElement)arrayChildren[0] : null;
		}

		/// <summary> The first child element of a tag whose attribute has the value, or null.</summary>
		internal static XmlElement Child(XmlNode p_xmlParent, string p_strTag, string p_strAttribute, string p_strValue)
		{
			foreach (XmlElement xmlElement in Children(p_xmlParent, p_strTag))
				if (xmlElement.GetAttribute(p_strAttribute) == p_strValue)
					return xmlElement;
			return null;
		}

		/// <summary> The next sibling element of the same tag, or null.</summary>
		internal static XmlElement Next(XmlElement p_xmlElement)
		{
			for (XmlNode xmlNode = p_xmlElement == null ? null : p_xmlElement.NextSibling; xmlNode != null; xmlNode = xmlNode.NextSibling)
				if (xmlNode is XmlElement && xmlNode.Name == p_xmlElement.Name)
					return (XmlElement)xmlNode;
			return null;
		}

		/// <summary> The first element of a tag anywhere in the document with that id, or null.</summary>
		internal static XmlElement FindById(XmlDocument p_xmlDoc, string p_strTag, string p_strId)
		{
			foreach (XmlElement xmlElement in p_xmlDoc.GetElementsByTagName(p_strTag))
				if (xmlElement.GetAttribute("id") == StripFav(p_strId))
					return xmlElement;
			return null;
		}
	}

	/// <summary>
	/// The filter data file: &lt;tool id accessstring sqlstring&gt; per report, holding its filters.
	/// The report's own filter has the report's id; custom filters are "filterPlugIn&lt;n&gt;".
	/// </summary>
	public class FilterFramework
	{
		private XmlDocument m_xmlDoc;
		private XmlElement m_xmlTool;

		internal FilterFramework(XmlDocument p_xmlDoc)
		{
			m_xmlDoc = p_xmlDoc;
		}

		/// <summary> Makes a report current, or the report that holds the given filter.</summary>
		public void MoveToTool(string p_strId)
		{
			m_xmlTool = Framework.FindById(m_xmlDoc, "tool", p_strId);
			if (m_xmlTool == null)
			{
				XmlElement xmlFilter = Framework.FindById(m_xmlDoc, "filter", p_strId);
				if (xmlFilter != null)
					m_xmlTool = (XmlElement)xmlFilter.ParentNode;
			}
		}

		public string GetProperty(string p_strName)
		{
			return Framework.Attribute(m_xmlTool, p_strName);
		}

		public string GetParentID()
		{
			return Framework.Attribute(m_xmlTool, "id");
		}

		public Filter FindFilter(string p_strId)
		{
			XmlElement xmlFilter = Framework.FindById(m_xmlDoc, "filter", p_strId);
			return xmlFilter == null ? null : new Filter(xmlFilter);
		}

		public Filter GetToolFilter()
		{
			return FindFilter(GetParentID());
		}

		/// <summary> Every filter of the current report, its own first.</summary>
		public Filter[] GetFilters()
		{
			ArrayList arrayFilters = Framework.Children(m_xmlTool, "filter");
			Filter[] filters = new Filter[arrayFilters.Count];
			for (int i = 0; i < filters.Length; i++)
				filters[i] = new Filter((XmlElement)arrayFilters[i]);
			return filters;
		}

		/// <summary> Adds a custom filter "filterPlugIn&lt;n&gt;" under a report, n one above the highest in use.</summary>
		public Filter AddFilter(string p_strToolId, string p_strName)
		{
			int nLast = 0;
			foreach (XmlElement xmlFilter in m_xmlDoc.GetElementsByTagName("filter"))
			{
				int nNumber;
				string strId = xmlFilter.GetAttribute("id");
				if (strId.StartsWith("filterPlugIn") && int.TryParse(strId.Substring(12), out nNumber) && nNumber > nLast)
					nLast = nNumber;
			}
			XmlElement xmlNew = m_xmlDoc.CreateElement("filter");
			xmlNew.SetAttribute("id", "filterPlugIn" + (nLast + 1));
			xmlNew.SetAttribute("name", p_strName);
			xmlNew.SetAttribute("favorite", "0");
			Framework.FindById(m_xmlDoc, "tool", p_strToolId).AppendChild(xmlNew);
			return new Filter(xmlNew);
		}

		public void RemoveFilter(string p_strId)
		{
			XmlElement xmlFilter = Framework.FindById(m_xmlDoc, "filter", p_strId);
			if (xmlFilter != null)
				xmlFilter.ParentNode.RemoveChild(xmlFilter);
		}

		public void SaveFilters(string p_strFileName)
		{
			Framework.Save(m_xmlDoc, p_strFileName);
		}

		/// <summary> True when another filter of the item's report already has the name.</summary>
		public bool NodeExists(string p_strName, string p_strOwnFilterId, string p_strItemId)
		{
			MoveToTool(p_strItemId);
			foreach (XmlElement xmlFilter in Framework.Children(m_xmlTool, "filter"))
				if (xmlFilter.GetAttribute("name") == p_strName && xmlFilter.GetAttribute("id") != p_strOwnFilterId)
					return true;
			return false;
		}
	}

	/// <summary>
	/// One &lt;filter id name favorite&gt;, holding a &lt;tab name&gt; per property page; the General tab
	/// holds &lt;query perscan name condition stringcondition operator&gt;value&lt;/query&gt;.
	/// </summary>
	public class Filter
	{
		private XmlElement m_xmlFilter;
		private XmlElement m_xmlTab;
		private XmlElement m_xmlQuery;

		internal Filter(XmlElement p_xmlFilter)
		{
			m_xmlFilter = p_xmlFilter;
		}

		/// <summary> An attribute of the selected tab, or of the filter itself.</summary>
		public string GetProperty(string p_strName, bool p_bInTab)
		{
			return Framework.Attribute(p_bInTab ? m_xmlTab : m_xmlFilter, p_strName);
		}

		public void SetProperty(string p_strName, bool p_bInTab, string p_strValue)
		{
			(p_bInTab ? m_xmlTab : m_xmlFilter).SetAttribute(p_strName, p_strValue);
		}

		/// <summary> Selects the tab, creating it when the filter has none of that name.</summary>
		public void SelectTab(string p_strTab)
		{
			m_xmlTab = Framework.Child(m_xmlFilter, "tab", "name", p_strTab);
			if (m_xmlTab == null)
			{
				m_xmlTab = m_xmlFilter.OwnerDocument.CreateElement("tab");
				m_xmlTab.SetAttribute("name", p_strTab);
				m_xmlFilter.AppendChild(m_xmlTab);
			}
		}

		public bool MoveFirstQuery()
		{
			m_xmlQuery = Framework.First(m_xmlTab, "query");
			return m_xmlQuery != null;
		}

		public bool MoveNextQuery()
		{
			m_xmlQuery = Framework.Next(m_xmlQuery);
			return m_xmlQuery != null;
		}

		/// <summary> An attribute of the current query; a null name gives the query's value.</summary>
		public string GetQueryProperty(string p_strName)
		{
			return p_strName == null ? m_xmlQuery.InnerText : Framework.Attribute(m_xmlQuery, p_strName);
		}

		public void SetQueryProperty(string p_strName, string p_strValue)
		{
			if (p_strName == null)
				m_xmlQuery.InnerText = p_strValue;
			else
				m_xmlQuery.SetAttribute(p_strName, p_strValue);
		}

		public void AddQuery()
		{
			m_xmlQuery = (XmlElement)m_xmlTab.AppendChild(m_xmlTab.OwnerDocument.CreateElement("query"));
		}

		public void RemoveAllQueries()
		{
			foreach (XmlElement xmlQuery in Framework.Children(m_xmlTab, "query"))
				m_xmlTab.RemoveChild(xmlQuery);
			m_xmlQuery = null;
		}

		public void SaveFilters(string p_strFileName)
		{
			Framework.Save(m_xmlFilter.OwnerDocument, p_strFileName);
		}
	}

	/// <summary>
	/// The query templates: &lt;query name ImageIndex&gt; holding &lt;condition name Description TestSQL
	/// TestScanSQL/&gt;.
	/// </summary>
	public class FilterQuery
	{
		private XmlElement m_xmlRoot;
		private XmlElement m_xmlQuery;
		private XmlElement m_xmlCondition;

		internal FilterQuery(XmlElement p_xmlRoot)
		{
			m_xmlRoot = p_xmlRoot;
		}

		public int ChildQueriesCount
		{
			get { return Framework.Children(m_xmlRoot, "query").Count; }
		}

		public string GetFirstQuery()
		{
			m_xmlQuery = Framework.First(m_xmlRoot, "query");
			return Framework.Attribute(m_xmlQuery, "name");
		}

		public string GetNextQuery()
		{
			m_xmlQuery = Framework.Next(m_xmlQuery);
			return Framework.Attribute(m_xmlQuery, "name");
		}

		public bool MoveToQuery(string p_strName)
		{
			m_xmlQuery = Framework.Child(m_xmlRoot, "query", "name", p_strName);
			return m_xmlQuery != null;
		}

		public string GetQueryProperty(string p_strName)
		{
			return Framework.Attribute(m_xmlQuery, p_strName);
		}

		public string GetFirstCondition()
		{
			m_xmlCondition = Framework.First(m_xmlQuery, "condition");
			return Framework.Attribute(m_xmlCondition, "name");
		}

		public string GetNextCondition()
		{
			m_xmlCondition = Framework.Next(m_xmlCondition);
			return Framework.Attribute(m_xmlCondition, "name");
		}

		public bool MoveToCondition(string p_strName)
		{
			m_xmlCondition = Framework.Child(m_xmlQuery, "condition", "name", p_strName);
			return m_xmlCondition != null;
		}

		public string GetConditionProperty(string p_strName)
		{
			return Framework.Attribute(m_xmlCondition, p_strName);
		}
	}

	/// <summary>
	/// A &lt;tool&gt; of the config file: the main tool, or a report
	/// (&lt;tool id name description imageIndex favorite/&gt;).
	/// </summary>
	public class FxTool
	{
		private XmlElement m_xmlTool;

		internal FxTool(XmlElement p_xmlTool)
		{
			m_xmlTool = p_xmlTool;
		}

		public FxTool FindTool(string p_strId)
		{
			XmlElement xmlTool = Framework.FindById(m_xmlTool.OwnerDocument, "tool", p_strId);
			return xmlTool == null ? null : new FxTool(xmlTool);
		}

		/// <summary> The reports under this tool.</summary>
		public FxTool[] GetTools()
		{
			ArrayList arrayTools = Framework.Children(m_xmlTool, "tool");
			FxTool[] tools = new FxTool[arrayTools.Count];
			for (int i = 0; i < tools.Length; i++)
				tools[i] = new FxTool((XmlElement)arrayTools[i]);
			return tools;
		}

		public string GetProperty(string p_strName)
		{
			return Framework.Attribute(m_xmlTool, p_strName);
		}

		public void SetProperty(string p_strName, string p_strValue)
		{
			m_xmlTool.SetAttribute(p_strName, p_strValue);
		}

		public void SaveConfig(string p_strFileName)
		{
			Framework.Save(m_xmlTool.OwnerDocument, p_strFileName);
		}
	}
}
