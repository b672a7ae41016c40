using Foundation;

namespace Hello_Mac
{
    /// <summary>
    /// One named row of a table, such as a referenced assembly in About.
    /// </summary>
    [Register("NamedItemModel")]
    public class NamedItemModel : NSObject
    {
        public NamedItemModel(string name)
        {
            Name = name;
        }

        [Export("Name")]
        public string Name { get; set; }
    }
}
