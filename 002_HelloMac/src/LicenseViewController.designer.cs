using Foundation;

namespace Hello_Mac
{
    partial class LicenseViewController
    {
        [Outlet]
        AppKit.NSButton _buttonExit { get; set; }

        [Outlet]
        AppKit.NSButton _buttonOK { get; set; }

        [Outlet]
        AppKit.NSButton _checkBoxAcceptLicence { get; set; }

        [Outlet]
        AppKit.NSTextView _licenseTextView { get; set; }

        [Outlet]
        AppKit.NSUserDefaultsController _userDefaultsController { get; set; }

        partial void _buttonOkAction (AppKit.NSButton sender);

        partial void _buttonQuitAction (AppKit.NSButton sender);

        partial void _checkBoxAcceptAction (AppKit.NSButton sender);

        void ReleaseDesignerOutlets ()
        {
            if (_buttonExit != null) {
                _buttonExit.Dispose ();
                _buttonExit = null;
            }

            if (_buttonOK != null) {
                _buttonOK.Dispose ();
                _buttonOK = null;
            }

            if (_checkBoxAcceptLicence != null) {
                _checkBoxAcceptLicence.Dispose ();
                _checkBoxAcceptLicence = null;
            }

            if (_licenseTextView != null) {
                _licenseTextView.Dispose ();
                _licenseTextView = null;
            }

            if (_userDefaultsController != null) {
                _userDefaultsController.Dispose ();
                _userDefaultsController = null;
            }
        }
    }
}
