/*
 * Controls the main window and keeps the most recent instance in a static field. Before the window
 * loads, it blocks on a modal licence window when the first-run user default is false. Closing the
 * window quits the application. It also exposes the shared site list's contents, sort order and
 * selection under key-value coding names, so interface bindings read and write that list directly.
 */
using System;

using Foundation;
using AppKit;

namespace Hello_Mac
{
	[Register("MainWindow")]
	public class MainWindow : NSWindowController
	{

        /// <summary>
        /// Set by the handle constructor, so it is null until the storyboard creates this
        /// controller, and afterwards refers to the most recently created one.
        /// </summary>
        static MainWindow _instance;
        internal static MainWindow Instance => _instance;

        // ctor to be used when creating by script
        public MainWindow(IntPtr handle) : base(handle)
        {
            _instance = this;
        }

        public override void WindowWillLoad()
        {
            base.WindowWillLoad();

            // RunModalForWindow returns only once the modal session is stopped, so window loading
            // waits until the licence window is dismissed.
            if (!MacUserDefaults.Instance.AppFirstRun)
            {
                var licencePopup = NSStoryboard.FromName("Main", null).InstantiateControllerWithIdentifier("LicenseWindowController") as NSWindowController;
                NSApplication.SharedApplication.RunModalForWindow(licencePopup.Window);
            }


        }

        public override void WindowDidLoad()
        {
            var firstRun = MacUserDefaults.Instance.AppFirstRun;
            base.WindowDidLoad();
        }



        public override void Close()
        {
            // Ends any running modal session before terminating, so closing the main window exits
            // the application instead of only hiding the window; base Close is not called.
            NSApplication.SharedApplication.StopModal();
            NSApplication.SharedApplication.Terminate(null);
        }

        #region Bindings
        [Export("SiteListArray")]
        internal NameUrlModelArray SiteListArray => DataSiteInfo.SiteNameUrlModelArray;
        const string __SiteListArray = "SiteListArray";

        [Export("SortDescriptors")]
        public NSSortDescriptor[] SortDescriptors
        {
            get { return DataSiteInfo.SiteNameUrlModelArray.SortDescriptors; }
            set
            {
                // The will/did change pair around the assignment lets bound controls observing
                // SortDescriptors pick up the new order.
                WillChangeValue(__SortDescriptors);
                DataSiteInfo.SiteNameUrlModelArray.SortDescriptors = value;
                DidChangeValue(__SortDescriptors);
            }
        }
        const string __SortDescriptors = "SortDescriptors";

        [Export("SelectionIndexes")]
        public NSMutableIndexSet SelectionIndexes
        {
            get { return DataSiteInfo.SiteNameUrlModelArray.SelectedIndexes; }
            set
            {
                WillChangeValue(__SelectionIndexes);
                DataSiteInfo.SiteNameUrlModelArray.SelectedIndexes = value;
                DidChangeValue(__SelectionIndexes);
            }
        }
        const string __SelectionIndexes = "SelectionIndexes";

        const string __SelectedSite = "SelectedSite";
        const string __SelectedSiteName = "SelectedSiteName";

        #endregion Bindings

        #region outlets
        [Outlet]
        NSUserDefaultsController _sharedUserDefaultsController { get; set; }

        void ReleaseDesignerOutlets()
        {
            if (_sharedUserDefaultsController != null)
            {
                _sharedUserDefaultsController.Dispose();
                _sharedUserDefaultsController = null;
            }
        }
        #endregion outlets
    }
}
