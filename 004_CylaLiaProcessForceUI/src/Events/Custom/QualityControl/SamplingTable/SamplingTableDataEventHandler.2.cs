/*
 * Handles SAP Business One data events for the sampling table form. Before add, update and delete,
 * it rebuilds a sampling table document from the form's data and lets that document validate. It
 * refuses the action through SetBubbleEvent(false, ...) with a translated message when a check
 * fails or an exception is thrown. After a record loads, the document writes back to the form and
 * the form mode is reset. Update is split across two events that share the tempForm and tempUdo
 * fields, so the after-update handler relies on the before-update handler having set them first.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.SamplingTable;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.SamplingTable
{
    [EnableEvent("DORBEFEN_SamplingTbl")]
    internal partial class SamplingTableDataEventHandler : ApplicationDataEvent
    {
        public SamplingTableDataEventHandler() : base()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var oForm = businessObjectInfo.CurrentForm;
            try
            {
                // The form stays frozen while the document reads and writes it; the finally block
                // unfreezes it and releases the COM reference even when validation fails or
                // throws.
                oForm.Freeze(true);
                // The factory gets an empty code; the document is then filled from the form by
                // LoadFromForm.
                ISamplingTable samplingTable = UdoFactoryClass.CreateDocument("", ObjectTypes.SamplingTable);
                (samplingTable as UIUDOBean).LoadFromForm(oForm);
                // A false result cancels the add, and the document's ErrorDescription is put into
                // the message.
                if (!(samplingTable as UIUDOBean).LoadToFormBeforeAdd(oForm))
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", samplingTable.ErrorDescription));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                // Besides cancelling the add, the exception is logged through RegisterError.
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                oForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oForm);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Kept in fields rather than locals because OnFormDataUpdateAfter reuses this form
                // and document; unlike add and delete, this handler neither unfreezes nor releases
                // the form.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.SamplingTable) as ISamplingTable;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                // A false result cancels the update, with the document's ErrorDescription in the
                // message.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Writes the document held since the before-update event back to the form, then
            // unfreezes it; the catch also unfreezes so a failure does not leave the form frozen.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                // This runs after the update, so an error is shown on the status bar and logged
                // instead of cancelling anything.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);
                ISamplingTable samplingTable = UdoFactoryClass.CreateDocument("", ObjectTypes.SamplingTable);
                (samplingTable as UIUDOBean).LoadFromForm(oForm);
                // The document alone decides whether deleting is allowed; a refusal gives a fixed
                // message with no detail, while exceptions report their text.
                if (!samplingTable.CanDelete())
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                oForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oForm);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);
                ISamplingTable samplingTable = UdoFactoryClass.CreateDocument("", ObjectTypes.SamplingTable);
                (samplingTable as UIUDOBean).LoadFromForm(oForm);
                (samplingTable as UIUDOBean).LoadToFormAfterLoad(oForm);
                // After loading, the form is set to OK mode unless it is in view mode, which is
                // left unchanged.
                if (oForm.Mode != BoFormMode.fm_VIEW_MODE)
                    oForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                // Load errors are shown and logged; nothing is cancelled here.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                oForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oForm);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Events for any other form type are not handled by this class.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_SamplingTbl";
        }
    }
}
