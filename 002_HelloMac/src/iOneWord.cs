/*
 * Wraps a OneWordModel as a root object, either taking the model through the constructor or
 * leaving MacObject to the base type.
 */
using iJsonPropertyBags.iNSObject;

namespace Hello_Mac
{
    #region iOneWord

    public class iOneWord : iNSRootObject<OneWordModel>
    {
        #region Regular Constructor

        public iOneWord ()
        {
        }

        public iOneWord(OneWordModel macObject)
        {
            MacObject = macObject;
        }

        #endregion
    }

    #endregion
}
