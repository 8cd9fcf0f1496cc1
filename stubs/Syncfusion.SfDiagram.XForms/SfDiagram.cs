// Stand-in for Syncfusion's SfDiagram as an org chart: DataSourceSettings turn each item of DataSource
// into a Node (Content = the item) and each Id/ParentId pair into a Connector; the diagram shows the tree
// depth first from Root (or from the items without a parent), one view per node indented by its depth,
// made from the Template that BeginNodeRender gives the node (a Label with the item otherwise). A tap on a
// node raises NodeClicked; BeginNodeLayout is raised for each node as the tree is laid out again
// (DataSourceSettings set or LayoutManager.Layout.UpdateLayout()).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.SfDiagram.XForms
{
    public enum TreeOrientation { Left }
    public enum LayoutType { OrganizationalChart }
    public enum ChartType { ReportingChart }
    public enum Orientation { Horizontal }
    public enum DecoratorType { None }

    public delegate void LoadedEventHandler(object sender);

    public class SolidBrush
    {
        public SolidBrush(Color color) => Color = color;
        public Color Color { get; }
    }

    public class ConnectorStyle
    {
        public SolidBrush StrokeBrush { get; set; }
    }

    public class Connector
    {
        internal Connector(Node source, Node target) { SourceNode = source; TargetNode = target; }
        public Node SourceNode { get; }
        public Node TargetNode { get; }
        public DecoratorType TargetDecoratorType { get; set; }
        /// <summary>
        /// Nothing draws connectors here; they only link nodes for the walk. Style and
        /// TargetDecoratorType therefore have no visible effect, while Syncfusion's diagram draws
        /// each connector with them.
        /// </summary>
        public ConnectorStyle Style { get; } = new ConnectorStyle();
    }

    public class Node
    {
        internal View View;
        public object Content { get; internal set; }
        public DataTemplate Template { get; set; }
        public bool IsLocked { get; set; }
        public bool EnableDrag { get; set; }
        public bool EnableResize { get; set; }
        public bool EnableRotation { get; set; }
        public bool EnableTextEditing { get; set; }
        public List<Connector> InConnectors { get; } = new List<Connector>();
        public List<Connector> OutConnectors { get; } = new List<Connector>();
    }

    public class DataSourceSettings
    {
        public IEnumerable DataSource { get; set; }
        public string Id { get; set; }
        public string ParentId { get; set; }
        public string Root { get; set; }
    }

    /// <summary>
    /// TreeOrientation, VerticalSpacing, Type and IsDraggable are only held. The layout is always
    /// the indented vertical list that Render builds, whereas Syncfusion's directed tree layout
    /// places and spaces nodes by these settings.
    /// </summary>
    public class DirectedTreeLayout
    {
        internal LayoutManager Manager;
        public bool IsDraggable { get; set; }
        public TreeOrientation TreeOrientation { get; set; }
        public double VerticalSpacing { get; set; }
        public LayoutType Type { get; set; }
        public void UpdateLayout() => Manager?.Diagram?.Render();
    }

    public class LayoutManager
    {
        internal SfDiagram Diagram;
        DirectedTreeLayout layout;
        public DirectedTreeLayout Layout { get => layout; set { layout = value; layout.Manager = this; } }
    }

    public class BeginNodeRenderEventArgs : EventArgs
    {
        internal BeginNodeRenderEventArgs(Node item) => Item = item;
        public Node Item { get; }
    }

    public class NodeClickedEventArgs : EventArgs
    {
        internal NodeClickedEventArgs(Node item) => Item = item;
        public Node Item { get; }
    }

    public class BeginNodeLayoutEventArgs : EventArgs
    {
        internal BeginNodeLayoutEventArgs(Node node) => Node = node;
        public Node Node { get; }
        /// <summary>
        /// Type and Orientation set by a handler are never read back, so every subtree looks alike.
        /// Syncfusion's organizational layout arranges the node's children by them.
        /// </summary>
        public ChartType Type { get; set; }
        public Orientation Orientation { get; set; }
    }

    public class SfDiagram : ContentView
    {
        readonly StackLayout body = new StackLayout();
        readonly ScrollView scroll = new ScrollView { Orientation = ScrollOrientation.Both };
        DataSourceSettings settings;
        LayoutManager layoutManager;
        List<Node> roots = new List<Node>();
        bool loaded;

        public SfDiagram() { scroll.Content = body; Content = scroll; }

        public List<Node> Nodes { get; private set; } = new List<Node>();
        public List<Connector> Connectors { get; private set; } = new List<Connector>();
        public LayoutManager LayoutManager { get => layoutManager; set { layoutManager = value; layoutManager.Diagram = this; } }
        /// <summary>
        /// These flags, and the like ones on Node, change nothing here, since nodes are plain views
        /// that only answer a tap. Syncfusion's diagram lets nodes be dragged, resized, rotated,
        /// selected or edited by them.
        /// </summary>
        public bool EnableDrag { get; set; }
        public bool EnableResize { get; set; }
        public bool EnableRotation { get; set; }
        public bool EnableSelectors { get; set; }
        public bool EnableTextEditing { get; set; }
        public bool EnableVirtualization { get; set; }
        public event EventHandler<BeginNodeRenderEventArgs> BeginNodeRender;
        public event EventHandler<NodeClickedEventArgs> NodeClicked;
        public event EventHandler<BeginNodeLayoutEventArgs> BeginNodeLayout;
        public event LoadedEventHandler Loaded;

        public DataSourceSettings DataSourceSettings
        {
            get => settings;
            set
            {
                settings = value;
                object Read(object item, string path) => item?.GetType().GetProperty(path)?.GetValue(item);
                var items = value.DataSource?.Cast<object>().ToList() ?? new List<object>();
                Nodes = items.Select(item => new Node { Content = item }).ToList();
                var byId = new Dictionary<string, Node>();
                foreach (var node in Nodes) byId[Read(node.Content, value.Id)?.ToString() ?? ""] = node;
                Connectors = new List<Connector>();
                foreach (var node in Nodes)
                    if (byId.TryGetValue(Read(node.Content, value.ParentId)?.ToString() ?? "", out var parent) && parent != node)
                    {
                        var connector = new Connector(parent, node);
                        parent.OutConnectors.Add(connector);
                        node.InConnectors.Add(connector);
                        Connectors.Add(connector);
                    }
                roots = value.Root != null && byId.TryGetValue(value.Root, out var root) ? new List<Node> { root } : Nodes.Where(n => n.InConnectors.Count == 0).ToList();
                var ordered = new List<Node>();
                foreach (var r in roots) Walk(r, 0, (n, depth) => ordered.Add(n));
                Nodes = ordered;
                Render();
            }
        }

        public void BringToView(Node node)
        {
            if (node.View != null) _ = scroll.ScrollToAsync(node.View, ScrollToPosition.Start, false);
        }

        protected override void OnParentSet()
        {
            base.OnParentSet();
            if (loaded || Parent == null) return;
            loaded = true;
            Loaded?.Invoke(this);
        }

        static void Walk(Node node, int depth, Action<Node, int> visit, HashSet<Node> seen = null)
        {
            seen = seen ?? new HashSet<Node>();
            if (!seen.Add(node)) return;
            visit(node, depth);
            foreach (var child in node.OutConnectors) Walk(child.TargetNode, depth + 1, visit, seen);
        }

        internal void Render()
        {
            body.Children.Clear();
            foreach (var root in roots)
                Walk(root, 0, (node, depth) =>
                {
                    BeginNodeLayout?.Invoke(this, new BeginNodeLayoutEventArgs(node));
                    BeginNodeRender?.Invoke(this, new BeginNodeRenderEventArgs(node));
                    var view = node.Template?.CreateContent() as View ?? new Label { Text = node.Content?.ToString() };
                    view.BindingContext = node.Content;
                    view.Margin = new Thickness(depth * 20, 0, 0, 0);
                    view.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() => NodeClicked?.Invoke(this, new NodeClickedEventArgs(node))) });
                    node.View = view;
                    body.Children.Add(view);
                });
        }
    }
}
