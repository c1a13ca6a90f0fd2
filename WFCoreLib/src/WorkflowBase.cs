/*
 * Holds process-wide workflow state in static members: server address settings, the signed-in
 * user's credentials, and one shared instance of each workflow view model. Each view model
 * property creates its instance on first read and returns that same instance afterwards. Data
 * loaded through a view model therefore stays visible to every later caller. The credentials and
 * the public fields stay null or zero until a caller assigns them.
 */
using WFCoreLib.DataModels.Workflow;
using WFCoreLib.ViewModels;
using WFCoreLib.ViewModels.Generic;

namespace WFCoreLib
{
    public static class WorkflowBase
    {
        /// <summary>
        /// These are public fields rather than properties, so any code can overwrite them at any
        /// time; the string fields are null until set.
        /// </summary>
        public static string BaseURL;
        public static string MultiInstallURL;
        /// <summary>
        /// Declared as short, so only values from -32768 to 32767 can be stored.
        /// </summary>
        public static short MultiInstallId;
        public static int ContentSizeLimit;
        /// <summary>
        /// Backing field for CurrentUserCredentials; no other member of this class reads or writes
        /// it.
        /// </summary>
        private static brivoNorUserCredentials user;
        /// <summary>
        /// Each of these fields stays null until its property is first read. The class has no
        /// member that sets one back to null, so once created, an instance lives for the rest of
        /// the process.
        /// </summary>
        private static vmWFUserProfile viewModel_UserProfile;
        private static vmWFVersionMapping viewModel_VersionMapping;
        private static vmWFUsers viewModel_WorkflowUser;
        private static vmWFInboxItems viewModel_WFInboxItems;
        private static vmWFSearch viewModel_WFSearch;
        private static vmWFDocumentHeaders viewModel_WFDocumentHeaders;
        private static vmWFTransaction viewModel_WFTransaction;
        private static vmWFRoutingHistory viewModel_WFRoutingHistory;
        private static vmWfDemoServers viewModel_WFDemoServers;
        private static vmWFMultiServers viewModel_WFMultiServers;
        private static vmWFTransactionNew viewModel_WFTransactionNew;
        private static vmWFNewMobileTransaction viewModel_WFNewTransaction;
        private static vmWFTimeManagement viewModel_WFTimeManagement;
        
        /// <summary>
        /// A plain pass-through with no validation: the getter returns whatever was last assigned,
        /// and assigning null clears the current user.
        /// </summary>
        public static brivoNorUserCredentials CurrentUserCredentials
        {
            get { return user; }
            set { user = value; }
        }

        /// <summary>
        /// Every view model property below follows this lazy pattern: the null check runs on each
        /// read, but the constructor runs only on the first read.
        /// </summary>
        public static vmWFUserProfile ViewModel_UserProfile
        {
            get
            {
                if (viewModel_UserProfile == null) { viewModel_UserProfile = new vmWFUserProfile(); }
                return viewModel_UserProfile;
            }
        }

        public static vmWFVersionMapping ViewModel_VersionMapping
        {
            get
            {
                if (viewModel_VersionMapping == null) { viewModel_VersionMapping = new vmWFVersionMapping(); }
                return viewModel_VersionMapping;
            }
        }

        public static vmWFUsers ViewModel_WFUser
        {
            get
            {
                if (viewModel_WorkflowUser == null) { viewModel_WorkflowUser = new vmWFUsers(); }
                return viewModel_WorkflowUser;
            }
        }

        public static vmWFInboxItems ViewModel_WFInboxItems
        {
            get
            {
                if (viewModel_WFInboxItems == null) { viewModel_WFInboxItems = new vmWFInboxItems(); }
                return viewModel_WFInboxItems;
            }
        }

        public static vmWFSearch ViewModel_WFSearch
        {
            get
            {
                if (viewModel_WFSearch == null) { viewModel_WFSearch = new vmWFSearch(); }
                return viewModel_WFSearch;
            }
        }

        public static vmWFDocumentHeaders ViewModel_WFDocumentHeaders
        {
            get
            {
                if (viewModel_WFDocumentHeaders == null) { viewModel_WFDocumentHeaders = new vmWFDocumentHeaders(); }
                return viewModel_WFDocumentHeaders;
            }
        }

        public static vmWFTransaction ViewModel_WFTransaction
        {
            get
            {
                if (viewModel_WFTransaction == null) { viewModel_WFTransaction = new vmWFTransaction(); }
                return viewModel_WFTransaction;
            }
        }

        public static vmWFRoutingHistory ViewModel_WFRoutingHistory
        {
            get
            {
                if (viewModel_WFRoutingHistory == null) { viewModel_WFRoutingHistory = new vmWFRoutingHistory(); }
                return viewModel_WFRoutingHistory;
            }
        }

        public static vmWfDemoServers ViewModel_WFDemoServers
        {
            get
            {
                if (viewModel_WFDemoServers == null) { viewModel_WFDemoServers = new vmWfDemoServers(); }
                return viewModel_WFDemoServers;
            }
        }

        public static vmWFMultiServers ViewModel_WFMultiServers
        {
            get
            {
                if (viewModel_WFMultiServers == null) { viewModel_WFMultiServers = new vmWFMultiServers(); }
                return viewModel_WFMultiServers;
            }
        }

        /// <summary>
        /// Each transaction property has its own backing field, so this one never shares an
        /// instance with ViewModel_WFTransaction or ViewModel_WFNewTransaction.
        /// </summary>
        public static vmWFTransactionNew ViewModel_WFTransactionNew
        {
            get
            {
                if (viewModel_WFTransactionNew == null) { viewModel_WFTransactionNew = new vmWFTransactionNew(); }
                return viewModel_WFTransactionNew;
            }
        }

        /// <summary>
        /// Returns a vmWFNewMobileTransaction, not the vmWFTransactionNew returned by the property
        /// above, even though the names are similar.
        /// </summary>
        public static vmWFNewMobileTransaction ViewModel_WFNewTransaction
        {
            get
            {
                if (viewModel_WFNewTransaction == null) { viewModel_WFNewTransaction = new vmWFNewMobileTransaction(); }
                return viewModel_WFNewTransaction;
            }
        }

        /// <summary>
        /// The instance is built only if some caller reads this property; otherwise its field stays
        /// null.
        /// </summary>
        public static vmWFTimeManagement ViewModel_WFTimeManagement
        {
            get
            {
                if (viewModel_WFTimeManagement == null) { viewModel_WFTimeManagement = new vmWFTimeManagement(); }
                return viewModel_WFTimeManagement;
            }
        }
    }
}
