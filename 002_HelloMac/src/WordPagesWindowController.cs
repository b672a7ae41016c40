/*
 * Tracks the most recently constructed page-search window through a static Instance set in the
 * constructor. Close clears that reference and then disposes the controller, so later lookups see
 * null.
 */
using Foundation;
using AppKit;
using iJob5TokenizerClient;

namespace Hello_Mac
{
    [Register ("WordPagesWindowController")]
    public partial class WordPagesWindowController : NSWindowController
    {
        static WordPagesWindowController _instance;

        public static WordPagesWindowController Instance
        {
            get { return _instance; }
        }

        public WordPagesWindowController (System.IntPtr handle) : base (handle)
        {
            _instance = this;
        }

        public override void Close ()
        {
            base.Close ();
            _instance = null;
            base.Dispose ();
        }
    }
}
