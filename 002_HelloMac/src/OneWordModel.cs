using dorsato.ToolBox;
using Foundation;

namespace Hello_Mac
{
    /// <summary>
    /// A word of a page, with its total occurrences over all pages.
    /// </summary>
    [Register("OneWordModel")]
    public class OneWordModel : NSObject
    {
        [Export("Word")]
        [PropertyNames("word")]
        public string Word { get; set; }

        [Export("Occurrences")]
        [PropertyNames("occurrences")]
        public int Occurrences { get; set; }
    }

    /// <summary>
    /// Word table source, as OneNotePageArray is for pages: the models of a word list in an inner
    /// array exposed through key-value coding.
    /// </summary>
    public class OneWordModelArray : NSMutableArray
    {
        static NSSortDescriptor[] _defaultSortDescriptors = { new NSSortDescriptor("Word", true) };

        protected iOneWordList _wordsList;
        protected NSMutableArray _wordsArray = new NSMutableArray();
        protected NSSortDescriptor[] _sortDescriptors = _defaultSortDescriptors;
        protected NSMutableIndexSet _selectedIndexes = new NSMutableIndexSet();

        [Export("SelectedIndexes")]
        public NSMutableIndexSet SelectedIndexes
        {
            get { return _selectedIndexes; }
            set
            {
                // Null empties the current set, so the getter never yields null.
                if (value == null)
                {
                    _selectedIndexes.Clear();
                    return;
                }
                _selectedIndexes = value;
            }
        }

        [Export("SortDescriptors")]
        public NSSortDescriptor[] SortDescriptors
        {
            get { return _sortDescriptors; }
            // Null restores the default order.
            set { _sortDescriptors = value ?? _defaultSortDescriptors; }
        }

        /// <summary>
        /// Setting the list rebuilds WordsArray from it; a null list leaves the array empty.
        /// </summary>
        public iOneWordList WordsList
        {
            get { return _wordsList; }
            set
            {
                _wordsList = value;
                _wordsArray.RemoveAllObjects();
                if (_wordsList != null)
                {
                    foreach (iOneWord item in _wordsList)
                    {
                        _wordsArray.Add(item.MacObject);
                    }
                }
            }
        }

        [Export("WordsArray")]
        public NSMutableArray WordsArray
        {
            get { return _wordsArray; }
            set
            {
                // Null empties the current array in place.
                if (value == null)
                {
                    _wordsArray.RemoveAllObjects();
                }
                else
                {
                    _wordsArray = value;
                }
            }
        }

        [Export("objectAtIndex:")]
        public OneWordModel objectAtIndex(nint index)
        {
            return _wordsArray.GetItem<OneWordModel>((nuint)index);
        }

        public override nuint Count
        {
            get { return _wordsArray.Count; }
        }
    }
}
