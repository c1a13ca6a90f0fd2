/*
 * Plain data holder for a document's routing state, with no logic beyond its constructor.
 */
using System.Collections.Generic;

namespace WFCoreLib.DataModels.Generic
{
    public class brivoNorRoutingStatus
    {
        public brivoNorRoutingStatus()
        {
            Message = null;
        }
        public string ProcessName { get; set; }
        public string Transaction { get; set; }
        public string DocPrefix { get; set; }
        public int DocNo { get; set; }
        public string FormattedDocNo { get; set; }
        public int CurrActivityID { get; set; }
        public string CurrActivityDesc { get; set; }
        public string LastAction { get; set; }
        /// <summary>
        /// The constructor does not create this dictionary, so it stays null until assigned; check
        /// it before indexing by key.
        /// </summary>
        public Dictionary<string,List<string>> RolesUsers { get; set; }
        public string AdhocUser { get; set; }
        public string Message { get; set; }
    }
}
