/*
 * Stores one row of a block as a string-keyed dictionary of values, with helpers to add, read,
 * test and replace entries. Add and replace each come in two overloads. One raises PropertyChanged
 * carrying the helper's name rather than the key. The other takes an extra bool and stores
 * silently whatever that bool holds.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace WFCoreLib.DataModels.Generic
{
    public class brivoNorBlockRow : INotifyPropertyChanged
    {
        internal brivoNorBlockObject block;

        public brivoNorObjectStates ObjectState { get; set; }

        /// <summary>
        /// Public and mutable, so writes made straight to the dictionary bypass the helpers and
        /// their notifications.
        /// </summary>
        public Dictionary<string, object> properties = new Dictionary<string, object>();

        public brivoNorBlockRow()
        {
            
        }

        public int Count
        {
            get
            {
                return properties.Count;
            }
        }

        public void addKeyValue(string key, string value)
        {
            if (!string.IsNullOrEmpty(key))
            {
                // Dictionary.Add throws ArgumentException when the key is already present, so
                // adding the same key twice fails; replaceKeyValue overwrites instead. A null or
                // empty key is ignored silently.
                properties.Add(key, value);
                OnPropertyChanged("addKeyValue");
            }
        }

        public void addKeyValue(string key, string value, bool noProperChangedNotification)
        {
            if (!string.IsNullOrEmpty(key))
            {
                properties.Add(key, value);
            }
        }

        /// <summary>
        /// Scans the entries one by one and returns the stored object's ToString. A key stored with
        /// null reads back as an empty string. A missing key or an empty argument also ends in an
        /// empty string, so callers cannot tell these cases apart.
        /// </summary>
        public string getKeyValue(string key)
        {
            if (!string.IsNullOrEmpty(key))
            {
                foreach (var tmp in properties)
                {
                    if (tmp.Key == null) return null;

                    if (tmp.Key == key)
                    {
                        if (tmp.Value == null) return string.Empty;

                        return tmp.Value.ToString();
                    }
                }
            }

            return "";
        }

        /// <summary>
        /// Same scan as getKeyValue, but it returns null for a missing key, which separates the
        /// cases: a key stored with null gives "", while an absent key gives null.
        /// </summary>
        public string checkKeyValue(string key)
        {
            if (!string.IsNullOrEmpty(key))
            {
                foreach (var tmp in properties)
                {
                    if (tmp.Key == null) return null;

                    if (tmp.Key == key)
                    {
                        if (tmp.Value == null) return string.Empty;

                        return tmp.Value.ToString();
                    }
                }
            }

            return null;
        }

        public bool DoesKeyExist(string key)
        {
            if (!string.IsNullOrEmpty(key))
            {
                foreach (var tmp in properties)
                {
                    if (tmp.Key == key)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public void replaceKeyValue(string key, string value)
        {
            if (!string.IsNullOrEmpty(key))
            {
                // The indexer adds the key when absent and overwrites it when present, so unlike
                // addKeyValue this never throws on a duplicate.
                properties[key] = value;
                OnPropertyChanged("replaceKeyValue");
            }
        }

        public void replaceKeyValue(string key, string value, bool noProperChangedNotification)
        {
            if (!string.IsNullOrEmpty(key))
            {
                properties[key] = value;
            }
        }

        // Create the OnPropertyChanged method to raise
        // the event. The calling member's name is used
        // as the parameter value.
        
        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName]string propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }


    }
}
