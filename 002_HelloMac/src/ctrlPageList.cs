/*
 * A layer-backed view that lists the pages of one section. Setting SectionDbId at once loads that
 * section's pages through the service access layer. It then rebuilds PageListDataSource from each
 * page's Mac object. Both properties send key-value change notifications, so bound controllers see
 * each new list. An empty or null section id clears the list instead of loading.
 */
using Hello_Mac;

using AppKit;
using Foundation;



namespace Hello_Mac
{
    [Register("ctrlPageList")]
    public class ctrlPageList : NSView
    {
        #region data
        protected string _sectionDbId;
        protected NSTableView _pageListTableView;
        protected NSArrayController _pageListArrayController;


        protected NSMutableArray _pageListDataSource = new NSMutableArray();
        #endregion data


        #region les constituants du controleur
        public ctrlPageList() => Initialize();
        /// <summary>
        /// Ignores any selection that is not a OneNoteModel, which leaves the current section and
        /// page list unchanged.
        /// </summary>
        void NoteBooksOutlineDelegate_SelectedSectionChanged(NSObject selectedSection)
        {
            var selectedOneNoteModelSection = selectedSection as OneNoteModel;
            if (selectedOneNoteModelSection == null)
                return;

            SectionDbId = selectedOneNoteModelSection.DbId;
        }
        [Export("initWithFrame:")]
        public ctrlPageList(CoreGraphics.CGRect frameRect) : base(frameRect) => Initialize();

        void Initialize()
        {
            WantsLayer = true;
            // The layer redraws only when the view is marked as needing display.
            LayerContentsRedrawPolicy = NSViewLayerContentsRedrawPolicy.OnSetNeedsDisplay;
        }
        #endregion les constituants du controleur


        #region binding
        [Export("PageListDataSource")]
        public NSMutableArray PageListDataSource
        {
            get => _pageListDataSource;
            set
            {
                WillChangeValue("PageListDataSource");
                // Assigning null stores a new empty array, so the getter never returns null.
                _pageListDataSource = value == null ? new NSMutableArray() : value;
                DidChangeValue("PageListDataSource");
            }
        }
        #endregion binding

        [Export("SectionDbId")]
        public string SectionDbId
        {
            get { return this._sectionDbId; }
            set
            {
                WillChangeValue("SectionDbId");
                this._sectionDbId = value;
                DidChangeValue("SectionDbId");
                LoadSectionPages();
            }
        }

        #region chargement de la session

        void LoadSectionPages()
        {
            if (string.IsNullOrEmpty(_sectionDbId) == true)
            {
                PageListDataSource = null;
                return;
            }
            // The token source is local and never cancelled, so the load runs to completion.
            var cancellationTokenSource = new System.Threading.CancellationTokenSource();
            var sourceList = OneNoteServiceAccess.LoadSectionPages(_sectionDbId, null, cancellationTokenSource.Token);
            SetDataSource(sourceList);

        }

        void SetDataSource(iOneNotePageList pageList)
        {
            WillChangeValue("PageListDataSource");
            // A fresh array is always created, so a null page list leaves observers with an empty
            // list instead of the previous section's pages.
            _pageListDataSource = new NSMutableArray();

            if (pageList == null)
            {
                DidChangeValue("PageListDataSource");
                return;
            }

            foreach (iOneNotePage page in pageList)
            {
                _pageListDataSource.Add(page.MacObject);
            }
            DidChangeValue("PageListDataSource");
        }
        #endregion chargement de la notebook
    }
}
