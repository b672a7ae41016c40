/*
 * Declares a view class registered under the name LicenseView so a nib can create it; it adds no
 * behavior beyond the base view.
 */
using System;
using System.Linq;
using dorsato.root;
using dorsato.ToolBox;
using Foundation;
using AppKit;
using CoreGraphics;
using openCanardService.Mac;
using openCanardService.Core;
using OpenNotes.Common.Mac;

namespace Hello_Mac
{
	[Register ("LicenseView")]
	public class LicenseView : NSView {
		#region Constructors

		// Called when created from unmanaged code
		public LicenseView (IntPtr handle) : base (handle)
		{
		}
			

		#endregion
		void ReleaseDesignerOutlets ()
		{

		}

	}


} // end of namespace
