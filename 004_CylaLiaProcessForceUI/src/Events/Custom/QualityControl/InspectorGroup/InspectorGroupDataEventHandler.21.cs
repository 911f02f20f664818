/*
 * Checks and syncs inspector group data on the form named in HandleEvent. Before an add, update or
 * delete, it builds an inspector group document from the form and cancels the event through
 * SetBubbleEvent(false, message) if the document rejects the data. After a load or an update, it
 * writes the document's data back to the form. An update spans two calls: OnFormDataUpdateBefore
 * stores the form and document in the shared tempForm and tempUdo fields, and
 * OnFormDataUpdateAfter uses them and releases the form. The other handlers keep both in locals,
 * freeze the form while they work, and unfreeze and release it in a finally block.
 */
using System;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl.InspectorGroup;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.InspectorGroup
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_InspectorGrp")]
    partial class InspectorGroupDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {        
        /// <summary>
        /// Either a false result from LoadToFormBeforeAdd or any exception cancels the add, so a
        /// record is never added past a failed check.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = null;
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing suspends redraw while the document reads and writes the form; the
                    // finally block unfreezes it whether or not the check passed.
                    tempForm.Freeze(true);
                    // loading information to udo
                    IInspectorGroup tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.InspectorGrp);
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                    // A false result means the document rejected the data, and its
                    // ErrorDescription becomes the detail in the translated add error.
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                        SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));

                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    tempForm.Freeze(false);
                    // The form is unfrozen before its COM reference is released, because the
                    // release ends this handler's use of the object.
                    Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception)
            {
                // Only exceptions from outside the inner block reach here, such as reading
                // CurrentForm or the calls in the finally block, and they propagate unchanged.
                throw;
            }
        }

        /// <summary>
        /// Nothing runs after an add, so the added record is not written back to the form here.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Validates data in udo
        /// before data is written to database
        /// </summary>
        /// <param name="businessObjectInfo"></param>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and UDO go into fields, not locals, because OnFormDataUpdateAfter
                // reuses both, so the form is released here only when the update is cancelled.
                tempForm = businessObjectInfo.CurrentForm;
                // loading information to udo
                tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.InspectorGrp);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                // When the check fails, the update is cancelled and OnFormDataUpdateAfter has
                // nothing to finish, so the form is released at once.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
            catch (Exception ex)
            {
                // An exception cancels the update in the same way as a failed check; the null test
                // skips the release when the field was never assigned.
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                if (tempForm != null)
                {
                    Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
        }

        /// <summary>
        /// Loads data from udo back to form
        /// to update displayed fields after calculations
        /// in udo bean
        /// </summary>
        /// <param name="businessObjectInfo"></param>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Depends on OnFormDataUpdateBefore having stored tempUdo and tempForm for this same
            // update.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // Both the success path and the catch unfreeze the form, so it is never left
                // frozen after an update.
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                // The update has already been written, so an error here is only shown in the
                // status bar and the event is not cancelled.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Clearing the field here ends the state shared with OnFormDataUpdateBefore, so
                // the next update stores a fresh form.
                Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }

        /// <summary>
        /// Blocks a delete when the document built from the form reports CanDelete as false, which
        /// shows a distinct cannot-be-deleted message instead of the delete error.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = null;
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    tempForm.Freeze(true);
                    IInspectorGroup tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.InspectorGrp);
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                    if (!tempUdo.CanDelete())
                        SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                }
                catch (Exception ex)
                {
                    // An exception during the check also cancels the delete, with its message as
                    // the detail.
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    tempForm.Freeze(false);
                    Memory.ReleaseComObject(tempForm);
                }
            } catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Loads data from the form to udo after it is loaded
        /// </summary>
        /// <param name="businessObjectInfo"></param> 
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = null;
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    tempForm.Freeze(true);
                    IInspectorGroup tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.InspectorGrp);
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                    (tempUdo as UIUDOBean).LoadToFormAfterLoad(tempForm);

                    // A form outside view mode is set to OK mode, the mode of a form with no
                    // unsaved changes, after the document writes to it.
                    if (tempForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                        tempForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
                catch (Exception ex)
                {
                    // A load error is only reported and logged, because the record has already
                    // been loaded.
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    tempForm.Freeze(false);
                    Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The test is an exact, case-sensitive match on the same form type as the
                // EnableEvent attribute.
                return (businessObjectInfo.FormTypeEx == "DORBEFEN_InspectorGrp");
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
