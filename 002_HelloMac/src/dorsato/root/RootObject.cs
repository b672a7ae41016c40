/*
 * Base class that raises property-change events, taking the property either as a name the compiler
 * fills in from the caller or as a lambda such as () => Value, whose member name is read from the
 * expression tree.
 */
using System.Runtime.Serialization;
using System;
namespace dorsato.root
{
    [DataContractAttribute]
    public abstract class RootObject : System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;


        public RootObject()
        {
            
        }

        protected void NotifyPropertyChanged<TProperty>(System.Linq.Expressions.Expression<Func<TProperty>> property) {
            // Returns before walking the expression when nobody is subscribed.
            if (property == null ||
                PropertyChanged == null) {
                return;
            }
        
            var propertyName = GetPropertyName(property);
        
            if (string.IsNullOrEmpty(propertyName)) {
                return;
            }
        
            NotifyPropertyChanged(propertyName);
        }
        
        /// <summary>
        /// A call from the Title setter with no argument raises Title.
        /// </summary>
        protected virtual void NotifyPropertyChanged(
            [System.Runtime.CompilerServices.CallerMemberName] string property_name = "") {
        
            if (PropertyChanged == null) {
                return;
            }
        
            PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(property_name));
        }
        public static string GetPropertyName<TProperty>(System.Linq.Expressions.Expression<Func<TProperty>> property) {
            if (property == null) {
                return null;
            }
        
            // Only a plain member access gives a name: () => Value.Length gives Length, while ()
            // => Value + 1 gives null.
            var body = property.Body as System.Linq.Expressions.MemberExpression;
            if (body == null || body.Member == null) {
                return null;
            }
        
            return body.Member.Name;
        }
        /// <summary>
        /// Forwards to NotifyPropertyChanged, so overriding that method also changes what this
        /// raises.
        /// </summary>
        protected virtual void RaisePropertyChanged([System.Runtime.CompilerServices.CallerMemberNameAttribute()] string propertyName = "")
        {
            this.NotifyPropertyChanged(propertyName);
        }
    }

}
