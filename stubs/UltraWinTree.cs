// Stand-in for the Infragistics UltraWinTree control, which no registry serves: only the members
// that PIFile calls, handing the real work on to Windows Forms' TreeView.
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Infragistics.Win
{
	public enum DefaultableBoolean
	{
		Default,
		True,
		False
	}
}

namespace Infragistics.Win.UltraWinTree
{
	public enum SelectType
	{
		Default,
		None,
		Single,
		Extended
	}

	public enum SortType
	{
		Default,
		None,
		Ascending,
		Descending
	}

	public class UltraTreeColumnSet
	{
	}

	public class ColumnSettings
	{
		public UltraTreeColumnSet RootColumnSet;
	}

	/// <summary>
	/// Image holds the index of the node's icon in the tree's ImageList.
	/// </summary>
	public class NodeAppearance
	{
		private object mImage;
		internal TreeNode Owner;

		public object Image
		{
			get { return mImage; }
			// Unlike Infragistics, where Image may also be a picture, only a value Convert.ToInt32
			// accepts works here, and the index reaches a node only when Owner is set, as
			// UltraTreeNode's constructor does.
			set
			{
				mImage = value;
				if (Owner != null)
					Owner.ImageIndex = Owner.SelectedImageIndex = Convert.ToInt32(value);
			}
		}
	}

	/// <summary>
	/// These fields are only stored and nothing here reads them, so unlike Infragistics, setting
	/// LabelEdit, the Allow flags, SelectionType or Sort changes no tree behavior.
	/// </summary>
	public class Override
	{
		public NodeAppearance NodeAppearance = new NodeAppearance();
		public DefaultableBoolean LabelEdit;
		public DefaultableBoolean AllowCut;
		public DefaultableBoolean AllowCopy;
		public DefaultableBoolean AllowPaste;
		public SelectType SelectionType;
		public SortType Sort;
	}

	public class UltraTreeNode : TreeNode
	{
		private Override mOverride = new Override();
		private TreeNodesCollection mNodes;

		public UltraTreeNode(string Key, string Text) : base(Text)
		{
			Name = Key;
			mOverride.NodeAppearance.Owner = this;
			mNodes = new TreeNodesCollection(base.Nodes);
		}

		public string Key
		{
			get { return Name; }
		}

		public Override Override
		{
			get { return mOverride; }
		}

		public new TreeNodesCollection Nodes
		{
			get { return mNodes; }
		}
	}

	public class NodeEnumerator
	{
		private TreeNodeCollection List;
		private int Index = -1;

		internal NodeEnumerator(TreeNodeCollection ListIn)
		{
			List = ListIn;
		}

		public bool MoveNext()
		{
			return ++Index < List.Count;
		}

		public UltraTreeNode Current
		{
			get { return (UltraTreeNode)List[Index]; }
		}
	}

	public class TreeNodesCollection
	{
		private TreeNodeCollection List;

		internal TreeNodesCollection(TreeNodeCollection ListIn)
		{
			List = ListIn;
		}

		public int Count
		{
			get { return List.Count; }
		}

		public void Add(UltraTreeNode Node)
		{
			List.Add(Node);
		}

		public UltraTreeNode Add(string Key, string Text)
		{
			UltraTreeNode Node = new UltraTreeNode(Key, Text);
			List.Add(Node);
			return Node;
		}

		public void Clear()
		{
			List.Clear();
		}

		public NodeEnumerator GetEnumerator()
		{
			return new NodeEnumerator(List);
		}
	}

	public class UltraTree : TreeView, ISupportInitialize
	{
		private TreeNodesCollection mNodes;

		public ColumnSettings ColumnSettings = new ColumnSettings();
		public Override Override = new Override();

		public UltraTree()
		{
			mNodes = new TreeNodesCollection(base.Nodes);
		}

		public new TreeNodesCollection Nodes
		{
			get { return mNodes; }
		}

		public void BeginInit()
		{
			BeginUpdate();
		}

		public void EndInit()
		{
			EndUpdate();
		}
	}
}
