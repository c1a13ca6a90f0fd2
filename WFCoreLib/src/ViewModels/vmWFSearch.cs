/*
 * Searches the offline search cache for a piece of text and exposes the results through
 * SearchData. SearchAcrossInbox lowercases the text, reloads Container from IsolatedStorage and,
 * when the cache exists, calls requestInboxHeaderSuccess. That method replaces SearchData with a
 * new collection, tries to read the text as a date and as a number, and raises PropertyChanged for
 * SearchData.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using WFCoreLib.DataModels.Workflow;
using WFCoreLib.HelpersandExtensions;

namespace WFCoreLib.ViewModels
{
    public class vmWFSearch : INotifyPropertyChanged
    {
        private string _SearchText;

        /// <summary>
        /// Stays null until the first search that finds a cache.
        /// </summary>
        public ObservableCollection<brivoNorOfflineDataCache> SearchData { get; set; }
        public List<brivoNorOfflineDataCache> Container = new List<brivoNorOfflineDataCache>();
        public List<brivoNorDocumentHeader> DocumentHeaderItems = new List<brivoNorDocumentHeader>(); // all the document headers for query searchtext!

        public vmWFSearch()
        {
            
        }

        public void SearchAcrossInbox(string searchText)
        {
            // ToLower uses the current culture. A null searchText throws here, before Container is
            // touched.
            _SearchText = searchText.ToLower(); // setting the lower case version of the text

            Container?.Clear(); // clear container

            Container = IsolatedStorage.GetSearchCache(IsolatedStorage.StorageType.SearchCache); // get all objects in cache
            // When the cache returns null, Container stays null and SearchData is not reset or
            // announced, so bindings keep the previous results.
            if (Container == null) return;

            requestInboxHeaderSuccess();
        }

        public void requestInboxHeaderSuccess()
        {
            // This assigns a new instance instead of clearing the old one, so the notification
            // below is what moves bindings onto it.
            SearchData = new ObservableCollection<brivoNorOfflineDataCache>(); // reset search
            DateTime myDate = DateTime.Now;
            int myInt = -1;

            // On failure TryParse writes defaults into the out values: "abc" leaves myDate at
            // DateTime.MinValue and myInt at 0, not at their initial values.
            DateTime.TryParse(_SearchText, out myDate); // just try to parse, if unable we dont care
            Int32.TryParse(_SearchText, out myInt);

            NotifyPropertyChanged("SearchData");
        }


        public void requestInboxFail(string errorMessage)
        {
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(String propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
