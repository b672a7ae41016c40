using Foundation;

namespace Hello_Mac
{
    partial class WordPagesViewController
    {
        [Outlet]
        AppKit.NSButton _buttonHome { get; set; }

        [Outlet]
        AppKit.NSButton _buttonSearchPhrasePages { get; set; }

        [Outlet]
        AppKit.NSButton _buttonSearchWord { get; set; }

        [Outlet]
        AppKit.NSButton _checkBoxExactPhrase { get; set; }

        [Outlet]
        AppKit.NSButton _checkButtonWholeWord { get; set; }

        [Outlet]
        WebKit.WKWebView _htmlContentView { get; set; }

        [Outlet]
        AppKit.NSImageView _imageLoadingDetails { get; set; }

        [Outlet]
        AppKit.NSImageView _imageLoadingPageList { get; set; }

        [Outlet]
        AppKit.NSTextFieldCell _labelNumberOfPapersFound { get; set; }

        [Outlet]
        AppKit.NSTextFieldCell _labelServiceAddress { get; set; }

        [Outlet]
        AppKit.NSTableColumn _pageListColumnAuthor { get; set; }

        [Outlet]
        AppKit.NSTableColumn _pageListColumnName { get; set; }

        [Outlet]
        AppKit.NSTableColumn _pageListColumnOrder { get; set; }

        [Outlet]
        AppKit.NSArrayController _pagesArrayController { get; set; }

        [Outlet]
        AppKit.NSTableColumn _pageWordsColumnOccurrences { get; set; }

        [Outlet]
        AppKit.NSTextView _plainTextView { get; set; }

        [Outlet]
        AppKit.NSTextFieldCell _searchWordsText { get; set; }

        [Outlet]
        AppKit.NSTextView _statusLogText { get; set; }

        [Outlet]
        AppKit.NSTabViewItem _tabItemSearchPhrase { get; set; }

        [Outlet]
        AppKit.NSTabViewItem _tabItemSearchWord { get; set; }

        [Outlet]
        AppKit.NSTableView _tablePageList { get; set; }

        [Outlet]
        AppKit.NSTableView _tablePageWords { get; set; }

        [Outlet]
        AppKit.NSTabView _tabViewSearchWordOrPhrase { get; set; }

        [Outlet]
        AppKit.NSTabViewItem _tabWords { get; set; }

        [Outlet]
        AppKit.NSTextView _textPageComment { get; set; }

        [Outlet]
        AppKit.NSTextFieldCell _textPhraseToSearch { get; set; }

        [Outlet]
        AppKit.NSTextFieldCell _textWordToSearch { get; set; }

        [Outlet]
        AppKit.NSArrayController _wordsArrayController { get; set; }

        partial void _checkBoxExactPhraseAction (AppKit.NSButton sender);

        partial void ButtonHomeAction (AppKit.NSButton sender);

        partial void buttonSearchPhraseAction (AppKit.NSButton sender);

        partial void ButtonSearchWordAction (AppKit.NSButton sender);

        partial void CheckButtonWholeWordAction (AppKit.NSButton sender);

        partial void SearchWordTextAction (AppKit.NSTextField sender);

        partial void TextFieldSeachPhraseActionOnEnter (AppKit.NSTextField sender);

        partial void TextFieldSeachWordActionOnEnter (AppKit.NSTextField sender);

        void ReleaseDesignerOutlets ()
        {
            if (_tabViewSearchWordOrPhrase != null) {
                _tabViewSearchWordOrPhrase.Dispose ();
                _tabViewSearchWordOrPhrase = null;
            }

            if (_tabItemSearchWord != null) {
                _tabItemSearchWord.Dispose ();
                _tabItemSearchWord = null;
            }

            if (_tabItemSearchPhrase != null) {
                _tabItemSearchPhrase.Dispose ();
                _tabItemSearchPhrase = null;
            }

            if (_buttonHome != null) {
                _buttonHome.Dispose ();
                _buttonHome = null;
            }

            if (_buttonSearchPhrasePages != null) {
                _buttonSearchPhrasePages.Dispose ();
                _buttonSearchPhrasePages = null;
            }

            if (_buttonSearchWord != null) {
                _buttonSearchWord.Dispose ();
                _buttonSearchWord = null;
            }

            if (_checkBoxExactPhrase != null) {
                _checkBoxExactPhrase.Dispose ();
                _checkBoxExactPhrase = null;
            }

            if (_checkButtonWholeWord != null) {
                _checkButtonWholeWord.Dispose ();
                _checkButtonWholeWord = null;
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

            if (_labelNumberOfPapersFound != null) {
                _labelNumberOfPapersFound.Dispose ();
                _labelNumberOfPapersFound = null;
            }

            if (_labelServiceAddress != null) {
                _labelServiceAddress.Dispose ();
                _labelServiceAddress = null;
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

            if (_pagesArrayController != null) {
                _pagesArrayController.Dispose ();
                _pagesArrayController = null;
            }

            if (_pageWordsColumnOccurrences != null) {
                _pageWordsColumnOccurrences.Dispose ();
                _pageWordsColumnOccurrences = null;
            }

            if (_plainTextView != null) {
                _plainTextView.Dispose ();
                _plainTextView = null;
            }

            if (_searchWordsText != null) {
                _searchWordsText.Dispose ();
                _searchWordsText = null;
            }

            if (_statusLogText != null) {
                _statusLogText.Dispose ();
                _statusLogText = null;
            }

            if (_tablePageList != null) {
                _tablePageList.Dispose ();
                _tablePageList = null;
            }

            if (_tablePageWords != null) {
                _tablePageWords.Dispose ();
                _tablePageWords = null;
            }

            if (_tabWords != null) {
                _tabWords.Dispose ();
                _tabWords = null;
            }

            if (_textPageComment != null) {
                _textPageComment.Dispose ();
                _textPageComment = null;
            }

            if (_textPhraseToSearch != null) {
                _textPhraseToSearch.Dispose ();
                _textPhraseToSearch = null;
            }

            if (_textWordToSearch != null) {
                _textWordToSearch.Dispose ();
                _textWordToSearch = null;
            }

            if (_wordsArrayController != null) {
                _wordsArrayController.Dispose ();
                _wordsArrayController = null;
            }
        }
    }
}
