/*
 * Handles data events for forms whose type is "DORBEFEN_ComplaintGrp". Before an add, update or
 * delete, it builds a complaint group object from the form and cancels the action with
 * SetBubbleEvent(false, message) when the object's check fails or throws. After a load, it writes
 * the object back to the form. Most handlers freeze the form while working and release its COM
 * reference in a finally block. Update is the exception: it spans two calls that share the
 * tempForm and tempUdo fields, so update-before must run before update-after for the same update.
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Database.Tables;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Forms.Navigation.Providers;
using CylaLia.Core.Logging;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.ComplaintGroup;
using CylaLia.ProcessForce.API.UDF;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;


namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ComplaintGroup
{
    [EnableEvent("DORBEFEN_ComplaintGrp")]
    partial class ComplaintGroupDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Cancels the add when the object built from the current form values fails its pre-add
        /// step, passing the object's ErrorDescription into the translated message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                IComplaintGroup tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ComplaintGroup);
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm, true);
                // A false result from LoadToFormBeforeAdd is the only non-exception way this
                // handler cancels the add; a true result lets the add go ahead.
                if (!(tempUdo as API.Core.UIUDOBean).LoadToFormBeforeAdd(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                // Any exception also cancels the add, and the error is both shown through the
                // bubble message and registered with ExceptionHandler.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                return;
            }
            finally
            {
                // Runs on every path, including the early return, so the form is unfrozen and its
                // reference released whether the add was allowed or cancelled.
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }


        }
        /// <summary>
        /// Once an add has succeeded, it re-enables the items CustCbx, SuppCbx and IntCbx inside a
        /// freeze.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                form.Items.Item("CustCbx").Enabled = true;
                form.Items.Item("SuppCbx").Enabled = true;
                form.Items.Item("IntCbx").Enabled = true;
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// The form and object are kept in fields instead of locals, because the matching
        /// update-after handler reuses them; for that reason the form is released here only when
        /// the update is cancelled and that handler does not run.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Stored in fields rather than locals so that OnFormDataUpdateAfter can read the
                // same form and object later.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ComplaintGroup);
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                Memory.ReleaseComObject(tempForm);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                return;
            }
        }
        /// <summary>
        /// Reads tempForm and tempUdo as left by OnFormDataUpdateBefore and writes the object's
        /// state back onto the form.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as API.Core.UIUDOBean).LoadToForm(tempForm);

                // Unfreezing happens on both the success and the error path, because the finally
                // block only releases the form.
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                // The update has already happened at this point and cannot be cancelled, so the
                // failure is only reported on the status bar.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                return;
            }
            finally
            {
                // Ends the pair of update handlers by releasing the form reference held since
                // update-before.
                Memory.ReleaseComObject(tempForm);
            }
        }
        /// <summary>
        /// Cancels the delete when CanDelete on the object loaded from the form returns false; that
        /// message carries no detail, unlike the exception path.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                CylaLia.ProcessForce.API.Documents.QualityControl.ComplaintGroup.IComplaintGroup tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ComplaintGroup);
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(form, true);
                if (!tempUdo.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    // Even with this early return, the finally block still unfreezes and releases
                    // the form.
                    return;
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                return;
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }

        }
        /// <summary>
        /// After a record loads, rebuilds the object from the form and lets LoadToFormAfterLoad
        /// adjust the form from it.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                CylaLia.ProcessForce.API.Documents.QualityControl.ComplaintGroup.IComplaintGroup tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ComplaintGroup);
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(form, true);
                (tempUdo as API.Core.UIUDOBean).LoadToFormAfterLoad(form);
                // View mode is left untouched; in any other mode the form is set to OK mode once
                // the values have been written.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                // A load cannot be vetoed, so errors here go to the status bar instead of through
                // SetBubbleEvent.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                return;
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Limits this handler to forms whose FormTypeEx exactly equals the same string named
            // in the EnableEvent attribute.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ComplaintGrp";
        }
    }
}
