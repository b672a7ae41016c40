/*
 * Holds iOneNoteSection wrappers, and when the list is built with a parent book it links each
 * section's MacObject.ParentItem to that book's MacObject. The link is applied to existing items
 * and again on each later Add.
 */
using iJsonPropertyBags.iNSObject;

namespace Hello_Mac
{
    public class iOneSectionList : iNSObjectListTemplate<iOneNoteSection, OneNoteModel>
    {
        #region Contructor Methods

        public iOneSectionList()
        {
        }

        private iOneNoteBook _parentBook;

        public iOneSectionList (iOneNoteBook parentBook)
        {
            // The list is still empty here: items are linked to this book as Add takes them.
            _parentBook = parentBook;
            UpdateParentBook (parentBook);
        }

        #endregion

        #region Update Parent Book Methods

        private void UpdateParentBook (iOneNoteBook parentBook)
        {
            if (parentBook == null) {
                return;
            }

            // Sections with no MacObject are left alone. A null book returns before this loop.
            foreach (var eachObject in this) {
                if (eachObject.MacObject != null) {
                    eachObject.MacObject.ParentItem = parentBook.MacObject;
                }
            }
        }

        public override void Add (iOneNoteSection item)
        {
            base.Add (item);
            // Lists built without a book set no ParentItem, and a null item or model is passed
            // over here.
            if (_parentBook != null && item?.MacObject != null) {
                item.MacObject.ParentItem = _parentBook.MacObject;
            }
        }
        #endregion
    }
}
