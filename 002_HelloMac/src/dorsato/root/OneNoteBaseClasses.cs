/*
 * Base classes for records loaded from property bags. iDbObjectRoot holds the shared id, OneNote
 * id, name and comment with change notification. iDbObjectListTemplate fills a list of these
 * records from bags and tracks one selected item. Loading clears the list, creates one T per bag
 * with new T() and hands each bag to the item's AssignPropertyBag. Dispatcher runs notifications
 * inline, and the Log* helpers record errors as messages in the list's ObjectStatus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

using Foundation;
using AppKit;


using dorsato.ToolBox;

using dorsato;

namespace dorsato.root
{
    /// <summary>
    /// Runs an action synchronously on the calling thread and ignores a null action.
    /// CurrentDispatcher is one shared instance used for property and event notifications.
    /// </summary>
    internal class Dispatcher
    {

        internal static Dispatcher CurrentDispatcher = new Dispatcher();

        public Dispatcher()
        {
        }

        internal void Invoke(Action p)
        {
            if (p == null)
            {
                return;
            }
            p();
        }
        
    }

    /// <summary>
    /// T needs a public parameterless constructor because loading creates each item with new T().
    /// </summary>
    public class iDbObjectListTemplate<T> : RootListTemplate<T> where T : iDbObjectRoot, new()
    {
        public event SelectedItemChangedHandler SelectedItemChanged;

        protected ObjectStatus _objStatus = new ObjectStatus();
        protected List<PropertyBag> _dataBags = new List<PropertyBag>();

        protected T _selectedItem;
        protected string _loadItemsSqlCommand;


        public iDbObjectListTemplate()
        {
        }
        
        /// <summary>
        /// Looks up the first item whose DbId equals the id by ordinal string comparison and
        /// returns null when none matches. A null id matches an item whose DbId is null.
        /// </summary>
        public virtual T this[string strId]
        {
            get
            {
                return this.FirstOrDefault(i => i.DbId == strId);
            }
        }
        
        public ObjectStatus Status { get { return _objStatus; } }
        
        /// <summary>
        /// Setting the current item again does nothing. Otherwise the outgoing item gets Cleanup
        /// before it is replaced. Then the property change and the SelectedItemChanged event fire
        /// in that order through the dispatcher, and the event carries the new item even when it is
        /// null.
        /// </summary>
        public virtual T SelectedItem
        {
            get
            {
                return _selectedItem;
            }

            set
            {
                if (value == _selectedItem)
                {
                    return;
                }

                if (_selectedItem != null)
                {
                    _selectedItem.Cleanup();
                }
                _selectedItem = value;
                
                Dispatcher.CurrentDispatcher.Invoke( () =>
                    NotifyPropertyChanged(() => this.SelectedItem)
                );
                

                if (SelectedItemChanged != null)
                {
                    Dispatcher.CurrentDispatcher.Invoke(() =>
                        SelectedItemChanged(this, _selectedItem)
                    );
                }
            }
        }

        
        /// <summary>
        /// Null items are skipped silently, so Count only counts real items.
        /// </summary>
        public override void Add(T item)
        {
            if (item == null)
            {
                return;
            }
            base.Add(item);
        }

        /// <summary>
        /// Reads the child list whose name equals T's class name, e.g. items of type iOneNoteBook
        /// come from the list named iOneNoteBook, and asks the bag to raise an error if it is
        /// missing. A null root returns 0.
        /// </summary>
        public virtual int LoadPropertyBag(PropertyBag rootBag)
        {
            if (rootBag == null)
            {
                return 0;
            }

            List<PropertyBag> itemBags = rootBag.PropertyBagNamedList(typeof(T).Name
                                                                        ,throwErrorIfNotFound:true);

            return LoadPropertyBag(itemBags);
        }

        /// <summary>
        /// Same as the overload above, but the caller names the row list; a null bag or an empty
        /// name returns 0.
        /// </summary>
        public virtual int LoadDataRowsBag(PropertyBag rootBag, string rowItemsName)
        {
            if (rootBag == null || String.IsNullOrEmpty(rowItemsName))
            {
                return 0;
            }

            List<PropertyBag> itemBags = rootBag.PropertyBagNamedList(rowItemsName, throwErrorIfNotFound: true);

            return LoadPropertyBag(itemBags);
        }

        /// <summary>
        /// Replaces the contents: clears the list, then builds one new T per bag and returns the
        /// new Count, e.g. 3 bags give 3. A null list returns 0 and leaves the existing items
        /// alone.
        /// </summary>
        public virtual int LoadPropertyBag(List<PropertyBag> itemBags)
        {
            if (itemBags == null)
            {
                return 0;
            }

            this.Clear();

            T newItem;

            foreach (var itemBag in itemBags)
            {
                newItem = new T();
                newItem.AssignPropertyBag( itemBag);
                this.Add(newItem);
            }

            return Count;
        }

        protected void SetStatusMessage(string message, StatusFinal status)
        {
            _objStatus.AddMessage(message, status);
        }

        protected void SetStatusMessage(string message)
        {
            _objStatus.AddMessage(message);
        }

        /// <summary>
        /// Each Log helper records an error and uses its built-in text when the message is null or
        /// empty.
        /// </summary>
        protected void LogParameterError(string message = null)
        {
            string msg = String.IsNullOrEmpty(message) ? "internal error: parameter value not specified" : message;

            _objStatus.AddError(msg);
        }

        protected void LogDbConnectionError(string message = null)
        {
            string msg = String.IsNullOrEmpty(message) ? "database connection error" : message;

            _objStatus.AddError(msg);
        }

        protected void LogDbCommandExecError(string message = null)
        {
            string msg = String.IsNullOrEmpty(message) ? "database command exeution error" : message;

            _objStatus.AddError(msg);
        }

        protected void LogDbReaderError(string message = null)
        {
            string msg = String.IsNullOrEmpty(message) ? "could not read database records" : message;

            _objStatus.AddError(msg);
        }
    }

    /// <summary>
    /// Shared fields for loaded records; ids are kept as strings, with IdAsInt as a numeric view.
    /// </summary>
    public abstract class iDbObjectRoot : RootObject
    {

        protected string _dbId;
        protected string _oneId;
        protected string _name;
        protected string _comment;
        protected PropertyBag _attributeBag = new PropertyBag();


        public iDbObjectRoot()
        {
        }

        public iDbObjectRoot(string id
                                , string oneId
                                , string name)
        {
            _dbId = id;
            _oneId = oneId;
            _name = name;
        }
        /// <summary>
        /// Converts the int id with ToString, e.g. 7 becomes "7", and passes it to the string
        /// constructor.
        /// </summary>
        public iDbObjectRoot(int id
                                , string oneId
                                , string name)
            : this(id.ToString(), oneId, name)
        {
        }
        
        public iDbObjectRoot(PropertyBag bag)
        {
            AssignPropertyBag(bag);
        }

        public abstract bool AssignPropertyBag(PropertyBag bag);


        /// <summary>
        /// Copies another item's properties onto this one by turning it into a property bag and
        /// assigning that bag back. Returns false for null, for the item itself, or when no bag can
        /// be built; otherwise returns the result of AssignObjectProperties.
        /// </summary>
        public virtual bool CopyOther(iDbObjectRoot item)
        {
            if (item == null)
            {
                return false;
            }
            if (item == this)
            {
                return false;
            }

            PropertyBag protoBag = dorsato.ToolBox.PropertyBagContainer.ParseObject(item)?.Bag;

            if (protoBag == null)
            {
                return false;
            }

            return PropertyBag.AssignObjectProperties(this, protoBag);
        }


        public virtual void Cleanup()
        {
        }
        
        /// <summary>
        /// Numeric view of _dbId that gives 0 when it is empty or not an int, e.g. "42" gives 42
        /// and "abc" gives 0. The setter goes through DbId so its notifications fire.
        /// </summary>
        [PropertyNames("dbId")
        ,PropertyNames("DbId")
        ,PropertyNames("BookId")
        ,PropertyNames("SectionId")
        ,PropertyNames("PageId")
        ,PropertyNames("id")
        ,PropertyNames("Id")
        ,PropertyNames("dbId")
        ]
        public virtual int IdAsInt
        {
            get
            {
                int Id = 0;

                if (String.IsNullOrEmpty(_dbId))
                {
                    return 0;
                }
                else if (!Int32.TryParse(_dbId, out Id))
                {
                    return 0;
                }
                else
                {
                    return Id;
                }
            }
            set
            {
                DbId = value.ToString();
            }
        }

        
        /// <summary>
        /// Ignores equal values. A real change announces DbId and also IsValid, because IsValid is
        /// computed from _dbId.
        /// </summary>
        public virtual string DbId
        {
            get
            {
                return _dbId;
            }
            set
            {
                if (value == _dbId)
                {
                    return;
                }

                _dbId = value;

                RaisePropertyChanged("DbId");
                NotifyPropertyChanged(() => this.IsValid);
            }
        }

        [PropertyNames("name")]
        public virtual string ItemName
        {
            get
            {
                return _name;
            }
            set
            {
                if (value == _name)
                {
                    return;
                }

                _name = value;

                RaisePropertyChanged("ItemName");
            }
        }

        
        [PropertyNames("one_id")
        ,PropertyNames("onenote_id")
        ]
        public virtual string OneId
        {
            get
            {
                return _oneId;
            }
            set
            {
                if (value == _oneId)
                {
                    return;
                }

                _oneId = value;

                RaisePropertyChanged("OneId");
            }
        }
        

        public virtual string Comment
        {
            get
            {
                return _comment;
            }
            set
            {
                if (value == _comment)
                {
                    return;
                }

                _comment = value;

                RaisePropertyChanged("Comment");
            }
        }


        public bool IsValid
        {
            get
            {
                return IsValidId(_dbId);
            }
        }
        
        /// <summary>
        /// Null empties the current bag in place instead of storing null, so the getter keeps
        /// returning a bag object.
        /// </summary>
        public virtual PropertyBag AttributeBag
        {
            get
            {
                return _attributeBag;
            }
            set
            {
                if (value == null)
                {
                    _attributeBag.Clear();
                }
                else
                {
                    _attributeBag = value;
                }

                RaisePropertyChanged("AttributeBag");
            }
        }

        /// <summary>
        /// Returns false for null, empty or whitespace, and for "0" after trimming, e.g. " 0 ".
        /// Anything else counts as valid, even "00" or a non-number.
        /// </summary>
        public static bool IsValidId(string strId)
        {
            if (string.IsNullOrWhiteSpace(strId))
            {
                return false;
            }
            if (strId.Trim() == "0")
            {
                return false;
            }
            return true;
        }
    }

}
