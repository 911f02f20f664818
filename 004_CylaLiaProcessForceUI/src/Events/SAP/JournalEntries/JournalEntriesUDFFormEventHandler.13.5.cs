/*
 * Declares an item-event handler, marked with EnableEvent for "-392", that derives from
 * ApplicationItemEvent and overrides five callbacks: print, print-data and right-click, some
 * before and some after. Every override has an empty body, so none of them reads or changes its
 * arguments.
 */
namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    using CylaLia.Core.DI;
    using CylaLia.Core.Logging;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Costing.BatchCosting.BatchCostCalculation;
    using CylaLia.ProcessForce.API.Documents.Journal;
    using CylaLia.ProcessForce.API.Documents.Operations;
    using CylaLia.ProcessForce.API.Documents.ProductionOrders;
    using CylaLia.ProcessForce.API.Documents.WorkOrders;
    using CylaLia.ProcessForce.API.Documents.WorkOrders.Batches;
    using CylaLia.ProcessForce.API.External.EquipmentManagement.Queue.AssetRentals;
    using CylaLia.ProcessForce.API.External.EquipmentManagement.Queue.AssetRentalSegments;
    using CylaLia.ProcessForce.API.External.EquipmentManagement.Queue.Events;
    using CylaLia.ProcessForce.CostAccounting.Application.Methods.GermanIndirectProductionCost;
    using CylaLia.ProcessForce.CostAccounting.Application.Methods.GermanProductionProcessCost;
    using CylaLia.ProcessForce.Database;
    using CylaLia.ProcessForce.Infrastructure;
    using CylaLia.ProcessForce.Infrastructure.Monitoring;
    using CylaLia.ProcessForce.Infrastructure.Monitoring.EquipmentManagement;
    using CylaLia.ProcessForce.Notification;
    using CylaLia.ProcessForce.UI.Dialogs.Database;
    using CylaLia.ProcessForce.UI.Dialogs.EquipmentManagement.AssetSegments;
    using CylaLia.ProcessForce.UI.Dialogs.Production.BatchesToStartPicking;
    using CylaLia.ProcessForce.UI.Gui;

    using PostSharp.Aspects.Dependencies;
    using PostSharp.Patterns.Diagnostics;

    using SAPbouiCOM;

    /// <summary>
    /// The "-392" string is passed to EnableEvent as written, with no constant or lookup in this
    /// code.
    /// </summary>
    [EnableEvent("-392")]
    internal class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// The itemEvent argument is passed by ref, but this override leaves it exactly as it came
        /// in.
        /// </summary>
        public override void OnPrintBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Takes no action after print data, and FormUID goes unread.
        /// </summary>
        public override void OnPrintDataAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Takes no action before print data; the ref itemEvent is left untouched.
        /// </summary>
        public override void OnPrintDataBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Takes no action after a right-click.
        /// </summary>
        public override void OnRightClickAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        /// <summary>
        /// Takes no action before a right-click, leaving itemEvent as received.
        /// </summary>
        public override void OnRightClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }
    }
}
