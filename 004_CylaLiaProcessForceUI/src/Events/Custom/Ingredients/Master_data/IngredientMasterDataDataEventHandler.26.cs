/*
 * Handles the data events of the ingredient master data form, filtered by form type in
 * HandleEvent. Each handler builds a fresh ingredient object from the factory and fills it from
 * the form. Before add, update and delete it runs a check, and on failure shows the object's error
 * and clears the bubble flag so the action stops. The update pair shares the tempForm and tempUdo
 * fields: UpdateBefore fills them and leaves the form frozen, and UpdateAfter uses them to reload
 * and unfreeze the form. A "Load" user data source is set to "0" before a load and to "4" after an
 * update.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Master_data
{
   
    using System;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using CylaLia.Core.Exceptions;
    using SAPbouiCOM;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Documents.Ingredients;


    [EnableEvent("DORBEFEN_IgdMasterData")]
    internal partial class IngredientMasterDataDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        /// <summary>
        /// Stops the add when the object cannot write its pre-add values back to the form, or when
        /// any step throws.
        /// </summary>
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm;
            IIngredientMasterData tempUdo;

            tempForm = businessObjectInfo.CurrentForm;
            try
            {
                // The form is frozen while it is read and written and is unfrozen in the finally
                // block on every path.
                tempForm.Freeze(true);
                tempUdo = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientMasterData) as
                    IIngredientMasterData);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                // The object is filled from the form first, so this check and write-back work on
                // what the user entered.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are both shown on the status bar and registered, and they also stop
                // the add.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                this.SetBubbleEvent(false);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {

        }

        /// <summary>
        /// Assigns the class fields, not locals, so OnFormDataUpdateAfter can reuse the same form
        /// and object.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // If reading CurrentForm throws, the catch below calls Freeze on the field as it
                // stood from an earlier event, or on null.
                tempForm = businessObjectInfo.CurrentForm;
                tempForm.Freeze(true);
                tempUdo = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientMasterData) as
                    IIngredientMasterData);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                // On success nothing unfreezes the form here, so it stays frozen until
                // OnFormDataUpdateAfter.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    this.SetBubbleEvent(false);
                    // Only the failure paths unfreeze here, because no after-event is expected to
                    // follow a stopped update.
                    tempForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                this.SetBubbleEvent(false);
                tempForm.Freeze(false);
            }
        }

        /// <summary>
        /// Relies on OnFormDataUpdateBefore having set tempForm and tempUdo for the same update.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Item throws when the source is missing, and the catch then creates it as a short
                // number of size 5 before setting it.
                this.tempForm.DataSources.UserDataSources.Item("Load").Value = "4";
            }
            catch
            {
                this.tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                this.tempForm.DataSources.UserDataSources.Item("Load").Value = "4";
            }

            // Reloads the form from the object kept since the before-update event, then unfreezes
            // on success or failure.
            try
            {
                (this.tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception EX)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", EX.Message );
                ExceptionHandler.RegisterError(EX.Message, true, EX);
            }
        }

        /// <summary>
        /// The object is filled from the form only so CanDelete can judge the current record, and
        /// nothing is written back.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm;
            IIngredientMasterData tempUdo;

            tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                tempUdo = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientMasterData) as
                    IIngredientMasterData);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                // When CanDelete is false, the object's ErrorDescription is shown and the delete
                // is stopped.
                if (!tempUdo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError",tempUdo.ErrorDescription);
                    this.SetBubbleEvent(false);
                   
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                this.SetBubbleEvent(false);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }
        /// <summary>
        /// Rebuilds the object from the loaded form and writes it back, which round-trips the data
        /// through the object's own logic.
        /// </summary>
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm;

            tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                IIngredientMasterData tempUdo = (UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientMasterData) as
                    IIngredientMasterData);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // Forms in view mode keep their mode, and any other mode is set to OK so the fresh
                // load is not seen as an edit.
                if(tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                tempForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;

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

        /// <summary>
        /// Only events from forms whose FormTypeEx matches the type in the EnableEvent attribute
        /// are handled.
        /// </summary>
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdMasterData";
        }

        public override void OnFormDataLoadBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // The base handler runs before the flag is reset.
            base.OnFormDataLoadBefore(ref businessObjectInfo);
            try
            {
                // Uses the same create-if-missing pattern as OnFormDataUpdateAfter, but writes
                // "0".
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("Load").Value = "0";
            }
            catch
            {
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                businessObjectInfo.CurrentForm.DataSources.UserDataSources.Item("Load").Value = "0";
            }

        }



    }
}
