// Stand-in for the host's plug-in interface (CommInterface): what a plug-in shows in the tree and how
// it talks to the host's main window.
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace CommInterface
{
	public delegate void EventOnAction(object sender);

	public enum MenuType { Context, Toolbar }

	public interface IPlugin
	{
		Bitmap Icon { get; }
		UserControl PluginControl { get; }
		ActionsCollection ContextMenuActions { get; }
		ActionsCollection ToolbarActions { get; }
		void Initialize();
		int OnRequest(IPlugin sender, string request, object[] inData);
	}

	/// <summary>
	/// Implemented by the host's main window and handed to the plug-in through _Framework.
	/// </summary>
	public interface IFramework
	{
		int SendRequest(IPlugin sender, string target, string request, bool bWait, params object[] data);
		void DeleteNode(string id);
		void AddSubnodes(IPlugin plugin, string parentId, string text, string id, Bitmap image, Bitmap selectedImage);
	}

	public abstract class FrameworkPlugin
	{
		public IFramework _Framework;
	}

	public class ActionItem
	{
		public string Name;
		public string Text;
		public Bitmap Image;
		public bool BeginGroup;
		public ActionsCollection SubActions = new ActionsCollection();
		// called by the host with the ActionItem itself as sender
		public EventOnAction OnAction;
	}

	public class ActionsCollection : IEnumerable
	{
		private ArrayList m_arrayItems = new ArrayList();

		public ActionItem Add(string name, string text, bool beginGroup)
		{
			return Add(name, text, beginGroup, null, null);
		}

		public ActionItem Add(string name, string text, bool beginGroup, EventOnAction onAction)
		{
			return Add(name, text, beginGroup, null, onAction);
		}

		public ActionItem Add(string name, string text, bool beginGroup, Bitmap image, EventOnAction onAction)
		{
			ActionItem item = new ActionItem();
			item.Name = name;
			item.Text = text;
			item.BeginGroup = beginGroup;
			item.Image = image;
			item.OnAction = onAction;
			m_arrayItems.Add(item);
			return item;
		}

		public int Count
		{
			get { return m_arrayItems.Count; }
		}

		public IEnumerator GetEnumerator()
		{
			return m_arrayItems.GetEnumerator();
		}
	}
}
