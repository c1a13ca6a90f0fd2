/*
 * Base for audited objects: records who last updated an object, when (null until set) and its
 * brivoNorObjectStates value, and gives derived classes OnPropertyChanged to raise
 * PropertyChanged; the three auto-properties here raise nothing themselves.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace WFCoreLib.DataModels.Generic
{
    public class brivoNorBaseAudit : INotifyPropertyChanged
    {
        public string WhoUpdated { get; set; }
        public DateTime? WhenUpdated { get; set; }
        public brivoNorObjectStates ObjectState { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChangedEventHandler ev = PropertyChanged;
            if (ev != null) // Event implementations
            {
                ev(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
