using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using AppKit;
using Foundation;
using Hello_Mac;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HelloMac.Tests
{
    /// <summary>The notes service replacement on 127.0.0.1, started once for all tests.</summary>
    public static class NotesService
    {
        static readonly Lazy<string> _url = new Lazy<string>(Start);

        public static string Url => _url.Value;

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        static string Start()
        {
            var bin = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd('/'));
            var root = bin.Parent.Parent.Parent.Parent.FullName;
            var dll = Path.Combine(root, "stubs/NotesService/bin", bin.Parent.Name, bin.Name, "NotesService.dll");
            int port = FreePort();
            var process = Process.Start(new ProcessStartInfo("dotnet") { ArgumentList = { dll, "--urls", $"http://127.0.0.1:{port}", Path.Combine(root, "stubs/NotesService/notes.json") }, RedirectStandardOutput = true });
            AppDomain.CurrentDomain.ProcessExit += (s, e) => process.Kill();
            using var http = new HttpClient();
            for (int i = 0; i < 100; i++)
            {
                try { http.GetAsync($"http://127.0.0.1:{port}/").Wait(); break; } catch { Thread.Sleep(100); }
            }
            return $"http://127.0.0.1:{port}/iCanardJsonSvc.svc";
        }
    }

    /// <summary>
    /// Runs the app by its own Main on the stand-in host, on a thread of its own, with a user-defaults
    /// file of the test's own whose default site is the notes service replacement. The test acts as a
    /// person would, through the main thread.
    /// </summary>
    public sealed class AppDriver : IDisposable
    {
        readonly StringWriter _log = new StringWriter();
        readonly Thread _thread;
        public readonly string DefaultsFile;

        public AppDriver(string defaultsFile = null, params string[] args)
        {
            DefaultsFile = defaultsFile ?? Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".json");
            if (defaultsFile == null)
                File.WriteAllText(DefaultsFile, $"{{\"defaultSiteUrl\":\"{NotesService.Url}\"}}");
            Environment.SetEnvironmentVariable("NSUSERDEFAULTS_FILE", DefaultsFile);
            // A new process starts with no site chosen.
            OneNoteServiceAccess.ServiceBaseUrl = null;
            OneNoteServiceAccess.DefaultSiteUrl = null;
            Console.SetError(TextWriter.Synchronized(_log));
            _thread = new Thread(() => typeof(AppDelegate).Assembly.EntryPoint.Invoke(null, new object[] { args }));
            _thread.Start();
            Assert.True(SpinWait.SpinUntil(() => Log.Contains("window shown") || !_thread.IsAlive, 20000), Log);
        }

        /// <summary>Starts on a first run and accepts the licence through its window.</summary>
        public static AppDriver StartAccepted(params string[] args)
        {
            var app = new AppDriver(null, args);
            var licence = app.Controller<LicenseViewController>("Licence");
            app.On(() => app.Outlet<NSButton>(licence, "_checkBoxAcceptLicence").PerformClick(null));
            app.On(() => app.Outlet<NSButton>(licence, "_buttonOK").PerformClick(null));
            app.WaitFor(() => app.Window("HelloMac") != null);
            app.TreeLoaded();
            return app;
        }

        public string Log => _log.ToString();
        public bool Ended => _thread.Join(20000);

        /// <summary>Runs on the app's main thread, between its events.</summary>
        public T On<T>(Func<T> read)
        {
            if (Thread.CurrentThread == _thread) return read();
            T result = default;
            Exception error = null;
            using var done = new ManualResetEventSlim();
            NSApplication.SharedApplication.BeginInvokeOnMainThread(() =>
            {
                // The stand-in's Terminate never returns: it ends the app's loop.
                try { result = read(); } catch (Exception e) when (e.GetType().Name != "TerminateException") { error = e; } finally { done.Set(); }
            });
            Assert.True(done.Wait(20000), "the main thread did not answer; log:\n" + Log);
            if (error != null) throw new Exception("on the main thread", error);
            return result;
        }

        public void On(Action act) => On(() => { act(); return 0; });

        public void WaitFor(Func<bool> condition, Func<string> shown = null)
        {
            var watch = Stopwatch.StartNew();
            while (!(_thread.IsAlive ? On(condition) : condition()))
            {
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(20), "timed out: " + (shown == null ? "" : On(shown)) + "\nlog:\n" + Log);
                Thread.Sleep(50);
            }
        }

        public NSWindow Window(string title) =>
            On(() => NSApplication.SharedApplication.Windows.LastOrDefault(w => w.IsVisible && w.Title == title));

        public T Controller<T>(string windowTitle) where T : NSViewController
        {
            WaitFor(() => Window(windowTitle) != null);
            var content = Window(windowTitle).ContentViewController;
            return content as T ?? content.ChildViewControllers.OfType<T>().First();
        }

        public T Outlet<T>(object owner, string name) =>
            (T)owner.GetType().GetProperty(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);

        public void Menu(string title) => On(() =>
        {
            var menu = NSApplication.SharedApplication.MainMenu.Items[0].Submenu;
            menu.PerformActionForItem(menu.Items.IndexOf(menu.ItemWithTitle(title)));
        });

        /// <summary>Types the text in a text field and presses Enter.</summary>
        public void Type(NSCell cell, string text) => On(() => { cell.StringValue = text; cell.PerformClick(null); });

        public void TreeLoaded()
        {
            var command = Controller<SplitViewCommandController>("HelloMac");
            WaitFor(() => Outlet<NSButton>(command, "_refreshButton").Enabled);
        }

        /// <summary>
        /// Clicks while the app points at a site that takes requests and answers none until it is let go,
        /// so the click's load ends, on an error, after the later ones.
        /// </summary>
        public Action ClickOnHeldSite(Action click)
        {
            var held = new TcpListener(IPAddress.Loopback, 0);
            held.Start();
            OneNoteServiceAccess.ServiceBaseUrl = $"http://127.0.0.1:{((IPEndPoint)held.LocalEndpoint).Port}/iCanardJsonSvc.svc";
            click();
            WaitFor(() => held.Pending());
            OneNoteServiceAccess.ServiceBaseUrl = NotesService.Url;
            return () =>
            {
                held.Stop();
                WaitFor(() => OneNoteServiceAccess.LastServiceStatusMessage.StartsWith("Erreur du service"));
                Thread.Sleep(300);
            };
        }

        public string[] Names(NSArrayController controller, string key = "Name") =>
            On(() => controller.ArrangedObjects().Select(o => NSObject.ValueForKeyPath(o, key)?.ToString()).ToArray());

        /// <summary>Clicks the row whose value under the key is the text.</summary>
        public void SelectRow(NSTableView table, string text, string key = "Name") => On(() =>
        {
            var rows = table.RowObjects.ToList();
            table.SelectRow(rows.FindIndex(o => NSObject.ValueForKeyPath(o, key)?.ToString() == text), false);
        });

        public void Dispose()
        {
            if (_thread.IsAlive)
                NSApplication.SharedApplication.BeginInvokeOnMainThread(() => NSApplication.SharedApplication.Terminate(null));
            _thread.Join(20000);
        }
    }
}
