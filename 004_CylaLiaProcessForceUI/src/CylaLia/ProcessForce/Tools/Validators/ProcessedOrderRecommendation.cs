/*
 * A data holder with three settable auto-properties, a document id, a card code and an item code,
 * and no behaviour; being internal, it is usable only inside its assembly.
 */
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.WorkingHours;
using CylaLia.ProcessForce.API;
using CylaLia.Core.DI;
using SAPbobsCOM;
using CylaLia.Core;
using CylaLia.ProcessForce.API.MasterFiles.CapacityCalendars.Node;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.Database;

namespace CylaLia.ProcessForce.Tools.Validators
{
    internal class ProcessedOrderRecommendation
    {
        public int DocumentId { get; set; }
        public string CardCode { get; set; }
        public string ItemCode { get; set; }
    }
}
