// Stand-in for AppKit's storyboard loading. It reads the storyboard's XML (Xcode's Cocoa storyboard
// format) as far as the app needs: scenes, storyboardIdentifier, customClass (found by [Register]
// name), outlets, actions, window content and split view items, menu items' segues and actions, and
// the bindings of array and tree controllers, tables, outline views and combo boxes. Objects of a
// scene get their outlets, actions and bindings, then AwakeFromNib.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Foundation;

namespace AppKit
{
    public class NSStoryboard : NSObject
    {
        static readonly Dictionary<string, NSStoryboard> _loaded = new Dictionary<string, NSStoryboard>();
        static readonly Dictionary<string, Type> _tags = new Dictionary<string, Type>
        {
            ["windowController"] = typeof(NSWindowController),
            ["viewController"] = typeof(NSViewController), ["splitViewController"] = typeof(NSSplitViewController),
            ["view"] = typeof(NSView), ["splitView"] = typeof(NSView), ["customView"] = typeof(NSView),
            ["button"] = typeof(NSButton), ["buttonCell"] = typeof(NSButtonCell),
            ["textField"] = typeof(NSTextField), ["textFieldCell"] = typeof(NSTextFieldCell),
            ["textView"] = typeof(NSTextView), ["comboBox"] = typeof(NSComboBox), ["comboBoxCell"] = typeof(NSComboBoxCell),
            ["tableView"] = typeof(NSTableView), ["outlineView"] = typeof(NSOutlineView), ["tableColumn"] = typeof(NSTableColumn),
            ["scrollView"] = typeof(NSScrollView), ["imageView"] = typeof(NSImageView), ["imageCell"] = typeof(NSImageCell),
            ["tabView"] = typeof(NSTabView), ["tabViewItem"] = typeof(NSTabViewItem),
            ["arrayController"] = typeof(NSArrayController), ["treeController"] = typeof(NSTreeController),
            ["userDefaultsController"] = typeof(NSUserDefaultsController), ["wkWebView"] = typeof(WebKit.WKWebView),
            ["menu"] = typeof(NSMenu), ["menuItem"] = typeof(NSMenuItem),
        };

        readonly XDocument _document;

        NSStoryboard(string path) { _document = XDocument.Load(path); }

        public static NSStoryboard FromName(string name, NSBundle bundle)
        {
            if (!_loaded.TryGetValue(name, out var storyboard))
                _loaded[name] = storyboard = new NSStoryboard(Path.Combine(AppContext.BaseDirectory, name + ".storyboard"));
            return storyboard;
        }

        public NSObject InstantiateControllerWithIdentifier(string identifier)
        {
            var element = _document.Descendants().FirstOrDefault(e => (string)e.Attribute("storyboardIdentifier") == identifier);
            // An unknown identifier gives null in this stub, whereas AppKit raises an exception.
            return element == null ? null : Instantiate(element);
        }

        /// <summary>The application scene (delegate, main menu), then the initial controller.</summary>
        internal NSObject InstantiateApplication(NSApplication app)
        {
            Instantiate(_document.Descendants("application").First(), app);
            var initial = (string)_document.Root.Attribute("initialViewController");
            return Instantiate(Element(initial));
        }

        XElement Element(string id) => _document.Descendants().First(e => (string)e.Attribute("id") == id);

        static Type ClassNamed(string name) => AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => a.GetTypes())
            .FirstOrDefault(t => t.GetCustomAttribute<RegisterAttribute>(false)?.Name == name || t.Name == name && typeof(NSObject).IsAssignableFrom(t));

        static NSObject Create(Type type)
        {
            var withHandle = type.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(IntPtr) }, null);
            return (NSObject)(withHandle != null ? withHandle.Invoke(new object[] { IntPtr.Zero }) : Activator.CreateInstance(type, true));
        }

        /// <summary>Creates the objects of the controller's scene, connects them and awakes them.</summary>
        NSObject Instantiate(XElement controller, NSApplication app = null)
        {
            var scene = controller.Parent;
            var objects = new Dictionary<string, NSObject>();
            foreach (var e in scene.Descendants())
            {
                var id = (string)e.Attribute("id");
                var custom = (string)e.Attribute("customClass");
                if (id == null || (string)e.Attribute("sceneMemberID") == "firstResponder") continue;
                if (e.Name.LocalName == "application") objects[id] = app;
                else if (custom != null) objects[id] = Create(ClassNamed(custom) ?? throw new TypeLoadException(custom));
                else if (_tags.TryGetValue(e.Name.LocalName, out var type)) objects[id] = Create(type);
            }
            foreach (var e in scene.Descendants().Where(e => e.Attribute("id") != null && objects.ContainsKey((string)e.Attribute("id"))))
                Assemble(e, objects[(string)e.Attribute("id")], objects);
            foreach (var obj in objects.Values.Where(o => o != app)) obj.AwakeFromNib();
            return objects[(string)controller.Attribute("id")];
        }

        void Assemble(XElement e, NSObject obj, Dictionary<string, NSObject> objects)
        {
            NSObject Child(string key) => e.Elements().Where(c => (string)c.Attribute("key") == key)
                .Select(c => objects.GetValueOrDefault((string)c.Attribute("id") ?? "")).FirstOrDefault();
            IEnumerable<NSObject> Items(string container) => e.Elements(container).Elements()
                .Select(c => objects.GetValueOrDefault((string)c.Attribute("id") ?? "")).Where(o => o != null);
            string title = (string)e.Attribute("title");

            switch (obj)
            {
                case NSApplication app:
                    app.MainMenu = Child("mainMenu") as NSMenu;
                    break;
                case NSViewController vc:
                    vc.View = (NSView)(Child("view") ?? Child("splitView"));
                    break;
                case NSTabView tabs:
                    tabs.Items.AddRange(Items("tabViewItems").Cast<NSTabViewItem>());
                    break;
                case NSTabViewItem item:
                    item.Label = (string)e.Attribute("label");
                    item.View = Child("view") as NSView;
                    break;
                case NSTableView table:
                    table.TableColumns.AddRange(Items("tableColumns").Cast<NSTableColumn>());
                    break;
                case NSControl control:
                    if (Child("cell") is NSCell controlCell) control.Cell = controlCell;
                    if (obj is NSButton button) button.IsCheckBox = (string)e.Element("buttonCell")?.Attribute("type") == "check";
                    if (title != null) control.StringValue = title;
                    break;
                case NSCell cell:
                    if (title != null) cell.StringValue = title;
                    if ((string)e.Attribute("state") == "on") cell.State = NSCellStateValue.On;
                    break;
                case NSTreeController tree:
                    tree.ChildrenKeyPath = (string)e.Attribute("childrenKeyPath");
                    break;
                case NSMenu menu:
                    menu.Items.AddRange(Items("items").Cast<NSMenuItem>());
                    break;
                case NSMenuItem menuItem:
                    menuItem.Title = title;
                    menuItem.Submenu = Child("submenu") as NSMenu;
                    break;
            }
            if (obj is NSView view)
                foreach (var sub in Items("subviews").OfType<NSView>()) { view.Subviews.Add(sub); sub.Superview = view; }

            foreach (var c in e.Elements("connections").Elements())
            {
                var destination = objects.GetValueOrDefault((string)c.Attribute("destination") ?? (string)c.Attribute("target") ?? "");
                switch (c.Name.LocalName)
                {
                    case "outlet":
                        SetOutlet(obj, (string)c.Attribute("property"), destination);
                        break;
                    case "action":
                        var selector = (string)c.Attribute("selector");
                        if (obj is NSMenuItem item) { item.Target = destination; item.Action = selector; }
                        else if (obj is NSControl sender) { sender.Target = destination; sender.Action = selector; }
                        else if (obj is NSCell senderCell) { senderCell.Target = destination; senderCell.Action = selector; }
                        break;
                    case "binding":
                        // The binding is only recorded as a target and key path, and nothing
                        // observes it; AppKit's bind:toObject:withKeyPath:options: keeps the bound
                        // property in step with the observed key path.
                        obj.Bindings[(string)c.Attribute("name")] = (destination, (string)c.Attribute("keyPath"));
                        break;
                    case "segue":
                        Segue(obj, c);
                        break;
                }
            }
        }

        void Segue(NSObject source, XElement segue)
        {
            var destination = Element((string)segue.Attribute("destination"));
            switch ((string)segue.Attribute("relationship") ?? (string)segue.Attribute("kind"))
            {
                case "window.shadowedContentViewController":
                    var controller = (NSWindowController)source;
                    var windowElement = segue.Parent.Parent.Element("window");
                    controller.WindowLoader = () =>
                    {
                        var window = new NSWindow { Title = (string)windowElement?.Attribute("title") };
                        window.ContentViewController = (NSViewController)Instantiate(destination);
                        return window;
                    };
                    break;
                case "splitItems":
                    var split = (NSViewController)source;
                    var child = (NSViewController)Instantiate(destination);
                    split.ChildViewControllers.Add(child);
                    child.View.Superview = split.View;
                    break;
                case "show":
                    ((NSMenuItem)source).Segue = () => ((NSWindowController)Instantiate(destination)).ShowWindow(source);
                    break;
            }
        }

        static void SetOutlet(NSObject owner, string name, NSObject value)
        {
            if (owner is NSApplication app && name == "delegate") { app.Delegate = (NSApplicationDelegate)value; return; }
            var property = owner.GetType().GetProperty(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                ?? throw new MissingMemberException(owner.GetType().Name, name);
            property.SetValue(owner, value);
        }
    }
}
