/*
 * Handles SAP Business One data events for forms of type DORBEFEN_IdgDV. Before an add, update or
 * delete, it builds a DORBEFEN_OIDGDV object from the factory, fills it from the form and lets it
 * validate. If validation fails or throws, it cancels the action and shows a status-bar error.
 * After a load or update, it writes the object's values back to the form. The update pair shares
 * the class-level tempForm and tempUdo, so OnFormDataUpdateBefore must run before
 * OnFormDataUpdateAfter on the same form.
 */
using System;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using SAPbouiCOM;


namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Daily_Value
{
    [EnableEvent("DORBEFEN_IdgDV")]
    partial class IngredientDailyValueDataEvent : ApplicationDataEvent
    {

        public IngredientDailyValueDataEvent() : base()
        {
        }



   


        /// <summary>
        /// Validates a new record before it is saved. Drawing is frozen while the object reads the
        /// form and checks it.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
     
            Form tempForm;
            IIngredientDailyValueMasterData tempUdo;

            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    tempForm.Freeze(true);
                    tempUdo = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OIDGDV) as IIngredientDailyValueMasterData);
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                    // LoadToFormBeforeAdd returns false when the object rejects the form data, and
                    // its ErrorDescription is then shown to the user.
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                        // A false bubble flag stops the add from going on, so nothing is saved
                        // after a failed check.
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    // An exception is treated like a failed check: it is logged, shown, and the
                    // add is stopped.
                    SetBubbleEvent(false);
                }
                finally
                {
                    // Runs on success and on error alike, so the form is never left frozen by this
                    // method.
                    tempForm.Freeze(false);
                }

            }
            catch (Exception ex)
            {
                // Rethrows with the stack intact. It is reached only if reading CurrentForm or
                // unfreezing throws.
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only releases the freeze on the form that has just been added.
                businessObjectInfo.CurrentForm.Freeze(false);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
     
            try
            {
                try
                {
                    // Stores the form and object in class-level fields rather than locals, because
                    // OnFormDataUpdateAfter reuses them. Each new update overwrites them.
                    tempForm = businessObjectInfo.CurrentForm;
                    tempUdo = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OIDGDV) as IIngredientDailyValueMasterData);
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                    // LoadToFormBeforeUpdate returns false when the changed data is rejected, and
                    // the update is then cancelled.
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Uses the form and object saved by OnFormDataUpdateBefore. If that method has not run
        /// first, these fields are not set for this form.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
     
            try
            {
                // Adding a "Load" user data source throws if one already exists, for example on a
                // second update of the same form. The empty catch ignores this so the value can
                // still be set below.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception) { }
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // Unfreezing is repeated in both the success and error branches, since there is no
                // finally block here.
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            try
            {
                // Set to "1" only after the saved object has been written back to the form.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception) { }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
     
            Form tempForm;
            IIngredientDailyValueMasterData tempUdo;

            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    tempForm.Freeze(true);
                    tempUdo = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OIDGDV) as IIngredientDailyValueMasterData);
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                    // CanDelete decides whether the record may be removed. A false result keeps
                    // the record and shows ErrorDescription.
                    if (!tempUdo.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUdo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                }
                finally
                {
                    tempForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
     
            Form tempForm;

            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    tempForm.Freeze(true);
                    // A fresh object is read from and written back to the same form, so the values
                    // it computes or adjusts appear after a load.
                    IIngredientDailyValueMasterData tempUdo = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_OIDGDV) as IIngredientDailyValueMasterData);
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    // Writing values back can leave the form marked as changed, so it is set to OK
                    // mode. View mode is left unchanged.
                    if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                        tempForm.Mode = BoFormMode.fm_OK_MODE;

                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    tempForm.Freeze(false);
                }

            }
            catch (Exception ex)
            {
                throw;
            }
       
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Matches the form type given in the EnableEvent attribute, so only DORBEFEN_IdgDV
                // forms reach these handlers.
                return (businessObjectInfo.FormTypeEx == "DORBEFEN_IdgDV");
            }
            catch (Exception ex)
            { 
                throw;
            }
        }


       


    }
}
