/*
 * Holds a budget indicator string and a double TOTAL as bindable state. Each setter stores the new
 * value and then raises PropertyChanged with the exact property name, even when the value is
 * unchanged, so bound views refresh that field.
 */
using System.ComponentModel;

namespace WFCoreLib.DataModels.Workflow
{
    public class brivoNorBudgetIndicator : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private string _budgetIndicator;
        public string BudgetIndicator
        {
            get { return _budgetIndicator; }
            set
            {
                _budgetIndicator = value;
                NotifyPropertyChanged("BudgetIndicator");
            }
        }
        private double _total;
        public double TOTAL
        {
            get { return _total; }
            set
            {
                _total = value;
                NotifyPropertyChanged("TOTAL");
            }
        }

        /// <summary>
        /// Copies the event into a local before the null check, so a handler removed in between
        /// can't lead to a null call. With no subscribers, nothing happens.
        /// </summary>
        private void NotifyPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
