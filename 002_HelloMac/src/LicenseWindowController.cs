/*
 * Keeps a static reference to the live license window, set when it is constructed and cleared on
 * Close, so the license view can close it.
 */
using Foundation;
using AppKit;
using System;

namespace Hello_Mac
{

	[Register ("LicenseWindowController")]
	public partial class LicenseWindowController : NSWindowController
	{
		internal static LicenseWindowController _instance;

		public LicenseWindowController (IntPtr handle) : base (handle)
		{
			_instance = this;
		}

		public override void Close ()
		{
			base.Close ();
			_instance = null;
		}
	}
}
