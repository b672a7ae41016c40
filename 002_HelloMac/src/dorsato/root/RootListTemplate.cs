using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;

namespace dorsato.root
{
    /// <summary>
    /// A list whose Add may be overridden, and that tells of its property changes.
    /// </summary>
    public class RootListTemplate<T> : List<T>, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public new virtual void Add(T item)
        {
            base.Add(item);
        }

        protected void NotifyPropertyChanged<TProperty>(Expression<Func<TProperty>> property)
        {
            string propertyName = RootObject.GetPropertyName(property);

            if (!String.IsNullOrEmpty(propertyName))
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
