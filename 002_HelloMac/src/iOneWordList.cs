/*
 * A typed list of iOneWord items over OneWordModel that adds no behaviour to its base template.
 */
using iJsonPropertyBags.iNSObject;

namespace Hello_Mac
{
    #region iOneWordList

    public class iOneWordList : iNSObjectListTemplate<iOneWord, OneWordModel>
    {
        #region Regular Constructor
        public iOneWordList()
        {
        }

        #endregion
    }

    #endregion
}
