/*
 * Handles data events of the inspector group form by checking and syncing an inspector group
 * document against the form. Each handler creates a new document from the factory and fills it
 * from the form. The add, update and delete before-handlers cancel the event with a translated
 * message when the document's check fails or an exception is thrown. The add, delete and load
 * handlers keep the form and document local, freeze the form while working, and release its COM
 * reference in finally. Update is split: the before-handler stores the form and document in class
 * fields, and the after-handler writes the document back to the form and releases it, so it
 * depends on a successful before call.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.InspectorGroup;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectorGroup
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_InspectorGrp")]
    partial class InspectorGroupDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public InspectorGroupDataEventHandler()
        { }

        /// <summary>
        /// Runs before a new record is saved: the document reads the form's values, then its
        /// pre-add step works against the form; when that step returns false, the add is cancelled
        /// with the document's error description.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var tempForm = businessObjectInfo.CurrentForm;
            try
            {
                    // Freezing stops the form from redrawing while the document reads and writes
                    // its items; the finally block unfreezes it on every path.
                    tempForm.Freeze(true);

                    // A new document is created for each event, so no values from earlier events
                    // carry over.
                    IInspectorGroup tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.IGroup);
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                    {
                        SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { tempUdo.ErrorDescription }));
                    }
            }
            catch (System.Exception e)
            {
                // An exception also cancels the add; the exception message goes into the
                // translated error text, and the exception is registered with the error handler.
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { e.Message }));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                tempForm.Freeze(false);
                // The form reference is released only after unfreezing, because unfreezing still
                // needs it.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // LoadDataToObject
            try
            {
                    // These are class fields rather than locals because the after-update handler
                    // reuses this form and object, so the form is released here only when the
                    // update is cancelled.
                    tempForm = businessObjectInfo.CurrentForm;
                    tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.IGroup);
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                    // When the pre-update step fails, the update is cancelled and the stored form
                    // is released and set to null, so no released reference stays in the field.
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    {
                        SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { tempUdo.ErrorDescription }));
                        CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                        tempForm = null;
                    }
            }
            catch (System.Exception e)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { e.Message }));
                ExceptionHandler.RegisterError(e.Message, true, e);
                if (tempForm != null)
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
        }

        /// <summary>
        /// Finishes the update begun in the before-handler, using the form and document stored
        /// there: the document is written back onto the form, the form is unfrozen, and finally the
        /// stored form is released and cleared so the next update starts fresh.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (System.Exception e)
            {
                tempForm.Freeze(false);
                // The update has already happened by this event, so errors are shown on the status
                // bar instead of cancelling anything.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { e.Message });
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // LoadDataToObject
            var tempForm = businessObjectInfo.CurrentForm;
            try
            {
                    tempForm.Freeze(true);
                    IInspectorGroup tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.IGroup);
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                    // The document alone decides whether deletion is allowed; a refusal cancels
                    // the delete with a fixed translated message rather than the document's error
                    // description.
                    if (!tempUdo.CanDelete())
                    {
                        SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    }
            }
            catch (System.Exception e)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] { e.Message }));
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                tempForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// After a record loads, the document reads the form and then writes its derived values
        /// back through its after-load step.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // LoadDataToObject
            var tempForm = businessObjectInfo.CurrentForm;
            try
            {
                    tempForm.Freeze(true);

                    IInspectorGroup tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.IGroup);
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                    (tempUdo as UIUDOBean).LoadToFormAfterLoad(tempForm);
                    // Writing values into the form can make it look edited; switching to OK mode
                    // shows the loaded record as unchanged, while view mode is left as it is.
                    if (tempForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    {
                        tempForm.Mode = BoFormMode.fm_OK_MODE;
                    }
            }
            catch (System.Exception e)
            {
                // Load errors only reach the status bar and the error handler; nothing is
                // cancelled.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", new object[] { e.Message });
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                tempForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from the DORBEFEN_InspectorGrp form type reach the handlers above.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_InspectorGrp";
        }
    }
}
