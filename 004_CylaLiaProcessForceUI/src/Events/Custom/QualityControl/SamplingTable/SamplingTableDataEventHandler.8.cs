/*
 * Handles SAP Business One data events for the sampling table form: before add, update and delete,
 * and after load and update. Each handler asks the factory for a fresh sampling table document,
 * fills it from the form, then lets it validate or refill the form. A failed check or an exception
 * cancels the action through SetBubbleEvent with a translated message, and exceptions are also
 * registered with ExceptionHandler. Updating is split across two events that share the tempForm
 * and tempUdo fields, so the after-update step uses whatever the before-update step stored there.
 */
using System;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.SamplingTable;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Formatters;
using CylaLia.ProcessForce.UI.CommandHandlers.ResourcesModule.WorkCentres;
using CylaLia.ProcessForce.Data.UDO.Production;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.UI.Controllers;
using CylaLia.ProcessForce.UI.Events.Custom.CommonForm;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.SamplingTable
{
    [EnableEvent("DORBEFEN_SamplingTbl")]
    partial class SamplingTableDataEventHandler : ApplicationDataEvent
    {
        public SamplingTableDataEventHandler()
            : base()
        {
        }
        /// <summary>
        /// Validates a new record: when LoadToFormBeforeAdd returns false, the add is cancelled and
        /// the message carries the document's ErrorDescription.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops redraws while the document works with the form; the finally block
                // unfreezes and releases the COM form reference whether or not an exception
                // occurred.
                form.Freeze(true);
                ISamplingTable samplingTable = (ISamplingTable)UdoFactoryClass.CreateDocument("", ObjectTypes.Document_SamplingTable);
                (samplingTable as UIUDOBean).LoadFromForm(form, true);
                if (!(samplingTable as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", samplingTable.ErrorDescription));
            }
            catch (Exception ex)
            {
                // Any exception also cancels the add, so a record is not added after a failed
                // check.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Nothing is done after an add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

        }

        /// <summary>
        /// Keeps the form and document in fields rather than locals so OnFormDataUpdateAfter can
        /// reuse the same document to refill the form once the update is saved.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Document_SamplingTable) as ISamplingTable;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Errors here cannot cancel the update, so they are shown on the status bar instead of
        /// through SetBubbleEvent.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Deletion is refused with a fixed translated message whenever the document's CanDelete
        /// returns false; exceptions also cancel it.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ISamplingTable samplingTable = (ISamplingTable)UdoFactoryClass.CreateDocument("", ObjectTypes.Document_SamplingTable);
                (samplingTable as UIUDOBean).LoadFromForm(form, true);
                if (!samplingTable.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// After a record loads, the document built from the form gets the chance to adjust the
        /// form through LoadToFormAfterLoad.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                ISamplingTable samplingTable = (ISamplingTable)UdoFactoryClass.CreateDocument("", ObjectTypes.Document_SamplingTable);
                (samplingTable as UIUDOBean).LoadFromForm(form, true);
                (samplingTable as UIUDOBean).LoadToFormAfterLoad(form);

                // Setting OK mode marks the freshly loaded data as unchanged; forms in view mode
                // keep their mode so they stay read-only.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                // Load errors are only reported, because the load has already happened and there
                // is nothing to cancel.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Limits this handler to forms whose FormTypeEx equals the type named in the
            // EnableEvent attribute.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_SamplingTbl";
        }
    }
}
