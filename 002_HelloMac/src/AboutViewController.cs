/*
 * Shows an About panel: once the nib view loads, it fills the version-and-path label and two text
 * views from static license text, then builds a sorted list of referenced assembly names in
 * ReferencesArray for key-value observers such as a bound table. The preferred size overrides hold
 * the view to one fixed size.
 */
using System;
using System.Collections.Generic;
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
	[Register ("AboutViewController")]
	public class AboutViewController : NSViewController
	{
		#region Constructors

		// Called when created from unmanaged code
		public AboutViewController (IntPtr handle) : base (handle)
		{
		}

		#endregion

		#region DataSources and actions

		/// <summary>
		/// Key name passed to WillChangeValue and DidChangeValue; it must match the Export name of
		/// ReferencesArray, or observers bound to that key miss the change.
		/// </summary>
		static string __ReferencesArray = "ReferencesArray";
		/// <summary>
		/// Used as minimum, maximum and preferred size alike, so the view cannot be resized away
		/// from 497 by 271.
		/// </summary>
		private CGSize _viewSize = new CGSize(497, 271);

		#region ReferencedAssemblies in TableView

		NSMutableArray _referencesArray = new NSMutableArray ();

		[Export ("ReferencesArray")]
		public NSMutableArray ReferencesArray {
			get { return _referencesArray; }
			// The current array is emptied before any replacement, so assigning null leaves the
			// property as an empty array rather than null.
			set {
				this.WillChangeValue (__ReferencesArray);
				_referencesArray.RemoveAllObjects ();
				if (value != null) {
					_referencesArray = value;
				}
				this.DidChangeValue (__ReferencesArray);
			}
		}

		void GetReferencedAssemblies ()
		{
			var assemblyNames = MacUtils.GetReferencedAssemblies ();
			Strings2MacArray (assemblyNames);
		}

		void Strings2MacArray (List<string> list)
		{
			// Bracketing the clear and the refill in one Will/Did pair lets observers see a single
			// change instead of one per item.
			this.WillChangeValue (__ReferencesArray);
			_referencesArray.RemoveAllObjects ();
			if (list != null) {
				// Names are sorted with the default string comparer, so a list of "b" and "a"
				// becomes items a then b; a null list just leaves the array empty.
				foreach (string s in list.OrderBy (i => i)) {
					_referencesArray.Add (new NamedItemModel (s));
				}
			}
			this.DidChangeValue (__ReferencesArray);
		}

		#endregion

		#endregion

		#region Outlets

		[Outlet]
		AppKit.NSView _aboutView { get; set; }

		[Outlet]
		AppKit.NSTextField _labelVersion_multiline { get; set; }

		[Outlet]
		AppKit.NSTextView _textAboutLicense { get; set; }

		[Outlet]
		AppKit.NSTextView _textMerci { get; set; }


		#endregion

		void ReleaseDesignerOutlets ()
		{
			if (_aboutView != null) {
				_aboutView.Dispose ();
				_aboutView = null;
			}
			if (_labelVersion_multiline != null) {
				_labelVersion_multiline.Dispose ();
				_labelVersion_multiline = null;
			}
			if (_textAboutLicense != null) {
				_textAboutLicense.Dispose ();
				_textAboutLicense = null;
			}
			if (_textMerci != null) {
				_textMerci.Dispose ();
				_textMerci = null;
			}
		}

		#region NSViewController Events

		public override void ViewDidLoad ()
		{
			base.ViewDidLoad ();
			// Do any additional setup after loading the view, typically from a nib.

			_labelVersion_multiline.Font = NSFont.SystemFontOfSize (13.0f);
			_labelVersion_multiline.StringValue = MacUtils.GetAppVersionInfo () + "\n\nPath: " + MacUtils.GetCurrentAppLocation ();
			_textAboutLicense.Value = LicenseInfo.LicenseText;
			_textMerci.Value = LicenseInfo.MerciText;
			GetReferencedAssemblies ();
		}

		public override CoreGraphics.CGSize PreferredMaximumSize
		{
			get { return _viewSize; } 
		}

		public override CoreGraphics.CGSize PreferredMinimumSize
		{
			get { return _viewSize; } 
		}

		public override CoreGraphics.CGSize PreferredContentSize
		{
			get { return _viewSize; } 
			// Ignored so the fixed size returned by the getter stays in force.
			set { /*don't set the size*/ } 
		}

		#endregion
	}

} // end of namespace Hello_Mac
