/*
 * Validates and refreshes the printer master data form around SAP Business One data events. Each
 * before-event handler builds a new printer master data object through the factory, fills it from
 * the form, and asks it whether the action may go ahead. On a failed check or an exception, it
 * shows a status bar error and passes false to SetBubbleEvent, which stops the add, update or
 * delete. Update is split across two calls: the before-handler stores the form and object in
 * tempForm and tempUdo, and the after-handler reuses them, so it depends on the before-handler
 * having run first. HandleEvent limits all of this to one form type.
 */
using System;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.Forms;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PrinterMasterData;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.Core.DataBinding;
using static CylaLia.Core.CoreBasicTools;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrinterMasterData
{
    class PrinterMasterDataDataEventHandler : ApplicationDataEvent
    {
        public PrinterMasterDataDataEventHandler()
        {
        }

        /// <summary>
        /// The form stays frozen from the start of the check until the finally block, so it is
        /// unfrozen on success, on the early return after a failed check, and on an exception.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IPrinterMasterData prtdoc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_ObjectTypes_PrinterMasterData) as IPrinterMasterData;
                (prtdoc as UIUDOBean).LoadFromForm(form);
                // LoadToFormBeforeAdd returns false when the add must not proceed, and the
                // object's ErrorDescription then holds the message that is shown.
                if (!(prtdoc as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", prtdoc.ErrorDescription);
                    SetBubbleEvent(false);
                    return;
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                SetBubbleEvent(false);
                return;
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Kept in fields rather than locals because OnFormDataUpdateAfter writes this same
                // object back to the same form once the update has run.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_ObjectTypes_PrinterMasterData) as IPrinterMasterData;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Uses whichever tempUdo and tempForm the latest update-before call stored; an error
            // here is only reported, and no bubble flag is set.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IPrinterMasterData prtdoc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_ObjectTypes_PrinterMasterData) as IPrinterMasterData;
                (prtdoc as UIUDOBean).LoadFromForm(form);
                // Delete is checked with CanDelete alone, so nothing is written back to the form
                // before a delete.
                if (!prtdoc.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", prtdoc.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Round-trips the loaded record through the object, reading it from the form and writing
        /// it back, then sets OK mode so that write-back does not leave the form marked as changed.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IPrinterMasterData prtdoc = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_ObjectTypes_PrinterMasterData) as IPrinterMasterData;
                (prtdoc as UIUDOBean).LoadFromForm(form);
                (prtdoc as UIUDOBean).LoadToForm(form);
                form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only the form type "DORBEFEN_PrintMstData" is handled, and events from any other
            // form return false here.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_PrintMstData";
        }
    }
}
