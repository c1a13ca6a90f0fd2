/*
 * Pairs a workflow document header with a POS document and a loaded flag; only this class can set
 * the last two.
 */
using System.Net.Http;

using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

using WFCoreLib.DataModels.Workflow;

namespace WFCoreLib.ViewModels
{
    public class vmWFPOSDocument
    {
        public brivoNorDocumentHeader WFHeader { get; set; }
        public dmWFPOSDocument POSDocument { get; private set; }
        
        public bool IsDataLoaded { get; private set; }   
    }
}
