/*
 * Overrides five after-phase hooks of ApplicationItemEvent, each with an empty body, so these form
 * events run no code of their own here.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.ItemEventHelpers;
using CylaLia.ProcessForce.UI.Common;

using SAPbouiCOM;
using SapForm = SAPbouiCOM.Form;
using CylaLia.ProcessForce.Core.UDT.Definition;
using CylaLia.ProcessForce.Core.Form;
using CylaLia.ProcessForce.UI.Common.EventHandlers;
using CylaLia.ProcessForce.MapForm.UI.Interfaces;
using CylaLia.ProcessForce.CoreForm.UI.Interfaces;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrintParameters
{
    /// <summary>
    /// With no access modifier, the class is internal to its assembly.
    /// </summary>
    class PrintParamsEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// No base call is made, so any base implementation of this hook is skipped.
        /// </summary>
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnFormUnLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }

        public override void OnFormActivateAfter(string FormUID, ref PItemEvent itemEvent)
        {
            
        }

        public override void OnFormDeactivateAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }

        /// <summary>
        /// Close and unload are separate hooks, so work needed for both must go in each.
        /// </summary>
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }

    }
}
