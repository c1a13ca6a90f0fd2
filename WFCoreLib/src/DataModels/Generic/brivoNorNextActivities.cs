/*
 * Holds one next-activity choice as an integer key and a text value. Both setters store the value
 * and then raise PropertyChanged unconditionally, so reassigning an unchanged value still notifies
 * listeners.
 */
using System.ComponentModel;

namespace WFCoreLib.DataModels.Generic {
    public class brivoNorNextActivities : INotifyPropertyChanged {
        private int _key;
        private string _value;

        public int Key {
            get { return _key; }
            set {
                _key = value;
                NotifyPropertyChanged("Key");
            }
        }

        public string Value {
            get {
                return _value;
            }
            set {
                _value = value;
                NotifyPropertyChanged("Value");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        // NotifyPropertyChanged will raise the PropertyChanged event, passing the source property that is being updated.
        private void NotifyPropertyChanged(string propertyName) {
            var handler = PropertyChanged;
            if (handler != null) {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
