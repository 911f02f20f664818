/*
 * Handles data events of the ingredient classification type form by building a document object
 * from the form through the factory, then letting that object validate the form or refill it.
 * Before an add or an update, the object checks the data. If the check fails or throws, the action
 * is cancelled and a status bar error is shown. Delete works the same way, using a deletion check.
 * The update-before handler stores the form and document in fields that the update-after handler
 * then reuses, so those two calls must run in that order for the same form.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.API.Core;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.IngredientClassificationType
{
    /// <summary>
    /// Events are enabled for the same form type string that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_IgdClTp")]
    class IngredientClassificationFormDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing the form suspends redraw while the document reads and writes form
                // fields, and the finally block unfreezes it even when an exception is thrown.
                form.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientClassificationType) as IIngredientClassificationType;
                ((UIUDOBean)udo).LoadFromForm(form);
                // A false result means the check failed. The document's ErrorDescription gives the
                // reason shown to the user, and cancelling the bubble stops the add from going
                // ahead.
                if (!((UIUDOBean)udo).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ((IUDOBean)udo).ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                // Each exception is shown on the status bar and also registered, and the add is
                // cancelled.
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These are kept in fields rather than locals because OnFormDataUpdateAfter writes
                // back through the same form and document once the update has run.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientClassificationType) as IIngredientClassificationType;
                ((UIUDOBean)tempUdo).LoadFromForm(tempForm);
                if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ((IUDOBean)tempUdo).ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
        }
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Any failure while adding the "Load" user data source is swallowed by the empty
                // catch, so the reload below still runs.
                tempForm.DataSources.UserDataSources.Add("Load",
              SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch { }
            try
            {
                ((UIUDOBean)tempUdo).LoadToForm(tempForm);
                // The form is unfrozen in both the success and the error branch instead of in a
                // finally block.
                tempForm.Freeze(false);
            }
            catch (Exception e)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            try
            {
                // The "Load" value is set only after LoadToForm has finished, and any error while
                // setting it is ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch { }
        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientClassificationType) as IIngredientClassificationType;
                ((UIUDOBean)udo).LoadFromForm(form);
                // CanDelete decides whether the record may be removed. On false, the delete is
                // cancelled and the document's ErrorDescription is shown.
                if (!((IUDOBean)udo).CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ((IUDOBean)udo).ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientClassificationType) as IIngredientClassificationType;
                ((UIUDOBean)udo).LoadFromForm(form);
                ((UIUDOBean)udo).LoadToForm(form);
                // After the document writes its data back, the form is put in OK mode so it counts
                // as unchanged. A form in view mode keeps that mode.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events whose form type matches this string exactly are handled by this class.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdClTp";
        }
    }
}
