/*
 * Handles data-load events for forms of type "154": after a record loads, the form goes to
 * ControlReplaceManager.Load and its COM reference is then released.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.SAP.InventoryStatus.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryStatus
{
    [EnableEvent("154")]
    class InventoryStatusDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                ControlReplaceManager.Load(form);
            }
            finally
            {
                // In finally, so the form reference is released even if Load throws.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Events from any other form type are declined.
            return businessObjectInfo.FormTypeEx == "154";
        }
    }
}
