/*
 * Holds iOneNotePage wrappers, and when the list is built with a parent section it links each
 * page's MacObject.ParentItem to that section's MacObject. The link is applied to items already in
 * the list and again on each later Add.
 */
using iJsonPropertyBags.iNSObject;

namespace Hello_Mac
{
    public class iOneNotePageList : iNSObjectListTemplate<iOneNotePage, OneNoteModel>
    {
        #region Contructor Methods

        public iOneNotePageList()
        {
        }

        private iOneNoteSection _parentSection;

        public iOneNotePageList(iOneNoteSection parentSection)
        {
            // The list is still empty here: pages are pointed at this section as Add takes them.
            _parentSection = parentSection;
            UpdateParentSection (parentSection);
        }

        #endregion

        #region Update Parent Section Methods

        private void UpdateParentSection (iOneNoteSection parentSection)
        {
            if (parentSection == null) {
                return;
            }

            // Pages whose MacObject is null are skipped. A null section returns before any page is
            // touched.
            foreach (var eachObject in this) {
                if (eachObject.MacObject != null) {
                    eachObject.MacObject.ParentItem = parentSection.MacObject;
                }
            }
        }

        public override void Add (iOneNotePage item)
        {
            base.Add (item);
            // Pages added to a list built without a section keep their ParentItem, and the
            // null-conditional stops a null item or model from throwing at this check.
            if (_parentSection != null && item?.MacObject != null) {
                item.MacObject.ParentItem = _parentSection.MacObject;
            }
        }
        #endregion
    }
}
