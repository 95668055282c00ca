// Stands in for DevExpress (no registry serves it): the TreeList, its columns, nodes and node operations, on Windows Forms.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.Nodes.Operations;

namespace DevExpress.XtraTreeList
{
    public class GetStateImageEventArgs : EventArgs
    {
        public GetStateImageEventArgs(TreeListNode node) => Node = node;

        public TreeListNode Node { get; }
        public int NodeImageIndex { get; set; } = -1;
    }

    public delegate void GetStateImageEventHandler(object sender, GetStateImageEventArgs e);

    public class FocusedNodeChangedEventArgs : EventArgs
    {
        public FocusedNodeChangedEventArgs(TreeListNode oldNode, TreeListNode node)
        {
            OldNode = oldNode;
            Node = node;
        }

        public TreeListNode OldNode { get; }
        public TreeListNode Node { get; }
    }

    public delegate void FocusedNodeChangedEventHandler(object sender, FocusedNodeChangedEventArgs e);

    // Shows the nodes in a WinForms TreeView, each by its first visible column's value.
    public class TreeList : Control, ISupportInitialize
    {
        private readonly TreeView view = new TreeView { Dock = DockStyle.Fill, HideSelection = false };
        private TreeListNode lastFocused;
        private int nextId;

        public event GetStateImageEventHandler GetStateImage;
        public event FocusedNodeChangedEventHandler FocusedNodeChanged;

        public TreeList()
        {
            NodesIterator = new TreeListNodesIterator(this);
            Size = new System.Drawing.Size(200, 200);
            view.AfterSelect += (s, e) => CheckFocusChange();
            view.NodeMouseClick += (s, e) => ClickNode(e.Node.Tag as TreeListNode);
            view.AfterExpand += (s, e) => ((TreeListNode)e.Node.Tag).expanded = true;
            view.AfterCollapse += (s, e) => ((TreeListNode)e.Node.Tag).expanded = false;
            view.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Space)
                    ClickNode(FocusedNode);
            };
            Controls.Add(view);
            // The shown text is recomputed only when columns are added or removed. Changing an
            // existing column's Visible or VisibleIndex later leaves nodes showing the old column
            // until another refresh, whereas the DevExpress TreeList redraws on such a change.
            Columns.CollectionChanged += (s, e) => RefreshNodes();
        }

        public TreeListColumnCollection Columns { get; } = new TreeListColumnCollection();
        public RepositoryItemCollection RepositoryItems { get; } = new RepositoryItemCollection();
        public TreeListNodes Nodes { get; } = new TreeListNodes();
        public TreeListNodesIterator NodesIterator { get; }

        public ImageList StateImageList
        {
            get { return view.ImageList; }
            set
            {
                view.ImageList = value;
                RefreshNodes();
            }
        }

        public TreeListNode FocusedNode
        {
            get { return (TreeListNode)view.SelectedNode?.Tag; }
            set
            {
                view.SelectedNode = value == null || value.TreeList != this ? null : value.view;
                CheckFocusChange();
            }
        }

        public void BeginInit() => view.BeginUpdate();

        public void EndInit()
        {
            view.EndUpdate();
            RefreshNodes();
        }

        public TreeListNode AppendNode(object nodeData, TreeListNode parentNode) => AppendNode(nodeData, parentNode, null);

        // nodeData: the column values (an object[] or string[]), or a single value for the first column.
        public TreeListNode AppendNode(object nodeData, TreeListNode parentNode, object tag)
        {
            object[] values = (object[])(nodeData as object[] ?? new object[] { nodeData }).Clone();
            TreeListNode node = new TreeListNode(this, parentNode, nextId++, values) { Tag = tag };
            (parentNode == null ? Nodes : parentNode.Nodes).list.Add(node);
            Attach(node);
            return node;
        }

        public void DeleteNode(TreeListNode node)
        {
            if (node == null || node.TreeList != this)
                return;
            (node.ParentNode == null ? Nodes : node.ParentNode.Nodes).list.Remove(node);
            Detach(node);
        }

        public void ClearNodes()
        {
            Nodes.list.Clear();
            view.Nodes.Clear();
            CheckFocusChange();
        }

        public void ExpandAll() => NodesIterator.DoOperation(new ExpandOperation());

        // Does what a user's click on the node does: focus it, then raise the first visible column's ColumnEdit Click.
        public void ClickNode(TreeListNode node)
        {
            if (node == null)
                return;
            FocusedNode = node;
            TreeListColumn column = FirstVisibleColumn();
            if (column != null && column.ColumnEdit != null)
                column.ColumnEdit.RaiseClick(this);
        }

        private TreeListColumn FirstVisibleColumn()
        {
            TreeListColumn first = null;
            foreach (TreeListColumn column in Columns)
            {
                if (column.Visible && column.VisibleIndex >= 0 && (first == null || column.VisibleIndex < first.VisibleIndex))
                    first = column;
            }
            return first;
        }

        // Puts the node's item back into the view at its place among the shown siblings.
        internal void Attach(TreeListNode node)
        {
            if (!node.Visible || node.view.Parent != null || node.view.TreeView != null)
                return;
            int index = 0;
            foreach (TreeListNode sibling in node.ParentNode == null ? Nodes : node.ParentNode.Nodes)
            {
                if (sibling == node)
                    break;
                if (sibling.Visible)
                    index++;
            }
            (node.ParentNode == null ? view.Nodes : node.ParentNode.view.Nodes).Insert(index, node.view);
            if (node.expanded)
                node.view.Expand();
            NodesIterator.Visit(node, UpdateNode);
        }

        internal void Detach(TreeListNode node)
        {
            if (node.view.TreeView != null || node.view.Parent != null)
                node.view.Remove();
            CheckFocusChange();
        }

        // Shows the node's first visible column value and the image GetStateImage picks.
        internal void UpdateNode(TreeListNode node)
        {
            TreeListColumn column = FirstVisibleColumn();
            object value = node.GetValue(column == null ? 0 : Columns.IndexOf(column));
            node.view.Text = value == null ? string.Empty : value.ToString();
            GetStateImageEventArgs e = new GetStateImageEventArgs(node);
            // GetStateImage is raised only here, when a node is attached, its value is set, the
            // columns collection changes or StateImageList is assigned. DevExpress raises it each
            // time a node is drawn. The index a handler gives therefore stays shown until one of
            // those changes.
            GetStateImage?.Invoke(this, e);
            node.view.ImageIndex = e.NodeImageIndex;
            node.view.SelectedImageIndex = e.NodeImageIndex;
        }

        private void RefreshNodes()
        {
            foreach (TreeListNode node in Nodes)
                NodesIterator.Visit(node, UpdateNode);
        }

        private void CheckFocusChange()
        {
            TreeListNode old = lastFocused;
            lastFocused = FocusedNode;
            if (old != lastFocused)
                FocusedNodeChanged?.Invoke(this, new FocusedNodeChangedEventArgs(old, lastFocused));
        }

        private class ExpandOperation : TreeListOperation
        {
            public override void Execute(TreeListNode node) => node.Expanded = true;
        }
    }
}

namespace DevExpress.XtraTreeList.Columns
{
    public class TreeListColumn
    {
        public string Caption { get; set; }
        public RepositoryItem ColumnEdit { get; set; }
        public string FieldName { get; set; }
        public int MinWidth { get; set; }
        public string Name { get; set; }
        public bool Visible { get; set; } = true;
        public int VisibleIndex { get; set; }
        public int Width { get; set; } = 75;
    }

    public class TreeListColumnCollection : ObservableCollection<TreeListColumn>
    {
        public void AddRange(TreeListColumn[] columns)
        {
            foreach (TreeListColumn column in columns)
                Add(column);
        }
    }
}

namespace DevExpress.XtraTreeList.Nodes
{
    public class TreeListNode
    {
        internal readonly TreeNode view = new TreeNode();
        internal bool expanded;
        private object[] values;
        private bool visible = true;

        internal TreeListNode(TreeList treeList, TreeListNode parentNode, int id, object[] values)
        {
            TreeList = treeList;
            ParentNode = parentNode;
            Id = id;
            this.values = values;
            view.Tag = this;
        }

        public object Tag { get; set; }
        public TreeList TreeList { get; }
        public TreeListNode ParentNode { get; }
        public TreeListNodes Nodes { get; } = new TreeListNodes();
        public int Id { get; }
        public int Level => ParentNode == null ? 0 : ParentNode.Level + 1;

        // Hidden: out of the view with its children; shown again at its place.
        public bool Visible
        {
            get { return visible; }
            set
            {
                if (visible == value)
                    return;
                visible = value;
                if (value)
                    TreeList.Attach(this);
                else
                    TreeList.Detach(this);
            }
        }

        public bool Expanded
        {
            get { return expanded; }
            set
            {
                expanded = value;
                if (value)
                    view.Expand();
                else
                    view.Collapse();
            }
        }

        public object GetValue(int columnIndex) => columnIndex >= 0 && columnIndex < values.Length ? values[columnIndex] : null;
        public object GetValue(TreeListColumn column) => GetValue(TreeList.Columns.IndexOf(column));

        public void SetValue(int columnIndex, object value)
        {
            if (columnIndex >= values.Length)
                Array.Resize(ref values, columnIndex + 1);
            values[columnIndex] = value;
            TreeList.UpdateNode(this);
        }
    }

    public class TreeListNodes : IEnumerable<TreeListNode>
    {
        internal readonly List<TreeListNode> list = new List<TreeListNode>();

        public int Count => list.Count;
        public TreeListNode this[int index] => list[index];
        public IEnumerator<TreeListNode> GetEnumerator() => list.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => list.GetEnumerator();
    }
}

namespace DevExpress.XtraTreeList.Nodes.Operations
{
    public abstract class TreeListOperation
    {
        public abstract void Execute(TreeListNode node);
    }

    public class TreeListNodesIterator
    {
        private readonly TreeList treeList;

        public TreeListNodesIterator(TreeList treeList) => this.treeList = treeList;

        // Visits every node, hidden ones included, parents before children.
        public void DoOperation(TreeListOperation operation)
        {
            foreach (TreeListNode node in new List<TreeListNode>(treeList.Nodes))
                Visit(node, operation.Execute);
        }

        internal void Visit(TreeListNode node, Action<TreeListNode> action)
        {
            action(node);
            foreach (TreeListNode child in new List<TreeListNode>(node.Nodes))
                Visit(child, action);
        }
    }
}
