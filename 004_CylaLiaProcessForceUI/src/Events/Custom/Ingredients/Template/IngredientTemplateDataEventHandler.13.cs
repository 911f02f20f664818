/*
 * Handles the add, update, delete and load data events of the ingredient template form by reading
 * the form's values into a newly created ingredient template UDO and letting that object validate
 * or refill the form. A Before handler that gets a negative answer from the UDO, or that catches
 * an exception, shows a status-bar error and calls SetBubbleEvent(false) to cancel the action. The
 * add and update handlers store the form in the tempForm field, and the update pair also keeps the
 * UDO in tempUdo, so each After handler relies on its Before handler having run first for the same
 * form. HandleEvent restricts all of this to forms whose FormTypeEx is DORBEFEN_IgdTmpl.
 */
using CylaLia.ProcessForce.UI.Events.Custom.Documents;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Template
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.Ingredients;

    [EnableEvent("DORBEFEN_IgdTmpl")]
    internal partial class IngredientTemplateDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Assigned before the try so the catch block can still unfreeze the form if anything
            // inside fails.
            tempForm = businessObjectInfo.CurrentForm;
            try
            {
                // After a successful check the form stays frozen; OnFormDataAddAfter unfreezes and
                // redraws it.
                tempForm.Freeze(true);

                var udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.udoIngredientTemplate) as IIngredientTemplate;
                (udo as API.Core.UIUDOBean).LoadFromForm(tempForm);
                // A false result from LoadToFormBeforeAdd cancels the add, and the UDO's
                // ErrorDescription becomes the status-bar message.
                if (!(udo as API.Core.UIUDOBean).LoadToFormBeforeAdd(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);

                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);

                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);

                SetBubbleEvent(false);

                // On an exception the form is unfrozen here instead of being left for the After
                // handler.
                tempForm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                businessObjectInfo.CurrentForm.Freeze(false);
                // Update redraws the form once the freeze from OnFormDataAddBefore has been
                // lifted.
                businessObjectInfo.CurrentForm.Update();
            }
            catch (System.Exception ex)
            {
                // The bare throw rethrows the same exception with its original stack trace, so
                // nothing is handled at this level.
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                // Stored in tempUdo so OnFormDataUpdateAfter can write this same object back into
                // the form after the save.
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.udoIngredientTemplate) as IIngredientTemplate;
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm);

                if (!(tempUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    // The cast to IUDOBean is used here to reach ErrorDescription on the stored
                    // UDO.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ((API.Core.IUDOBean)tempUdo).ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);

                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);

                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // The Add call throws when the form already has a user data source named Load,
                    // for example from an earlier update; the empty catch lets the existing source
                    // be reused below.
                    tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                }
                catch (System.Exception)
                {
                }

                try
                {
                    (tempUdo as API.Core.UIUDOBean).LoadToForm(tempForm);
                    // The form is unfrozen on both the success and the failure path of the reload.
                    tempForm.Freeze(false);
                }
                catch (System.Exception ex)
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);

                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }

                try
                {
                    // Load is set to 2 whether or not LoadToForm succeeded, and any failure while
                    // setting it is ignored.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "2";
                }
                catch (System.Exception ex)
                {
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form is read outside the inner try so that its finally block can always
                // unfreeze it.
                SAPbouiCOM.Form frm = businessObjectInfo.CurrentForm;
                try
                {
                    // Freeze the form while the operation is in progress
                    frm.Freeze(true);

                    // Create a UDO instance for the Ingredient Template
                    var udo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.udoIngredientTemplate) as IIngredientTemplate;

                    // Load data from the form to the UDO
                    (udo as API.Core.UIUDOBean).LoadFromForm(frm);

                    // Check if deletion is allowed
                    if (!udo.CanDelete())
                    {
                        // Display error message that deletion is not allowed
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);

                        // Prevent the default event handling behavior
                        SetBubbleEvent(false);
                    }
                }
                catch (System.Exception ex)
                {
                    // Display error message in case of any exceptions
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);

                    // Register the error
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);

                    // Prevent the default event handling behavior
                    SetBubbleEvent(false);
                }
                finally
                {
                    // Unfreeze the form after the operation completes
                    frm.Freeze(false);
                }
            }
            catch (System.Exception ex)
            {
                // Only an exception raised outside the inner try, such as one from reading
                // CurrentForm, reaches this rethrow.
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form frm = businessObjectInfo.CurrentForm;

                try
                {
                    frm.Freeze(true);
                    // Loading the form into a fresh UDO and then writing it straight back lets the
                    // UDO refill the form from its own copy of the values.
                    var udo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.udoIngredientTemplate) as IIngredientTemplate;
                    (udo as API.Core.UIUDOBean).LoadFromForm(frm);
                    (udo as API.Core.UIUDOBean).LoadToForm(frm);
                    // A form in view mode keeps that mode; any other mode is set to OK after the
                    // reload.
                    if (frm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                        frm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
                catch (System.Exception ex)
                {
                    // A load failure is reported and logged but not rethrown, and the finally
                    // block still unfreezes the form.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);

                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);

                }
                finally
                {
                    frm.Freeze(false);
                }
            }
            catch (System.Exception ex)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This is the same form type that is named in the EnableEvent attribute, so events
            // from any other form are skipped.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdTmpl";
        }
    }
}
