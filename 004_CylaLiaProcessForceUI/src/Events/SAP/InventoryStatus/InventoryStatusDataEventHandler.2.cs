/*
 * After data loads on a form of type "154", passes that form to ControlReplaceManager.Load and
 * then releases its COM reference; HandleEvent limits handling to that form type.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.SAP.InventoryStatus.Tools;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryStatus
{
    [EnableEvent("154")]
    internal class InventoryStatusDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                ControlReplaceManager.Load(form);
            }
            finally
            {
                // This runs in finally so the form's COM reference is released even when Load
                // throws.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            bool result;
            // This is an exact string match, so any other form type returns false.
            result = businessObjectInfo.FormTypeEx == "154";

            return result;
        }
    }
}
