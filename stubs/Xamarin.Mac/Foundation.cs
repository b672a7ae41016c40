// Stand-in for Xamarin.Mac's Foundation namespace, written for the app's calls only: plain state,
// no Objective-C runtime. NSUserDefaults keeps its values in a JSON file (see NSUserDefaults).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace Foundation
{
    [AttributeUsage(AttributeTargets.Class)]
    public class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Constructor)]
    public class ExportAttribute : Attribute
    {
        public ExportAttribute(string selector) { Selector = selector; }
        public string Selector { get; }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public class OutletAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Method)]
    public class ActionAttribute : ExportAttribute
    {
        public ActionAttribute(string selector) : base(selector) { }
    }

    public class NSObject : IDisposable
    {
        /// <summary>Bindings made by the storyboard: binding name to (observed object, key path).</summary>
        internal readonly Dictionary<string, (object Target, string KeyPath)> Bindings = new Dictionary<string, (object, string)>();

        public NSObject() { }
        /// <summary>
        /// The handle is ignored here; in Xamarin.Mac this constructor wraps the native object at
        /// that handle.
        /// </summary>
        public NSObject(IntPtr handle) { }

        public virtual void AwakeFromNib() { }
        /// <summary>
        /// These have empty bodies, so nothing is told of the change; in Foundation they notify
        /// key-value observers, AppKit bindings among them.
        /// </summary>
        public void WillChangeValue(string key) { }
        public void DidChangeValue(string key) { }
        /// <summary>
        /// This cancels nothing in the stub, whereas Foundation cancels requests queued with
        /// performSelector:withObject:afterDelay: for the target.
        /// </summary>
        public static void CancelPreviousPerformRequest(NSObject target) { }
        public void Dispose() { Dispose(true); }
        protected virtual void Dispose(bool disposing) { }

        public void InvokeOnMainThread(Action action) => AppKit.NSApplication.Loop.Invoke(action);
        public void BeginInvokeOnMainThread(Action action) => AppKit.NSApplication.Loop.Post(action);

        /// <summary>Reads a key through the [Export] names, as key-value coding does.</summary>
        public static object ValueForKeyPath(object obj, string keyPath)
        {
            foreach (var key in keyPath.Split('.'))
            {
                if (obj == null) return null;
                if (key == "self") continue;
                if (key == "arrangedObjects" && obj is AppKit.NSArrayController controller)
                {
                    obj = controller.ArrangedObjects();
                    continue;
                }
                var type = obj.GetType();
                const BindingFlags all = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy;
                var property = type.GetProperties(all).FirstOrDefault(p => p.GetCustomAttribute<ExportAttribute>()?.Selector == key)
                               ?? type.GetProperty(key, all);
                // A key with no matching property gives null here, whereas Foundation's
                // valueForKeyPath: raises NSUndefinedKeyException.
                obj = property?.GetValue(property.GetMethod.IsStatic ? null : obj);
            }
            return obj;
        }

        internal object BoundValue(string binding) =>
            Bindings.TryGetValue(binding, out var b) ? ValueForKeyPath(b.Target, b.KeyPath) : null;
    }

    public class NSNotification : NSObject { }

    public class NSCoder : NSObject { }

    public class NSBundle : NSObject { }

    public class NSUrl : NSObject
    {
        /// <summary>As in Foundation, an empty string makes no URL, and the constructor throws.</summary>
        public NSUrl(string url)
        {
            if (url == "") throw new Exception("NSUrl: an empty string is no URL");
            AbsoluteString = url;
        }
        public string AbsoluteString { get; }
    }

    public class NSArray : NSObject
    {
        internal readonly List<NSObject> Items = new List<NSObject>();

        public virtual nuint Count => (nuint)Items.Count;

        public T GetItem<T>(nuint index) where T : NSObject => (T)Items[(int)index];

        /// <summary>
        /// The objects of an array as Cocoa sees them: through an exported objectAtIndex: where the
        /// class overrides it, else its own items.
        /// </summary>
        internal static IList<NSObject> ToList(object array)
        {
            if (array is NSObject[] objects) return objects;
            if (!(array is NSArray a)) return new List<NSObject>();
            var at = a.GetType().GetMethods().FirstOrDefault(m => m.GetCustomAttribute<ExportAttribute>()?.Selector == "objectAtIndex:");
            if (at == null) return a.Items.ToList();
            var list = new List<NSObject>();
            for (nuint i = 0; i < a.Count; i++)
                list.Add((NSObject)at.Invoke(a, new object[] { (nint)i }));
            return list;
        }
    }

    public class NSMutableArray : NSArray
    {
        public void Add(NSObject obj) => Items.Add(obj);
        public void RemoveAllObjects() => Items.Clear();
    }

    public class NSIndexSet : NSObject
    {
        internal readonly SortedSet<nuint> Indexes = new SortedSet<nuint>();

        public nuint Count => (nuint)Indexes.Count;
        /// <summary>
        /// An empty set gives nuint.MaxValue here, whereas Foundation returns NSNotFound, the
        /// largest signed NSInteger.
        /// </summary>
        public nuint FirstIndex => Indexes.Count == 0 ? nuint.MaxValue : Indexes.Min;

        public static NSIndexSet FromArray(nuint[] items)
        {
            var set = new NSIndexSet();
            foreach (var i in items) set.Indexes.Add(i);
            return set;
        }
    }

    public class NSMutableIndexSet : NSIndexSet
    {
        public void Add(nuint index) => Indexes.Add(index);
        public void Clear() => Indexes.Clear();
    }

    public class NSSortDescriptor : NSObject
    {
        public NSSortDescriptor(string key, bool ascending) { Key = key; Ascending = ascending; }
        public string Key { get; }
        public bool Ascending { get; }
    }

    /// <summary>
    /// Keeps the values in a JSON file: the path in NSUSERDEFAULTS_FILE, else
    /// ~/.config/HelloMac/userdefaults.json. The file is read on first use and written on Synchronize.
    /// </summary>
    public class NSUserDefaults : NSObject
    {
        static NSUserDefaults _standard;
        readonly string _path;
        readonly Dictionary<string, JsonElement> _values;

        NSUserDefaults(string path)
        {
            _path = path;
            _values = File.Exists(path)
                ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(path))
                : new Dictionary<string, JsonElement>();
        }

        public static NSUserDefaults StandardUserDefaults =>
            _standard ??= new NSUserDefaults(Environment.GetEnvironmentVariable("NSUSERDEFAULTS_FILE")
                ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "HelloMac", "userdefaults.json"));

        /// <summary>Each launch reads the file again, as a new process would.</summary>
        internal static void ResetStandardUserDefaults() => _standard = null;

        /// <summary>
        /// Only a stored JSON true reads as true here, whereas Foundation's boolForKey: also reads
        /// nonzero numbers and strings such as YES or 1 as true.
        /// </summary>
        public bool BoolForKey(string key) => _values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.True;
        public string StringForKey(string key) => _values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;
        public void SetBool(bool value, string key) => _values[key] = JsonSerializer.SerializeToElement(value);
        public void SetString(string value, string key) => _values[key] = JsonSerializer.SerializeToElement(value);

        public bool Synchronize()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(_path)));
            File.WriteAllText(_path, JsonSerializer.Serialize(_values));
            return true;
        }
    }
}
