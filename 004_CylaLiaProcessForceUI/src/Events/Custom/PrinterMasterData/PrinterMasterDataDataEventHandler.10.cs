/*
 * Runs validation and write-back for the "DORBEFEN_PrintMstData" form's add, update, delete and
 * load data events. Each handler gets a printer master data document from
 * UdoFactoryClass.CreateDocument, fills it with LoadFromForm, and then calls a check or a
 * write-back method on it. Before-add, before-update and before-delete cancel the event with
 * SetBubbleEvent(false) and show a status-bar error when that check returns false or anything
 * throws. Update is split across two calls: before-update stores the document and form in fields,
 * and after-update reuses them, so the after step depends on a before step having run on this
 * instance.
 */
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrinterMasterData
{
    internal class PrinterMasterDataDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        /// <summary>
        /// Shared between OnFormDataUpdateBefore, which sets both fields, and
        /// OnFormDataUpdateAfter, which reads them; no other method touches them.
        /// </summary>
        API.Documents.PrinterMasterData.IPrinterMasterData tempUdo;
        Form tempForm;
        public PrinterMasterDataDataEventHandler() : base()
        {
        }

        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form formIn = businessObjectInfo.CurrentForm;
            try
            {
                // The form stays frozen while it is read and written, and the finally block
                // unfreezes it even after a caught exception.
                formIn.Freeze(true);
                // If the factory returns an object that is not IPrinterMasterData, the as-cast
                // yields null and the next call throws, which the catch reports as an add error
                // and uses to cancel the add.
                API.Documents.PrinterMasterData.IPrinterMasterData addUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PrinterMasterData) as API.Documents.PrinterMasterData.IPrinterMasterData;
                addUdo.LoadFromForm(formIn);
                if (!addUdo.LoadToFormBeforeAdd(formIn))
                {
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", addUdo.ErrorDescription);
                    // Returning false from LoadToFormBeforeAdd cancels the add, with the
                    // document's ErrorDescription as the message.
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                formIn.Freeze(false);
            }
        }
        /// <summary>
        /// Nothing runs after an add.
        /// </summary>
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Unlike add, delete and load, this handler does not freeze the form.
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PrinterMasterData) as API.Documents.PrinterMasterData.IPrinterMasterData;
                tempUdo.LoadFromForm(tempForm);
                if (!tempUdo.LoadToFormBeforeUpdate(tempForm))
                {
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                SetBubbleEvent(false);
            }
        }
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // If no before-update ran first, tempUdo is null; the resulting exception is
                // caught and shown as an update error.
                tempUdo.LoadToForm(tempForm);
            }
            catch (System.Exception ex)
            {
                // Errors here are only shown, not used to cancel anything.
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
            }
        }

        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form scanRecordsForm = businessObjectInfo.CurrentForm;
            try
            {
                scanRecordsForm.Freeze(true);
                API.Documents.PrinterMasterData.IPrinterMasterData iScanRecordsDocument = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PrinterMasterData) as API.Documents.PrinterMasterData.IPrinterMasterData;
                iScanRecordsDocument.LoadFromForm(scanRecordsForm);
                // The delete goes ahead only when CanDelete returns true; otherwise the event is
                // cancelled.
                if (!iScanRecordsDocument.CanDelete())
                {
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", iScanRecordsDocument.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                scanRecordsForm.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form scanRecordsForm = businessObjectInfo.CurrentForm;
            try
            {
                scanRecordsForm.Freeze(true);
                API.Documents.PrinterMasterData.IPrinterMasterData iScanRecordsDocument = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.PrinterMasterData) as API.Documents.PrinterMasterData.IPrinterMasterData;
                iScanRecordsDocument.LoadFromForm(scanRecordsForm);
                // Reads the loaded record from the form and writes it straight back through the
                // document.
                iScanRecordsDocument.LoadToForm(scanRecordsForm);
                // Sets the mode to OK after LoadToForm has written to the form.
                scanRecordsForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (System.Exception ex)
            {
                // A load error is only shown; the form stays as it was when the exception was
                // thrown.
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
            }
            finally
            {
                scanRecordsForm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Only the form whose FormTypeEx is "DORBEFEN_PrintMstData" is handled; every other form
            // is ignored.
            if (businessObjectInfo.FormTypeEx == "DORBEFEN_PrintMstData") return true;
            else return false;
        }
    }
}
