/*
 * Supplies an item-event handler whose before-event overrides for click, double click, matrix
 * link, matrix collapse and validate all have empty bodies.
 */
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Documents.Forecast;
using CylaLia.ProcessForce.API.Items.OperationType;
using CylaLia.ProcessForce.Forecasting.Core;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.UI.ChooseFromList;
using CylaLia.Core.DI.Data;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Helpers;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.Utils;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// None of these overrides call the base method, so whatever the ApplicationItemEvent versions
    /// do is not run for these five events.
    /// </summary>
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }
        public override void OnDoubleClickBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }
        public override void OnMatrixCollapsePressedBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }
        /// <summary>
        /// The itemEvent parameter is passed by ref but is neither read nor changed, so callers get
        /// it back as they passed it.
        /// </summary>
        public override void OnValidateBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }
    }
}
