/*
 * Handles data events for form type "154": HandleEvent checks an event's form type, and after form
 * data loads the form goes to the control replace manager.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryStatus
{
    [EnableEvent("154")]
    internal class InventoryStatusDataEventHandler : ApplicationDataEvent
    {
        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                Tools.ControlReplaceManager.Load(form);
            }
            finally
            {
                // Done in finally so the form's COM reference is released even when Load throws.
                Memory.ReleaseComObject(form);
            }
        }

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Ordinal, case-sensitive match, so only the exact string "154" returns true.
            var result = businessObjectInfo.FormTypeEx == "154";
            return result;
        }
    }
}
