/*
 * Holds one class master-data record as five string properties; the constructor sets every one of
 * them to an empty string.
 */
using CylaLia.Core.DocumentFormat;
using CylaLia.Core.Models;
using CylaLia.Core.UI.Extensions;
using CylaLia.ProcessForce.API.Master;
using CylaLia.ProcessForce.CommonMasterData.Operation;
using CylaLia.ProcessForce.Main.Models;
using CylaLia.ProcessForce.Main.SAP.UI.UIC;
using CylaLia.ProcessForce.UI.Forms.Library;
using CylaLia.ProcessForce.UI.Forms.Library.InternalDataHelper;
using CylaLia.ProcessForce.UI.Forms.Library.MasterFormSettings;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Forms.Custom.CommonMasterData.Class
{
    class ClassEntry
    {
        public string Code { get; set; }
        public string Description { get; set; }
        public string Entity { get; set; }
        public string OutOfService { get; set; }
        public string OriginalCode { get; set; }
        /// <summary>
        /// Because each property starts as an empty string rather than null, a new entry can be
        /// compared, concatenated or written to a form cell before any value is assigned.
        /// </summary>
        public ClassEntry()
        {
            Code = "";
            Description = "";
            Entity = "";
            OutOfService = "";
            OriginalCode = "";
        }

    }
}
