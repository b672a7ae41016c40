/*
 * Runs the content pane of a split view. It lists the pages of the section chosen elsewhere, shows
 * the selected page's plain text, comment, HTML and words, and filters both the page list and the
 * word list. A static section-change event from SplitViewCommandController starts RebuildPageList,
 * which loads the pages on a worker thread and gives them to _pageModelArray. Selecting a row then
 * fetches that page's HTML and its word list. The page and word data are exposed as key-value
 * observable exported properties, so each swap of the backing arrays is bracketed by
 * WillChangeValue and DidChangeValue. InitializeContents does nothing until ViewDidLoad sets
 * _thisViewLoaded, and table handlers are attached in ViewDidLayout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AppKit;
using Foundation;
using WebKit;

namespace Hello_Mac
{
    [Register (nameof( SplitViewContentController))]
    public partial class SplitViewContentController : NSViewController
    {
        public SplitViewContentController (IntPtr handle) : base (handle)
        {
        }

        /// <summary>
        /// Set in ViewDidLoad; until then the outlets InitializeContents touches are not connected,
        /// so that method returns early.
        /// </summary>
        protected bool _thisViewLoaded = false;

        /// <summary>
        /// Resets the pane to an empty state: new empty page and word arrays, a blank text view,
        /// minimal HTML and the default words tab label. It runs on reload, on a null section and
        /// at the start of every page-list rebuild.
        /// </summary>
        void InitializeContents()
        {
            if (!_thisViewLoaded)
            {
                return;
            }

            // Both keys are announced before the backing objects are replaced and confirmed after,
            // so observers reread the arrays only once the new, empty ones are in place.
            WillChangeValue(__PageListArray);
            WillChangeValue(__PageWordsArray);

            _pageModelArray = new OneNotePageArray();
            _wordModelArray = new OneWordModelArray();

            _plainTextView.Value = "";
            // No base URL: the minimal HTML has no relative links to resolve.
            _htmlContentView.LoadHtmlString(_emptyHtml, null);
            _tabWords.Label = "Mots du papier";

            DidChangeValue(__PageListArray);
            DidChangeValue(__PageWordsArray);

            _pageListColumnName.HeaderToolTip = "";

            _plainTextView.Font = NSFont.MonospacedDigitSystemFontOfSize(14, 0);
        }

        /// <summary>
        /// Last section passed to RebuildPageList through the section-change handler; a repeat of
        /// the same section is ignored.
        /// </summary>
        protected OneNoteModel _selectedSection = null;
        /// <summary>
        /// Page whose details are shown; the selection handler compares against it to skip repeats
        /// and to drop late HTML results.
        /// </summary>
        protected OneNoteModel _selectedPage = null;
        protected OneWordModel _selectedWord = null;
        /// <summary>
        /// Id of the section most recently requested; a page load that finishes for any other id is
        /// discarded.
        /// </summary>
        protected string _loadingSectionDbId = null;
        protected NSCoder _fontCoder = new NSCoder();
        /// <summary>
        /// Empty filter strings mean no filtering; SearchPages and SearchWords then show the full
        /// lists.
        /// </summary>
        protected string _strPageFilter = "";
        protected string _strWordFilter = "";
        /// <summary>
        /// Full, unfiltered page list of the current section. Filters build new lists from it, so
        /// clearing a filter restores every page.
        /// </summary>
        protected iOneNotePageList _pageList;
        protected iOneWordList _pageWordsList;

        public override void ViewWillDisappear()
        {
            // Incremental searching is turned off and delayed perform requests aimed at these
            // views are cancelled, so no pending action fires on them after the view leaves the
            // screen.
            _textPageComment.IsIncrementalSearchingEnabled = false;
            _plainTextView.IsIncrementalSearchingEnabled = false;
            // to stop the sendaction
            NSObject.CancelPreviousPerformRequest(_textPageComment);
            NSObject.CancelPreviousPerformRequest(_plainTextView);

            base.ViewWillDisappear();
        }
        public override void ViewDidLoad()
        {
            base.ViewDidLoad();
            _thisViewLoaded = true;
            // Do any additional setup after loading the view.
            _buttonOpenWordPages.KeyEquivalent = "\r";
            // Both handlers are static events, subscribed here once the view and its outlets
            // exist.
            SplitViewCommandController.SelectedSectionChanged += SplitViewCommandController_SelectedSectionChanged;
            SplitViewCommandController.ReloadingNotebooks += SplitViewCommandController_ReloadingNotebooks;

            _pageListColumnOrder.HeaderToolTip = "ordre du papier";
            _pageListColumnName.HeaderToolTip  = "titre du papier";
            _pageListColumnAuthor.HeaderToolTip = "auteur(s)";

            _pageWordsColumnOccurrences.HeaderToolTip = "total des occurrences du mot (dans tous les documents)";

        }

        /// <summary>
        /// Reloads the HTML of the current page; with no page selected it does nothing.
        /// </summary>
        async void ReloadHtml(object sender, EventArgs e)
        {
            if( _selectedPage == null)
            {
                return;
            }
            var str = await GetPageHtmlString(_selectedPage);
            _htmlContentView.LoadHtmlString(str, null);
        }

        /// <summary>
        /// Filters the word table in place instead of rebuilding its data. It first unhides every
        /// row, then hides rows whose first-column text does not start with strSearch, ignoring
        /// case. An empty search leaves all rows visible.
        /// </summary>
        private void SearchWordText(string strSearch)
        {
            // show all words
            nint endZero = _wordsTableView.RowCount;
            var listZero = new List< nuint>();

            for(nint i = 0; i < endZero; i++)
            {
                listZero.Add((nuint)i);
            }

            var setZero = NSIndexSet.FromArray(listZero.ToArray());
            _wordsTableView.UnhideRows(setZero, NSTableViewAnimation.SlideLeft);
            if (string.IsNullOrEmpty(strSearch) )
            {
                // no more filtering
                return;
            }
            // hide rows (that don't start with this string)
            nint end = _wordsTableView.RowCount;
            var list = new List<nuint>();

            for (nint i = 0; i < end; i++)
            {
                // Passing false asks only for an existing row view; rows without one give null and
                // are skipped, so they are never hidden.
                var row = _wordsTableView.GetRowView(i, false );
                if( row is null)
                {
                    continue;
                }
                var view = row.ViewAtColumn(0) as NSTableCellView;
                if (view is null)
                {
                    continue;
                }
                var str = view.TextField.StringValue;

                if (string.IsNullOrEmpty(str))
                {
                    continue;
                }

                // Example: with search "ca", a row "Catalog" stays visible and "Scat" is hidden.
                if (!str.StartsWith(strSearch, StringComparison.OrdinalIgnoreCase) )
                {
                    list.Add((nuint)i);
                }
            }
            if( list.Count > 0)
            {
                var set = NSIndexSet.FromArray(list.ToArray());
                _wordsTableView.HideRows(set, NSTableViewAnimation.SlideUp);
            }
        }

        /// <summary>
        /// On reload, the pane is cleared and the service address label shows the current base URL.
        /// </summary>
        private void SplitViewCommandController_ReloadingNotebooks()
        {
            InitializeContents();
            _labelServiceAddress.StringValue = OneNoteServiceAccess.ServiceBaseUrl;
        }

        private NSWindowController FindWordPagesWindowController()
        {
            // Each call instantiates a new window controller from the Main storyboard. The as cast
            // yields null if the identifier gives another type, and that case is reported in a
            // modal alert naming the selected word.
            var controller = NSStoryboard.FromName("Main", null).
                    InstantiateControllerWithIdentifier("WordPagesWindow") as NSWindowController;
            if (controller == null)
            {
                NSAlert alert = new NSAlert() { MessageText = $"Désolé! échec de créer la fenêtre\nmot = '{_selectedWord?.Word}'" };
                alert.RunModal();
                return null;
            }
            return controller;

        }

        /// <summary>
        /// A null section clears the pane. Non-leaf items and the section already shown are
        /// ignored. Any other section is stored before the rebuild starts.
        /// </summary>
        private void SplitViewCommandController_SelectedSectionChanged(OneNoteModel selectedSection)
        {
            if( selectedSection is null)
            {
                InitializeContents();
                return;
            }
            if( ! selectedSection.IsLeafItem)
            {
                return;
            }
            if( selectedSection == _selectedSection)
            {
                return;
            }
            _selectedSection = selectedSection;
            RebuildPageList(selectedSection.DbId);

        }


        /// <summary>
        /// Minimal document loaded to blank the web view, and returned by GetPageHtmlString when
        /// there is no page.
        /// </summary>
        const string _emptyHtml = "<html />";

        /// <summary>
        /// Key name shared by the Export attribute and every KVO notification; nameof keeps it
        /// equal to the property name.
        /// </summary>
        const string __PageListArray = nameof(PageListArray);
        [Export(__PageListArray)]
        public NSMutableArray PageListArray
        {
            get
            {
                return _pageModelArray.PageArray;
            }
            set
            {
                // Replacing the pages also announces the words key, so observers of both arrays
                // refresh together.
                WillChangeValue(__PageListArray);
                WillChangeValue(__PageWordsArray);
                _pageModelArray.PageArray = value;
                DidChangeValue(__PageListArray);
                DidChangeValue(__PageWordsArray);
            }
        }

        const string __PageWordsArray = nameof(PageWordsArray);
        [Export(__PageWordsArray)]
        public NSMutableArray PageWordsArray
        {
            get
            {
                return _wordModelArray.WordsArray;
            }
            set
            {
                WillChangeValue(__PageWordsArray);
                _wordModelArray.WordsArray = value;
                DidChangeValue(__PageWordsArray);
            }
        }

        /// <summary>
        /// Backing stores for the exported properties. InitializeContents replaces them, which is
        /// why it brackets that swap with change notifications.
        /// </summary>
        protected OneNotePageArray _pageModelArray = new OneNotePageArray();
        protected OneWordModelArray _wordModelArray = new OneWordModelArray();

        [Export("PageSortDescriptors")]
        public NSSortDescriptor[] PageSortDescriptors
        {
            get
            {
                return _pageModelArray.SortDescriptors;
            }
            set
            {
                // Assigning null here, as SetDataSource and SetWordsSource do, clears the sort
                // order through this setter and its own notification.
                WillChangeValue("PageSortDescriptors");
                _pageModelArray.SortDescriptors = value;
                DidChangeValue("PageSortDescriptors");
            }
        }
        [Export("WordSortDescriptors")]

        public NSSortDescriptor[] WordSortDescriptors
        {
            get
            {
                return _wordModelArray.SortDescriptors;
            }
            set
            {
                WillChangeValue("WordSortDescriptors");
                _wordModelArray.SortDescriptors = value;
                DidChangeValue("WordSortDescriptors");
            }
        }

        [Export("SelectedPageIndexes")]
        public NSMutableIndexSet SelectedPageIndexes
        {
            get
            {
                return _pageModelArray.SelectedIndexes;
            }
            set
            {
                WillChangeValue("SelectedPageIndexes");
                _pageModelArray.SelectedIndexes = value;
                DidChangeValue("SelectedPageIndexes");
            }
        }

        [Export("SelectedWordIndexes")]
        public NSMutableIndexSet SelectedWordIndexes
        {
            get
            {
                return _wordModelArray.SelectedIndexes;
            }
            set
            {
                WillChangeValue("SelectedWordIndexes");
                _wordModelArray.SelectedIndexes = value;
                DidChangeValue("SelectedWordIndexes");
            }
        }

        private void NoteBooksOutlineDelegate_SelectedSectionChanged(string selectedSectionDbId)
        {
            RebuildPageList(selectedSectionDbId);
        }

        /// <summary>
        /// Clears the views, then loads the section's pages on a worker thread. The table stays
        /// disabled until the load ends, so no selection is made against the old, cleared list. A load
        /// that ends after another section was asked for is dropped.
        /// </summary>
        private async void RebuildPageList(string sectionDbId)
        {
            // The token is passed to the service call but is not cancelled in this method.
            var cancelSrc = new CancellationTokenSource();
            _loadingSectionDbId = sectionDbId;
            // prevent user activity
            _pageListTable.Enabled = false;
            _imageLoadingPageList.Hidden = false;
            InitializeContents();

            var pageList = await Task.Run(() => {
                return OneNoteServiceAccess.LoadSectionPages(sectionDbId, default(NSIndexSet), cancelSrc.Token);
            });
            // String comparison by value. Example: section A is requested, then B. When A's load
            // ends, _loadingSectionDbId is B, so A's pages are dropped and the table stays
            // disabled until B's load finishes.
            if (_loadingSectionDbId != sectionDbId)
            {
                return;
            }
            _pageList = pageList;
            SetDataSource(_pageList);
            _imageLoadingPageList.Hidden = true;
            // allow user activity again
            _pageListTable.Enabled = true;
        }

        /// <summary>
        /// Installs a page list as the table's data, clears the sort order, and puts the page count
        /// in the name column's tooltip.
        /// </summary>
        void SetDataSource( iOneNotePageList pageList)
        {
            WillChangeValue(__PageListArray);
            _pageModelArray.PageList = pageList;
            PageSortDescriptors = null;
            DidChangeValue(__PageListArray);

            // The custom format prints the count followed by the quoted literal, so 12 gives "12
            // papier(s)". With "##", a count of 0 prints no digits, leaving only the literal after
            // a space.
            _pageListColumnName.HeaderToolTip = $"{pageList.Count:## 'papier(s)'}";
        }

        /// <summary>
        /// A page matches when its name or its author contains the filter, ignoring case; for
        /// example, "smi" matches author "Smith". Matches are copied into a new list, so _pageList
        /// keeps every page.
        /// </summary>
        private void SearchPages()
        {
            if( string.IsNullOrEmpty( _strPageFilter) || _pageList is null || _pageList.Count <= 0)
            {
                SetDataSource(_pageList);
                return;
            }
            // A null MacObject makes the lifted comparison false, and the author test runs only
            // for non-empty authors.
            var filteredNames = _pageList.
                Where(i => i.MacObject?.Name.IndexOf(_strPageFilter, StringComparison.OrdinalIgnoreCase) >= 0 ||
                         !string.IsNullOrEmpty( i.MacObject?.Author ) && i.MacObject?.Author.IndexOf
                                        (_strPageFilter, StringComparison.OrdinalIgnoreCase) >= 0);
            var pages = new iOneNotePageList();
            foreach (var page in filteredNames)
            {
                pages.Add(new iOneNotePage(page.MacObject));
            }
            SetDataSource(pages);

        }

        public override void ViewDidLayout()
        {
            base.ViewDidLayout();

            // Handlers are attached here because the tables must be loaded first; each layout pass
            // detaches them first, so they are attached once.
            _pageListTable.SelectionDidChange -= _pageListTable_SelectionDidChange;
            _pageListTable.SelectionDidChange += _pageListTable_SelectionDidChange;

            _wordsTableView.SelectionDidChange -= _wordsTableView_SelectionDidChange;
            _wordsTableView.SelectionDidChange += _wordsTableView_SelectionDidChange; ;

            // Refreshed on every layout pass, along with the status text, so the labels show the
            // service's current values.
            _labelServiceAddress.Cell.Title = OneNoteServiceAccess.ServiceBaseUrl;

            OneNoteServiceAccess.StatusMessageChanged -= OneNoteServiceAccess_StatusMessageChanged;
            OneNoteServiceAccess.StatusMessageChanged += OneNoteServiceAccess_StatusMessageChanged;

            _statusTextView.TextColor = NSColor.Blue;
            _statusTextView.Editable = false;

            _statusTextView.Value = OneNoteServiceAccess.LastServiceStatusMessage;

            // Each layout pass sets this size again, replacing the 14-point font
            // InitializeContents applies until the next layout.
            _plainTextView.Font= NSFont.MonospacedDigitSystemFontOfSize(16, 0);

            _textPageComment.Font = NSFont.SystemFontOfSize(16);

            _htmlContentView.AllowsLinkPreview = true;

        }

        /// <summary>
        /// Handler for the service's status event; it writes each message into the status view.
        /// </summary>
        private void OneNoteServiceAccess_StatusMessageChanged(string message)
        {
            _statusMessage.Value = message;
        }

        private void _wordsTableView_SelectionDidChange(object sender, EventArgs e)
        {
            var word = GetSelectedWord();
            if (word is null)
            {
                return;
            }
            
            
        }

        /// <summary>
        /// Reacts only when a page is selected and it differs from the last one. The selected page
        /// is recorded before the await, so a repeated notification for it during loading returns
        /// at once, and a page selected during loading shows its own details instead.
        /// </summary>
        private async void _pageListTable_SelectionDidChange(object sender, EventArgs e)
        {
            var prevPage = _selectedPage;
            var selectedPage = GetSelectedPage();
            if (selectedPage == null)
            {
                return;
            }
            if (prevPage == selectedPage)
            {
                // no change
                return;
            }
            _selectedPage = selectedPage;
            // prevent user activity
            _imageLoadingDetails.Hidden = false;

            // Text and comment are read before the await, from the page captured at selection.
            var plainText = _selectedPage.PlainTextContent ?? "";
            var comment = _selectedPage.Comment ?? "";

            var htmlString = await GetPageHtmlString(_selectedPage);
            // If another page was selected while the HTML loaded, this result is dropped and that
            // page's own handler fills the views.
            if (_selectedPage != selectedPage)
            {
                return;
            }
            _plainTextView.Value = plainText;
            _textPageComment.Value = comment;
            _htmlContentView.LoadHtmlString(htmlString, null);

            // Word loading runs synchronously on this thread, unlike the HTML fetch.
            SetPageWords(_selectedPage);

            _imageLoadingDetails.Hidden = true;
        }

        /// <summary>
        /// Loads the words of one page and shows their count in the tab label, for example "mots du
        /// papier (37)". A null page only resets the label.
        /// </summary>
        void SetPageWords( OneNoteModel page)
        {
            if ( page is null)
            {
                _tabWords.Label = "mots du papier";
                return;
            }
            var cancelSrc = new CancellationTokenSource();
            // _pageWordsList keeps the full word list; SearchWords filters from it.
            _pageWordsList = OneNoteServiceAccess.LoadPageWords(page.DbId, cancelSrc.Token);
            SetWordsSource(_pageWordsList);
            _tabWords.Label = "mots du papier (" + _pageWordsList.Count.ToString() + ")";

        }

        void SetWordsSource( iOneWordList pageWordsList)
        {
            WillChangeValue(__PageWordsArray);
            _wordModelArray.WordsList = pageWordsList;
            WordSortDescriptors = null;
            DidChangeValue(__PageWordsArray);
        }


        /// <summary>
        /// Keeps words that start with the filter, ignoring case: "cat" keeps "Catalog" but not
        /// "scatter". A null MacObject counts as no match. An empty filter, or a missing or empty
        /// list, restores the full list.
        /// </summary>
        private void SearchWords()
        {
            if (string.IsNullOrEmpty(_strWordFilter) || _pageWordsList is null || _pageWordsList.Count <= 0)
            {
                SetWordsSource(_pageWordsList);
                return;
            }
            var filteredNames = _pageWordsList.
                Where(i => i.MacObject?.Word.StartsWith(_strWordFilter, StringComparison.OrdinalIgnoreCase) ?? false );
            var wordsList = new iOneWordList();
            foreach (var word in filteredNames)
            {
                wordsList.Add(new iOneWord(word.MacObject));
            }
            SetWordsSource(wordsList);
        }

        /// <summary>
        /// Returns _emptyHtml for a null page; otherwise the service call runs on the thread pool
        /// without cancellation, keeping the caller's thread free.
        /// </summary>
        private async Task<string> GetPageHtmlString(OneNoteModel selectedPage)
        {
            if (selectedPage is null)
            {
                return _emptyHtml;
            }
            return await Task.Run(() => {
                return OneNoteServiceAccess.GetPageHtmlString(selectedPage.DbId, CancellationToken.None);
            });
        }

        /// <summary>
        /// Maps the selected row through the array controller's arranged objects, so the index
        /// follows the controller's sort order rather than _wordModelArray's order. It returns null
        /// when there is no table or no selection.
        /// </summary>
        OneWordModel GetSelectedWord()
        {
            if (_wordsTableView is null)
            {
                return null;
            }
            var row = _wordsTableView.SelectedRow;
            if (row < 0)
            {
                return null;
            }
            return _wordsArrayController.ArrangedObjects()[row] as OneWordModel;
        }

        /// <summary>
        /// Same lookup as GetSelectedWord, applied to the page table and its array controller.
        /// </summary>
        OneNoteModel GetSelectedPage()
        {
            if( _pageListTable is null)
            {
                return null;
            }
            var row = _pageListTable.SelectedRow;
            if (row < 0)
            {
                return null;
            }
            return _pagesArrayController.ArrangedObjects()[row] as OneNoteModel;
        }

        /// <summary>
        /// If the word-pages window already exists, it is brought to the front; otherwise a new one
        /// is created from the storyboard and shown.
        /// </summary>
        partial void _buttonOpenWordPagesAction(NSButton sender)
        {
           var existingController = WordPagesWindowController.Instance;
            if ( !(existingController is null) )
            {
                existingController.ShowWindow(this);
                existingController.Window.MakeKeyAndOrderFront(this);
                return;
            }

            var controller = FindWordPagesWindowController();
            if (controller == null)
            {
                return;
            }

            controller.ShowWindow(this);
            controller.Window.MakeKeyAndOrderFront(this);
        }

        /// <summary>
        /// Opens the word-pages window for the selected word, with whole-word matching. With no
        /// word selected, nothing happens.
        /// </summary>
        partial void ButtonOpenWordPagesAction(NSButton sender)
        {
            _selectedWord = GetSelectedWord();
            if (_selectedWord is null)
            {
                return;
            }

            // These static values are set before either branch, so they are in place whether the
            // window already exists or is about to be created.
            WordPagesViewController.WordToSearch = _selectedWord.Word;
            WordPagesViewController.SearchWholeWord = true;
            var existingController = WordPagesWindowController.Instance;
            if ( ! (existingController is null) )
            {
                var vc = existingController.ContentViewController as WordPagesViewController;
                // An existing window reruns its search for the new word before it is brought
                // forward.
                vc?.AutoSearch();
                existingController.ShowWindow(this);
                existingController.Window.MakeKeyAndOrderFront(this);
                return;
            }

            var controller = FindWordPagesWindowController();
            if (controller is null)
            {
                return;
            }
            controller.ShowWindow(this);
            controller.Window.MakeKeyAndOrderFront(this);
        }

        partial void searchPagesTextAction(NSTextFieldCell sender)
        {
            // Stores the page filter, then applies it.
            _strPageFilter = sender.StringValue;
            SearchPages();
        }

        partial void SearchWordTextAction(NSTextField sender)
        {
            // Reads the outlet rather than sender; this handler and the next run the same word
            // filter.
            _strWordFilter = _searchWordsText.StringValue;
            SearchWords();
        }

        partial void SearchWordTextField(NSTextField sender)
        {
            _strWordFilter = _searchWordsText.StringValue;
            SearchWords();
        }
    }
}
