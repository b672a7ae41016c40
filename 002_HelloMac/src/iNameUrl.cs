namespace Hello_Mac
{
    /// <summary>
    /// interface pour les object iNameUrl pour model generic iNSRootObject
    /// </summary>
    public class iNameUrl : iNSRootObject<NameUrlModel>
    {
        public iNameUrl() { }

        /// <summary>
        /// Wraps an existing NameUrlModel; the parameterless constructor leaves MacObject unset
        /// until it is assigned.
        /// </summary>
        public iNameUrl(NameUrlModel macObject)
        {
            MacObject = macObject;
        }
    }

    /// <summary>
    /// interface pour les list de iNameUrl pour model generic iNSObjectListTemplate
    /// </summary>
    public class iNameUrlList : iNSObjectListTemplate<iNameUrl, NameUrlModel>
    {
        /// <summary>
        /// Typed list of iNameUrl items, each wrapping one NameUrlModel.
        /// </summary>
        public iNameUrlList() { }
    }
}
