/*
 * Handles the form data events for the ingredient classification document. Before add, update and
 * delete, it builds a fresh classification object from the form through the factory and lets it
 * validate. If validation fails or throws, it shows a status bar error and cancels the event with
 * SetBubbleEvent(false). After a record loads, the object reads the form and writes back into it.
 * Update is split over two calls that share the tempForm and tempUdo fields, so the after-update
 * handler relies on the before-update handler having run for the same form.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Configuration.General;
 using CylaLia.ProcessForce.API.Documents.Ingredients;
 using CylaLia.ProcessForce.API.Items.Batches;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.Application.Events.DataEvents;
using CylaLia.ProcessForce.Infrastructure.DataEvents;
using CylaLia.ProcessForce.UI.Forms.Core;
using CylaLia.ProcessForce.UI.Forms.Documents.Ingredients;
using SAPbouiCOM;
using System;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.IngredientClassification
{
    [EnableEvent("DORBEFEN_IgdClass")]
    partial class IngredientClassificationDataEventHandler : ApplicationDataEvent
    {
        public IngredientClassificationDataEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            Form form;
            IIngredientClassification udo;
            form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form redrawing while the object reads it; the finally block
                // unfreezes it whether validation passes, fails or throws.
                form.Freeze(true);
                // The result is cast with as, so an object of another type becomes null and the
                // next call throws, which the catch turns into a cancelled add.
                udo = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Ingredient_Classification) as IIngredientClassification);

                (udo as UIUDOBean).LoadFromForm(form);
                // A false result rejects the add, and the object's ErrorDescription carries the
                // reason shown to the user.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    // Setting the bubble event to false stops the add from going ahead.
                    SetBubbleEvent(false);
                }
            }
            catch (Exception er)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", er.Message);
                ExceptionHandler.RegisterError(er.Message, true, er);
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

        #region "On Form Data Update"

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                
                // The form is looked up by its UID and kept in tempForm, and the new object in
                // tempUdo, because OnFormDataUpdateAfter reuses both rather than rebuilding them.
                tempForm = ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);
                tempUdo = (UdoFactoryClass.CreateDocument(string.Empty,
                        ObjectTypes.Ingredient_Classification) as IIngredientClassification);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception er)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", er.Message);
                ExceptionHandler.RegisterError(er.Message, true, er);
                SetBubbleEvent(false);
            }

        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Adds a one-character user data source named Load; any exception from adding
                    // it is swallowed so the refresh below still runs.
                    businessObjectInfo.CurrentForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER,
                        1);
                }
                catch (Exception)
                {
                }

                // Writes the stored object's data back into the stored form; a failure here is
                // shown and logged but, unlike the outer catch, does not cancel the event.
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    tempForm.Freeze(false);
                }
                catch (Exception er)
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", er.Message);
                    ExceptionHandler.RegisterError(er.Message, true, er);
                }
                try
                {
                    // Sets Load to 1 after the refresh; if the data source could not be added
                    // above, Item throws and the failure is ignored.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch (Exception)
                {
                }



            }
            catch (Exception er)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", er.Message);
                ExceptionHandler.RegisterError(er.Message, true, er);
                SetBubbleEvent(false);
            }


        }

        #endregion

        #region "On Form Data Delete"

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            IIngredientClassification udo;
            form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                udo = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Ingredient_Classification) as IIngredientClassification);

                (udo as UIUDOBean).LoadFromForm(form);
                // CanDelete decides whether the record may be removed; on false the delete is
                // cancelled with the object's ErrorDescription as the message.
                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception er)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", er.Message);
                ExceptionHandler.RegisterError(er.Message, true, er);
                SetBubbleEvent(false);

            }
            finally
            {
                form.Freeze(false);

            }
        }

        #endregion

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            IIngredientClassification udo;
            form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                udo = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Ingredient_Classification) as IIngredientClassification);

                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToForm(form);
                // After loading, the form is set to OK mode, except in view mode, which is left as
                // it is.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;

            }
            catch (Exception er)
            {
                // Load errors are shown and logged, but the event is not cancelled here.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", er.Message);
                ExceptionHandler.RegisterError(er.Message, true, er);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms whose FormTypeEx equals the same type string given to
            // EnableEvent are handled; any other form type returns false.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdClass";

        }
    }
}
