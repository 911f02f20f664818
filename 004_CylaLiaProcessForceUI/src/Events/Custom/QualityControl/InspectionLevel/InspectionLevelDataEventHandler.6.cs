/*
 * Validates and refreshes inspection level records on the "DORBEFEN_InspectionLvl" form around SAP
 * add, update, delete and load events. Each handler gets a new inspection level document from the
 * factory, fills it from the form with LoadFromForm, and then runs a step matching the event. In a
 * before event, a false result or an exception cancels the operation through SetBubbleEvent(false)
 * with a translated message. Update is split across two calls: OnFormDataUpdateBefore stores the
 * form and document in tempForm and tempUdo, and OnFormDataUpdateAfter uses and releases them, so
 * it relies on the before call having run for the same form. The add, delete and load handlers
 * work on locals and release the form in finally.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.InspectionLevel;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectionLevel
{
    /// <summary>
    /// The event name is the same form type string that HandleEvent checks against.
    /// </summary>
    [EnableEvent("DORBEFEN_InspectionLvl")]
    internal class InspectionLevelDataEventHandler : ApplicationDataEvent
    {
        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form redrawing while the document reads and writes it; the
                // finally block unfreezes it even when the add fails.
                form.Freeze(true);

                IInspectionLevel udo = UdoFactoryClass.CreateDocument("", ObjectTypes.QualityControl_InspectionLvl);

                (udo as UIUDOBean).LoadFromForm(form, true);
                // A false result means the document rejected the data; its ErrorDescription goes
                // into the translated message, and bubbling is set to false so SAP does not add
                // the record.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent( false, Translation.GetTranslatedMessage( "DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription ));
                }
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent( false, Translation.GetTranslatedMessage( "DORBEFEN_ProcessForceForm_AddError", ex.Message ));
                // The exception text is shown as the reason for cancelling and is also registered
                // with the central error handler.
                ExceptionHandler.RegisterError( ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                // Nothing in the add path keeps the form after this handler, so its COM reference
                // is released on every outcome.
                Memory.ReleaseComObject( form);
            }
        }

        /// <summary>
        /// No work follows a successful add, so the form stays as SAP leaves it.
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
                // The form and document are kept in fields rather than locals because
                // OnFormDataUpdateAfter reuses them after the save. For the same reason the form
                // is released here only when the update is cancelled, unlike the add, delete and
                // load handlers.
                tempForm = businessObjectInfo.CurrentForm;

                tempUdo = (UdoFactoryClass.CreateDocument("", ObjectTypes.QualityControl_InspectionLvl) as IInspectionLevel);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                // A false result cancels the update with the document's ErrorDescription as the
                // reason.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                { 
                    SetBubbleEvent( false, Translation.GetTranslatedMessage( "DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription ));
                    Memory.ReleaseComObject( tempForm);
                }
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent( false, Translation.GetTranslatedMessage( "DORBEFEN_ProcessForceForm_UpdateError", ex.Message ));
                Memory.ReleaseComObject( tempForm);
                ExceptionHandler.RegisterError( ex.Message, true, ex);
            }
        }

        [Log]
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
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError( ex.Message, true, ex);
            }
            finally
            {
                // This releases the form stored by OnFormDataUpdateBefore, whether the write-back
                // succeeded or threw.
                Memory.ReleaseComObject( tempForm);
            }
        }

        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
               form.Freeze(true);
              
              IInspectionLevel udo = UdoFactoryClass.CreateDocument("", ObjectTypes.QualityControl_InspectionLvl);
                (udo as UIUDOBean).LoadFromForm(form, true);
                // Only CanDelete decides here; a false result cancels the delete with a fixed
                // message that carries no detail from the document.
                if (!udo.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
            }
            catch (System.Exception ex)
            {
                SetBubbleEvent( false, Translation.GetTranslatedMessage( "DORBEFEN_ProcessForceForm_DeleteError", ex.Message ));
                ExceptionHandler.RegisterError( ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject( form);
            }
        }

        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IInspectionLevel udo = UdoFactoryClass.CreateDocument("", ObjectTypes.QualityControl_InspectionLvl);
                (udo as UIUDOBean).LoadFromForm(form, true);
                (udo as UIUDOBean).LoadToFormAfterLoad(form);
                // A form not in view mode is set to OK mode, so values written by
                // LoadToFormAfterLoad are not treated as unsaved edits.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (System.Exception ex)
            {
                // The record has already loaded, so a failure here only shows a status bar message
                // and does not cancel anything.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError( ex.Message, true, ex);

            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject( form);
            }
        }


        /// <summary>
        /// Only events whose FormTypeEx is exactly "DORBEFEN_InspectionLvl" reach this handler;
        /// every other form type returns false.
        /// </summary>
        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo) => businessObjectInfo.FormTypeEx == "DORBEFEN_InspectionLvl";
    }
}
