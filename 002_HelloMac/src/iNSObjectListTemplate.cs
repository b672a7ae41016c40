/*
 * Provides a generic list of wrapper objects that each hold a native Cocoa object, so the wrappers
 * can be loaded from property bags while their native objects are handed to Cocoa as an
 * NSMutableArray. Loading clears the list and builds one wrapper per bag, copying the bag's values
 * into its native object. Changing the selected item raises a property-changed notification and
 * the SelectedItemChanged event through the current dispatcher. An ObjectStatus collects the
 * messages and errors that subclasses log.
 */
using System.Linq;
using System.Collections.Generic;
using Foundation;
using AppKit;
using dorsato.ToolBox;
using dorsato.root;
using OpenNotes.Common.Mac;

namespace Hello_Mac
{
	public class iNSObjectListTemplate<T,O>:RootListTemplate<T> 
						where T:iNSRootObject<O>,new() 
						where O:NSObject,new()

	{
		public event SelectedItemChangedHandler SelectedItemChanged;

		protected T _selectedItem;

		protected string _loadItemsSqlCommand;

		public iNSObjectListTemplate () : base()
		{
		}

		public NSMutableArray MacObjectArray {
			get {
				// A new array is built on each read, so it does not follow later changes to the
				// list; wrappers with a null MacObject are left out.
				NSMutableArray n = new NSMutableArray ();
				foreach (T i in this) {
					if (i.MacObject != null) {
						n.Add (i.MacObject);
					}
				}
				return n;
			}
		}

		public virtual T this [NSObject macObject] {
			get {
				// Returns the first wrapper holding the given native object, or the default of T
				// when none does.
				return this.FirstOrDefault (i => i.MacObject == macObject);
			}
		}

		#region Status

		protected ObjectStatus _objStatus = new ObjectStatus ();

		public ObjectStatus Status {
			get {
				return _objStatus;
			}
		}


		#endregion

		#region various properties

		public virtual T SelectedItem {
			get {
				return _selectedItem;
			}	
			set {
				// Reassigning the current item returns early, so listeners are not notified twice
				// for the same selection.
				if (value == _selectedItem) {
					return;
				}
				_selectedItem = value;
				Dispatcher.CurrentDispatcher.Invoke (delegate {
					NotifyPropertyChanged (() => this.SelectedItem);
				});
				if(SelectedItemChanged != null) {
					Dispatcher.CurrentDispatcher.Invoke (delegate {
						SelectedItemChanged(this, _selectedItem);
					});
				}
			}
		}

		#endregion

		/// <summary>
		/// Add the specified item; null items are ignored.
		/// </summary>
		/// <param name="item">Item.</param>
		public override void Add (T item)
		{
			if (item == null) {
				return;
			}
			base.Add (item);
		}

		#region collecting data from PropertyBag

		/// <summary>
		/// Loads all the instances of this T type, specified in the root property bag section
		/// </summary>
		/// <returns>The number of objects loaded</returns>
		/// <param name="rootBag">PropertyBag user should provide the root property bag</param>
		public virtual int LoadPropertyBag(PropertyBag rootBag)
		{
			if (rootBag == null) {
				return 0;
			}
			// Child bags are looked up by the simple type name of T, so a wrapper class named X
			// reads the sections named X.
			List<PropertyBag> bags = rootBag.PropertyBagNamedList (typeof(T).Name, true);
			return LoadPropertyBag (bags);
		}

		public virtual int LoadDataRowsBag(PropertyBag rootBag, string rowItemsName)
		{
			if (rootBag == null || string.IsNullOrEmpty (rowItemsName)) {
				return 0;
			}
			List<PropertyBag> bags = rootBag.PropertyBagNamedList (rowItemsName, true);
			return LoadPropertyBag (bags);
		}

		public virtual int LoadPropertyBag(List<PropertyBag> itemBags)
		{
			// A null list returns 0 without clearing; any other list, even an empty one, first
			// clears the existing items.
			if (itemBags == null) {
				return 0;
			}
			Clear ();
			T t;
			foreach (PropertyBag b in itemBags) {
				t = new T ();
				t.AssignPropertyBag (b);
				Add (t);
			}
			return this.Count;
		}

		#endregion

		#region status functions

		protected  void SetStatusMessage (string message, StatusFinal status)
		{
			_objStatus.AddMessage (message, status);
		}

		protected  void SetStatusMessage (string message)
		{
			_objStatus.AddMessage (message);
		}

		protected  void LogParameterError (string message = null)
		{
			// A null or empty message falls back to a generic text; the other error loggers below
			// follow the same pattern.
			string s = string.IsNullOrEmpty (message) ? "internal error: parameter value not specified" : message;
			_objStatus.AddError (s);	
		}

		protected  void LogDbConnectionError (string message = null)
		{
			string s = string.IsNullOrEmpty (message) ? "database connection error" : message;
			_objStatus.AddError (s);	
		}

		protected  void LogDbCommandExecError (string message = null)
		{
			string s = string.IsNullOrEmpty (message) ? "database command exeution error" : message;
			_objStatus.AddError (s);	
		}

		protected void LogDbReaderError (string message = null)
		{
			string s = string.IsNullOrEmpty (message) ? "could not read database records" : message;
			_objStatus.AddError (s);	
		}

		#endregion

	} // end of class

}
