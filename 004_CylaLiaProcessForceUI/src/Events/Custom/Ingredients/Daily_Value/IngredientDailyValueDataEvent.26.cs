/*
 * Runs the save, update, delete and load events of the ingredient daily value form. Each before
 * handler creates a daily value document, loads it from the form and asks it to check the
 * operation. If the check fails, it shows the document's ErrorDescription in the status bar and
 * calls SetBubbleEvent(false) to cancel the operation. An update spans two events: the before
 * handler keeps the form and document in tempForm and tempUdo, and the after handler reuses them
 * to write the document back. It then sets the form's "Load" user data source to 1, which the item
 * event handler counts down to skip one matrix load.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Daily_Value
{
    /// <summary>
    /// The attribute and HandleEvent name the same form type, so these handlers act only on that
    /// form.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgDV")]
    internal class IngredientDailyValueDataEvent : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var objectForm = businessObjectInfo.CurrentForm;
            try
            {
                objectForm.Freeze(true);
                var oUDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientDailyValue) as IIngredientDailyValueMasterData;
                (oUDO as API.Core.UIUDOBean).LoadFromForm(objectForm);
                // A false return means the document rejected the form data; the add is then
                // cancelled with the document's own error text.
                if (!(oUDO as API.Core.UIUDOBean).LoadToFormBeforeAdd(objectForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", oUDO.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
                // An exception also cancels the add, so a failed read of the form never lets the
                // record be saved.
                SetBubbleEvent(false);
            }
            finally
            {
                // The finally block unfreezes the form whether the add passed, was rejected or
                // threw.
                objectForm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            businessObjectInfo.CurrentForm.Freeze(false);
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // tempForm and tempUdo are inherited fields that carry this form and document into
                // OnFormDataUpdateAfter.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientDailyValue) as IIngredientDailyValueMasterData;
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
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
                // Adding an existing "Load" source throws on a later update, and the empty catch
                // lets the handler go on with the source that is already there.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER);
            }
            catch (Exception e)
            {
            }

            try
            {
                (tempUdo as API.Core.UIUDOBean).LoadToForm(tempForm);
                // With no finally block, both the success path and the catch unfreeze the form
                // themselves.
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
                // For example, after an update "Load" is 1; the next matrix load sees 1 > 0, is
                // cancelled and sets "Load" to 0, and the load after that runs normally.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception ex)
            {
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var objectForm = businessObjectInfo.CurrentForm;
            try
            {
                objectForm.Freeze(true);
                var oUDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientDailyValue) as IIngredientDailyValueMasterData;
                (oUDO as API.Core.UIUDOBean).LoadFromForm(objectForm);
                // Deletion is refused when the document's CanDelete returns false, and its
                // ErrorDescription gives the reason.
                if (!oUDO.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", oUDO.ErrorDescription);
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
                objectForm.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var objectForm = businessObjectInfo.CurrentForm;
            try
            {
                objectForm.Freeze(true);
                var oUDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientDailyValue) as IIngredientDailyValueMasterData;
                (oUDO as API.Core.UIUDOBean).LoadFromForm(objectForm);
                (oUDO as API.Core.UIUDOBean).LoadToForm(objectForm);
                // After the values are written back, the form is set to OK mode unless it is in
                // view mode, so the refresh itself does not leave the record marked as changed.
                if (objectForm.Mode != BoFormMode.fm_VIEW_MODE)
                    objectForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                objectForm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IdgDV";
        }
    }
}
