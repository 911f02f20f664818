/*
 * Handles data events for forms of type "154": once a form's data has loaded, it passes that form
 * to ControlReplaceManager.Load and then releases the COM form reference. Any failure shows a
 * localized message box with the form's UID, its type and the exception text, and is then
 * rethrown.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.DI.Database;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Events.SAP.InventoryStatus.Tools;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.SAP.UI.Localization;

namespace CylaLia.ProcessForce.UI.Events.SAP.InventoryStatus
{
    [EnableEvent("154")]
    class InventoryStatusDataEventHandler : ApplicationDataEvent
    {
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from form type "154" are accepted.
            var ret_val = businessObjectInfo.FormTypeEx == "154";

            return ret_val;
        }
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    ControlReplaceManager.Load(form);
                }
                finally
                {
                    // Runs in finally so the COM reference is released even when Load throws,
                    // before the outer catch reports the error.
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception ex)
            {
                SBO_Application.ShowMessageBox(ErrorMessages.MM001.Localize(businessObjectInfo.FormUID, businessObjectInfo.FormTypeEx) + " " + ex.Message);
                throw;
            }
        }
    }
}
