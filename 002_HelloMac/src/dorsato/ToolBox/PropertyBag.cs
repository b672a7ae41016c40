using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace dorsato.ToolBox
{
    /// <summary>
    /// Other names under which a property's value may be found in a property bag. A property may
    /// carry several.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    public class PropertyNamesAttribute : Attribute
    {
        public PropertyNamesAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    /// <summary>
    /// A list that tells its observers of each change.
    /// </summary>
    public class XObjectListNotifier<T> : ObservableCollection<T>
    {
    }

    /// <summary>
    /// One named entry of a property bag: a value, or a list of child bags.
    /// </summary>
    public class ObjProperty
    {
        public ObjProperty(string name, object value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public object Value { get; }
    }

    /// <summary>
    /// Named values and named lists of child bags.
    /// </summary>
    public class PropertyBag : XObjectListNotifier<ObjProperty>
    {
        public void Add(string name, object value)
        {
            Add(new ObjProperty(name, value));
        }

        public ObjProperty Find(string name)
        {
            return this.FirstOrDefault(p => p.Name == name);
        }

        /// <summary>
        /// The child bags listed under the name; a missing name gives null, or throws when asked to.
        /// </summary>
        public List<PropertyBag> PropertyBagNamedList(string name, bool throwErrorIfNotFound)
        {
            var list = Find(name)?.Value as List<PropertyBag>;

            if (list == null && throwErrorIfNotFound)
            {
                throw new KeyNotFoundException("property bag list not found: " + name);
            }
            return list;
        }

        /// <summary>
        /// Sets each writable property of target from the bag's value under the property's own name
        /// or one of its [PropertyNames], converted to the property's type. True when one was set.
        /// </summary>
        public static bool AssignObjectProperties(object target, PropertyBag bag)
        {
            if (target == null || bag == null)
            {
                return false;
            }

            bool assigned = false;

            foreach (var property in target.GetType().GetProperties().Where(p => p.CanWrite && p.GetIndexParameters().Length == 0))
            {
                var names = new[] { property.Name }.Concat(property.GetCustomAttributes<PropertyNamesAttribute>().Select(a => a.Name));
                var found = names.Select(bag.Find).FirstOrDefault(p => p != null && !(p.Value is List<PropertyBag>));

                if (found == null)
                {
                    continue;
                }

                property.SetValue(target, ConvertValue(found.Value, property.PropertyType));
                assigned = true;
            }
            return assigned;
        }

        static object ConvertValue(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
            {
                return value;
            }

            string text = Convert.ToString(value, CultureInfo.InvariantCulture);

            if (type.IsEnum)
            {
                return Enum.Parse(type, text, true);
            }
            return Convert.ChangeType(text, Nullable.GetUnderlyingType(type) ?? type, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Holds the bag of an object's readable properties.
    /// </summary>
    public class PropertyBagContainer
    {
        public PropertyBag Bag { get; } = new PropertyBag();

        public static PropertyBagContainer ParseObject(object obj)
        {
            if (obj == null)
            {
                return null;
            }

            var container = new PropertyBagContainer();

            foreach (var property in obj.GetType().GetProperties().Where(p => p.CanRead && p.GetIndexParameters().Length == 0))
            {
                container.Bag.Add(property.Name, property.GetValue(obj));
            }
            return container;
        }
    }

    public enum StatusFinal
    {
        Undefined,
        Success,
        Warning,
        Error
    }

    /// <summary>
    /// The messages and errors added to an object's status.
    /// </summary>
    public class ObjectStatus
    {
        public List<string> Messages { get; } = new List<string>();

        public List<string> Errors { get; } = new List<string>();

        public StatusFinal Final { get; private set; }

        public void AddMessage(string message, StatusFinal status = StatusFinal.Success)
        {
            Messages.Add(message);
            Final = status;
        }

        public void AddError(string message)
        {
            Errors.Add(message);
            Final = StatusFinal.Error;
        }
    }
}
