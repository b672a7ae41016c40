using iJsonPropertyBags.iNSObject;

namespace Hello_Mac
{
    public class iOneNotePageList : iNSObjectListTemplate<iOneNotePage, OneNoteModel>
    {
        #region Contructor Methods

        public iOneNotePageList()
        {
        }

        public iOneNotePageList(iOneNoteSection parentSection)
        {
            // Only pages already in the list at construction are linked; pages added afterwards
            // are not pointed at this section.
            UpdateParentSection (parentSection);
        }

        #endregion

        #region Update Parent Section Methods

        private void UpdateParentSection (iOneNoteSection parentSection)
        {
            // A null section is ignored, so existing ParentItem values stay as they were.
            if (parentSection == null) {
                return;
            }

            foreach (var eachObject in this) {
                // Pages without a model object are skipped rather than failing.
                if (eachObject.MacObject != null) {
                    eachObject.MacObject.ParentItem = parentSection.MacObject;
                }
            }
        }
        #endregion
    }
}
