/*
 * Binds one typed value to an XML element and raises PropertyChanged when any property is set to a
 * different value. Conversion is left to two caller-supplied delegates. Deserialize reads Value
 * out of XmlElement through Deserializer, and Serialize writes Value back through Serializer.
 * XmlElement and the matching delegate must be set before either call. The attribute string is
 * handed to the delegate unchanged.
 */
using System;
using System.ComponentModel;
using System.Xml;

namespace modernFVC.ViewModels
{
    /// <summary>
    /// XmlElement, @String -> > T
    /// </summary>
    public class XmlProperty<T> : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        string title;

        public string Title
        {
            get { return title; }
            set
            {
                // Ordinal comparison means a notification fires only when the text really differs,
                // including changes of case.
                if (string.Equals(title, value, StringComparison.Ordinal))
                    return;
                title = value;
                OnPropertyChanged(hd.Title);
            }
        }

        T value;

        public T Value
        {
            get { return value; }
            set
            {
                // The static object.Equals handles a null current value and compares boxed value
                // types by content, so setting the same number again raises nothing.
                if (Equals(this.value, value))
                    return;
                this.value = value;
                OnPropertyChanged(hd.Value);
            }
        }

        XmlElement xmlElement;

        public XmlElement XmlElement
        {
            get { return xmlElement; }
            set
            {
                if (Equals(xmlElement, value))
                    return;
                xmlElement = value;
                OnPropertyChanged(hd.XmlElement);
            }
        }

        Func<T, XmlElement, string, XmlElement> serializer;

        public Func<T, XmlElement, string, XmlElement> Serializer
        {
            get { return serializer; }
            set
            {
                if (Equals(serializer, value))
                    return;
                serializer = value;
                OnPropertyChanged(hd.Serializer);
            }
        }

        Func<XmlElement, string, T> deserializer;

        public Func<XmlElement, string, T> Deserializer
        {
            get { return deserializer; }
            set
            {
                if (Equals(deserializer, value))
                    return;
                deserializer = value;
                OnPropertyChanged(hd.Deserializer);
            }
        }

        /// <summary>
        /// Virtual so subclasses can update derived state after the new Value is read, as
        /// ComboModel does to keep its selection in step.
        /// </summary>
        public virtual void Deserialize(String attribute)
        {
            Value = Deserializer(XmlElement, attribute);
        }

        public virtual void Serialize(String attribute)
        {
            // The delegate's return value replaces XmlElement, so a serializer may hand back the
            // same element or a new one; a change is announced only if it differs.
            XmlElement = Serializer(Value, XmlElement, attribute);
        }

        protected void OnPropertyChanged(PropertyChangedEventArgs eventArgs)
        {
            // With no subscribers the null-conditional call does nothing.
            PropertyChanged?.Invoke(this, eventArgs);
        }
    }
}
