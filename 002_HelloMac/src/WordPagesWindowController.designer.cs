using Foundation;

namespace Hello_Mac
{
    partial class WordPagesWindowController
    {
        void ReleaseDesignerOutlets ()
        {
        }
    }
}
