/*
 * Declares a handler class whose five after-event overrides, for form data update, delete and
 * load, picker click and grid sort, all have empty bodies.
 */
using CylaLia.Core.UI.Events;
using NLog;
using SAPbobsCOM;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UDT;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI;
using CylaLia.ProcessForce.Models;
using CylaLia.Core.UI.Events.Arguments;
using CylaLia.Core.UI.Events.BoundEvents;
using DimMetMenuItem = CylaLia.Core.UI.Events.ApplicationItemEvent;
using CylaLia.Data.Utils.Const.FIN;
using CylaLia.Data.Utils.Const.COMMON;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.Database.UdoContext;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// DimMetMenuItem is an alias for ApplicationItemEvent, set in the using directives. With no
    /// access modifier, the class is internal to its assembly.
    /// </summary>
    class PrintParamsEventHandler : DimMetMenuItem
    {
        /// <summary>
        /// None of these overrides calls the base method, so any base behaviour for these events
        /// does not run.
        /// </summary>
        public override void OnFormDataUpdateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnFormDataDeleteAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnFormDataLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }
        public override void OnPickerClickedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            
        }
        public override void OnGridSortAfter(string FormUID, ref PItemEvent itemEvent)
        {
            
        }
    }
}
