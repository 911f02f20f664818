/*
 * Runs sampling table business rules around add, update, delete and load of the form whose type is
 * DORBEFEN_SamplingTbl. Each handler builds a sampling table document from the factory, fills it
 * from the form with LoadFromForm, and then asks it to validate or to write values back to the
 * form. Before-handlers cancel the operation with a translated message when the document refuses
 * it or an exception occurs. The update pair must run in order, because the after-update handler
 * reuses the form and document that the before-update handler stored in class fields.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Translations;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Documents.QualityControl.SamplingTable;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.SamplingTable
{
    [EnableEvent("DORBEFEN_SamplingTbl")]
    internal partial class SamplingTableDataEventHandler : ApplicationDataEvent
    {
        public SamplingTableDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is held in a local so that the finally block can unfreeze and release it
            // whatever happens in the try.
            var tempForm = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form from redrawing while the document reads the form and
                // writes values back to it.
                tempForm.Freeze(true);
                ISamplingTable tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.SamplingTable);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

                // A false result means the document rejected the data. Passing false to
                // SetBubbleEvent cancels the add and shows the document's ErrorDescription inside
                // the translated add error.
                if ((tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm) == false)
                {
                    SetBubbleEvent(isBubbleEventApprove: false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
                }
            }
            catch (System.Exception ex)
            {
                // Any exception in the try also cancels the add, so a failed check does not let
                // the record through.
                SetBubbleEvent(isBubbleEventApprove: false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
                // The form is unfrozen before its COM reference is released, because it cannot be
                // unfrozen once released.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These assignments set class fields rather than locals and are not released here,
                // so OnFormDataUpdateAfter can reach the same form and document.
                tempForm = businessObjectInfo.CurrentForm;

                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.SamplingTable) as ISamplingTable;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

                // When the before-update check fails, the update is cancelled and the document's
                // ErrorDescription is shown, as in the add handler.
                if ((tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm) == false)
                {
                    SetBubbleEvent(isBubbleEventApprove: false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                }
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(isBubbleEventApprove: false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Writes the stored document's values back to the form after the update has happened,
        /// using the state left by OnFormDataUpdateBefore.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (System.Exception ex)
            {
                tempForm.Freeze(false);
                // The update has already taken place here, so an error is reported on the status
                // bar and the update is not cancelled.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);

                ISamplingTable udo = UdoFactoryClass.CreateDocument("", ObjectTypes.SamplingTable);
                (udo as UIUDOBean).LoadFromForm(tempForm, true);

                // CanDelete decides whether the record may go. When it returns false, the delete
                // is cancelled with a fixed translated message that carries no detail.
                if (udo.CanDelete() == false)
                {
                    SetBubbleEvent(isBubbleEventApprove: false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent(isBubbleEventApprove: false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);

                ISamplingTable tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.SamplingTable);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

                (tempUdo as UIUDOBean).LoadToFormAfterLoad(tempForm);

                // After loading, the form is set to OK mode so it is not treated as changed, but a
                // form in view mode keeps that mode.
                if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    tempForm.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (System.Exception ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events whose form type exactly matches DORBEFEN_SamplingTbl reach the handlers
            // above.
            return businessObjectInfo.FormTypeEx == @"DORBEFEN_SamplingTbl";
        }
    }
}
