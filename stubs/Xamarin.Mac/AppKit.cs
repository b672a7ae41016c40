// Stand-in for Xamarin.Mac's AppKit views and controls, written for the app's calls only: plain
// state, nothing drawn. Tables, outline views and combo boxes read what they show through their
// storyboard bindings each time they are asked. The calls that stand for a person's clicks are
// PerformClick, SelectRow, NSComboBox.SelectItem and a text field's StringValue then PerformClick.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using CoreGraphics;
using Foundation;

namespace AppKit
{
    public enum NSCellStateValue { Mixed = -1, Off = 0, On = 1 }
    public enum NSTableViewAnimation { None, Fade, SlideUp, SlideDown, SlideLeft, SlideRight }
    public enum NSViewLayerContentsRedrawPolicy { Never, OnSetNeedsDisplay, DuringViewResize, BeforeViewResize }

    public class NSTableViewCellEventArgs : EventArgs { }

    public class NSImage : NSObject
    {
        public string Name { get; private set; }

        /// <summary>The image in the app's Resources folder, null when it is missing.</summary>
        public static NSImage ImageNamed(string name) =>
            File.Exists(Path.Combine(AppContext.BaseDirectory, "Resources", name)) ? new NSImage { Name = name } : null;
    }

    public class NSFont : NSObject
    {
        public double PointSize { get; private set; }
        public static NSFont SystemFontOfSize(double size) => new NSFont { PointSize = size };
        /// <summary>
        /// The weight is ignored in this stub; AppKit returns a system font of that weight with
        /// fixed-width digits.
        /// </summary>
        public static NSFont MonospacedDigitSystemFontOfSize(double size, double weight) => new NSFont { PointSize = size };
    }

    public class NSColor : NSObject
    {
        public static NSColor Blue { get; } = new NSColor();
    }

    public class NSUserDefaultsController : NSObject { }

    public class NSResponder : NSObject
    {
        public NSResponder() { }
        public NSResponder(IntPtr handle) : base(handle) { }
    }

    public class NSView : NSResponder
    {
        NSWindow _window;

        public NSView() { }
        public NSView(IntPtr handle) : base(handle) { }
        /// <summary>
        /// The frame is ignored in this stub, unlike AppKit, where this constructor gives the view
        /// that frame.
        /// </summary>
        public NSView(CGRect frameRect) { }

        public bool Hidden { get; set; }
        public string ToolTip { get; set; }
        public bool WantsLayer { get; set; }
        public NSViewLayerContentsRedrawPolicy LayerContentsRedrawPolicy { get; set; }
        public NSView Superview { get; internal set; }
        public List<NSView> Subviews { get; } = new List<NSView>();
        public NSWindow Window { get => _window ?? Superview?.Window; internal set => _window = value; }
    }

    public class NSCell : NSObject
    {
        public string StringValue { get; set; } = "";
        public string Title { get => StringValue; set => StringValue = value; }
        public NSCellStateValue State { get; set; }
        public bool Enabled { get; set; } = true;
        public NSFont Font { get; set; }
        public NSObject Target { get; set; }
        public string Action { get; set; }
        internal NSControl ControlView { get; set; }

        /// <summary>Sends the action, as a click or Enter in the cell's control does.</summary>
        public void PerformClick(NSObject sender)
        {
            if (ControlView != null) ControlView.PerformClick(sender);
            else if (Enabled) NSApplication.SharedApplication.SendAction(Action, Target, this);
        }
    }

    public class NSActionCell : NSCell { }
    public class NSButtonCell : NSActionCell { }
    public class NSTextFieldCell : NSActionCell { }
    public class NSImageCell : NSCell { }
    public class NSComboBoxCell : NSTextFieldCell { }

    public class NSControl : NSView
    {
        NSCell _cell = new NSCell();

        public NSControl() { }
        public NSControl(IntPtr handle) : base(handle) { }

        public NSCell Cell { get => _cell; set { _cell = value; value.ControlView = this; } }
        public bool Enabled { get => Cell.Enabled; set => Cell.Enabled = value; }
        public string StringValue { get => Cell.StringValue; set => Cell.StringValue = value; }
        public NSFont Font { get => Cell.Font; set => Cell.Font = value; }
        public NSObject Target { get => Cell.Target; set => Cell.Target = value; }
        public string Action { get => Cell.Action; set => Cell.Action = value; }

        /// <summary>A click (or Enter in a text field): nothing when disabled, else the action is sent.</summary>
        public virtual void PerformClick(NSObject sender)
        {
            if (!Enabled) return;
            NSApplication.SharedApplication.SendAction(Action, Target, this);
        }
    }

    public class NSButton : NSControl
    {
        public NSCellStateValue State { get => Cell.State; set => Cell.State = value; }
        public string KeyEquivalent { get; set; }
        public string Title { get => StringValue; set => StringValue = value; }

        /// <summary>A checkbox toggles before its action is sent.</summary>
        public override void PerformClick(NSObject sender)
        {
            if (!Enabled) return;
            if (IsCheckBox) State = State == NSCellStateValue.On ? NSCellStateValue.Off : NSCellStateValue.On;
            base.PerformClick(sender);
        }

        internal bool IsCheckBox { get; set; }
    }

    public class NSTextField : NSControl
    {
        public NSTextField() { Cell = new NSTextFieldCell(); }
    }

    public class NSImageView : NSControl { }
    public class NSScrollView : NSView { }

    public class NSTextView : NSView
    {
        public string Value { get; set; } = "";
        public NSFont Font { get; set; }
        public NSColor TextColor { get; set; }
        public bool Editable { get; set; } = true;
        public bool IsIncrementalSearchingEnabled { get; set; }
    }

    public class NSComboBox : NSTextField
    {
        nint _selectedIndex = -1;

        public NSComboBox() { Cell = new NSComboBoxCell(); }

        public event EventHandler SelectionChanged;

        public nint SelectedIndex => _selectedIndex < Count ? _selectedIndex : -1;

        /// <summary>The items, read through the content binding.</summary>
        public nint Count => NSArray.ToList(BoundValue("content")).Count;

        public NSObject GetItemObject(nint index) => NSArray.ToList(BoundValue("content"))[(int)index];

        /// <summary>Selects an item as a person's choice does: a change raises SelectionChanged.</summary>
        public void SelectItem(nint index)
        {
            if (index == _selectedIndex) return;
            _selectedIndex = index;
            var item = index >= 0 && index < Count ? GetItemObject(index) : null;
            StringValue = item == null ? "" : ValueForKeyPath(item, ContentValuesKey)?.ToString() ?? "";
            SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        string ContentValuesKey => Bindings.TryGetValue("contentValues", out var b) ? b.KeyPath.Substring(b.KeyPath.LastIndexOf('.') + 1) : "self";
    }

    public class NSTableColumn : NSObject
    {
        public string HeaderToolTip { get; set; }
    }

    public class NSTableCellView : NSView
    {
        public NSTextField TextField { get; set; }
    }

    public class NSTableRowView : NSView
    {
        public NSView ViewAtColumn(nint column) => column >= 0 && column < Subviews.Count ? Subviews[(int)column] : null;
    }

    public class NSTableView : NSControl
    {
        protected nint _selectedRow = -1;
        readonly HashSet<nuint> _hidden = new HashSet<nuint>();

        public List<NSTableColumn> TableColumns { get; } = new List<NSTableColumn>();

        public event EventHandler SelectionDidChange;
        /// <summary>
        /// Never raised in this stub, as nothing is drawn; AppKit raises it before each cell of a
        /// cell-based table is displayed.
        /// </summary>
        public event EventHandler<NSTableViewCellEventArgs> WillDisplayCell;

        /// <summary>The rows shown: the arranged objects of the controller its content is bound to.</summary>
        public virtual IList<NSObject> RowObjects => NSArray.ToList(BoundValue("content"));

        public nint RowCount => RowObjects.Count;

        public virtual nint SelectedRow => _selectedRow < RowCount ? _selectedRow : -1;

        /// <summary>A click on a row: it is selected, SelectionDidChange is raised and the action sent.</summary>
        public virtual void SelectRow(nint row, bool byExtendingSelection)
        {
            // byExtendingSelection is ignored and the action is sent after SelectionDidChange. In
            // AppKit, true adds to the selection, and a selection made in code does not send the
            // action.
            _selectedRow = row;
            RaiseSelectionDidChange();
        }

        protected void RaiseSelectionDidChange()
        {
            SelectionDidChange?.Invoke(this, EventArgs.Empty);
            if (Action != null) PerformClick(this);
        }

        /// <summary>Row views exist only while drawn: nothing is drawn here.</summary>
        public NSTableRowView GetRowView(nint row, bool makeIfNecessary) => null;

        public void HideRows(NSIndexSet indexes, NSTableViewAnimation animation) => _hidden.UnionWith(indexes.Indexes);
        public void UnhideRows(NSIndexSet indexes, NSTableViewAnimation animation) => _hidden.ExceptWith(indexes.Indexes);
    }

    public class NSTreeNode : NSObject
    {
        public NSTreeNode(NSObject representedObject) { RepresentedObject = representedObject; }
        public NSObject RepresentedObject { get; }
    }

    public class NSOutlineView : NSTableView
    {
        readonly HashSet<NSObject> _expanded = new HashSet<NSObject>();
        NSObject _selectedItem;

        NSTreeController Tree => Bindings.TryGetValue("content", out var b) ? b.Target as NSTreeController : null;

        /// <summary>The visible rows: each item, then the children of the expanded ones.</summary>
        public override IList<NSObject> RowObjects
        {
            get
            {
                var rows = new List<NSObject>();
                void Walk(IEnumerable<NSObject> items)
                {
                    foreach (var item in items)
                    {
                        rows.Add(item);
                        if (_expanded.Contains(item)) Walk(Tree.ChildrenOf(item));
                    }
                }
                if (Tree != null) Walk(Tree.Content);
                return rows;
            }
        }

        /// <summary>The selection stays on its item when rows above it open or close.</summary>
        public override nint SelectedRow => _selectedItem == null ? -1 : RowObjects.IndexOf(_selectedItem);

        public NSObject ItemAtRow(nint row)
        {
            var rows = RowObjects;
            return row >= 0 && row < rows.Count ? new NSTreeNode(rows[(int)row]) : null;
        }

        public override void SelectRow(nint row, bool byExtendingSelection)
        {
            _selectedItem = (ItemAtRow(row) as NSTreeNode)?.RepresentedObject;
            RaiseSelectionDidChange();
        }

        public void ExpandItem(NSObject item, bool expandChildren)
        {
            var represented = item is NSTreeNode node ? node.RepresentedObject : item;
            if (represented == null || Tree == null) return;
            _expanded.Add(represented);
            if (expandChildren)
                foreach (var child in Tree.ChildrenOf(represented)) ExpandItem(child, true);
        }
    }

    public class NSArrayController : NSObject
    {
        public bool AutomaticallyRearrangesObjects { get; set; }
        public bool UsesLazyFetching { get; set; }
        /// <summary>
        /// Empty in this stub, since ArrangedObjects sorts afresh on each read; AppKit's
        /// RearrangeObjects re-sorts and refilters the arranged objects.
        /// </summary>
        public void RearrangeObjects() { }

        /// <summary>The bound content array, ordered by the bound sort descriptors.</summary>
        public NSObject[] ArrangedObjects()
        {
            IEnumerable<NSObject> items = NSArray.ToList(BoundValue("contentArray"));
            var descriptors = BoundValue("sortDescriptors") as NSSortDescriptor[] ?? new NSSortDescriptor[0];
            IOrderedEnumerable<NSObject> sorted = null;
            foreach (var d in descriptors)
            {
                Func<NSObject, object> key = o => ValueForKeyPath(o, d.Key);
                var comparer = Comparer<object>.Create((a, b) => a == null ? (b == null ? 0 : -1) : b == null ? 1 : ((IComparable)a).CompareTo(b));
                sorted = sorted == null
                    ? (d.Ascending ? items.OrderBy(key, comparer) : items.OrderByDescending(key, comparer))
                    : (d.Ascending ? sorted.ThenBy(key, comparer) : sorted.ThenByDescending(key, comparer));
            }
            return (sorted ?? items).ToArray();
        }
    }

    public class NSTreeController : NSObject
    {
        public string ChildrenKeyPath { get; set; }
        internal IList<NSObject> Content => NSArray.ToList(BoundValue("contentArray"));
        internal IList<NSObject> ChildrenOf(NSObject item) => NSArray.ToList(ValueForKeyPath(item, ChildrenKeyPath));
    }

    public class NSTabViewItem : NSObject
    {
        public string Label { get; set; }
        public string ToolTip { get; set; }
        public NSView View { get; set; }
    }

    public class NSTabView : NSView
    {
        public List<NSTabViewItem> Items { get; } = new List<NSTabViewItem>();
        public NSTabViewItem Selected { get; private set; }
        public void Remove(NSTabViewItem item) => Items.Remove(item);
        public void Select(NSTabViewItem item) => Selected = item;
    }

    public class NSAlert : NSObject
    {
        public string MessageText { get; set; }
        public NSImage Icon { get; set; }

        /// <summary>Writes the alert to stderr and answers with its first button.</summary>
        public nint RunModal()
        {
            Console.Error.WriteLine("alert: " + MessageText);
            // AppKit shows the alert and blocks until a button is clicked; this stub never waits
            // and always answers as if the first button were chosen.
            return 1000;
        }
    }

    public class NSMenuItem : NSObject
    {
        public string Title { get; set; }
        public NSMenu Submenu { get; set; }
        public NSObject Target { get; set; }
        public string Action { get; set; }
        internal Action Segue { get; set; }
    }

    public class NSMenu : NSObject
    {
        public List<NSMenuItem> Items { get; } = new List<NSMenuItem>();
        public NSMenuItem ItemWithTitle(string title) => Items.FirstOrDefault(i => i.Title == title);

        /// <summary>A person's choice of the item: its segue is performed, or its action sent.</summary>
        public void PerformActionForItem(nint index)
        {
            var item = Items[(int)index];
            if (item.Segue != null) item.Segue();
            else NSApplication.SharedApplication.SendAction(item.Action, item.Target, item);
        }
    }
}

namespace WebKit
{
    public class WKWebView : AppKit.NSView
    {
        public string HtmlString { get; private set; }
        public bool AllowsLinkPreview { get; set; }
        /// <summary>
        /// The HTML is only stored and baseUrl is ignored; WKWebView parses and renders the page
        /// asynchronously.
        /// </summary>
        public void LoadHtmlString(string html, Foundation.NSUrl baseUrl) => HtmlString = html;
    }
}

namespace CoreGraphics
{
    public struct CGSize
    {
        public CGSize(double width, double height) { Width = width; Height = height; }
        public double Width { get; set; }
        public double Height { get; set; }
    }

    public struct CGRect
    {
        public CGRect(double x, double y, double width, double height) { X = x; Y = y; Width = width; Height = height; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
    }
}
