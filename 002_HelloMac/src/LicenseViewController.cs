/*
 * Runs the license screen. If the stored first-run flag is already set, it accepts on its own and
 * hides itself. Otherwise it shows the license text and enables OK only while the accept box is
 * checked. Accepting sets the flag, closes the license window through its static instance, ends
 * the modal session and shows the main window.
 */
using System;
using CoreGraphics;
using Foundation;
using AppKit;

namespace Hello_Mac
{
    [Register ("LicenseViewController")]
    public partial class LicenseViewController : NSViewController
    {
        public LicenseViewController (IntPtr handle) : base (handle)
        {
        }

        public override void ViewDidLoad ()
        {
            base.ViewDidLoad ();

            bool     appFirstRun = MacUserDefaults.Instance.AppFirstRun;

            // The checkbox and OK button mirror the flag, so the automatic path below runs with an
            // accepted, enabled state.
            _checkBoxAcceptLicence.State = appFirstRun ? NSCellStateValue.On : NSCellStateValue.Off;
            _buttonOK.Enabled = appFirstRun ? true : false;
            // A zero size keeps the auto-accepted view from taking any space; otherwise the view
            // asks for 604 by 447 points.
            PreferredContentSize = appFirstRun ? new CGSize(0, 0) : new CGSize(604, 447);
            if (appFirstRun)
            {
                // Calling the OK handler directly reuses the accept path, so the window closes and
                // the main window opens without user input.
                _buttonOkAction (_buttonOK);
                View.Hidden = true;
            }
            else
            {
                _licenseTextView.Font = NSFont.MonospacedDigitSystemFontOfSize (14.0f, 0);
                _licenseTextView.Value = LicenseInfo.LicenseText;
            }
        }

        void OpenMainWindow()
        {
            // The modal session that presented the license must end before the main window is
            // shown. An existing main window is reused; otherwise one is created from the Main
            // storyboard.
            NSApplication.SharedApplication.StopModal ();
            var     mainWindow = MainWindow.Instance;

            if (mainWindow != null)
            {
                mainWindow.ShowWindow (NSApplication.SharedApplication);
            }
            else
            {
                var mainController = NSStoryboard.FromName ("Main", null).InstantiateControllerWithIdentifier ("MainWindowController") as NSWindowController;

                mainController.ShowWindow (NSApplication.SharedApplication);
                mainController.Window.MakeKeyAndOrderFront (NSApplication.SharedApplication);
            }
        }

        [Action ("_buttonOkAction:")]
        partial void _buttonOkAction (NSButton sender)
        {
                MacUserDefaults.Instance.AppFirstRun = true;
                LicenseWindowController._instance?.Close ();
                OpenMainWindow ();
        }

        [Action ("_buttonQuitAction:")]
        partial void _buttonQuitAction (NSButton sender)
        {
                NSApplication.SharedApplication.Terminate (this);
        }

        [Action ("_checkBoxAcceptAction:")]
        partial void _checkBoxAcceptAction (NSButton sender)
        {
            // OK is enabled exactly while the box is checked.
            _buttonOK.Enabled = _checkBoxAcceptLicence.State == NSCellStateValue.On;
        }
    }
}
