/*
 * Handles item events by deriving from ApplicationItemEvent and overriding five before-event hooks
 * (matrix load, data source load, form load, form unload, form activate), each with an empty body,
 * so none of these events triggers any work in this class.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.EventArgs;
using CylaLia.ProcessForce.UI.Events;
using CylaLia.ProcessForce.UI.Forms.BillOfOperations;
using CylaLia.ProcessForce.UI.Forms.Custom.PrintParameters;
using CylaLia.ProcessForce.UI.Shared.UDO.PrintParameters;
using SAPbouiCOM;
using PSPUIShared = CylaLia.ProcessForce.UI.Shared;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// Every override here leaves the ref item event untouched.
        /// </summary>
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        { 
        }

        public override void OnDataSourceLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            
        }

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        { 
        }

        public override void OnFormUnLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormActivateBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

    }
}
