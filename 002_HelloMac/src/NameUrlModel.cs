using Foundation;

namespace Hello_Mac
{
    /// <summary>
    /// A selectable notes site: its name and its service address, bound by the site combo boxes.
    /// </summary>
    [Register("NameUrlModel")]
    public class NameUrlModel : NSObject
    {
        public NameUrlModel()
        {
        }

        public NameUrlModel(string siteName, string siteUrl)
        {
            SiteName = siteName;
            SiteUrl = siteUrl;
        }

        [Export("SiteName")]
        public string SiteName { get; set; }

        [Export("SiteUrl")]
        public string SiteUrl { get; set; }
    }

    /// <summary>
    /// Array source over the shared site list. A new wrapper is made on each read of
    /// DataSiteInfo.SiteNameUrlModelArray, so the selection lives in the shared list and the sort
    /// order in a static field.
    /// </summary>
    public class NameUrlModelArray : NSMutableArray
    {
        static NSSortDescriptor[] _defaultSortDescriptors = new NSSortDescriptor[0];
        static NSSortDescriptor[] _sortDescriptors = _defaultSortDescriptors;

        public iNameUrlList ItemList { get; set; }

        [Export("SortDescriptors")]
        public NSSortDescriptor[] SortDescriptors
        {
            get { return _sortDescriptors; }
            // Null restores the default order, the list's own.
            set { _sortDescriptors = value ?? _defaultSortDescriptors; }
        }

        [Export("SelectedIndexes")]
        public NSMutableIndexSet SelectedIndexes
        {
            get
            {
                var indexes = new NSMutableIndexSet();
                int index = ItemList == null ? -1 : ItemList.IndexOf(ItemList.SelectedItem);
                if (index >= 0)
                {
                    indexes.Add((nuint)index);
                }
                return indexes;
            }
            set
            {
                if (ItemList != null)
                {
                    ItemList.SelectedItem = value == null || value.Count == 0 ? null : ItemList[(int)value.FirstIndex];
                }
            }
        }

        public iNameUrl SelectedItem
        {
            get { return ItemList?.SelectedItem; }
            set { ItemList.SelectedItem = value; }
        }

        public void AddUrl(NameUrlModel site)
        {
            ItemList.Add(new iNameUrl(site));
        }

        [Export("objectAtIndex:")]
        public NameUrlModel objectAtIndex(nint index)
        {
            return ItemList[(int)index].MacObject;
        }

        public override nuint Count
        {
            get { return (nuint)(ItemList?.Count ?? 0); }
        }
    }
}
