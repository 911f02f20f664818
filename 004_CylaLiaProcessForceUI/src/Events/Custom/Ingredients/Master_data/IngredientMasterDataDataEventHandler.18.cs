/*
 * Handles data events of the ingredient master data form. Before an add, update or delete, it gets
 * an ingredient master data object from the factory and fills it from the form. If the object's
 * check fails or an exception is thrown, it shows the error on the status bar and calls
 * SetBubbleEvent(false) to stop the operation. An update spans two events that share the tempForm
 * and tempUdo fields: the before handler leaves the form frozen on success, and the after handler
 * writes the object back and unfreezes it. A user data source named Load is set to 0 before a load
 * and to 4 after an update.
 */
#pragma warning disable
using System;
using CylaLia.ProcessForce.API;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Master_data
{
    [EnableEvent("DORBEFEN_IgdMasterData")]
    partial class IngredientMasterDataDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // The freeze lasts for the whole handler, and the finally block releases it on
                // success, on a failed check and on an exception.
                form.Freeze(true);

                // An empty string is passed as the first argument, and the object's values come
                // from the form on the next line.
                IIngredientMasterData udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ttIngredientMasterData) as IIngredientMasterData;                
                (udo as UIUDOBean).LoadFromForm(form);

                // A false result cancels the add, and ErrorDescription supplies the text shown to
                // the user.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {                    
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                // Any exception also cancels the add, after it has been shown on the status bar
                // and registered with ExceptionHandler.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }            
        }

        /// <summary>
        /// Nothing is done after a successful add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
           
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and object are kept in fields so that OnFormDataUpdateAfter works on
                // the same instances, which means it relies on this handler having run first.
                tempForm = businessObjectInfo.CurrentForm;
                // On success this freeze is not released here but at the end of
                // OnFormDataUpdateAfter; only the failure branches below unfreeze at once.
                tempForm.Freeze(true);
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ttIngredientMasterData) as IIngredientMasterData;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                    tempForm.Freeze(false);
                }

            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
                tempForm.Freeze(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

            try
            {
                // If reading the Load source throws, the catch adds it as a short number of size 5
                // and then sets it to 4.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "4";
            }
            catch
            {
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                tempForm.DataSources.UserDataSources.Item("Load").Value = "4";
            }

            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // This ends the freeze begun in OnFormDataUpdateBefore, and the catch below also
                // unfreezes if writing back fails.
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IIngredientMasterData udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ttIngredientMasterData) as IIngredientMasterData;
                (udo as UIUDOBean).LoadFromForm(form);

                // If CanDelete returns false, the delete is cancelled and its ErrorDescription is
                // shown.
                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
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
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);

                // After a load, the object is read from the form and written straight back, so the
                // form shows what the object derives from the loaded data.
                IIngredientMasterData udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ttIngredientMasterData) as IIngredientMasterData;
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToForm(form);
                // View mode is kept as it is, and any other mode becomes OK mode once the record
                // has been written back.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                // A load error is reported and registered, but no bubble event is cancelled
                // because the load has already happened.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message,true, ex);
            }
            finally
            {
                form.Freeze(false);
            }            
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // All data events of this handler pass through this exact, case-sensitive match on the
            // form type.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdMasterData";
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The base handler runs first, and then Load is reset to 0 using the same
            // create-if-reading-fails pattern as after an update.
            base.OnFormDataLoadBefore(ref businessObjectInfo);

            try
            {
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
