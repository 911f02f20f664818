/*
 * Receives after-event callbacks for forms by deriving from ApplicationItemEvent. It overrides
 * five of them (matrix link press, matrix collapse press, validation, matrix load and data source
 * load) with empty bodies, so each of those events does nothing further in this handler.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.NumbersControllers;
using CylaLia.Core.DI.Forms.SBO;
using CylaLia.Core.Logistics;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.UDO;
using CylaLia.ProcessForce.API.Core.Interfaces;
using CylaLia.ProcessForce.API.Customizations.Interfaces;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.API.Items.ReportParameters;
using CylaLia.ProcessForce.API.Items.ReportParameters.Types;
using CylaLia.ProcessForce.API.Items.Types;
using CylaLia.ProcessForce.ChildFormDialogResult;
using CylaLia.ProcessForce.UI.Excel;
using CylaLia.ProcessForce.API.Constants;

using PostSharp.Patterns.Diagnostics;
namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// PostSharp's Log aspect adds diagnostics logging to this class's methods.
    /// </summary>
    [Log]
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// None of these overrides calls the base method, so any base-class handling of these
        /// events is replaced rather than extended.
        /// </summary>
        public override void OnMatrixLinkPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
  
        }

        public override void OnMatrixCollapsePressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
  
        }

        public override void OnValidateAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnMatrixLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnDataSourceLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
   
        }
    }
}
