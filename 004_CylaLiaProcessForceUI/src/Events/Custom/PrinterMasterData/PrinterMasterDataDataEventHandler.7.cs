/*
 * Runs checks and form refreshes for SAP Business One data events on forms of type
 * "DORBEFEN_PrintMstData", using a new printer master data object each time. Each active handler
 * copies the form's data into that object, then asks it to validate or rewrite the form. If the
 * object reports a failure or throws, the handler shows a status bar error, and before-events are
 * cancelled with SetBubbleEvent(false). Update is split across two calls: the before handler
 * stores the form and object in fields, and the after handler writes that same object back to the
 * form.
 */
using CylaLia.ProcessForce.API.Core.Attributes;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PrinterMasterData;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrinterMasterData
{
    [ExtremeLogger]
    internal class PrinterMasterDataDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        /// <summary>
        /// Set only by OnFormDataUpdateBefore and read by OnFormDataUpdateAfter, so each
        /// update-after uses the form and object from the most recent update-before.
        /// </summary>
        private Form tempForm;
        private IPrinterMasterData tempUdo;

        public PrinterMasterDataDataEventHandler() : base()
        {

        }
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form redrawing while the object reads and writes its items.
                // The finally block unfreezes it whether the add passes, is cancelled or throws.
                oForm.Freeze(true);
                IPrinterMasterData oUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.PrinterMasterDataDocument) as IPrinterMasterData;
                (oUdo as API.Core.UIUDOBean).LoadFromForm(oForm);

                // A false result means the object rejected the add. ErrorDescription carries its
                // reason, and clearing the bubble flag stops the add from going ahead.
                if (!(oUdo as API.Core.UIUDOBean).LoadToFormBeforeAdd(oForm))
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", oUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                // Any exception here also cancels the add, showing the exception text instead of
                // the object's own description.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {

        }

        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Unlike add, delete and load, this handler does not freeze the form.
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.PrinterMasterDataDocument) as CylaLia.ProcessForce.API.Documents.PrinterMasterData.IPrinterMasterData;
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }

            }
            catch (System.Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                SetBubbleEvent(false);
            }
        }
        /// <summary>
        /// Writes the stored object back to the form after the update. If no update-before has run,
        /// tempUdo is null and the call throws into the catch below.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(tempForm);
            }
            catch (System.Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                // This is an after-event, so the error is only shown and nothing is cancelled.
                return;
            }

        }

        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);
                IPrinterMasterData oUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.PrinterMasterDataDocument) as IPrinterMasterData;
                (oUdo as API.Core.UIUDOBean).LoadFromForm(oForm);

                // Whether the record may be deleted is decided by the object alone. When it says
                // no, the delete is cancelled with its reason.
                if (!oUdo.CanDelete())
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", oUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);
                IPrinterMasterData oUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.PrinterMasterDataDocument) as IPrinterMasterData;
                (oUdo as API.Core.UIUDOBean).LoadFromForm(oForm);
                (oUdo as API.Core.UIUDOBean).LoadToForm(oForm);
                // Setting OK mode after LoadToForm keeps the values just written to the form from
                // leaving it in a changed state.
                oForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (System.Exception ex)
            {
                // Load errors are only reported, because the load has already happened.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from this form type reach the handlers above; events from other forms
            // are ignored.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_PrintMstData";
        }
    }
}
