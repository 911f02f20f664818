/*
 * Reacts to data loads on form type "154": HandleEvent accepts only that type, and
 * OnFormDataLoadAfter passes the loaded form to ControlReplaceManager.Load, then calls
 * ReleaseComObject on it.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.SAP.InventoryStatus.Tools;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryStatus
{
    [EnableEvent("154")] //Inventory Status
    class InventoryStatusDataEventHandler : ApplicationDataEvent
    {
        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {
                ControlReplaceManager.Load(form);
            }
            finally
            {
                // Sits in finally so the form is released even when Load throws.
                form.ReleaseComObject();
            }
        }

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            bool handle = businessObjectInfo.FormTypeEx == "154";

            return handle;
        }
    }
}
