/*
 * Sets up the Cocoa app delegate and the key-value-observable model that bindings read for OneNote
 * notebooks, sections and pages. On launch the delegate reads the stored user defaults and copies
 * the default site URL into OneNoteServiceAccess. When the app is reopened with no visible
 * windows, it shows the main window singleton again. OneNoteModel is one node of the tree: every
 * setter wraps its change in WillChangeValue/DidChangeValue, and setters that affect derived keys
 * such as Icon, CommentIcon or IsLeafItem announce those keys too. The parameterless iOneNote*
 * wrapper constructors stamp an item type on their model, and OneNotePageArray flattens a page
 * list into an NSMutableArray with selection and sort descriptors for a bound table.
 */
using System;

using Foundation;
using AppKit;


using dorsato.ToolBox;

namespace Hello_Mac
{
    /// <summary>
    /// Register exposes the class to Objective-C under the name AppDelegate.
    /// </summary>
    [Register("AppDelegate")]

    public class AppDelegate : NSApplicationDelegate
    {
        public AppDelegate()
        {
        }

        /// <summary>
        /// Runs once AppKit has finished launching; MacUserDefaults.Instance is read as a shared
        /// instance rather than created here.
        /// </summary>
        public override void DidFinishLaunching(NSNotification notification)
        {
            MacUserDefaults macDefaults = MacUserDefaults.Instance;

            // The value is discarded; the read is kept only so the getter of SiteNameUrlModelArray
            // runs at launch.
            _ = DataSiteInfo.SiteNameUrlModelArray;

            // Copies the user's stored default site URL into the static OneNoteServiceAccess
            // setting so later service calls start from it.
            OneNoteServiceAccess.DefaultSiteUrl = macDefaults.DefaultSiteUrl;
        }

        /// <summary>
        /// Returning true makes AppKit quit the app when its last window closes.
        /// </summary>
        public override bool ApplicationShouldTerminateAfterLastWindowClosed(NSApplication sender)
        {
            return true;
        }

        public override void WillTerminate(NSNotification notification)
        {
        }

        /// <summary>
        /// Called when the user reactivates the app, for example from the Dock. Only when no window
        /// is visible does it fetch the MainWindow singleton, run AwakeFromNib on it and show it,
        /// then return true to tell AppKit the reopen is handled. In every other case, including a
        /// null singleton, it returns false and AppKit applies its default behaviour.
        /// </summary>
        public override bool ApplicationShouldHandleReopen(NSApplication sender, bool hasVisibleWindows)
        {
            if (!hasVisibleWindows)
            {
                var firstWindow = Hello_Mac.MainWindow.Instance;

                if (firstWindow != null)
                {
                    firstWindow.AwakeFromNib();
                    firstWindow.ShowWindow(null);
                    return true;
                }
            }

            return false;
        }
        
    }

    
    /// <summary>
    /// Notebook wrapper whose constructor marks the wrapped model as notebookItem; MacObject must
    /// already be non-null when this body runs, or the assignment throws.
    /// </summary>
    public class iOneNoteBook : iNSRootObject<OneNoteModel>
    {
        public iOneNoteBook()
        {
            MacObject.ItemType = OneNoteItemType.notebookItem;
        }
    }


    /// <summary>
    /// Page wrapper; the parameterless constructor stamps pageItem on the model the base provides.
    /// </summary>
    public class iOneNotePage : iNSRootObject<OneNoteModel>
    {
        public iOneNotePage()
        {
            MacObject.ItemType = OneNoteItemType.pageItem;
        }
        /// <summary>
        /// Swaps in an existing model and keeps whatever ItemType that model already has, so the
        /// page type is not forced here.
        /// </summary>
        public iOneNotePage(OneNoteModel macObject)
        {
            MacObject = macObject;
        }
    }

    /// <summary>
    /// Section wrapper; sectionItem is stamped on the model, and OneNoteModel.Icon then picks the
    /// section or section-group image from its child count.
    /// </summary>
    public class iOneNoteSection : iNSRootObject<OneNoteModel>
    {
        public iOneNoteSection()
        {
            MacObject.ItemType = OneNoteItemType.sectionItem;
        }
    }

    /// <summary>
    /// NSMutableArray subclass that a table binds to through its exported keys. It keeps pages in
    /// its own inner _pageArray, so Count and objectAtIndex: both report that inner array.
    /// </summary>
    public class OneNotePageArray : NSMutableArray
    {
        /// <summary>
        /// KVO key names; each must equal the matching Export name, or observers of that key are
        /// not notified.
        /// </summary>
        private const string __SortDescriptors = "SortDescriptors";
        private const string __PageArray = "PageArray";
        private const string __SelectedIndexes = "SelectedIndexes";

        public OneNotePageArray()
        {
        }

        /// <summary>
        /// Source list; setting PageList copies the MacObject of each page from it into _pageArray.
        /// </summary>
        protected iOneNotePageList _pageList;
        protected NSMutableArray _pageArray = new NSMutableArray();

        /// <summary>
        /// Shared static descriptors, all ascending, keyed on OneNoteModel's exported DisplayOrder,
        /// Name, Author and SectionName.
        /// </summary>
        private static NSSortDescriptor _pageDisplayOrderSortDescriptor = new NSSortDescriptor("DisplayOrder", true);
        private static NSSortDescriptor _pageNameSortDescriptor = new NSSortDescriptor("Name", true);
        private static NSSortDescriptor _pageAuthorSortDescriptor = new NSSortDescriptor("Author", true);
        private static NSSortDescriptor _pageSectionSortDescriptor = new NSSortDescriptor("SectionName", true);


        /// <summary>
        /// Current sort order: display order first, then name, author and section name as
        /// tie-breakers when earlier keys are equal.
        /// </summary>
        protected NSSortDescriptor[] _sortDescriptors = { _pageDisplayOrderSortDescriptor
                                                            , _pageNameSortDescriptor
                                                            , _pageAuthorSortDescriptor
                                                            , _pageSectionSortDescriptor};

        /// <summary>
        /// Separate array holding the same four descriptors; assigning null to SortDescriptors
        /// falls back to it.
        /// </summary>
        protected NSSortDescriptor[] _defaultSortDescriptors = { _pageDisplayOrderSortDescriptor
                                                                    , _pageNameSortDescriptor
                                                                    , _pageAuthorSortDescriptor
                                                                    , _pageSectionSortDescriptor };

        protected NSMutableIndexSet _selectedIndexes = new NSMutableIndexSet();

        
        /// <summary>
        /// A null assignment empties the existing index set in place instead of storing null, so
        /// the getter and CurrentSelectedPage never see a null set. A non-null value replaces the
        /// set object itself.
        /// </summary>
        [Export("SelectedIndexes")]
        public NSMutableIndexSet SelectedIndexes {
            get 
            { 
                return _selectedIndexes; 
            }
            set
            {
                this.WillChangeValue(__SelectedIndexes);

                if (value == null) 
                { 
                    _selectedIndexes.Clear (); 
                    this.DidChangeValue(__SelectedIndexes);
                    return; 
                }
                _selectedIndexes = value;
                this.DidChangeValue(__SelectedIndexes);
            }
        }

        /// <summary>
        /// Returns the model at the first selected index, e.g. selection {2,5} gives the item at
        /// index 2. Returns null when nothing is selected or the array is empty.
        /// </summary>
        public OneNoteModel CurrentSelectedPage
        {
            get
            {
                if (_selectedIndexes.Count <= 0 || _pageArray.Count <= 0)
                {
                    return null;
                }

                return _pageArray.GetItem<OneNoteModel>(_selectedIndexes.FirstIndex);
            }
        }

        /// <summary>
        /// Returns null for a negative index or an empty array; otherwise casts the index to nuint
        /// and reads the inner array.
        /// </summary>
        [Export("objectAtIndex:")]
        public OneNoteModel objectAtIndex(nint index)
        {
            if (_pageArray.Count <= 0 || index < 0)
            {
                return null;
            }
            
            return _pageArray.GetItem<OneNoteModel>((nuint)index);
        }

        /// <summary>
        /// Read-only accessors so bindings can reach the shared static descriptors by key.
        /// </summary>
        [Export("DisplayOrderSortDescriptor")]
        public NSSortDescriptor DisplayOrderSortDescriptor
        {
            get 
            { 
                return _pageDisplayOrderSortDescriptor; 
            }
        }


        [Export("NameSortDescriptor")]
        public NSSortDescriptor NameSortDescriptor
        {
            get 
            { 
                return _pageNameSortDescriptor; 
            }
        }

        [Export("AuthorSortDescriptor")]
        public NSSortDescriptor AuthorSortDescriptor
        {
            get 
            { 
                return _pageAuthorSortDescriptor; 
            }
        }

        /// <summary>
        /// Setting null resets the order to _defaultSortDescriptors; the will/did pair tells bound
        /// controllers the order changed.
        /// </summary>
        [Export("SortDescriptors")]
        public NSSortDescriptor[] SortDescriptors
        {
            get
            {
                return _sortDescriptors;
            }
            set
            {
                this.WillChangeValue(__SortDescriptors);
                if (value == null)
                {
                    _sortDescriptors = _defaultSortDescriptors;
                }
                else
                {
                    _sortDescriptors = value;
                }
                this.DidChangeValue(__SortDescriptors);
            }
        }
        
        /// <summary>
        /// Setting the list stores it and at once rebuilds PageArray from it. CopyList2Array reads
        /// the _pageList field, not its parameter, so the field must be assigned first.
        /// </summary>
        public iOneNotePageList PageList
        {
            get
            {
                return _pageList;
            }
            set
            {
                _pageList = value;
                CopyList2Array(_pageList);
            }
        }

        /// <summary>
        /// Empties _pageArray and, when a list is set, appends each page's MacObject in list order.
        /// All of this sits inside one PageArray change notification, so observers see a single
        /// change.
        /// </summary>
        private void CopyList2Array(iOneNotePageList pageList)
        {
            this.WillChangeValue(__PageArray);

            _pageArray.RemoveAllObjects();

            if (_pageList != null)
            {
                // The foreach casts each element to iOneNotePage; an element of another type
                // throws InvalidCastException.
                foreach (iOneNotePage item in _pageList)
                {
                    _pageArray.Add(item.MacObject);
                }
            }

            this.DidChangeValue(__PageArray);
        }

        [Export("PageArray")]
        public NSMutableArray PageArray
        {
            get
            {
                return _pageArray;
            }
            // Null clears the current inner array in place. Any other value becomes the inner
            // array itself, so a later PageList assignment empties and refills that caller's
            // array.
            set
            {
                this.WillChangeValue(__PageArray);
                if (value == null)
                {
                    _pageArray.RemoveAllObjects();
                }
                else
                {
                    _pageArray = value;
                }
                this.DidChangeValue(__PageArray);
            }
        }

        /// <summary>
        /// Reports the inner array's size, matching what objectAtIndex: reads.
        /// </summary>
        public override nuint Count
        {
            get
            {
                return _pageArray.Count;
            }
        }
    }
    
    

    /// <summary>
    /// Registered under the Objective-C name OneNoteModel; one node of the notebook, section and
    /// page tree, bound key by key through its Export names.
    /// </summary>
    [Register("OneNoteModel")]
    public class OneNoteModel : NSObject
    {
        /// <summary>
        /// KVO key names; each must equal the Export name of the property it announces.
        /// </summary>
        private const string __SelectedItem = "SelectedItem";
        private const string __isSelected = "isSelected";
        private const string __ItemType = "ItemType";
        private const string __Icon = "Icon";
        private const string __CommentIcon = "CommentIcon";
        private const string __ParentItem = "ParentItem";
        private const string __ParentDbId = "ParentDbId";
        private const string __Name = "Name";
        private const string __OneNoteId = "OneNoteId";
        private const string __DbId = "DbId";
        private const string __oneNoteModelArray = "oneNoteModelArray";
        private const string __IsLeafItem = "IsLeafItem";
        private const string __IsRootItem = "IsRootItem";
        private const string __IsExpanded = "IsExpanded";
        private const string __NestLevel = "NestLevel";
        private const string __DisplayOrder = "DisplayOrder";
        private const string __Author = "Author";
        private const string __PlainTextContent = "PlainTextContent";
        private const string __HtmlContent = "HtmlContent";
        private const string __NumberOfSubItems = "NumberOfSubItems";
        private const string __SectionName = "SectionName";
        private const string __Comment = "Comment";
        private const string __ToolTip = "ToolTip";

        /// <summary>
        /// Default name, so a model built with the parameterless constructor shows this title until
        /// it is renamed.
        /// </summary>
        internal const string _homeTitle = "Notebooks";

        protected string _oneNoteId;
        protected string _dbId;
        protected string _parentDbId;
        protected string _name = _homeTitle;
        protected string _sectionName;
        protected string _comment;
        protected string _tooltip;

        protected int _nestLevel;
        protected OneNoteModel _parentItem;
        /// <summary>
        /// Child nodes; created here and never reassigned in this class, which is what SubItems,
        /// IsLeafItem and NumberOfSubItems read.
        /// </summary>
        protected NSMutableArray _subItems = new NSMutableArray();
        protected bool _isExpanded;
        protected OneNoteItemType _itemType;
        protected int _displayOrder;
        protected string _author;

        protected string _plainTextContent;
        protected string _htmlContent;
        protected bool _isSelected;
        protected OneNoteModel _selectedItem;

        public OneNoteModel()
        {

        }

        /// <summary>
        /// Assigns through the properties rather than the fields, so the change notifications fire.
        /// </summary>
        public OneNoteModel(string name, OneNoteItemType itemType)
        {
            Name = name;
            ItemType = itemType;
        }
        
        [Export("isSelected")]
        public bool isSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                WillChangeValue(__isSelected);
                _isSelected = value;
                DidChangeValue(__isSelected);
            }
        }


        /// <summary>
        /// Keeps isSelected in step with this pointer: the old item is cleared before the new one
        /// is set, so only the item held here stays flagged through this property. Reassigning the
        /// same item clears its flag and then sets it again, ending true.
        /// </summary>
        [Export("SelectedItem")]
        public  OneNoteModel SelectedItem
        {
            get
            {
                return _selectedItem;
            }
            set
            {
                WillChangeValue(__SelectedItem);

                if (_selectedItem != null)
                {
                    _selectedItem.isSelected = false;
                }
                _selectedItem = value;
                if (_selectedItem != null)
                {
                    _selectedItem.isSelected = true;
                }

                DidChangeValue(__SelectedItem);
            }
        }

        /// <summary>
        /// Also announces Icon, whose value is computed from _itemType.
        /// </summary>
        [Export("ItemType")]
        public OneNoteItemType ItemType
        {
            get
            {
                return _itemType;
            }
            set
            {
                WillChangeValue(__ItemType);
                WillChangeValue(__Icon);

                _itemType = value;
                
                DidChangeValue(__ItemType);
                DidChangeValue(__Icon);
            }
        }

        /// <summary>
        /// Parent link; while it is set, it takes precedence over the stored value in ParentDbId.
        /// </summary>
        [Export("ParentItem")]
        public virtual OneNoteModel ParentItem
        {
            get { return _parentItem; }
            set
            {
                WillChangeValue(__ParentItem);

                _parentItem = value;

                DidChangeValue(__ParentItem);
            }
        }
        
        /// <summary>
        /// The getter prefers the parent item's DbId and falls back to the stored _parentDbId only
        /// when there is no parent, so a value set here stays hidden while a parent exists.
        /// </summary>
        [Export("ParentDbId")]
        [PropertyNames("notebook_id")
        ,PropertyNames("parent_notebook_id")
        ,PropertyNames("parent_section_id")
        ]
        public string ParentDbId
        {
            get
            {
                if (_parentItem != null)
                {
                    return _parentItem.DbId;
                }
                else
                {
                    return _parentDbId;
                }
            }
            set
            {
                WillChangeValue(__ParentDbId);

                _parentDbId = value;

                DidChangeValue(__ParentDbId);
            }
        }

        [Export("Name")]
        [PropertyNames("name"), PropertyNames("page_name"), PropertyNames("page_name_indented")]
        public string Name
        {
            get { return _name; }
            set
            {
                WillChangeValue(__Name);

                _name = value;

                DidChangeValue(__Name);
            }
        }

        [Export("SectionName")]
        [PropertyNames("section_name")]
        public string SectionName
        {
            get { return _sectionName; }
            set
            {
                WillChangeValue(__SectionName);

                _sectionName = value;

                DidChangeValue(__SectionName);
            }
        }

        /// <summary>
        /// Also announces CommentIcon, which depends on whether _comment has non-whitespace text.
        /// </summary>
        [Export("Comment")]
        [PropertyNames("page_comment"), PropertyNames("section_comment"), PropertyNames("notebook_comment")]
        public string Comment
        {
            get { return _comment; }
            set
            {
                WillChangeValue(__Comment);
                WillChangeValue(__CommentIcon);
                
                _comment = value;

                DidChangeValue(__Comment);
                DidChangeValue(__CommentIcon);
            }
        }

        [Export("ToolTip")]
        [PropertyNames("page_tooltip"), PropertyNames("section_tooltip")
        ,PropertyNames("tooltip")
        ]
        public string ToolTip
        {
            get { return _tooltip; }
            set
            {
                WillChangeValue(__ToolTip);

                _tooltip = value;

                DidChangeValue(__ToolTip);
            }
        }

        [Export("OneNoteId")]
        [PropertyNames("onenote_id")]
        public string OneNoteId
        {
            get { return _oneNoteId; }
            set
            {
                WillChangeValue(__OneNoteId);

                _oneNoteId = value;

                DidChangeValue(__OneNoteId);
            }
        }

        [Export("DbId")]
        [PropertyNames("id"), PropertyNames("page_id")]
        public string DbId
        {
            get { return _dbId; }
            set
            {
                WillChangeValue(__DbId);

                _dbId = value;

                DidChangeValue(__DbId);
            }
        }

        /// <summary>
        /// Picks the image from the item type. A section with children uses the section-group
        /// image: with 3 subitems it shows onenote_sectionGroup.png, and with none it shows
        /// onenote_section.png. Any type not listed gets unknown24.png.
        /// </summary>
        [Export("Icon")]
        public virtual NSImage Icon
        {
            get
            {
                switch (_itemType)
                {
                    case OneNoteItemType.errorItem:
                        return NSImage.ImageNamed("error48x48.png");

                    case OneNoteItemType.homeItem:
                        return NSImage.ImageNamed("home48x48.png");

                    case OneNoteItemType.notebookItem:
                        return NSImage.ImageNamed("onenote_notebook.png");

                    case OneNoteItemType.sectionItem:
                        if (_subItems?.Count > 0)
                        {
                            return NSImage.ImageNamed("onenote_sectionGroup.png");
                        }
                        else
                        {
                            return NSImage.ImageNamed("onenote_section.png");
                        }
                    case OneNoteItemType.pageItem:
                        return NSImage.ImageNamed("onenote_page.png");

                    default:
                        return NSImage.ImageNamed("unknown24.png");
                }
            }
        }

        /// <summary>
        /// Shows the comment badge only when the comment has visible text; null, empty or
        /// whitespace-only comments give null.
        /// </summary>
        [Export("CommentIcon")]
        public virtual NSImage CommentIcon
        {
            get
            {
                if (!String.IsNullOrWhiteSpace(_comment))
                {
                    return NSImage.ImageNamed("comment48x48.png");
                }
                else
                {
                    return null;
                }
            }
        }

        [Export("oneNoteModelArray")]
        public virtual NSMutableArray SubItems
        {
            get
            {
                return _subItems;
            }
        }

        /// <summary>
        /// Child count converted from nuint to nint for the exported key.
        /// </summary>
        [Export("NumberOfSubItems")]
        public nint NumberOfSubItems
        {
            get
            {
                return (nint)_subItems.Count;
            }
        }

        /// <summary>
        /// Exported as addObject: and the only method here that adds children. Around the add it
        /// announces the array key and the two keys derived from it, IsLeafItem and Icon.
        /// </summary>
        [Export("addObject:")]
        public void AddSubItem(NSObject item)
        {
            WillChangeValue(__oneNoteModelArray);
            WillChangeValue(__IsLeafItem);
            WillChangeValue(__Icon);

            _subItems.Add(item);

            DidChangeValue(__oneNoteModelArray);
            DidChangeValue(__IsLeafItem);
            DidChangeValue(__Icon);
        }

        /// <summary>
        /// True when there are no children: with 0 subitems it is true, with 1 it is false.
        /// </summary>
        [Export("IsLeafItem")]
        public virtual bool IsLeafItem
        {
            get
            {
                return _subItems?.Count <= 0; 
            }
        }

        /// <summary>
        /// Only the home item counts as the tree root.
        /// </summary>
        [Export("IsRootItem")]
        public virtual bool IsRootItem
        {
            get
            {
                return _itemType == OneNoteItemType.homeItem;
            }
        }

        /// <summary>
        /// Writes to a page item are dropped without a notification, so its value stays as it was.
        /// </summary>
        [Export("IsExpanded")]
        public virtual bool IsExpanded
        {
            get
            {
                return _isExpanded;
            }

            set
            {
                if (_itemType == OneNoteItemType.pageItem)
                {
                    return;
                }

                WillChangeValue(__IsExpanded);

                _isExpanded = value;

                DidChangeValue(__IsExpanded);
            }
        }

        [Export("NestLevel")]
        [PropertyNames("nest_level")
        ]
        public virtual int NestLevel
        {
            get { return _nestLevel; }
            set
            {
                WillChangeValue(__NestLevel);

                _nestLevel = value;

                DidChangeValue(__NestLevel);
            }
        }

        [Export("DisplayOrder")]
        [PropertyNames("display_order")
        ]
        public int DisplayOrder
        {
            get { return _displayOrder; }
            set
            {
                WillChangeValue(__DisplayOrder);

                _displayOrder = value;

                DidChangeValue(__DisplayOrder);
            }
        }

        [Export("Author")]
        [PropertyNames("all_authors")
        ]
        public string Author
        {
            get { return _author; }
            set
            {
                WillChangeValue(__Author);

                _author = value;

                DidChangeValue(__Author);
            }
        }
        
        [Export("PlainTextContent")]
        [PropertyNames("plain_text_content"), PropertyNames("plain_text")
        ]
        public string PlainTextContent
        {
            get { return _plainTextContent; }
            set
            {
                WillChangeValue(__PlainTextContent);

                _plainTextContent = value;

                DidChangeValue(__PlainTextContent);
            }
        }

        [Export("HtmlContent")]
        [PropertyNames("html_content")
        ]
        public string HtmlContent
        {
            get { return _htmlContent; }
            set
            {
                WillChangeValue(__HtmlContent);

                _htmlContent = value;

                DidChangeValue(__HtmlContent);
            }
        }

    }

    /// <summary>
    /// Typed list template that pairs the notebook wrapper with its OneNoteModel.
    /// </summary>
    public class iOneNoteBookList : iNSObjectListTemplate<iOneNoteBook, OneNoteModel>
    {
        public iOneNoteBookList()
        {
        }
    }
}
