using iJsonPropertyBags.iNSObject;

namespace Hello_Mac
{
    public class iOneSectionList : iNSObjectListTemplate<iOneNoteSection, OneNoteModel>
    {
        #region Contructor Methods

        public iOneSectionList()
        {
        }

        public iOneSectionList (iOneNoteBook parentBook)
        {
            // Only items already in the list when this runs get linked; items added later keep
            // whatever ParentItem they had.
            UpdateParentBook (parentBook);
        }

        #endregion

        #region Update Parent Book Methods

        private void UpdateParentBook (iOneNoteBook parentBook)
        {
            // A null book leaves every item's parent unchanged rather than clearing it.
            if (parentBook == null) {
                return;
            }

            foreach (var eachObject in this) {
                if (eachObject.MacObject != null) {
                    eachObject.MacObject.ParentItem = parentBook.MacObject;
                }
            }
        }
        #endregion
    }
}
