/*
 * Holds finder results as string keys mapped to string values. Its add helper either raises
 * PropertyChanged named "addKeyValue" or, in the overload taking a bool, stores silently whatever
 * that bool holds.
 */
using System.ComponentModel;
using System.Collections.Generic;

namespace WFCoreLib.DataModels.Generic {
    public class brivoNorFinderObject : INotifyPropertyChanged {
        public Dictionary<string, string> properties = new Dictionary<string, string>();

        public int Count {
            get {
                return properties.Count;
            }
        }


        public void addKeyValue(string key, string value) {
            if (!string.IsNullOrEmpty(key)) {
                // Add throws when the key already exists. A null or empty key is skipped with no
                // effect.
                properties.Add(key, value);
                OnPropertyChanged("addKeyValue");
            }
        }

        public void addKeyValue(string key, string value, bool noProperChangedNotification) {
            if (!string.IsNullOrEmpty(key)) {
                properties.Add(key, value);
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName]string propertyName = null) {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
