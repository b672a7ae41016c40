using Foundation;

namespace Hello_Mac
{
    partial class SplitViewContentController
    {
        [Outlet]
        AppKit.NSButton _buttonOpenWordPages { get; set; }

        [Outlet]
        WebKit.WKWebView _htmlContentView { get; set; }

        [Outlet]
        AppKit.NSImageView _imageLoadingDetails { get; set; }

        [Outlet]
        AppKit.NSImageView _imageLoadingPageList { get; set; }

        [Outlet]
        AppKit.NSTextField _labelServiceAddress { get; set; }

        [Outlet]
        AppKit.NSTableColumn _occurrencesColumn { get; set; }

        [Outlet]
        AppKit.NSTableColumn _pageListColumnAuthor { get; set; }

        [Outlet]
        AppKit.NSTableColumn _pageListColumnName { get; set; }

        [Outlet]
        AppKit.NSTableColumn _pageListColumnOrder { get; set; }

        [Outlet]
        AppKit.NSTableView _pageListTable { get; set; }

        [Outlet]
        AppKit.NSArrayController _pagesArrayController { get; set; }

        [Outlet]
        AppKit.NSTableColumn _pageWordsColumnOccurrences { get; set; }

        [Outlet]
        AppKit.NSTableColumn _pageWordsColumnWord { get; set; }

        [Outlet]
        AppKit.NSTextView _plainTextView { get; set; }

        [Outlet]
        AppKit.NSTextFieldCell _searchPagesText { get; set; }

        [Outlet]
        AppKit.NSTextFieldCell _searchWordsText { get; set; }

        [Outlet]
        AppKit.NSTextFieldCell _searchWordTextCell { get; set; }

        [Outlet]
        AppKit.NSTextView _statusMessage { get; set; }

        [Outlet]
        AppKit.NSTextView _statusTextView { get; set; }

        [Outlet]
        AppKit.NSTabViewItem _tabWords { get; set; }

        [Outlet]
        AppKit.NSTextView _textPageComment { get; set; }

        [Outlet]
        AppKit.NSTableColumn _wordColumn { get; set; }

        [Outlet]
        AppKit.NSArrayController _wordsArrayController { get; set; }

        [Outlet]
        AppKit.NSTableView _wordsTableView { get; set; }

        [Outlet]
        AppKit.NSView PageDetailsView { get; set; }

        [Outlet]
        AppKit.NSView PageListView { get; set; }

        [Action ("_buttonOpenWordPagesAction:")]
        partial void _buttonOpenWordPagesAction (AppKit.NSButton sender);

        [Action ("ButtonOpenWordPagesAction:")]
        partial void ButtonOpenWordPagesAction (AppKit.NSButton sender);

        [Action ("searchPagesTextAction:")]
        partial void searchPagesTextAction (AppKit.NSTextFieldCell sender);

        [Action ("SearchWordTextAction:")]
        partial void SearchWordTextAction (AppKit.NSTextField sender);

        [Action ("SearchWordTextField:")]
        partial void SearchWordTextField (AppKit.NSTextField sender);

        void ReleaseDesignerOutlets ()
        {
            if (_buttonOpenWordPages != null) {
                _buttonOpenWordPages.Dispose ();
                _buttonOpenWordPages = null;
            }

            if (_htmlContentView != null) {
                _htmlContentView.Dispose ();
                _htmlContentView = null;
            }

            if (_imageLoadingDetails != null) {
                _imageLoadingDetails.Dispose ();
                _imageLoadingDetails = null;
            }

            if (_imageLoadingPageList != null) {
                _imageLoadingPageList.Dispose ();
                _imageLoadingPageList = null;
            }

            if (_labelServiceAddress != null) {
                _labelServiceAddress.Dispose ();
                _labelServiceAddress = null;
            }

            if (_occurrencesColumn != null) {
                _occurrencesColumn.Dispose ();
                _occurrencesColumn = null;
            }

            if (_pageListColumnAuthor != null) {
                _pageListColumnAuthor.Dispose ();
                _pageListColumnAuthor = null;
            }

            if (_pageListColumnName != null) {
                _pageListColumnName.Dispose ();
                _pageListColumnName = null;
            }

            if (_pageListColumnOrder != null) {
                _pageListColumnOrder.Dispose ();
                _pageListColumnOrder = null;
            }

            if (_pageListTable != null) {
                _pageListTable.Dispose ();
                _pageListTable = null;
            }

            if (_pagesArrayController != null) {
                _pagesArrayController.Dispose ();
                _pagesArrayController = null;
            }

            if (_pageWordsColumnOccurrences != null) {
                _pageWordsColumnOccurrences.Dispose ();
                _pageWordsColumnOccurrences = null;
            }

            if (_pageWordsColumnWord != null) {
                _pageWordsColumnWord.Dispose ();
                _pageWordsColumnWord = null;
            }

            if (_plainTextView != null) {
                _plainTextView.Dispose ();
                _plainTextView = null;
            }

            if (_searchPagesText != null) {
                _searchPagesText.Dispose ();
                _searchPagesText = null;
            }

            if (_searchWordsText != null) {
                _searchWordsText.Dispose ();
                _searchWordsText = null;
            }

            if (_searchWordTextCell != null) {
                _searchWordTextCell.Dispose ();
                _searchWordTextCell = null;
            }

            if (_statusMessage != null) {
                _statusMessage.Dispose ();
                _statusMessage = null;
            }

            if (_statusTextView != null) {
                _statusTextView.Dispose ();
                _statusTextView = null;
            }

            if (_tabWords != null) {
                _tabWords.Dispose ();
                _tabWords = null;
            }

            if (_textPageComment != null) {
                _textPageComment.Dispose ();
                _textPageComment = null;
            }

            if (_wordColumn != null) {
                _wordColumn.Dispose ();
                _wordColumn = null;
            }

            if (_wordsArrayController != null) {
                _wordsArrayController.Dispose ();
                _wordsArrayController = null;
            }

            if (_wordsTableView != null) {
                _wordsTableView.Dispose ();
                _wordsTableView = null;
            }

            if (PageDetailsView != null) {
                PageDetailsView.Dispose ();
                PageDetailsView = null;
            }

            if (PageListView != null) {
                PageListView.Dispose ();
                PageListView = null;
            }
        }
    }
}
