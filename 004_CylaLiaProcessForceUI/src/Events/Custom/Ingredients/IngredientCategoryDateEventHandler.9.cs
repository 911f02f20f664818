/*
 * Handles the data events of the form type "DORBEFEN_IdgCategory" by building an
 * IIngredientCategory object from UdoFactoryClass, filling it from the form and letting it check
 * or redraw the form. Before add, update and delete, a failed check or an exception shows a status
 * bar error, is logged for add, update and delete failures, and cancels the event through
 * SetBubbleEvent(false). After load the object writes its values back to the form. The update pair
 * shares its form and object through class fields, so OnFormDataUpdateAfter depends on
 * OnFormDataUpdateBefore having run for the same form.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Checks;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core.Factory.ProcessForce;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.API.MasterData;
using CylaLia.ProcessForce.API.MasterData.Admin;
using CylaLia.ProcessForce.API.MasterData.Processes;
using CylaLia.ProcessForce.API.RepositoryExtensions.ProcessForceObjects;
using CylaLia.ProcessForce.API.Shifts;
using CylaLia.ProcessForce.UI.CustomControls.Items;
using CylaLia.ProcessForce.UI.CustomControls.Items.ItemGroup;
using CylaLia.ProcessForce.UI.CustomControls.Items.PackingMaterial;
using CylaLia.ProcessForce.UI.Events;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.UI.Visualisations.Base.FormCaptions;
using SAPbobsCOM;
using SAPbouiCOM;
using Item = CylaLia.Core.DI.Database.Item;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    partial class IngredientCategoryDateEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public IngredientCategoryDateEventHandler() : base() { }

        #region AddOperation
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops redraws while the object reads and checks the form; the finally
                // block unfreezes it even when an exception is thrown.
                tempForm.Freeze(true);
                IIngredientCategory tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientCategory) as IIngredientCategory;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                // LoadToFormBeforeAdd returns false when the check fails, and the object's
                // ErrorDescription is then shown as the reason.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                    // Turning bubbling off cancels the add, so an invalid record is not saved.
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        /// <summary>
        /// There is no follow-up work once the add has gone through.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }
        #endregion

        #region UpdateOperation

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These are class fields, not locals, so OnFormDataUpdateAfter can reuse the same
                // form and object after the update.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientCategory) as IIngredientCategory;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                // Unlike add and delete, this path does not freeze the form, but
                // OnFormDataUpdateAfter still calls Freeze(false) on both its success and error
                // paths.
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

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Adds a one-digit user data source named "Load"; any exception from Add is
                    // swallowed, so the redraw below still runs even when the call fails.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (Exception)
                {
                    
                }
                
                // The object filled before the update is written back to the form here. A failure
                // is shown and logged but not rethrown, so the "Load" value is still set
                // afterwards.
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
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
                    // Setting "Load" to "1" happens only after LoadToForm has finished, and a
                    // failure here is ignored.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch (Exception)
                {

                }
                
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion

        #region DeleteOperation
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                IIngredientCategory tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientCategory) as IIngredientCategory;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                // Deletion goes ahead only if CanDelete returns true. Otherwise ErrorDescription
                // is shown and the delete is cancelled.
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

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                // Reading the stored record and writing it back lets the object refresh what the
                // form shows after a record is loaded.
                tempForm.Freeze(true);
                IIngredientCategory tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientCategory) as IIngredientCategory;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // Writing values to the form can change its mode, so the form is put back to OK
                // mode unless it is in view mode, which is kept.
                if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    tempForm.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                // Load errors are shown and logged, but the event is not cancelled, since the data
                // has already been loaded.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }
        #endregion

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from the "DORBEFEN_IdgCategory" form type are handled; every other form
            // type returns false.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IdgCategory";
        }
        
    }
}
