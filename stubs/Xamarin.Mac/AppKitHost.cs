// Stand-in for the host's part of AppKit: the application and its run loop, windows, window and view
// controllers. NSApplication.Main reads Info.plist, loads the main storyboard and runs a main-thread
// loop (with a SynchronizationContext, so awaits come back to it) until Terminate. Each window shown
// or closed writes one line to stderr.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using CoreGraphics;
using Foundation;

namespace AppKit
{
    /// <summary>The main thread's queue of work; Run takes from it until its condition ends.</summary>
    internal class MainLoop : SynchronizationContext
    {
        readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        internal Thread Thread;

        public override void Post(SendOrPostCallback d, object state) => Post(() => d(state));
        public override void Send(SendOrPostCallback d, object state) => Invoke(() => d(state));

        public void Post(Action action) => _queue.Add(action);

        public void Invoke(Action action)
        {
            if (Thread.CurrentThread == Thread || Thread == null) { action(); return; }
            Exception error = null;
            using var done = new ManualResetEventSlim();
            Post(() => { try { action(); } catch (Exception e) when (!(e is TerminateException)) { error = e; } finally { done.Set(); } });
            done.Wait();
            if (error != null) throw new TargetInvocationException(error);
        }

        public void Run(Func<bool> goOn)
        {
            while (goOn())
            {
                if (!_queue.TryTake(out var action, 50)) continue;
                try { action(); }
                catch (TerminateException) { throw; }
                catch (Exception e) { Console.Error.WriteLine("exception: " + e); }
            }
        }
    }

    internal class TerminateException : Exception { }

    public class NSApplicationDelegate : NSObject
    {
        public virtual void DidFinishLaunching(NSNotification notification) { }
        public virtual void WillTerminate(NSNotification notification) { }
        public virtual bool ApplicationShouldTerminateAfterLastWindowClosed(NSApplication sender) => false;
        public virtual bool ApplicationShouldHandleReopen(NSApplication sender, bool hasVisibleWindows) => true;
    }

    public class NSApplication : NSResponder
    {
        internal static MainLoop Loop = new MainLoop();
        int _modalDepth, _stopModal;
        bool _lastWindowCheckPosted;

        public static NSApplication SharedApplication { get; private set; }
        public NSApplicationDelegate Delegate { get; set; }
        public NSMenu MainMenu { get; set; }
        public List<NSWindow> Windows { get; } = new List<NSWindow>();

        public static void Init() => SharedApplication = new NSApplication();

        /// <summary>
        /// Loads Info.plist's main storyboard (delegate and initial window controller), shows the
        /// initial window, sends DidFinishLaunching, then runs the loop until Terminate.
        /// </summary>
        public static void Main(string[] args)
        {
            var app = SharedApplication;
            Loop = new MainLoop { Thread = Thread.CurrentThread };
            SynchronizationContext.SetSynchronizationContext(Loop);
            NSUserDefaults.ResetStandardUserDefaults();
            try
            {
                var plist = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Info.plist")).Descendants("key")
                    .First(k => k.Value == "NSMainStoryboardFile").ElementsAfterSelf().First().Value;
                var storyboard = NSStoryboard.FromName(plist, null);
                var initial = storyboard.InstantiateApplication(app);
                (initial as NSWindowController)?.ShowWindow(app);
                app.Delegate?.DidFinishLaunching(new NSNotification());
                Loop.Run(() => true);
            }
            catch (TerminateException) { }
            Console.Error.WriteLine("application terminated");
        }

        [Export("terminate:")]
        public void Terminate(NSObject sender)
        {
            Delegate?.WillTerminate(new NSNotification());
            // Unlike AppKit, which asks the delegate's applicationShouldTerminate: and then ends
            // the process, this stub skips that question and throws TerminateException, which
            // unwinds every nested Run up to the catch in Main.
            throw new TerminateException();
        }

        /// <summary>Shows the window and runs a nested loop until StopModal.</summary>
        public nint RunModalForWindow(NSWindow window)
        {
            window.MakeKeyAndOrderFront(this);
            int depth = ++_modalDepth;
            try { Loop.Run(() => _stopModal < depth); }
            finally { _stopModal = Math.Min(_stopModal, depth - 1); _modalDepth--; }
            // This stub always returns 0, whereas AppKit returns NSModalResponseStop after
            // stopModal, or the code given to stopModalWithCode:.
            return 0;
        }

        public void StopModal()
        {
            if (_modalDepth > 0) _stopModal = _modalDepth;
        }

        /// <summary>A click on the Dock icon: the delegate is asked to reopen.</summary>
        public void Reopen() => Delegate?.ApplicationShouldHandleReopen(this, Windows.Any(w => w.IsVisible));

        /// <summary>Sends an action to the method its target exports under the selector.</summary>
        internal void SendAction(string selector, NSObject target, NSObject sender)
        {
            if (selector == null) return;
            // A null target goes straight to the application here, whereas AppKit walks the
            // responder chain from the key window's first responder.
            target ??= this;
            var method = target.GetType().GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                .FirstOrDefault(m => m.GetCustomAttributes<ExportAttribute>().Any(a => a.Selector == selector));
            if (method == null) throw new MissingMethodException(target.GetType().Name, selector);
            var type = method.GetParameters()[0].ParameterType;
            object arg = type.IsInstanceOfType(sender) ? sender
                : sender is NSControl control && type.IsInstanceOfType(control.Cell) ? control.Cell
                : sender is NSCell cell ? cell.ControlView : null;
            try { method.Invoke(target, new[] { arg }); }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        /// <summary>As AppKit, the last-window-closed check runs after the current action.</summary>
        internal void WindowClosed()
        {
            if (_lastWindowCheckPosted) return;
            _lastWindowCheckPosted = true;
            Loop.Post(() =>
            {
                _lastWindowCheckPosted = false;
                if (!Windows.Any(w => w.IsVisible) && Delegate != null && Delegate.ApplicationShouldTerminateAfterLastWindowClosed(this))
                    Terminate(this);
            });
        }
    }

    public class NSWindow : NSResponder
    {
        NSViewController _content;

        public string Title { get; set; }
        public bool IsVisible { get; private set; }
        public NSWindowController WindowController { get; internal set; }

        public NSViewController ContentViewController
        {
            get => _content;
            set { _content = value; if (value != null) value.View.Window = this; }
        }

        public void MakeKeyAndOrderFront(NSObject sender)
        {
            if (IsVisible) return;
            IsVisible = true;
            var app = NSApplication.SharedApplication;
            if (!app.Windows.Contains(this)) app.Windows.Add(this);
            Console.Error.WriteLine($"window shown: {Title}");
            _content?.Appear();
        }

        /// <summary>Hides the window without closing it.</summary>
        public void OrderOut(NSObject sender) => IsVisible = false;

        public void Close()
        {
            if (!IsVisible) return;
            IsVisible = false;
            Console.Error.WriteLine($"window closed: {Title}");
            NSApplication.SharedApplication.WindowClosed();
        }

        /// <summary>A click on the window's close button.</summary>
        public void PerformClose(NSObject sender) => Close();
    }

    public class NSWindowController : NSResponder
    {
        NSWindow _window;
        bool _loading;
        internal Func<NSWindow> WindowLoader;

        public NSWindowController() { }
        public NSWindowController(IntPtr handle) : base(handle) { }

        /// <summary>Loads the window on first use: WindowWillLoad, the window and its content, WindowDidLoad.</summary>
        public NSWindow Window
        {
            get
            {
                if (_window == null && WindowLoader != null && !_loading)
                {
                    _loading = true;
                    WindowWillLoad();
                    _window = WindowLoader();
                    _window.WindowController = this;
                    WindowDidLoad();
                    _loading = false;
                }
                return _window;
            }
        }

        public NSViewController ContentViewController => Window?.ContentViewController;

        public virtual void WindowWillLoad() { }
        public virtual void WindowDidLoad() { }
        public virtual void ShowWindow(NSObject sender) => Window?.MakeKeyAndOrderFront(sender);
        public virtual void Close() => _window?.Close();
    }

    public class NSViewController : NSResponder
    {
        bool _viewLoaded;
        NSView _view;

        public NSViewController() { }
        public NSViewController(IntPtr handle) : base(handle) { }

        /// <summary>The first read of the view sends ViewDidLoad.</summary>
        public NSView View
        {
            get
            {
                if (!_viewLoaded && _view != null) { _viewLoaded = true; ViewDidLoad(); }
                return _view;
            }
            set => _view = value;
        }

        public List<NSViewController> ChildViewControllers { get; } = new List<NSViewController>();

        public virtual CGSize PreferredContentSize { get; set; }
        public virtual CGSize PreferredMaximumSize => PreferredContentSize;
        public virtual CGSize PreferredMinimumSize => PreferredContentSize;

        public virtual void ViewDidLoad() { }
        public virtual void ViewWillAppear() { }
        public virtual void ViewDidLayout() { }
        public virtual void ViewWillDisappear() { }

        internal void Appear()
        {
            ViewWillAppear();
            foreach (var child in ChildViewControllers) child.Appear();
            ViewDidLayout();
        }
    }

    public class NSSplitViewController : NSViewController { }
}
