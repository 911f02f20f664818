/*
 * After a form of type "154" loads its data, runs the control replacement manager on it and then
 * releases the form's COM reference.
 */
using CylaLia.Core.DI.Tools;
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
            // Release the Form COM object afterwards to avoid pool object overload or additional memory usage.
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                ControlReplaceManager.Load(form);
            }
            finally
            {
                // Placed in finally so the reference is released even when Load throws.
                Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Returns true only for the form type also named in the EnableEvent attribute.
            return businessObjectInfo.FormTypeEx == "154";
        }
    }
}
