/*
 * Wraps a native object created at construction and routes the base class's change notifications
 * to key-value observing on it, so a property name reported by a wrapper reaches Cocoa observers
 * of the native object.
 */
using System.Runtime.CompilerServices;
using Foundation;
using dorsato.ToolBox;
using dorsato.root;
using openCanardService.Core;

namespace Hello_Mac
{
	#region iNSRootObject



	public class iNSRootObject<T> : RootObject where T: NSObject,new()
	{
		private T _macObject = new T();

		#region Properties 

		public T MacObject 
		{
			get{return (_macObject);} 
			set{ 
				_macObject = value; 
				// Raised after the assignment, so the notice goes to the new native object, not
				// the one it replaced.
				RaisePropertyChanged ("MacObject");
			} 
		}
		#endregion

		#region Does it still make sense saving data as PropertyBag?
		public bool AssignPropertyBag (PropertyBag bag)
		{
			if (bag == null || _macObject == null) {
				return false;
			}
			// Returns false for a missing bag or native object; otherwise returns the result of
			// copying the bag's values onto the native object.
			return PropertyBag.AssignObjectProperties (_macObject, bag);	
		}
		#endregion


		#region MacObject CRUD

		#region  Notify functions as dummies for MacObjects

		// not as good, but the data in the model are just too many to determine the ones to notify... 
		protected void NotifyWillChangeProperty([CallerMemberName] string property_name = "")
		{
			_macObject.WillChangeValue (property_name);
		}

		protected void RaiseWillChangeProperty([CallerMemberName] string propertyName = "")
		{
			_macObject.WillChangeValue (propertyName);
		}

		protected override void NotifyPropertyChanged ([CallerMemberName] string property_name = "")
		{
			_macObject.DidChangeValue (property_name);
		}

		protected override void RaisePropertyChanged ([CallerMemberName] string propertyName = "")
		{
			_macObject?.DidChangeValue (propertyName);
		}

		#endregion

		#endregion
	}

	#endregion

}
