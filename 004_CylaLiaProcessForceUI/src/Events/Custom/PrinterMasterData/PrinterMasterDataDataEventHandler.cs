/*
 * Checks and syncs a printer master data form around SAP Business One form data events. Before an
 * add, update or delete, and after a load, a handler builds a new printer master data document
 * from the factory and fills it from the current form. It then asks the document to write values
 * back to the form or to check a rule. A failed check or any exception shows a localized status
 * bar error, and the before handlers also clear the bubble flag. The update pair shares the form
 * and document through class state, so OnFormDataUpdateAfter relies on OnFormDataUpdateBefore
 * having run first.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PrinterMasterData;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.PrinterMasterData
{
    internal partial class PrinterMasterDataDataEventHandler : ApplicationDataEvent
    {
        public PrinterMasterDataDataEventHandler()
        {
        }

        /// <summary>
        /// Freezing stops redraw while the document reads and rewrites form fields, and the finally
        /// block unfreezes even when creating or loading the document throws.
        /// </summary>
        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                IPrinterMasterData tempUdo =
                    (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoPrMData)
                            as IPrinterMasterData);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                // LoadToFormBeforeAdd writes prepared values back and returns false when the
                // document rejects the add, and its ErrorDescription then becomes the shown
                // message.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                    // Clearing the bubble flag tells the caller the add should not go on after the
                    // error.
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        /// <summary>
        /// Nothing runs after an add, because the form is refreshed only on load and update.
        /// </summary>
        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These go into shared state, not locals, so that OnFormDataUpdateAfter can reuse
                // this form and document.
                tempForm = businessObjectInfo.CurrentForm;

                tempUdo =
                    (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoPrMData)
                            as IPrinterMasterData);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                SetBubbleEvent(false);
            }
        }

        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This reuses the document stored by OnFormDataUpdateBefore, and any exception here is
            // only displayed because no bubble flag is cleared after the update.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
            }
        }

        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);

                IPrinterMasterData tempUdo =
                    (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoPrMData)
                            as IPrinterMasterData);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                // CanDelete checks only the document loaded from the form, and nothing is written
                // back to the form before the delete.
                if (!tempUdo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                SetBubbleEvent(false);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);

                IPrinterMasterData tempUdo =
                    (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoPrMData)
                            as IPrinterMasterData);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                (tempUdo as UIUDOBean).LoadToForm(tempForm);

                // Setting OK mode after the fields are rewritten shows the record that was just
                // loaded as unchanged.
                tempForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (System.Exception ex)
            {
                // Load errors are only reported, and the bubble flag is left untouched.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // An exact, case-sensitive match on the form type means events from any other form are
            // ignored by this class.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_PrintMstData";
        }
    }
}
