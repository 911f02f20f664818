/*
 * Overrides five before-event hooks of ApplicationItemEvent with empty bodies, leaving each
 * event's data untouched.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.GUIFlow;
using CylaLia.ProcessForce.API;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    internal class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// No base call is made, so any base behaviour for these hooks is skipped; the ref
        /// itemEvent is never changed here.
        /// </summary>
        public override void OnFormDeactivateBefore(string FormUID, ref PItemEvent itemEvent)
        { 
        }

        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormResizeBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormKeyDownBefore(string FormUID, ref PItemEvent itemEvent)
        {
        }

        public override void OnFormMenuHighLightBefore(string FormUID, ref PItemEvent itemEvent)
        { 
        }
    }
}
