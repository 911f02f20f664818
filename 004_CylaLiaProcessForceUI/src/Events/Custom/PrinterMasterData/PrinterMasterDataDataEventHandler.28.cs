/*
 * Checks and refreshes printer master data records (form type DORBEFEN_PrintMstData) around add,
 * update, delete and load. Each step creates an IPrinterMasterData UDO, fills it from the form
 * with LoadFromForm, and asks it to validate or rewrite the form. A failed check or any exception
 * shows a translated error on the status bar and clears the bubble flag, which cancels the action.
 * Update is split in two: OnFormDataUpdateBefore keeps the form and UDO in tempForm and tempUdo,
 * and OnFormDataUpdateAfter writes that same UDO back, so the before step must run first.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrinterMasterData
{
    [CatchException]
    internal partial class PrinterMasterDataDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                API.Documents.PrinterMasterData.IPrinterMasterData udo = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.omdPrintMasterData) as API.Documents.PrinterMasterData.IPrinterMasterData);
                (udo as API.Core.UIUDOBean).LoadFromForm(form);
                // LoadToFormBeforeAdd returning false means the UDO rejected the add, and its
                // ErrorDescription becomes the message.
                if (!(udo as API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                // Unfreezing in finally covers both the rejected path and the failing path.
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
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.omdPrintMasterData) as API.Documents.PrinterMasterData.IPrinterMasterData;
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm);

                // A false result rejects the update and reports the UDO's ErrorDescription. This
                // step does not freeze the form.
                if (!(tempUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Uses the UDO stored by OnFormDataUpdateBefore rather than reading the form again.
            // Errors here are only reported; nothing is cancelled.
            try
            {
                (tempUdo as API.Core.UIUDOBean).LoadToForm(tempForm);
            }
            catch (Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                API.Documents.PrinterMasterData.IPrinterMasterData udo =  (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.omdPrintMasterData) as API.Documents.PrinterMasterData.IPrinterMasterData);
                (udo as API.Core.UIUDOBean).LoadFromForm(form);
                // CanDelete decides whether the record may be removed. A false result cancels the
                // delete and shows the UDO's ErrorDescription.
                if (!udo.CanDelete())
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                API.Documents.PrinterMasterData.IPrinterMasterData udo = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.omdPrintMasterData) as API.Documents.PrinterMasterData.IPrinterMasterData);
                (udo as API.Core.UIUDOBean).LoadFromForm(form);
                (udo as API.Core.UIUDOBean).LoadToForm(form);
                // After the round trip the form is set back to OK mode, so the freshly loaded
                // record is shown as unchanged.
                form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Limits this handler to DORBEFEN_PrintMstData forms.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_PrintMstData";
        }
    }
}
