/*
 * Holds one typed value with its title and the XML element it is read from and written to, and
 * raises PropertyChanged when any of these or the conversion delegates change. Deserialize passes
 * the element and an attribute name to Deserializer and stores the result in Value. Serialize
 * passes Value, the element and the attribute to Serializer and keeps the element it returns.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml;

namespace modernFVC.ViewModels
{
    public class XmlProperty<T> : INotifyPropertyChanged
    {
        string _title;
        T _value;
        XmlElement _xmlElement;
        System.Func<T, XmlElement, string, XmlElement> _serializer;
        System.Func<XmlElement, string, T> _deserializer;

        public string Title { get => _title;
            set
            {
                // Ordinal comparison, so a title that differs only by case still counts as a
                // change and notifies.
                if (string.Equals(_title, value, System.StringComparison.Ordinal))
                    return;
                _title = value;
                RaisePropertyChanged(nameof(Title));
            }
        }

        /// <summary>
        /// Multicast event for property change notifications.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Notifies listeners that a property value has changed.
        /// </summary>
        /// <param name="name">Name of the property used to notify listeners.</param>
        protected void RaisePropertyChanged([CallerMemberName] string name = null)
        {
            // The null-conditional call does nothing when no handler is attached.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
            return;
        }

        protected void OnPropertyChanged(string name) => RaisePropertyChanged(name);

        public T Value
        {
            get { return _value; }
            set
            {
                // object.Equals treats two nulls as equal and otherwise uses T's own Equals, so
                // assigning an equal value raises no notification.
                if (object.Equals(_value, value))
                    return;
                _value = value;
                RaisePropertyChanged(nameof(Value));
            }
        }

        public XmlElement XmlElement
        {
            get { return _xmlElement; }
            set
            {
                if (object.Equals(_xmlElement, value))
                    return;
                _xmlElement = value;
                RaisePropertyChanged(nameof(XmlElement));
            }
        }

        public System.Func<T, XmlElement, string, XmlElement> Serializer
        {
            get { return _serializer; }
            set
            {
                // Delegate equality compares target and method, so assigning an equivalent
                // delegate again is ignored.
                if (object.Equals(_serializer, value))
                    return;
                _serializer = value;
                RaisePropertyChanged(nameof(Serializer));
            }
        }

        public System.Func<XmlElement, string, T> Deserializer
        {
            get { return _deserializer; }
            set
            {
                if (object.Equals(_deserializer, value))
                    return;
                _deserializer = value;
                RaisePropertyChanged(nameof(Deserializer));
            }
        }

        public virtual void Deserialize(string attribute)
        {
            // With no element Value is left as it is; once an element is set, Deserializer must be
            // assigned or invoking it throws.
            if (XmlElement == null)
                return;

            Value = Deserializer(XmlElement, attribute);
        }

        public virtual void Serialize(string attribute)
        {
            if (XmlElement == null)
                return;

            // A serializer may return a different element; returning the same one raises no
            // XmlElement notification.
            XmlElement = Serializer(Value, XmlElement, attribute);
        }
    }
}
