/*
 * Runs business checks for the printer master data form when SAP Business One adds, updates,
 * deletes or loads its record. Each handler gets a printer master data object from
 * UdoFactoryClass, fills it from the form with LoadFromForm, and then either validates it or
 * writes its values back to the form. A failed check or an exception shows a status bar error and
 * calls SetBubbleEvent(false) so the operation does not go ahead. The update handlers share the
 * tempForm and tempUdo fields, so OnFormDataUpdateBefore must run before OnFormDataUpdateAfter for
 * the same update.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PrinterMasterData;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrinterMasterData
{
    partial class PrinterMasterDataDataEventHandler : ApplicationDataEvent
    {
        public PrinterMasterDataDataEventHandler() : base()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is read before the try block so the finally block can unfreeze it even when
            // a later step throws.
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var printerMstData = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PrinterMasterData) as IPrinterMasterData;

                (printerMstData as UIUDOBean).LoadFromForm(form);
                // When LoadToFormBeforeAdd returns false, printerMstData.ErrorDescription supplies
                // the text shown to the user, and the add is cancelled.
                if (!(printerMstData as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", printerMstData.ErrorDescription);
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                this.SetBubbleEvent(false);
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
                // The form and the object built from it are kept in fields because
                // OnFormDataUpdateAfter writes this same object back after the save. Unlike add,
                // delete and load, this handler does not freeze the form.
                tempForm = businessObjectInfo.CurrentForm;

                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PrinterMasterData) as IPrinterMasterData;

                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                this.SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This uses the tempForm and tempUdo values stored by OnFormDataUpdateBefore. The save
            // has already happened at this point, so an error is only shown and nothing is
            // cancelled.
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
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                var printerMstData = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PrinterMasterData) as IPrinterMasterData;

                (printerMstData as UIUDOBean).LoadFromForm(form);

                // CanDelete runs on the object filled from the form, and its ErrorDescription
                // explains a refusal before the delete is stopped.
                if (!printerMstData.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", printerMstData.ErrorDescription);
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                this.SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                // The object is filled from the form and then written straight back, so the values
                // it derives appear on the freshly loaded record.
                var printerMstData = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PrinterMasterData) as IPrinterMasterData;
                (printerMstData as UIUDOBean).LoadFromForm(form);
                (printerMstData as UIUDOBean).LoadToForm(form);
                // The form is set to OK mode after the write-back.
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
            // This event handler applies only to forms whose FormTypeEx equals
            // "DORBEFEN_PrintMstData". Every other form type gets false.
            bool result = businessObjectInfo.FormTypeEx == "DORBEFEN_PrintMstData";
            return result;
        }
    }
}
