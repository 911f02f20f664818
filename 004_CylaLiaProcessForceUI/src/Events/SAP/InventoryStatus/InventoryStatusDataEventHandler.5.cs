/*
 * After a form of type "154" loads its data, runs ControlReplaceManager.Load on it, then releases
 * the form's COM reference.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.SAP.InventoryStatus.Tools;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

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
                ControlReplaceManager.Load(form);
            }
            finally
            {
                // Sits in finally so the form reference is released even when Load throws.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Any other form type returns false.
            return businessObjectInfo.FormTypeEx == "154";
        }
    }
}
