/*
 * Drives the side pane of a split view: a site combo box, a refresh button and an outline view,
 * all bound through key-value observing to the exported properties below. Site data lives in the
 * static DataSiteInfo. Picking a site stores its index there and reloads the notebooks.
 * ReloadNotebooks clears the shared _oneNoteItems array, disables the controls, fills the array on
 * a worker thread through OneNoteServiceAccess, then notifies bindings and re-enables the
 * controls. Clicks in the outline raise SelectedSectionChanged only when the selected model has
 * changed.
 */
using System;
using AppKit;
using Foundation;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace Hello_Mac
{
    // view controller of split view controller
    [Register("SplitViewCommandController")]
    public class SplitViewCommandController : NSViewController
    {
        /// <summary>
        /// Set by each constructor call, so Instance returns the most recently created controller.
        /// </summary>
        static SplitViewCommandController _instance;

        /// <summary>
        /// Static events, so subscribers need no reference to a controller; handlers receive no
        /// sender.
        /// </summary>
        public static event SelectedSectionChangedHandler SelectedSectionChanged;
        public static event ReloadingNotebooksHandler ReloadingNotebooks;

        /// <summary>
        /// Root collection behind OneNoteModelArray; reloads clear and refill this same instance
        /// rather than replacing it.
        /// </summary>
        NSMutableArray _oneNoteItems = new NSMutableArray();

        [Export("OneNoteModelArray")]
        public NSArray OneNoteModelArray { get { return _oneNoteItems; } }

        internal static SplitViewCommandController Instance { get { return _instance; } }

        public SplitViewCommandController(System.IntPtr handle) : base (handle) { _instance = this; }

        public override void ViewDidLoad()
        {
            base.ViewDidLoad();

            if (_siteListArrayController != null)
            {
                // Lazy fetching is switched on before RearrangeObjects so the rearrangement runs
                // with it in effect.
                _siteListArrayController.UsesLazyFetching = true;
                _siteListArrayController.RearrangeObjects();
            }
            _refreshButton.ToolTip = "actualiser les carnets de notes.";

            // Restores the stored site index first, then subscribes, so later user choices are
            // saved and trigger a reload.
            _comboBoxSitesMain.SelectItem(DataSiteInfo.SelectedSiteIndex);
            _comboBoxSitesMain.SelectionChanged += _comboBoxSites_SelectionChanged;
        }

        private void _comboBoxSites_SelectionChanged(object sender, EventArgs e)
        {
            // The index is written to the shared DataSiteInfo before reloading, so the new
            // selection is already recorded when the reload starts.
            DataSiteInfo.SelectedSiteIndex = _comboBoxSitesMain.SelectedIndex;
            ReloadNotebooks();
        }

        string CurrentSiteName { get { return DataSiteInfo.CurrentSiteName; } }

        const string __SiteListArray = "MainSitesArray";
        internal void RefreshSiteList()
        {
            // Brackets with Will/DidChangeValue so observers bound to MainSitesArray read it again
            // and get a fresh wrapper.
            WillChangeValue(__SiteListArray);
            Task.Delay(500);
            DidChangeValue(__SiteListArray);

            _comboBoxSitesMain.SelectItem(DataSiteInfo.SelectedSiteIndex);
        }

        [Export("MainSitesArray")]
        public NameUrlModelArray MainSitesArray { get { return new NameUrlModelArray() { ItemList = DataSiteInfo.SiteList }; } }

        const string __SelectionIndexes = "SelectionIndexes2";
        [Export("SelectionIndexes2")]
        public NSMutableIndexSet SelectedIndexes
        {
            get { return DataSiteInfo.SiteNameUrlModelArray.SelectedIndexes; }
            set
            {
                // The Will/Did pair around the store tells bound controls that SelectionIndexes2
                // changed.
                WillChangeValue(__SelectionIndexes);
                DataSiteInfo.SiteNameUrlModelArray.SelectedIndexes = value;
                DidChangeValue(__SelectionIndexes);
            }
        }

        const string __SelectedSite = "SelectedSite";
        [Export("SelectedSite")]
        public NameUrlModel SelectedSite { get { return DataSiteInfo.SiteNameUrlModelArray.SelectedItem?.MacObject; } }

        const string __SelectedSiteName = "SelectedSiteName";
        [Export("SelectedSiteName")]
        public string SelectedSiteName { get { return SelectedSite?.SiteName; } }

        public override void ViewWillAppear()
        {
            base.ViewWillAppear();
            outlineView.WillDisplayCell += OutlineView_WillDisplayCell;
        }

        void OutlineView_WillDisplayCell(object sender, NSTableViewCellEventArgs e)
        {
        }

         public override void AwakeFromNib()
        {
            base.AwakeFromNib();
            // Runs the first load once the nib has connected the outlets that ReloadNotebooks
            // touches.
            ReloadNotebooks();
        }
  
        async void ReloadNotebooks()
        {
            // Emptying the array first means the home node added below is always at index 0.
            _oneNoteItems.RemoveAllObjects();

            _comboBoxSitesMain.Enabled = false;
            _refreshButton.Enabled = false;
            outlineView.Enabled = false;

            // ReloadingNotebooks is raised twice per reload, once before the load and once after
            // it.
            if (ReloadingNotebooks != null)
                ReloadingNotebooks();

            _imageLoading.Hidden = false;
            outlineView.Hidden = true;

            // A fresh home node, already expanded, which the loader receives as a parent along
            // with the list.
            _home = new OneNoteModel(OneNoteModel._homeTitle, OneNoteItemType.homeItem);
            _home.IsExpanded = true;
            _oneNoteItems.Add(_home);

            const string __OneNoteModelArray = "OneNoteModelArray";
            // WillChange is sent before the background fill and DidChange after it completes, so
            // bound views re-read the finished list once.
            WillChangeValue(__OneNoteModelArray);
            await Task.Run(() => OneNoteServiceAccess.LoadOneNoteItems(_oneNoteItems, _home));
            DidChangeValue(__OneNoteModelArray);

            // Second raise, after the items are in place.
            if (ReloadingNotebooks != null) ReloadingNotebooks();

            _imageLoading.Hidden = true;
            outlineView.Hidden = false;

            _comboBoxSitesMain.Enabled = true;
            _refreshButton.Enabled = true;
            outlineView.Enabled = true;

            // Expands the first two visible rows without expanding their children.
            outlineView.ExpandItem(outlineView.ItemAtRow(0), false);
            outlineView.ExpandItem(outlineView.ItemAtRow(1), false);
        }

        OneNoteModel GetSelectedSection()
        {
            // Returns null when the outline is missing, nothing is selected (SelectedRow is below
            // zero), the row isn't an NSTreeNode, or it represents an error item.
            if (outlineView == null) return null;

            OneNoteModel selected = null;
            nint row = outlineView.SelectedRow;
            if (row < 0) return null;
            NSTreeNode item = outlineView.ItemAtRow(row) as NSTreeNode;
            if (item == null) return null;
            selected = item.RepresentedObject as OneNoteModel;

            if (selected != null)
            {
                if (selected.ItemType == OneNoteItemType.errorItem) return null;
            }
            return selected;
        }


        /// <summary>
        /// Gives the stored section's DbId only when that section is a leaf; otherwise, or with no
        /// section, gives null.
        /// </summary>
        string GetSelectedLeafSectionId()
        {
            if (_selectedSection == null) return null;
            if (_selectedSection.IsLeafItem == false) return null;
            return _selectedSection.DbId;
        }


        OneNoteModel _home;
        /// <summary>
        /// False until the first outline action has done its one full expansion.
        /// </summary>
        bool _treeViewFirstExpand;
        OneNoteModel _selectedSection;

        /// <summary>
        /// Disposes each outlet and sets it to null; the null checks skip outlets already released,
        /// so a second call does nothing.
        /// </summary>
        void ReleaseDesignerOutlets()
        {
            if (_frameOutline != null)
            {
                _frameOutline.Dispose();
                _frameOutline = null;
            }
            if (_imageLoading != null)
            {
                _imageLoading.Dispose();
                _imageLoading = null;
            }
            if (_imageLoadingCell != null)
            {
                _imageLoadingCell.Dispose();
                _imageLoadingCell = null;
            }
            if (_refreshButton != null)
            {
                _refreshButton.Dispose();
                _refreshButton = null;
            }
            if (_siteListArrayController != null)
            {
                _siteListArrayController.Dispose();
                _siteListArrayController = null;
            }
            if (DbIdColumn != null)
            {
                DbIdColumn.Dispose();
                DbIdColumn = null;
            }
            if (outlineView != null)
            {
                outlineView.Dispose();
                outlineView = null;
            }
            if (treeController != null)
            {
                treeController.Dispose();
                treeController = null;
            }
            if (_comboBoxSitesMain != null)
            {
                _comboBoxSitesMain.Dispose();
                _comboBoxSitesMain = null;
            }
        }

        [Outlet]
        private AppKit.NSComboBox _comboBoxSitesMain { get; set; }

        [Outlet]
        private AppKit.NSScrollView _frameOutline { get; set; }

        [Outlet]
        private AppKit.NSImageView _imageLoading { get; set; }

        [Outlet]
        private AppKit.NSImageCell _imageLoadingCell { get; set; }

        [Outlet]
        private AppKit.NSButton _refreshButton { get; set; }

        [Outlet]
        private AppKit.NSArrayController _siteListArrayController { get; set; }

        [Outlet]
        private AppKit.NSTableColumn DbIdColumn { get; set; }

        [Outlet]
        private AppKit.NSOutlineView outlineView { get; set; }

        [Outlet]
        private AppKit.NSTreeController treeController { get; set; }

        [Action("_refreshButtonClick:")]
        private void _refreshButtonClick(AppKit.NSButton sender)
        {
            ReloadNotebooks();
        }

        [Action("OutlineViewAction:")]
        private void OutlineViewAction(AppKit.NSOutlineView sender)
        {
            // On the first outline click only, fully expands the row 0 item and everything under
            // it.
            if (_treeViewFirstExpand == false)
            {
                outlineView.ExpandItem(outlineView.ItemAtRow(0), true);
                _treeViewFirstExpand = true;
            }

            OneNoteModel selected = GetSelectedSection();
            // Compares by reference, so clicking the same item again, or going from no selection
            // to an error row (both null), raises nothing.
            if (selected == _selectedSection) return;

            _selectedSection = selected;
            if (SelectedSectionChanged != null) SelectedSectionChanged(_selectedSection);
        }
    }
}
