/*
 * Handles SAP Business One form data events for the ingredient classification form. Before add,
 * update and delete, it builds a new ingredient classification object from the factory and fills
 * it from the form. It then runs the matching check and cancels the event with a status-bar error
 * if the check fails or throws. After a load, it round-trips the form through a fresh object.
 * Update is split across two events: the before handler stores the form and object in fields, and
 * the after handler reuses them, so it relies on the before handler having run for the same form.
 */
using System;

using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.IngredientClassification
{
    [EnableEvent("DORBEFEN_IgdClass")]
    class IngredientClassificationDataEventHandler
        : ApplicationDataEvent
    {
        [Log(AttributeExclude = true)]
        public IngredientClassificationDataEventHandler()
        {

        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                // Freezing stops redraws while the object reads and writes the form; the finally
                // block unfreezes even when an exception is thrown.
                form.Freeze(true);
                var obj =
                    Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OIGC) as IIngredientClassification;

                (obj as UIUDOBean).LoadFromForm(form);

                // A false result means the pre-add step failed, and the object's ErrorDescription
                // carries the message shown to the user.
                if (!(obj as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", obj.ErrorDescription);
                    // Stops the event from bubbling, which cancels the add.
                    SetBubbleEvent(false);
                }
            }
            catch (Exception excp)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", excp.Message);
                // Besides the status-bar message, the exception is passed to the shared error
                // handler.
                ExceptionHandler.RegisterError(excp.Message, true, exception: excp);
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

        /// <summary>
        /// Set in OnFormDataUpdateBefore and read in OnFormDataUpdateAfter; they keep only the
        /// latest update's form and object.
        /// </summary>
        private Form tempForm;
        private IIngredientClassification tempUdo;

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form is looked up by its UID through the application's form collection.
                tempForm = CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);
                tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OIGC) as IIngredientClassification;

                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                // A false result cancels the update through SetBubbleEvent(false), with the
                // object's ErrorDescription shown to the user.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, exception: e);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Adds a one-character "Load" user data source; any exception, such as one from
                // adding it again on a later update, is ignored so the handler continues.
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception e)
            {
            }

            // Writes the object kept by the before handler back to the form; a failure is shown
            // and registered, but the form is still unfrozen.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);

                tempForm.Freeze(false);
            }
            catch (Exception e)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, exception: e);
            }
            try
            {
                // Sets "Load" to "1" once the write-back is done; any failure here is ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception ee)
            {
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                var obj =
                    Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OIGC) as IIngredientClassification;

                (obj as UIUDOBean).LoadFromForm(form);

                // Deletion is allowed only when the object filled from the form reports that it
                // can be deleted.
                if (!obj.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", obj.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception excp)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", excp.Message);
                ExceptionHandler.RegisterError(excp.Message, true, exception: excp);
                // Any exception also cancels the delete, so an error never lets it go ahead.
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var obj =
                    Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OIGC) as IIngredientClassification;

                (obj as UIUDOBean).LoadFromForm(form);
                (obj as UIUDOBean).LoadToForm(form);
                // After the values are written back, the form is put in OK mode, except in view
                // mode, which is left unchanged.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception e)
            {
                // Load errors are shown and registered but not cancelled, because this runs after
                // the load.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, exception: e);
            }
            finally
            {
                form.Freeze(false);
            }

        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms whose FormTypeEx equals this string are handled by this
            // class.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdClass";
        }
    }
}
