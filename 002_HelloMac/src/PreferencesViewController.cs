/*
 * Controls the preferences view and binds the shared site list, its sort order and its selection
 * through key-value coding names. On load it makes the array controller re-sort automatically and
 * hides the advanced tab outside the development environment. It also keeps the combo box
 * selection tied to the stored default site index. The validate button checks a custom name and
 * address, then adds them to the shared list and makes the address the service base URL. It then
 * refreshes the split view's site list and closes the window.
 */
using System;
using System.Collections.Generic;

using AppKit;
using CoreGraphics;
using Foundation;

namespace Hello_Mac
{
	[Register("PreferencesViewController")]
	public class PreferencesViewController : NSViewController
    {
		public PreferencesViewController(IntPtr handle) : base(handle)	{}

		#region bindings
		/// <summary>
		/// The constant's value matches the SitesArray export, which is the key announced when a
		/// custom site is added.
		/// </summary>
		const string __SiteListArray = "SitesArray";

		[Export("SitesArray")]
		public NameUrlModelArray SitesArray
		{
			get
			{
				System.Threading.Tasks.Task.Delay(500);
				return DataSiteInfo.SiteNameUrlModelArray;
			}
		}

		[Export("SortDescriptors")]
		public NSSortDescriptor[] SortDescriptors
		{
			get { return DataSiteInfo.SiteNameUrlModelArray.SortDescriptors; }
			set
			{
				WillChangeValue(__SortDescriptors);
				DataSiteInfo.SiteNameUrlModelArray.SortDescriptors = value;
				DidChangeValue(__SortDescriptors );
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
				DidChangeValue(__SelectionIndexes );
			}
		}
		const string __SelectionIndexes = "SelectionIndexes";

		[Export("SelectedSite")]
		public NameUrlModel SelectedSite => DataSiteInfo.SiteNameUrlModelArray.SelectedItem?.MacObject;
		const string __SelectedSite = "SelectedSite";

		[Export("SelectedSiteName")]
		public string SelectedSiteName => SelectedSite?.SiteName;
		const string __SelectedSiteName = "SelectedSiteName";

		#endregion bindings

		/// <summary>
		/// One size serves as minimum, maximum and preferred content size, and the preferred-size
		/// setter ignores assigned values, so the view keeps a single 460 by 182 size.
		/// </summary>
		CoreGraphics.CGSize _viewSize = new CGSize(460, 182);
		protected string _aboutString = "";
		public string AboutString {
			get { return this._aboutString; }
			private set { this._aboutString = value;}
		}

		#region override Nsview
		public override CoreGraphics.CGSize PreferredMaximumSize => _viewSize;
		public override CoreGraphics.CGSize PreferredMinimumSize => _viewSize;
		public override CoreGraphics.CGSize PreferredContentSize { get => _viewSize; set{} }
        #endregion override Nsview

        #region constructions

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();
            // With automatic rearranging on, the controller reapplies its sort descriptors as
            // content changes; the explicit call sorts the content already present.
            this._siteListArrayController.AutomaticallyRearrangesObjects = true;
            this._siteListArrayController.RearrangeObjects();
            if (OneNoteServiceAccess.IsDevEnvironment == false)
            {
                _tabsPreferences.Remove(_tabAdvanced);
            }
            // do what you need to do after the view is loaded
            AboutString = MacUtils.GetAppVersionInfo();
			_labelVersion_multiline.Font = NSFont.SystemFontOfSize(13);
            _labelVersion_multiline.StringValue = AboutString;
			// The combo box starts on the stored default site index, and the handler added next
			// writes each later selection back to that index.
			_comboBoxSites.SelectItem(DataSiteInfo.DefaultSiteIndex);
			_comboBoxSites.SelectionChanged += _comboBoxSites_SelectionChanged;
			_tabSDefaulStartSite.ToolTip = "utilisation future !";
        }

		private void _comboBoxSites_SelectionChanged(object sender, EventArgs e)
		{
			DataSiteInfo.DefaultSiteIndex = _comboBoxSites.SelectedIndex;
		}
		#endregion constructions

		#region outlets
		[Outlet]
		NSComboBox _comboBoxSites { get; set; }

		[Outlet]
		NSTextFieldCell _customeSiteName { get; set; }

		[Outlet]
		NSTextFieldCell _customUrlText { get; set; }

		[Outlet]
		NSTextField _labelVersion_multiline { get; set; }

		[Outlet]
		NSArrayController _siteListArrayController { get; set; }

		[Outlet]
		NSTabViewItem _tabAdvanced { get; set; }

		[Outlet]
		NSTabViewItem _tabSDefaulStartSite { get; set; }

		[Outlet]
		NSTabView _tabsPreferences { get; set; }

		[Outlet]
		NSTabViewItem _tabVersion { get; set; }
		#endregion outlets

		[Action("buttonValidateCustomUrl:")]
        void buttonValidateCustomUrl(NSButton sender)
        {
            var stringUrl = _customUrlText.StringValue;
            var customName = _customeSiteName.StringValue;
			var alert = new NSAlert();
			// The checks run in order: empty address, empty name, then address shape. Each one
			// shows a single alert and returns, so only the first failure is reported; for example
			// "example.com" with a name passes the first two but fails the absolute-URI check.
			if (string.IsNullOrWhiteSpace(stringUrl))
			{
				alert.MessageText = "Merci de saisir une adresse";
				alert.Icon = NSImage.ImageNamed("error48x48.png");
				alert.RunModal();
				return;
			}

			if (string.IsNullOrWhiteSpace(customName))
			{
				alert.MessageText = "Merci de donner un nom à cette adresse";
				alert.Icon = NSImage.ImageNamed("error48x48.png");
				alert.RunModal();
				return;
			}

			if (!Uri.IsWellFormedUriString(stringUrl, UriKind.Absolute))
			{
				alert.MessageText = "Cette adresse n'est pas valide. Merci de vérifier";
				alert.Icon = NSImage.ImageNamed("error48x48.png");
				alert.RunModal();
				return;
			}

            // The change notifications bracket both the list addition and the service URL update;
            // the entry's name gets a "custom-" prefix, so "perso" is listed as "custom-perso".
            WillChangeValue(__SiteListArray);
            DataSiteInfo.SiteNameUrlModelArray.AddUrl(new NameUrlModel("custom-"+customName, stringUrl));
            Hello_Mac.OneNoteServiceAccess.ServiceBaseUrl = stringUrl;
            DidChangeValue(__SiteListArray);
            // When no split view controller instance exists, the refresh is skipped; the window
            // closes only after every update is done.
            SplitViewCommandController.Instance?.RefreshSiteList();
            this.View.Window.Close();    
        }

		/// <summary>
		/// Disposes each outlet that is set and clears its property, so a second call does nothing.
		/// </summary>
		void ReleaseDesignerOutlets()
		{
			if (_customeSiteName != null)
			{
				_customeSiteName.Dispose();
				_customeSiteName = null;
			}

			if (_customUrlText != null)
			{
				_customUrlText.Dispose();
				_customUrlText = null;
			}

			if (_labelVersion_multiline != null)
			{
				_labelVersion_multiline.Dispose();
				_labelVersion_multiline = null;
			}

			if (_siteListArrayController != null)
			{
				_siteListArrayController.Dispose();
				_siteListArrayController = null;
			}

			if (_tabAdvanced != null)
			{
				_tabAdvanced.Dispose();
				_tabAdvanced = null;
			}

			if (_tabSDefaulStartSite != null)
			{
				_tabSDefaulStartSite.Dispose();
				_tabSDefaulStartSite = null;
			}

			if (_tabsPreferences != null)
			{
				_tabsPreferences.Dispose();
				_tabsPreferences = null;
			}

			if (_tabVersion != null)
			{
				_tabVersion.Dispose();
				_tabVersion = null;
			}

			if (_comboBoxSites != null)
			{
				_comboBoxSites.Dispose();
				_comboBoxSites = null;
			}
		}
    }
}
