/*
 * Checks and adjusts the sampling-table form around SAP Business One data events for add, update,
 * delete and load, cancelling the event when the check fails. Each handler builds a fresh
 * ISamplingTable document from the factory and fills it from the form with LoadFromForm. It then
 * lets that document check the data or write values back. The update pair differs from the others:
 * OnFormDataUpdateBefore stores the form and document in the instance fields tempForm and tempUdo,
 * and OnFormDataUpdateAfter reads them, so the two must run in that order for the same update.
 */
using System;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.SamplingTable;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.Exceptions;
using CylaLia.Core.DI.Tools;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.SamplingTable
{
    [EnableEvent("DORBEFEN_SamplingTbl")]
    internal partial class SamplingTableDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Before an add, the document writes its pre-add values into the form. A false result
        /// cancels the add through SetBubbleEvent(false) with the document's ErrorDescription in
        /// the translated message. The finally block unfreezes the form and releases its COM
        /// reference even when an exception is thrown.
        /// </summary>
        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ISamplingTable tempUdo = (ISamplingTable)UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OSMP);
                tempUdo.LoadFromForm(form, true);
                if (!tempUdo.LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
            }
            catch (Exception ex)
            {
                // An exception also cancels the add, and it is registered as an error.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                form.ReleaseComObject();
            }
        }

        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
           //nothing to do here
        }

        /// <summary>
        /// The form and document go into instance fields rather than locals because
        /// OnFormDataUpdateAfter reuses them. For that reason the form is not released here.
        /// </summary>
        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OSMP) as ISamplingTable;
                tempUdo.LoadFromForm(tempForm, true);
                if (!tempUdo.LoadToFormBeforeUpdate(tempForm))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));

            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Depends on OnFormDataUpdateBefore having set tempForm and tempUdo for this same
                // update. With no finally block, both branches unfreeze and release the stored
                // form themselves.
                tempUdo.LoadToForm(tempForm);
                tempForm.Freeze(false);
                tempForm.ReleaseComObject();
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                tempForm.ReleaseComObject();
                // The update has already happened by this point, so the error is only shown on the
                // status bar.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// The delete is cancelled when CanDelete returns false. Exceptions also cancel it and are
        /// registered.
        /// </summary>
        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ISamplingTable tempUdo = (ISamplingTable)UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OSMP);
                tempUdo.LoadFromForm(form, true);
                if (!tempUdo.CanDelete())
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));

            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                form.ReleaseComObject();
            }
        }

        /// <summary>
        /// After the record loads, the document writes its values into the form. The mode is then
        /// set back to OK, so those writes do not leave the form marked as changed. View mode is
        /// left as it is.
        /// </summary>
        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ISamplingTable tempUdo = (ISamplingTable)UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OSMP);
                tempUdo.LoadFromForm(form, true);
                tempUdo.LoadToFormAfterLoad(form);
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                // A load failure is only reported on the status bar and registered. Nothing is
                // cancelled.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                form.ReleaseComObject();
            }
        }

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only the DORBEFEN_SamplingTbl form is handled, matching the EnableEvent attribute on
            // the class.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_SamplingTbl";
        }
    }
}
