/*
 * Handles data events of the sampling table form. Before add, update and delete, it builds a
 * sampling table document from the form's current values and cancels the operation with a
 * translated message if the document rejects it. After load, it lets the document refill the form.
 * Update is split in two: the before handler keeps the form and document in fields, and the after
 * handler reuses them to write the saved state back, so the two must run as a pair on the same
 * form. The other handlers freeze the form while they work and release its COM reference when
 * done.
 */
using System;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.SamplingTable;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.SamplingTable
{
    [EnableEvent("DORBEFEN_SamplingTbl")]
    class SamplingTableDataEventHandler : ApplicationDataEvent
    {

        public SamplingTableDataEventHandler() { }

        /// <summary>
        /// Builds a fresh document from the form, then LoadToFormBeforeAdd prepares the form for
        /// saving. A false result cancels the add and shows the document's ErrorDescription.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ISamplingTable udo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.otSamplingTable);
                (udo as API.Core.UIUDOBean).LoadFromForm(form, true);
                if (!(udo as API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
            }
            catch (Exception ex)
            {
                // An exception cancels the add in the same way and is also logged.
                this.SetBubbleEvent(false,
                    Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Runs on every path so the form is not left frozen. Unfreezing comes before the
                // release because the form reference is not used after ReleaseComObject.
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            //do nothing            
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These are stored in fields rather than locals because OnFormDataUpdateAfter
                // reads them. For the same reason, this handler neither freezes nor releases the
                // form.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.otSamplingTable) as ISamplingTable;
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    // A false result from LoadToFormBeforeUpdate cancels the update, and the
                    // document's ErrorDescription is put into the translated message.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                }
            }
            catch (Exception ex)
            {

                this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as API.Core.UIUDOBean).LoadToForm(tempForm);
                // Freeze(false) is repeated in the catch block because there is no finally block
                // here.
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                // The update has already happened by now, so failures are only shown on the status
                // bar and logged rather than cancelling anything.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ISamplingTable udo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.otSamplingTable);
                (udo as API.Core.UIUDOBean).LoadFromForm(form, true);
                // CanDelete decides from the values just loaded. When it returns false, the delete
                // is cancelled with a fixed message that carries no error detail.
                if (!udo.CanDelete())
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
            }
            catch (Exception ex)
            {
                this.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ISamplingTable udo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.otSamplingTable);
                (udo as API.Core.UIUDOBean).LoadFromForm(form, true);
                (udo as API.Core.UIUDOBean).LoadToFormAfterLoad(form);
                // After LoadToFormAfterLoad fills the form, any mode other than view is set to OK
                // mode, while a form opened in view mode keeps that mode.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                // Load errors only go to the status bar and the log, since there is no bubble
                // event to cancel after loading.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms whose FormTypeEx matches the type named in the EnableEvent
            // attribute are handled.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_SamplingTbl";
        }
    }
}
