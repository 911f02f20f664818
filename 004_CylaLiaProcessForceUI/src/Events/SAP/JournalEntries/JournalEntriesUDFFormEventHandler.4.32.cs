/*
 * Handles item events for form type -392. When the form is activated, it stores the current form
 * and calls EnableDisableUDFFormItem with false for each of three UDF item IDs. The
 * before-activate, close and add overrides do nothing.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbobsCOM;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.DI;
using CylaLia.Core.UI.VCL;
using CylaLia.ProcessForce.API;

namespace CylaLia.ProcessForce.UI.Events.SAP.JournalEntries
{
    /// <summary>
    /// Registers for the same form type string that OnFormActivateAfter checks, so the two values
    /// must stay in step.
    /// </summary>
    [global::CylaLia.Core.UI.Attributes.EnableEvent("-392")]
    class JournalEntriesUDFFormEventHandler : ApplicationItemEvent
    {
        public override void OnFormActivateAfter(String FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
                if (itemEvent.FormTypeEx == "-392")
                {
                    // The form is stored before the calls below, which pass only an item ID and
                    // false.
                    form = itemEvent.CurrentForm;
                    EnableDisableUDFFormItem("U_TransType" , false);
                    EnableDisableUDFFormItem("U_BaseRef", false);
                    EnableDisableUDFFormItem("U_BaseJERef", false);
                }
            
        }
        public override void OnFormActivateBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }
        public override void OnFormCloseAfter(string FormUID, ref PItemEvent itemEvent)
        {
            
        }
        public override void OnFormCloseBefore(string FormUID, ref PItemEvent itemEvent)
        {

        }
        public override void OnFormDataAddAfter(string FormUID, ref PItemEvent itemEvent)
        {

        }

    }
}
