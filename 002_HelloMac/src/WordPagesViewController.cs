/*
 * Drives a window that finds papers by word or phrase through OneNoteServiceAccess and shows each
 * selected paper's text, comment, HTML and word list. Searches run on the thread pool while the
 * search controls are disabled; the results then replace the page array. That array is exposed
 * under key-value names with explicit change notifications, so observers refresh. Selecting a row
 * loads that paper's details and discards them if another row was picked in the meantime. Search
 * terms and options live in static fields, so they outlast the controller and can be set from
 * outside before AutoSearch or ViewDidLoad runs a search.
 */
using System;
using CoreGraphics;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using Foundation;
using AppKit;
using iJsonPropertyBags;
using iJob5TokenizerClient;
using WebKit;

namespace Hello_Mac
{
    [Register ("WordPagesViewController")]
    public partial class WordPagesViewController : NSViewController
    {
        /// <summary>
        /// A minimal document loaded into the HTML view to clear it. It is also returned when no
        /// page is selected.
        /// </summary>
        const string                    _emptyHtml = "<html />";
        /// <summary>
        /// These are the key names under which the properties below are exported to Objective-C.
        /// The same strings are passed to WillChangeValue and DidChangeValue, so renaming one
        /// without the other leaves observers unaware of changes.
        /// </summary>
        const string                    __PageListArray = "PageListArray2";
        const string                    __PageWordsArray = "PageWordsArray2";
        const string                    __SearchWholeWord = "SearchWholeWord";
        const string                    __SearchExactPhrase = "SearchExactPhrase";
        /// <summary>
        /// Set in ViewDidLoad. InitializeContents does nothing until then, because the outlets it
        /// writes to may not yet be connected.
        /// </summary>
        protected bool                  _thisViewLoaded = false;
        /// <summary>
        /// These are static, so the last search word and options are shared by every instance and
        /// survive a closed window. ViewDidLoad copies them back into the controls.
        /// </summary>
        static string                   _wordToSearch = "";
        static string                   _phraseToSearch = "";
        static bool                     _searchWholeWord = true;
        static bool                     _searchExactPhrase = true;
        protected NSCoder               _fontCoder = new NSCoder ();
        protected string                _strPageFilter = "";
        protected string                _strWordFilter = "";
        protected OneNoteModel          _selectedSection = null;
        /// <summary>
        /// Holds the page whose details are shown or loading. The selection handler compares
        /// against it to skip a reselection and to drop stale results.
        /// </summary>
        protected OneNoteModel          _selectedPage = null;
        protected OneWordModel          _selectedWord = null;
        protected OneNotePageArray      _pageModelArray = new OneNotePageArray();
        protected OneWordModelArray     _wordModelArray = new OneWordModelArray();

        /// <summary>
        /// The unfiltered results of the last search and of the last page-word load. The filter
        /// methods read these and hand narrowed lists to the models.
        /// </summary>
        protected iOneNotePageList      _pageList;
        protected iOneWordList          _pageWordsList;

        public static string WordToSearch 
        {
            get{ return _wordToSearch; }
            set{ _wordToSearch = value; }
        }

        public static string PhraseToSearch 
        {
            get{ return _phraseToSearch; }
            set{ _phraseToSearch = value; }
        }

        /// <summary>
        /// Copies the static search state into the controls, switches to the word tab and starts a
        /// search. It writes to outlets, so the view must already be loaded.
        /// </summary>
        internal void AutoSearch ()
        {
            _textWordToSearch.StringValue = _wordToSearch;
            _checkButtonWholeWord.Cell.State = _searchWholeWord ? NSCellStateValue.On : NSCellStateValue.Off;
            _tabViewSearchWordOrPhrase.Select (_tabItemSearchWord);
            RebuildPageList(_wordToSearch, _searchWholeWord);
        }

        /// <summary>
        /// Exported under a key name. CheckButtonWholeWordAction writes it from the checkbox state,
        /// and word searches read the static it wraps.
        /// </summary>
        [Export(__SearchWholeWord)]
        public static bool SearchWholeWord 
        {
            get{ return _searchWholeWord; }
            set{ _searchWholeWord = value; }
        }

        [Export(__SearchExactPhrase)]
        public static bool SearchExactPhrase 
        {
            get{ return _searchExactPhrase; }
            set{ _searchExactPhrase = value; }
        }

        public WordPagesViewController (IntPtr handle) : base (handle)
        {
        }

        /// <summary>
        /// Empties both models and the text and HTML views inside one pair of change notifications,
        /// so observers of both keys see the cleared arrays.
        /// </summary>
        void InitializeContents ()
        {
            if (!_thisViewLoaded)
            {
                return;
            }

            WillChangeValue (__PageListArray);
            WillChangeValue (__PageWordsArray);

            _pageModelArray = new OneNotePageArray ();
            _wordModelArray = new OneWordModelArray ();
            _plainTextView.Value = "";
            // No base address is passed because the placeholder needs no relative links.
            _htmlContentView.LoadHtmlString (_emptyHtml, null);
            _tabWords.Label = "Mots du papier";

            DidChangeValue (__PageListArray);
            DidChangeValue (__PageWordsArray);
        }

        /// <summary>
        /// Turns off incremental search in both text views and cancels any perform requests still
        /// queued against them, so none fires after the view is gone.
        /// </summary>
        public override void ViewWillDisappear ()
        {
                _textPageComment.IsIncrementalSearchingEnabled = false;
                _plainTextView.IsIncrementalSearchingEnabled = false;
                NSObject.CancelPreviousPerformRequest (_textPageComment);
                NSObject.CancelPreviousPerformRequest (_plainTextView);

                base.ViewWillDisappear ();
        }

        public override void ViewDidLoad ()
        {
            base.ViewDidLoad ();
            // Do any additional setup after loading the view.
            _thisViewLoaded = true;

            _textWordToSearch.StringValue = _wordToSearch;
            _checkButtonWholeWord.Cell.State = _searchWholeWord ? NSCellStateValue.On : NSCellStateValue.Off;

            _plainTextView.Font = NSFont.MonospacedDigitSystemFontOfSize (14.0f, 0);
            _labelServiceAddress.StringValue = OneNoteServiceAccess.ServiceBaseUrl;
            _pageListColumnOrder.HeaderToolTip = "ordre du papier";
            _pageListColumnName.HeaderToolTip = "titre du papier";
            _pageListColumnAuthor.HeaderToolTip = "auteur(s)";
            _pageWordsColumnOccurrences.HeaderToolTip = "word's total occurrences (in all papers)";
            _buttonHome.ToolTip = "Retourner à la page home";

            _statusLogText.Editable = false;
            _statusLogText.TextColor = NSColor.Blue;
            _statusLogText.Value = OneNoteServiceAccess.LastServiceStatusMessage;
            // Status updates from the service arrive through a static event; the handler writes
            // them straight into the log view.
            OneNoteServiceAccess.StatusMessageChanged += OneNoteServiceAccess_StatusMessageChanged;
            _tablePageList.SelectionDidChange += _pageListTable_SelectionDidChange;
            _tablePageWords.SelectionDidChange += _wordsTableView_SelectionDidChange;

            // A search word kept from an earlier window is run again as soon as the view loads.
            if (!String.IsNullOrEmpty(_wordToSearch))
            {
                RebuildPageList(_wordToSearch, _searchWholeWord);
            }
        }

        [Export (__PageListArray)]
        public NSMutableArray PageListArray 
        {
            get {return _pageModelArray.PageArray;}
            // The setter also announces the word array key, so its observers re-read that array
            // too.
            set
            {
                WillChangeValue (__PageListArray);
                WillChangeValue (__PageWordsArray);
                _pageModelArray.PageArray = value;
                DidChangeValue (__PageListArray);
                DidChangeValue (__PageWordsArray);
            }
        }

        [Export (__PageWordsArray)]
        public NSMutableArray PageWordsArray 
        {
            get {return _wordModelArray.WordsArray;}
            set
            {
                WillChangeValue (__PageWordsArray);
                _wordModelArray.WordsArray = value;
                DidChangeValue (__PageWordsArray);
            }
        }

        /// <summary>
        /// Sort descriptors and selected indexes are kept in the two models and exposed here by
        /// key. Each setter wraps the change in its own notifications.
        /// </summary>
        [Export ("PageSortDescriptors2")]
        public  NSSortDescriptor[] PageSortDescriptors 
        {
            get {return _pageModelArray.SortDescriptors;}
            set
            {
                WillChangeValue ("PageSortDescriptors2");
                _pageModelArray.SortDescriptors = value;
                DidChangeValue ("PageSortDescriptors2");
            }
        }

        [Export ("WordSortDescriptors2")]
        public  NSSortDescriptor[] WordSortDescriptors 
        {
            get {return _wordModelArray.SortDescriptors;}
            set
            {
                WillChangeValue ("WordSortDescriptors2");
                _wordModelArray.SortDescriptors = value;
                DidChangeValue ("WordSortDescriptors2");
            }
        }

        [Export ("SelectedPageIndexes2")]
        public NSMutableIndexSet SelectedPageIndexes 
        {
            get{ return _pageModelArray.SelectedIndexes; }
            set
            {
                WillChangeValue ("SelectedPageIndexes2");
                _pageModelArray.SelectedIndexes = value;
                DidChangeValue ("SelectedPageIndexes2");
            }
        }

        [Export ("WordSelectionIndexes2")]
        public NSMutableIndexSet WordSelectionIndexes 
        {
            get{ return _wordModelArray.SelectedIndexes; }
            set
            {
                WillChangeValue ("WordSelectionIndexes2");
                _wordModelArray.SelectedIndexes = value;
                DidChangeValue ("WordSelectionIndexes2");
            }
        }

        /// <summary>
        /// Follows the same flow as RebuildPageList but calls LoadPhrasePages with the exact-phrase
        /// option.
        /// </summary>
        async void RebuildPhrasePageList (string phraseToSearch, bool exactPhrase)
        {
            var         cancelSrc = new CancellationTokenSource();

            _pageListColumnName.HeaderToolTip = "recherche en cours...";
            EnableAllSearch (false);
            _imageLoadingPageList.Hidden = false;
            InitializeContents ();
            if (String.IsNullOrEmpty (phraseToSearch))
            {
                _pageList = new iOneNotePageList();
            }
            else
            {
                _pageList = await Task.Run(() =>
                    {
                        return OneNoteServiceAccess.LoadPhrasePages(phraseToSearch, exactPhrase, cancelSrc.Token);
                    });
            }
            SetPagesDataSource (_pageList);
            EnableAllSearch (true);
            _imageLoadingPageList.Hidden = true;
            _statusLogText.Value = OneNoteServiceAccess.LastServiceStatusMessage;
        }

        /// <summary>
        /// Switches the word and phrase inputs together, so no second search can start from these
        /// controls while one runs.
        /// </summary>
        void EnableAllSearch (bool enable)
        {
            _buttonSearchWord.Enabled = enable;
            _textWordToSearch.Enabled = enable;
            _checkButtonWholeWord.Enabled = enable;
            _tablePageList.Enabled = enable;

            _buttonSearchPhrasePages.Enabled = enable;
            _textPhraseToSearch.Enabled = enable;
            _checkBoxExactPhrase.Enabled = enable;
        }

        /// <summary>
        /// Disables the search controls, shows the spinner, clears the current contents, then loads
        /// matching pages on the thread pool. The await resumes on the main thread's
        /// synchronization context, so the outlets are updated there. An empty word skips the
        /// service and yields an empty list. Being async void, it returns to callers before the
        /// load completes.
        /// </summary>
        async void RebuildPageList (string wordToSearch, bool wholeWord)
        {
            var         cancelSrc = new CancellationTokenSource();

            // The name column's tooltip shows progress until SetPagesDataSource replaces it with
            // the count.
            _pageListColumnName.HeaderToolTip = "recherche en cours...";
            EnableAllSearch (false);
            _imageLoadingPageList.Hidden = false;
            InitializeContents ();
            if (String.IsNullOrEmpty (wordToSearch))
            {
                _pageList = new iOneNotePageList();
            }
            else
            {
                _pageList = await Task.Run(() =>
                    {
                        return OneNoteServiceAccess.LoadWordPages(wordToSearch, wholeWord, cancelSrc.Token);
                    });
            }
            SetPagesDataSource (_pageList);
            EnableAllSearch (true);
            _imageLoadingPageList.Hidden = true;
            // Shows the service's last status, which the event may also have set during the load.
            _statusLogText.Value = OneNoteServiceAccess.LastServiceStatusMessage;
        }

        /// <summary>
        /// Gives the list to the page model inside a change notification, so observers of the page
        /// array re-read it. The custom format prints the count followed by the text: 12 gives "12
        /// papier(s)", but 0 prints no digits under ##, leaving " papier(s)".
        /// </summary>
        void SetPagesDataSource (iOneNotePageList pageList)
        {
            WillChangeValue (__PageListArray);
            _pageModelArray.PageList = pageList;
            DidChangeValue (__PageListArray);
            _pageListColumnName.HeaderToolTip = String.Format ("{0:## 'papier(s)'}", pageList.Count);
        }

        /// <summary>
        /// With no filter or no results, the full last search list is shown again. Otherwise it
        /// keeps pages whose name or author contains the filter, ignoring case; for example, "ann"
        /// matches the name "Annales" or the author "Joanna". A page without a MacObject fails the
        /// null-propagated comparison and is dropped. Matches are rewrapped in new iOneNotePage
        /// objects built from each MacObject.
        /// </summary>
        void SearchPages ()
        {
            if (String.IsNullOrEmpty (_strPageFilter) || (_pageList == null) || _pageList.Count <= 0)
            {
                SetPagesDataSource (_pageList);
                return;
            }

            IEnumerable<iOneNotePage>     filteredPageList = from i in _pageList 
                where     i.MacObject?.Name.IndexOf (_strPageFilter, StringComparison.OrdinalIgnoreCase) >= 0 ||
                        (!String.IsNullOrEmpty (i.MacObject?.Author) && i.MacObject?.Author.IndexOf (_strPageFilter, StringComparison.OrdinalIgnoreCase) >= 0) 
                select i;
            var     filterList = new iOneNotePageList ();
            foreach (var page in filteredPageList)
            {
                filterList.Add (new iOneNotePage(page.MacObject));
            }
            SetPagesDataSource (filterList);
        }

        void OneNoteServiceAccess_BaseUrlChanged (string currentUrl)
        {
            _labelServiceAddress.Title = currentUrl;
        }

        void OneNoteServiceAccess_StatusMessageChanged (string message)
        {
            _statusLogText.Value = message;
        }

        void _wordsTableView_SelectionDidChange (object sender, EventArgs e)
        {
            var     currentlySelected = GetSelectedWord ();

            if (currentlySelected != null)
            {
            }
        }

        /// <summary>
        /// Returns early when nothing is selected or the shown page is picked again. _selectedPage
        /// is set before the await, so a later selection replaces it and the check after the await
        /// can detect that.
        /// </summary>
        async void _pageListTable_SelectionDidChange (object sender, EventArgs e)
        {
            var     previouslySelected = _selectedPage;
            var     currentlySelected = GetSelectedPage ();

            if ((currentlySelected == null) || (previouslySelected == currentlySelected))
            {
                return;
            }
            _imageLoadingDetails.Hidden = false;
            _selectedPage = currentlySelected;
            // The text and comment are read before the await, so they belong to the page captured
            // here.
            var     plainText = _selectedPage.PlainTextContent ?? "";
            var     comment = _selectedPage.Comment ?? "";
            var     html = await GetPageHtmlString (_selectedPage);
            // A page selected during loading shows its own details instead.
            if (_selectedPage != currentlySelected)
            {
                // The spinner stays visible; the newer call hides it when it finishes.
                return;
            }
            _plainTextView.Value = plainText;
            _textPageComment.Value = comment;
            _htmlContentView.LoadHtmlString (html, null);
            // Word loading runs on this thread, so the word tab fills before the spinner hides.
            SetPageWords (_selectedPage);
            _imageLoadingDetails.Hidden = true;
        }

        /// <summary>
        /// A null page only resets the tab title. Otherwise the page's words are loaded
        /// synchronously by DbId, and the tab shows their count; for example, 37 words give "mots
        /// du papier (37)".
        /// </summary>
        void SetPageWords (OneNoteModel page)
        {
            if (page == null)
            {
                _tabWords.Label = "Mots du papier";
                return;
            }

            var         cancelSrc = new CancellationTokenSource();

            _pageWordsList = OneNoteServiceAccess.LoadPageWords (page.DbId, cancelSrc.Token);
            SetWordsSource (_pageWordsList);
            _tabWords.Label = "mots du papier (" + _pageWordsList.Count.ToString () + ")";
        }

        /// <summary>
        /// Wraps the model update in change notifications for the word array key.
        /// </summary>
        void SetWordsSource (iOneWordList pageWordsList)
        {
            WillChangeValue (__PageWordsArray);
            _wordModelArray.WordsList = pageWordsList;
            DidChangeValue (__PageWordsArray);
        }

        /// <summary>
        /// Keeps words that start with the filter, ignoring case: "pa" keeps "Papier" but not
        /// "Sépare". Words with no MacObject are dropped by the ?? false. An empty filter or an
        /// empty list restores the page's full word list.
        /// </summary>
        void SearchWords ()
        {
            if (String.IsNullOrEmpty (_strWordFilter) || _pageWordsList == null || _pageWordsList.Count <= 0)
            {
                SetWordsSource (_pageWordsList);
                return;
            }

            IEnumerable<iOneWord>     filteredWordList = 
                from i in _pageWordsList where i.MacObject?.Word.StartsWith (_strWordFilter, StringComparison.OrdinalIgnoreCase) ?? false 
                select i;
            var     filterList = new iOneWordList ();
            foreach (var word in filteredWordList)
            {
                filterList.Add (new iOneWord(word.MacObject));
            }
            SetWordsSource (filterList);
        }

        /// <summary>
        /// Runs the load on the thread pool with CancellationToken.None, so it cannot be cancelled
        /// once started.
        /// </summary>
        async Task<string> GetPageHtmlString (OneNoteModel selectedPage)
        {
            if (selectedPage == null)
            {
                return _emptyHtml;
            }

            return await Task.Run (() =>
                {
                    return OneNoteServiceAccess.GetPageHtmlString (selectedPage.DbId, CancellationToken.None);
                });
        }

        /// <summary>
        /// SelectedRow is -1 when nothing is selected. The row indexes the controller's arranged
        /// objects, which follow its sort and filter rather than the raw model order. The as cast
        /// gives null for any other type.
        /// </summary>
        OneWordModel GetSelectedWord()
        {
            if (_tablePageWords == null)
                return null;
            
            var selectedRow = _tablePageWords.SelectedRow;
            if (selectedRow < 0)
                return null;
            return _wordsArrayController.ArrangedObjects () [selectedRow] as OneWordModel;
        }

        /// <summary>
        /// Does the same lookup for the page table and returns null when either the table or its
        /// array controller outlet is missing.
        /// </summary>
        OneNoteModel GetSelectedPage ()
        {
            if ((_tablePageList == null) || (_pagesArrayController == null))
                return null;

            var selectedRow = _tablePageList.SelectedRow;
            if (selectedRow < 0)
                return null;
            return _pagesArrayController.ArrangedObjects () [selectedRow] as OneNoteModel;
        }

        [Action ("_checkBoxExactPhraseAction:")]
        partial void _checkBoxExactPhraseAction (NSButton sender)
        {
                // Only stores the option; the phrase search reads it when it starts.
                SearchExactPhrase = _checkBoxExactPhrase.Cell.State == NSCellStateValue.On;
        }

        [Action ("ButtonHomeAction:")]
        partial void ButtonHomeAction (NSButton sender)
        {
                // Reuses the open main window, or creates one when MainWindow.Instance is null.
                var     mainWindow = MainWindow.Instance ?? new MainWindow (IntPtr.Zero);

                mainWindow.ShowWindow (this);
        }

        [Action ("buttonSearchPhraseAction:")]
        partial void buttonSearchPhraseAction (NSButton sender)
        {
                // Stores the checkbox state in the static first, so the option is kept for later
                // searches and windows.
                SearchExactPhrase = _checkBoxExactPhrase.Cell.State == NSCellStateValue.On;
                RebuildPhrasePageList (_textPhraseToSearch.StringValue, SearchExactPhrase);
        }

        [Action ("ButtonSearchWordAction:")]
        partial void ButtonSearchWordAction (NSButton sender)
        {
            // Uses the static whole-word flag, which CheckButtonWholeWordAction keeps in step with
            // the checkbox. An empty field clears the list.
            RebuildPageList (_textWordToSearch.StringValue, _searchWholeWord);
        }

        [Action ("CheckButtonWholeWordAction:")]
        partial void CheckButtonWholeWordAction (NSButton sender)
        {
            SearchWholeWord = _checkButtonWholeWord.Cell.State == NSCellStateValue.On;
        }

        [Action ("SearchWordTextAction:")]
        partial void SearchWordTextAction (NSTextField sender)
        {
            // Filters the current page's word table by the typed prefix.
            _strWordFilter = _searchWordsText.StringValue;
            SearchWords ();
        }

        [Action ("TextFieldSeachPhraseActionOnEnter:")]
        partial void TextFieldSeachPhraseActionOnEnter (NSTextField sender)
        {
            // Unlike the search buttons, Enter on an empty field does nothing and keeps the
            // current results.
            string      text = sender == null ? "" : sender.StringValue;

            if (String.IsNullOrEmpty (text))
            {
                return;
            }
            SearchExactPhrase = _checkBoxExactPhrase.Cell.State == NSCellStateValue.On;
            RebuildPhrasePageList (text, SearchExactPhrase);
        }

        [Action ("TextFieldSeachWordActionOnEnter:")]
        partial void TextFieldSeachWordActionOnEnter (NSTextField sender)
        {
            string      text = sender == null ? "" : sender.StringValue;

            if (String.IsNullOrEmpty (text))
            {
                return;
            }
            RebuildPageList (text, _searchWholeWord);
        }
    }
}
