/*
 * Handles data events for forms of type DORBEFEN_IdgDV by building an ingredient daily value
 * master data object from the form on add, update, delete and load. Each before-handler fills the
 * object from the form and runs a check. When the check fails or throws, it shows an error in the
 * status bar and calls SetBubbleEvent(false) so the action stops. Update is split across two
 * handlers that share tempForm and tempUdo: the before-handler sets them, and the after-handler
 * writes the object back to the form, so the after-handler relies on the before-handler having run
 * first.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using System;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Daily_Value
{
    [EnableEvent("DORBEFEN_IdgDV")]
    internal partial class IngredientDailyValueDataEvent : ApplicationDataEvent
    {
        public IngredientDailyValueDataEvent()
        {
        }

        /// <summary>
        /// The object is read from the form and then checked by LoadToFormBeforeAdd; a false result
        /// blocks the add and shows the object's ErrorDescription.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form oLoadForm = businessObjectInfo.CurrentForm;
            try
            {
                // The form stays frozen during the read and check, and the finally block unfreezes
                // it on success, failure and exception alike.
                oLoadForm.Freeze(true);

                var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientDailyValueMasterData) as IIngredientDailyValueMasterData;
                (udo as UIUDOBean).LoadFromForm(oLoadForm);
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(oLoadForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    // Returning false through SetBubbleEvent cancels the add, so no record is
                    // written.
                    SetBubbleEvent(false);
                    return;
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                // The error is both shown to the user and registered, so the failure is recorded
                // even after the status bar message is gone.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
                return;
            }
            finally
            {
                oLoadForm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Unfreezes the form once the add completes; this handler performs no freeze of its
            // own.
            businessObjectInfo.CurrentForm.Freeze(false);
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These two fields carry state into OnFormDataUpdateAfter, which reuses the same
                // form and object instead of reading the form again.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientDailyValueMasterData) as IIngredientDailyValueMasterData;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                // A false result from LoadToFormBeforeUpdate cancels the update, but the fields
                // stay set. Unlike add and delete, this handler does not freeze the form.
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
                // Any error here, for example if the data source cannot be added, is swallowed so
                // that the reload below still runs.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch { }
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // The unfreeze is repeated in the catch block so the form is not left frozen when
                // LoadToForm throws.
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
                // Setting Load to "1" runs after the reload whether or not it succeeded; a failure
                // here is ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch { }
        }
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form oLoadForm = businessObjectInfo.CurrentForm;
            try
            {
                oLoadForm.Freeze(true);

                var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientDailyValueMasterData) as IIngredientDailyValueMasterData;
                (udo as UIUDOBean).LoadFromForm(oLoadForm);

                // The object is filled from the form before CanDelete runs, so the check sees the
                // record currently shown; a false result blocks the delete.
                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                    return;
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
                return;
            }
            finally
            {
                oLoadForm.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form oForm = businessObjectInfo.CurrentForm;
            try
            {
                oForm.Freeze(true);
                var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientDailyValueMasterData) as IIngredientDailyValueMasterData;
                (udo as UIUDOBean).LoadFromForm(oForm);
                (udo as UIUDOBean).LoadToForm(oForm);

                // A form in view mode keeps that mode. Any other mode is set to OK mode, so the
                // freshly loaded data counts as unchanged.
                if (oForm.Mode != BoFormMode.fm_VIEW_MODE)
                    oForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                oForm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type "DORBEFEN_IdgDV" are handled here; every other form type is ignored.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IdgDV";
        }
    }
}
