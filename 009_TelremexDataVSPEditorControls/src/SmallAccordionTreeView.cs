/*
 * Hosts a non-scrolling tree inside a SmallAccordion and sizes the control to its visible rows, so
 * the accordion shows every row without a scrollbar. Every add, insert, remove or clear goes
 * through the tree view or a TreeNodeExt, which refresh the height, track the greatest right edge
 * of any node and raise CollectionChanged. That right edge is pushed to the parent as
 * MaximumWidth. Selection is reported to the Editor's SelectedControlManager, found by walking up
 * the parent chain. Read-only state from the accordion removes or restores context menus down the
 * whole node tree.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Telremex.Data.VSPEditor.Controls {
	/// <summary>
	/// Relies on being hosted directly in a SmallAccordion; Parent, ReadOnly and RootControl all
	/// read through that parent.
	/// </summary>
	public class SmallAccordionTreeView: TreeView, ISelectedControl, Telremex.Collections.INotifyCollectionChanged {
		

		public event Telremex.Collections.NotifyCollectionChangedEventHandler CollectionChanged;

		/// <summary>
		/// Height and repaint are refreshed before listeners run, so handlers see the new size. The
		/// event carries only the action, with null item lists and -1 indices.
		/// </summary>
		protected virtual void OnCollectionChanged(Telremex.Collections.NotifyCollectionChangedAction action) {
			this.UpdateHeight();
			this.InvalidateParent();
			if (CollectionChanged != null)
				CollectionChanged(this, new Telremex.Collections.NotifyCollectionChangedEventArgs(action, (System.Collections.IList)null, -1, (System.Collections.IList)null, -1));
		}

		/// <summary>
		/// Keeps the menu last assigned, so it can be put back after read-only mode cleared the
		/// visible one.
		/// </summary>
		protected internal ContextMenuStrip _contextMenuStrip;

		/// <summary>
		/// Writes to both the base property and the stored copy; TellReadOnlyChanged later switches
		/// only the base one.
		/// </summary>
		public override ContextMenuStrip ContextMenuStrip {
			get {
				return base.ContextMenuStrip;
			}
			set {
				base.ContextMenuStrip = _contextMenuStrip = value;
			}
		}
		/// <summary>
		/// Returns null when the control sits in anything other than a SmallAccordion.
		/// </summary>
		public new SmallAccordion Parent {
			get {
				return base.Parent as SmallAccordion;
			}
			set {
				base.Parent = value;
			}
		}
		/// <summary>
		/// Dereferences Parent, so it needs the control to be in a SmallAccordion.
		/// </summary>
		public bool ReadOnly {
			get {
				return Parent.ReadOnly;
			}
		}
		/// <summary>
		/// True whenever any node is selected; setting it goes through SetSelected.
		/// </summary>
		public bool Selected {
			get {
				return SelectedNode != null;
			}
			set {
				SetSelected(value);
			}
		}
		private bool _RootContainerInFocus = true;
		public bool RootContainerInFocus {
			get {
				return _RootContainerInFocus;
			}
			set {
				_RootContainerInFocus = value;
			}
		}
		protected object _dataItem;
		#region Selected
		object ISelectedControl.DataItem {
			get {
				return _dataItem;
			}
			set {
				_dataItem = value;
			}
		}
		#endregion
		#region RootControl
		/// <summary>
		/// Walks five more Parent links above the SmallAccordion and returns that control only if
		/// it is an Editor; every link on the way must be non-null.
		/// </summary>
		object ISelectedControl.RootControl {
			get {
				if(Parent.Parent.Parent.Parent.Parent.Parent is Editor) {
					return (Editor)Parent.Parent.Parent.Parent.Parent.Parent;
				}
				return null;
			}
		}
		#endregion
		public SmallAccordionTreeView(): this(null) {
		}
		/// <summary>
		/// When an accordion is given, the view adds itself to its Controls, so Parent is set as
		/// soon as construction ends.
		/// </summary>
		public SmallAccordionTreeView(SmallAccordion p) {
			Initialize();
			if(p != null) {
				p.Controls.Add(this);
			}
		}

		internal const int WM_LBUTTONDOWN = 0x201; // left button down
		internal const int WM_LBUTTONUP = 0x202;   // left button up
		internal const int WM_LBUTTONDBLCLK = 0x203;  // left button double-click

		private int _largestItemHeight;
		/// <summary>
		/// Holds the greatest right edge in pixels of any node, in tree-view coordinates, despite
		/// its name. Adding Location.X gives the parent the width needed to show it, for example
		/// 140 + 4 = 144.
		/// </summary>
		internal int largestItemHeight {
			get {
				return _largestItemHeight;
			}
			private set {
				if (_largestItemHeight != value) {
					_largestItemHeight = value;
					if (Parent != null)
						Parent.MaximumWidth = value + this.Location.X;
				}
			}
		}
		public SmallAccordionTreeView.TreeNodeExt AddTreeNode(string text, TreeNodeType type) {
			return this.AddTreeNode(string.Empty, text, type);
		}
		public int Add(string text, TreeNodeType type) {
			return this.Add(string.Empty, text, type);
		}
		/// <summary>
		/// Nodes made here are root nodes. The stored maximum only grows on add; the full recount
		/// happens on removal.
		/// </summary>
		public int Add(string key, string text, TreeNodeType type) {
			SmallAccordionTreeView.TreeNodeExt n = new SmallAccordionTreeView.TreeNodeExt(text, type, true);
			int ret = this.Nodes.Add(n);
			n.Name = key;
			if(ret > -1) {
				int h = n.largestItemHeight;
				if(largestItemHeight < h)
					largestItemHeight = h;
				OnCollectionChanged(Telremex.Collections.NotifyCollectionChangedAction.Add);
			}
			return ret;
		}
		public SmallAccordionTreeView.TreeNodeExt AddTreeNode(string key, string text, TreeNodeType type) {
			SmallAccordionTreeView.TreeNodeExt n = new SmallAccordionTreeView.TreeNodeExt(text, type, true);
			int ret = this.Nodes.Add(n);
			n.Name = key;
			if(ret > -1) {
				int h = n.largestItemHeight;
				if(largestItemHeight < h)
					largestItemHeight = h;
				OnCollectionChanged(Telremex.Collections.NotifyCollectionChangedAction.Add);
			}
			return n;
		}
		public int Add(SmallAccordionTreeView.TreeNodeExt n) {
			int ret = this.Nodes.Add(n);
			if(ret > -1) {
				int h = n.largestItemHeight;
				if(largestItemHeight < h)
					largestItemHeight = h;
				OnCollectionChanged(Telremex.Collections.NotifyCollectionChangedAction.Add);
			}
			return ret;
		}
		/// <summary>
		/// Unlike Add, there is no index check; the maximum and the Add notification are always
		/// updated.
		/// </summary>
		public void Insert(int index, SmallAccordionTreeView.TreeNodeExt n) {
			this.Nodes.Insert(index, n);
			int h = n.largestItemHeight;
			if(largestItemHeight < h)
				largestItemHeight = h;
			OnCollectionChanged(Telremex.Collections.NotifyCollectionChangedAction.Add);
		}
		public void Clear() {
			this.Nodes.Clear();
			// With no nodes left the greatest right edge is zero, so no recount is needed.
			largestItemHeight = 0;
			OnCollectionChanged(Telremex.Collections.NotifyCollectionChangedAction.Reset);
		}
		/// <summary>
		/// Checks top-level nodes only and needs the exact runtime type, so a subclass of nodeType
		/// does not match.
		/// </summary>
		public bool ContainsKey(string key, Type nodeType) {
			foreach(TreeNode n in this.Nodes) {
				if(n.Name == key && n.GetType().Equals(nodeType))
					return true;
			}
			return false;
		}
		public void Remove(TreeNode node) {
			Nodes.Remove(node);
			// A removed node may have been the widest, so the maximum is rebuilt from the
			// remaining nodes.
			CalculateLargestItemHeight();
			OnCollectionChanged(Telremex.Collections.NotifyCollectionChangedAction.Remove);
		}
		public void RemoveAt(int index) {
			this.Nodes.RemoveAt(index);
			CalculateLargestItemHeight();
			OnCollectionChanged(Telremex.Collections.NotifyCollectionChangedAction.Remove);
		}
		public void RemoveByKey(string key) {
			this.Nodes.RemoveByKey(key);
			CalculateLargestItemHeight();
			OnCollectionChanged(Telremex.Collections.NotifyCollectionChangedAction.Remove);
		}
		public SmallAccordionTreeView.TreeNodeExt GetTreeNodeExt(int index) {
			return this.Nodes[index] as SmallAccordionTreeView.TreeNodeExt;
		}
		/// <summary>
		/// Counts rows: each top-level node is one row, plus the viewable rows under it when
		/// expanded. Two roots, the first expanded with three collapsed TreeNodeExt children, give
		/// 1 + 3 + 1 = 5 rows.
		/// </summary>
		private int GetHeight() {
			int h = 0;
			foreach(TreeNode n in this.Nodes) {
				h += 1;
				if(!n.IsExpanded)
					continue;
				h += GetChildrenHeight(n.Nodes);
			}
			return h;
		}
		/// <summary>
		/// Only TreeNodeExt children that report IsViewAble add a row; plain TreeNode children add
		/// none, although their own expanded children are still counted.
		/// </summary>
		private int GetChildrenHeight(TreeNodeCollection tnc) {
			int h = 0;
			foreach(TreeNode n in tnc) {
				if(n is SmallAccordionTreeView.TreeNodeExt && ((SmallAccordionTreeView.TreeNodeExt)n).IsViewAble)
					h += 1;
				if(!n.IsExpanded)
					continue;
				h += GetChildrenHeight(n.Nodes);
			}
			return h;
		}
		/// <summary>
		/// Selecting does nothing if a node is already selected or the tree is empty. Otherwise the
		/// view is registered with the manager first, then the first node is selected, which runs
		/// OnAfterSelect.
		/// </summary>
		private void SetSelected(bool selected) {
			if (selected) {
				if(SelectedNode == null && Nodes.Count > 0) {
					if(((ISelectedControl)this).RootControl is Editor)
						((Editor)((ISelectedControl)this).RootControl).SelectedControlManager.SelectedControl = this;
					SelectedNode = Nodes[0];
				}
			} else {
				if(SelectedNode != null)
					SelectedNode = null;
			}
		}

		/// <summary>
		/// Height is updated before the base raises AfterCollapse; node bounds change with the
		/// layout, so the widest right edge is recomputed afterwards.
		/// </summary>
		protected override void OnAfterCollapse(TreeViewEventArgs e) {
			this.UpdateHeight();
			this.InvalidateParent();
			base.OnAfterCollapse(e);
			CalculateLargestItemHeight();
		}
		protected override void OnAfterExpand(TreeViewEventArgs e) {
			this.UpdateHeight();
			this.InvalidateParent();
			base.OnAfterExpand(e);
			CalculateLargestItemHeight();
		}
		/// <summary>
		/// Only when the accordion opts in, the manager gets the selected node if it implements
		/// ISelectedControl, such as a TreeNodeExt, otherwise the view itself.
		/// </summary>
		protected override void OnAfterSelect(TreeViewEventArgs e) {
			if(Parent != null && Parent.AttachToSelectedCtrlMngr) {
				ISelectedControl node = base.SelectedNode as ISelectedControl;
				if(node == null) {
					if(((ISelectedControl)this).RootControl is Editor)
						((Editor)((ISelectedControl)this).RootControl).SelectedControlManager.SelectedControl = this;
				} else if(((ISelectedControl)this).RootControl is Editor) {
					((Editor)((ISelectedControl)this).RootControl).SelectedControlManager.SelectedControl = node;
				}
			}
			base.OnAfterSelect(e);
		}
		protected override void OnSizeChanged(EventArgs e) {
			base.OnSizeChanged(e);
		}
		/// <summary>
		/// A click on a TreeNodeExt with CanSelect false still reaches the native tree, but the
		/// selection held before the click is put back afterwards, so such nodes never stay
		/// selected.
		/// </summary>
		protected override void WndProc(ref Message m) {
			TreeNode tmptn = null;
			bool restoreSelection = false;
			TreeViewHitTestInfo info = null;
			if (m.Msg == WM_LBUTTONDOWN || m.Msg == WM_LBUTTONUP || m.Msg == WM_LBUTTONDBLCLK) {
				// The low 16 bits of LParam hold x and the high 16 bits hold y, read as signed
				// shorts so coordinates left of or above the control stay negative.
				short xPos = (short)(int)m.LParam;
				short yPos1 = (short)((int)m.LParam >> 16);
				info = this.HitTest(xPos, yPos1);
				if (info.Node is TreeNodeExt && !((TreeNodeExt)info.Node).CanSelect) {
					tmptn = info.Node.TreeView.SelectedNode;
					restoreSelection = true;
				}
			}
			base.WndProc(ref m);
			// restoreSelection is only set when the hit test found a node, so info.Node is
			// non-null here.
			if (restoreSelection && info != null)
				info.Node.TreeView.SelectedNode = tmptn;
		}
		/// <summary>
		/// In read-only mode the manager is cleared only if it points at this view's selected node,
		/// then the selection and the visible menu are dropped. Either way the change is passed to
		/// every TreeNodeExt at the top level, which pass it on to their children.
		/// </summary>
		protected internal virtual void TellReadOnlyChanged() {
			if (Parent != null) {
				if (Parent.ReadOnly) {
					if (((ISelectedControl)this).RootControl is Editor) {
						PrivateSelectedControlManager p = ((Editor)((ISelectedControl)this).RootControl).SelectedControlManager;
						if ((object)p.SelectedControl == (object)SelectedNode) {
							p.SelectedControl = null;
						}
					}
					SelectedNode = null;
					base.ContextMenuStrip = null;
					foreach (object o in Nodes)
						if (o is SmallAccordionTreeView.TreeNodeExt)
							((SmallAccordionTreeView.TreeNodeExt)o).TellReadOnlyChanged();
				} else {
					// Restores whatever menu was last set through the ContextMenuStrip property,
					// which may be null.
					base.ContextMenuStrip = _contextMenuStrip;
					foreach (object o in Nodes)
						if (o is SmallAccordionTreeView.TreeNodeExt)
							((SmallAccordionTreeView.TreeNodeExt)o).TellReadOnlyChanged();
				}
			}
		}
		internal void CalculateLargestItemHeight() {
			largestItemHeight = GetLargestNodeItemHeight();
		}
		/// <summary>
		/// Image keys are the TreeNodeType names, matching the ImageKey that TreeNodeExt derives
		/// from its Type.
		/// </summary>
		protected virtual void CreateImageList() {
			this.ImageList = new ImageList();
			this.ImageList.ColorDepth = ColorDepth.Depth32Bit;

			this.ImageList.Images.Add(TreeNodeType.Column.ToString(), Resources.TNodeColumn);
			this.ImageList.Images.Add(TreeNodeType.Parameter.ToString(), Resources.TNodeParameter);
			this.ImageList.Images.Add(TreeNodeType.ParameterOut.ToString(), Resources.TNodeParameterOut);
			this.ImageList.Images.Add(TreeNodeType.Navigation.ToString(), Resources.TNodeNavigation);
			this.ImageList.Images.Add(TreeNodeType.Relation.ToString(), Resources.TNodeRelation);
			this.ImageList.Images.Add(TreeNodeType.Table.ToString(), Resources.TNodeTable);
			this.ImageList.Images.Add(TreeNodeType.ScalarFunction.ToString(), Resources.TNodeScalarFunction);
			this.ImageList.Images.Add(TreeNodeType.TableFunction.ToString(), Resources.TNodeTableFunction);
			this.ImageList.Images.Add(TreeNodeType.Procedure.ToString(), Resources.TNodeProcedure);
			this.ImageList.Images.Add(TreeNodeType.Database.ToString(), Resources.TNodeDatabase);
			this.ImageList.Images.Add(TreeNodeType.DataFolder.ToString(), Resources.TNodeDataFolder);
			this.ImageList.Images.Add(TreeNodeType.Databases.ToString(), Resources.TNodeDatabases);
			// An extra image under its own key, not tied to any TreeNodeType value.
			this.ImageList.Images.Add(DataFolderOpen, Resources.Data_Folder_Open);
		}
		internal const string DataFolderOpen = "DataFolderOpen";
		/// <summary>
		/// With scrolling off and a starting height of zero, UpdateHeight alone decides how tall
		/// the view is; ItemHeight 16 is the row height it multiplies by.
		/// </summary>
		private void Initialize() {
			this.AllowDrop = true;
			this.Scrollable = false;
			this.BorderStyle = BorderStyle.None;
			this.Dock = DockStyle.Bottom;
			this.Height = 0;
			this.Indent = 21;
			this.Font = new Font(this.Font.FontFamily, 11, GraphicsUnit.Pixel);
			this.ItemHeight = 16;
			CreateImageList();
		}

		private void UpdateHeightAndInvalidate() {
			UpdateHeight();
			this.Invalidate();
		}

		/// <summary>
		/// For example, five visible rows at ItemHeight 16 give 80 pixels. The accordion header is
		/// fixed only when the height actually changes.
		/// </summary>
		private void UpdateHeight() {
			int h = GetHeight() * ItemHeight;
			if (this.Height != h) {
				this.Height = h;
				if (Parent != null)
					Parent.FixHeaderTitle();
			}
		}
		/// <summary>
		/// Returns the largest value over all top-level nodes and their descendants, or 0 when
		/// there are no nodes.
		/// </summary>
		private int GetLargestNodeItemHeight() {
			int width = 0, nodeWidth = 0;
			foreach (object tmp in Nodes) {
				if (tmp is TreeNodeExt) {
					nodeWidth = ((TreeNodeExt)tmp).largestItemHeight;
				} else {
					// Plain TreeNodes have no cached walk, so the static helper recurses through
					// them.
					if (!(tmp is System.Windows.Forms.TreeNode)) {
						continue;
					}
					nodeWidth = TreeNodeExt.GetLargestItemHeight(tmp as System.Windows.Forms.TreeNode);
				}
				if (nodeWidth > width) {
					width = nodeWidth;
				}
			}
			return width;
		}
		/// <summary>
		/// Without a parent the view repaints only itself.
		/// </summary>
		private void InvalidateParent() {
			if(Parent == null) {
				Invalidate();
				return;
			}
			Parent.Invalidate();
		}
		/// <summary>
		/// A tree node with a TreeNodeType that picks its image, a CanSelect flag and a data item.
		/// Its child add and remove methods notify the owning tree view, but only while the node is
		/// attached to one.
		/// </summary>
		public class TreeNodeExt: System.Windows.Forms.TreeNode, ISelectedControl {
			#region ISelectedControl Members
			bool ISelectedControl.Selected {
				get {
					return IsSelected;
				}
				set {
					// Ignored while detached or read-only; selecting registers the node with the
					// manager before it becomes the tree's selected node.
					if (TreeView != null && !ReadOnly) {
						if (value != IsSelected) {
							if (value) {
								if (((ISelectedControl)this).RootControl is Editor) {
									((Editor)((ISelectedControl)this).RootControl).SelectedControlManager.SelectedControl = this;
								}
								TreeView.SelectedNode = this;
							} else {
								TreeView.SelectedNode = null;
							}
						}
					}
				}
			}

			object ISelectedControl.RootControl {
				get {
					// Starts from the owning tree view and climbs six Parent links, the same path
					// as the view's own RootControl.
					if (TreeView != null && TreeView.Parent.Parent.Parent.Parent.Parent.Parent is Editor) {
						return TreeView.Parent.Parent.Parent.Parent.Parent.Parent;
					}
					return null;
				}
			}
			#endregion
			#region Building
			public TreeNodeExt(string text, TreeNodeType type):
				this(text, type, false) {
			}
			protected internal ContextMenuStrip _contextMenuStrip;
			public override ContextMenuStrip ContextMenuStrip {
				get {
					return base.ContextMenuStrip;
				}
				set {
					base.ContextMenuStrip = _contextMenuStrip = value;
				}
			}
			#endregion
			/// <summary>
			/// When false, mouse clicks leave the previous selection in place; see WndProc.
			/// </summary>
			public bool CanSelect = true;
			#region Type
			TreeNodeType _Type = TreeNodeType.Table;
			public TreeNodeType Type {
				get {
					return _Type;
				}
				set {
					SetTreeNodeType(value);
				}
			}
			#endregion
			#region Parent
			public new SmallAccordionTreeView.TreeNodeExt Parent {
				get {
					return base.Parent as SmallAccordionTreeView.TreeNodeExt;
				}
			}
			#endregion
			#region TreeView
			[System.ComponentModel.Browsable(false)]
			public new SmallAccordionTreeView TreeView {
				get {
					return base.TreeView as SmallAccordionTreeView;
				}
			}
			#endregion
			#region DataItem
			protected object _dataItem;
			public virtual object DataItem {
				get {
					return _dataItem;
				}
				set {
					if (_dataItem != value) {
						_dataItem = value;
					}
				}
			}
			#endregion
			#region IsRootNode
			public bool IsRootNode { get; set; }
			#endregion
			#region IsViewAble
			/// <summary>
			/// Root nodes always count as a row; other nodes only under an expanded TreeNodeExt
			/// parent.
			/// </summary>
			public bool IsViewAble {
				get {
					return IsRootNode || (Parent != null && Parent.IsExpanded);
				}
			}
			#endregion
			#region ReadOnly
			/// <summary>
			/// Needs the node to be in a SmallAccordionTreeView; TreeView is null when detached.
			/// </summary>
			public bool ReadOnly { get { return TreeView.ReadOnly; } }
			#endregion
			#region RootContainerInFocus
			/// <summary>
			/// The setter discards the value, so in this class the getter keeps returning the
			/// initial true.
			/// </summary>
			public virtual bool RootContainerInFocus {
				get { return _rootContainerInFocus; }
				set { }
			}
			bool _rootContainerInFocus = true;
			#endregion
			#region Text
			public new string Text {
				get {
					return base.Text;
				}
				set {
					if (base.Text != value) {
						base.Text = value;
					}
				}
			}
			#endregion

			/// <summary>
			/// The image key and selected image key both come from the type name, so the pair must
			/// exist in the view's ImageList.
			/// </summary>
			public TreeNodeExt(string text, TreeNodeType type, bool root):
				base(text) {
				_Type = type;
				ImageKey = SelectedImageKey = _Type.ToString();
				IsRootNode = root;
			}
			public int Add(string text, TreeNodeType type) {
				return this.Add(string.Empty, text, type);
			}
			/// <summary>
			/// Children made here are not root nodes, unlike those from AddTreeNode.
			/// </summary>
			public int Add(string key, string text, TreeNodeType type) {
				SmallAccordionTreeView.TreeNodeExt n = new SmallAccordionTreeView.TreeNodeExt(text, type);
				int ret = this.Nodes.Add(n);
				n.Name = key;
				// A detached node still takes the child, but no width update or notification
				// happens until the node belongs to a view.
				if(TreeView != null && ret > -1) {
					int h = n.largestItemHeight;
					if(TreeView.largestItemHeight < h)
						TreeView.largestItemHeight = h;
					TreeView.OnCollectionChanged(Telremex.Collections.NotifyCollectionChangedAction.Add);
				}
				return ret;
			}
			public bool ContainsKey(string key, Type nodeType) {
				foreach(TreeNode n in this.Nodes) {
					if(n.Name == key && n.GetType().Equals(nodeType))
						return true;
				}
				return false;
			}
			public void Insert(int index, SmallAccordionTreeView.TreeNodeExt n) {
				this.Nodes.Insert(index, n);
				if(TreeView != null) {
					int h = n.largestItemHeight;
					if(TreeView.largestItemHeight < h)
						TreeView.largestItemHeight = h;
					TreeView.OnCollectionChanged(Telremex.Collections.NotifyCollectionChangedAction.Add);
				}
			}
			public SmallAccordionTreeView.TreeNodeExt AddTreeNode(string text, TreeNodeType type) {
				return this.AddTreeNode(string.Empty, text, type);
			}
			public SmallAccordionTreeView.TreeNodeExt AddTreeNode(string key, string text, TreeNodeType type) {
				SmallAccordionTreeView.TreeNodeExt n = new SmallAccordionTreeView.TreeNodeExt(text, type, true);
				int ret = this.Nodes.Add(n);
				n.Name = key;
				if(TreeView != null && ret > -1) {
					int h = n.largestItemHeight;
					if(TreeView.largestItemHeight < h)
						TreeView.largestItemHeight = h;
					TreeView.OnCollectionChanged(Telremex.Collections.NotifyCollectionChangedAction.Add);
				}
				return n;
			}
			public int Add(SmallAccordionTreeView.TreeNodeExt n) {
				int ret = this.Nodes.Add(n);
				if(TreeView != null && ret > -1) {
					int h = n.largestItemHeight;
					if(TreeView.largestItemHeight < h)
						TreeView.largestItemHeight = h;
					TreeView.OnCollectionChanged(Telremex.Collections.NotifyCollectionChangedAction.Add);
				}
				return ret;
			}
			/// <summary>
			/// Other nodes remain in the view, so the maximum is recomputed instead of reset to
			/// zero.
			/// </summary>
			public void Clear() {
				this.Nodes.Clear();
				if(TreeView != null) {
					TreeView.CalculateLargestItemHeight();
					TreeView.OnCollectionChanged(Telremex.Collections.NotifyCollectionChangedAction.Reset);
				}
			}
			public void Remove(TreeNode node) {
				Nodes.Remove(node);
				if(TreeView != null) {
					TreeView.CalculateLargestItemHeight();
					TreeView.OnCollectionChanged(Telremex.Collections.NotifyCollectionChangedAction.Remove);
				}
			}
			public void RemoveAt(int index) {
				this.Nodes.RemoveAt(index);
				if(TreeView != null) {
					TreeView.CalculateLargestItemHeight();
					TreeView.OnCollectionChanged(Telremex.Collections.NotifyCollectionChangedAction.Remove);
				}
			}
			public void RemoveByKey(string key) {
				this.Nodes.RemoveByKey(key);
				if(TreeView != null) {
					TreeView.CalculateLargestItemHeight();
					TreeView.OnCollectionChanged(Telremex.Collections.NotifyCollectionChangedAction.Remove);
				}
			}
			public SmallAccordionTreeView.TreeNodeExt GetTreeNodeExt(int index) {
				return this.Nodes[index] as SmallAccordionTreeView.TreeNodeExt;
			}
			protected virtual void SetTreeNodeType(TreeNodeType value) {
				if(_Type != value) {
					_Type = value;
					ImageKey = SelectedImageKey = _Type.ToString();
				}
			}
			/// <summary>
			/// Swaps between no menu and the stored one, then recurses into TreeNodeExt children
			/// only.
			/// </summary>
			protected internal virtual void TellReadOnlyChanged() {
				if (TreeView != null) {
					if (TreeView.ReadOnly) {
						base.ContextMenuStrip = null;
						foreach (object o in Nodes)
							if (o is SmallAccordionTreeView.TreeNodeExt)
								((SmallAccordionTreeView.TreeNodeExt)o).TellReadOnlyChanged();
					} else {
						base.ContextMenuStrip = _contextMenuStrip;
						foreach (object o in Nodes)
							if (o is SmallAccordionTreeView.TreeNodeExt)
								((SmallAccordionTreeView.TreeNodeExt)o).TellReadOnlyChanged();
					}
				}
			}
			/// <summary>
			/// Walks this node and all descendants and returns the greatest right edge. A node with
			/// Left 40 and Width 60 gives 99; a child at Left 61 with Width 80 gives 140, so 140 is
			/// returned.
			/// </summary>
			internal int largestItemHeight {
				get {
					int width = GetNodeRight(this);
					int nodeWidth = 0;
					foreach (object tmp in Nodes) {
						if (tmp is TreeNodeExt) {
							nodeWidth = ((TreeNodeExt)tmp).largestItemHeight;
						} else {
							if (!(tmp is System.Windows.Forms.TreeNode)) {
								continue;
							}
							nodeWidth = GetLargestItemHeight(tmp as System.Windows.Forms.TreeNode);
						}
						if (nodeWidth > width) {
							width = nodeWidth;
						}
					}
					return width;
				}
			}
			/// <summary>
			/// Same walk for plain TreeNodes, taking the maximum of the node's right edge and every
			/// descendant's.
			/// </summary>
			internal static int GetLargestItemHeight(System.Windows.Forms.TreeNode node) {
				int width = GetNodeRight(node);
				int nodeWidth = 0;
				foreach (object tmp in node.Nodes) {
					if (node != null) {
						nodeWidth = GetLargestItemHeight(tmp as System.Windows.Forms.TreeNode);
						if (nodeWidth > width) {
							width = nodeWidth;
						}
					}
				}
				return width;
			}
			/// <summary>
			/// Left plus Width minus one is the last pixel column the node covers.
			/// </summary>
			private static int GetNodeRight(System.Windows.Forms.TreeNode node) {
				Rectangle bounds = node.Bounds;
				return bounds.Left + bounds.Width - 1;
			}
		}
	}
}
