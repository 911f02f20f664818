/*
 * Handles data events for the nutrient form "DORBEFEN_Nutrient". Adding, updating and deleting are
 * each checked by a nutrient document built from the form, and a failed check or an exception
 * cancels the event with a status bar error. The update before handler stores the form and the
 * nutrient in tempForm and tempUdo. The update after handler uses them to refresh the form and set
 * its "Load" value. A load writes the nutrient back to the form and returns it to OK mode unless
 * it is in view mode.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using System;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Nutrient
{
    [EnableEvent("DORBEFEN_Nutrient")]
    internal class NutrientDataEventHandler : ApplicationDataEvent
    {
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var objectForm = businessObjectInfo.CurrentForm;
            try
            {
                objectForm.Freeze(true);
                var oUDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Nutrient) as INutrient;
                (oUDO as API.Core.UIUDOBean).LoadFromForm(objectForm);
                // LoadToFormBeforeAdd returning false blocks the add, and the nutrient's
                // ErrorDescription tells the user why.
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
                // Exceptions cancel the add as well as rejected data, and are registered with
                // ExceptionHandler.
                SetBubbleEvent(false);
            }
            finally
            {
                // Unfreezing in finally covers the passed, rejected and failed paths alike.
                objectForm.Freeze(false);
            }
        }

        /// <summary>
        /// Nothing is done after a nutrient is added; the before handler has already unfrozen the
        /// form.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These inherited fields hold the form and nutrient until OnFormDataUpdateAfter
                // uses them.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Nutrient) as INutrient;
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm);
                // A false return cancels the update with the nutrient's error text.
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
                // The empty catch covers an update where "Load" already exists on the form, so a
                // repeat Add does not stop the refresh.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER);
            }
            catch (Exception e)
            {
            }

            try
            {
                (tempUdo as API.Core.UIUDOBean).LoadToForm(tempForm);
                // Both the try and the catch unfreeze the form, because there is no finally block.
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
                // "Load" is set to 1 after the refresh; a failure here is ignored.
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
                var oUDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Nutrient) as INutrient;
                (oUDO as API.Core.UIUDOBean).LoadFromForm(objectForm);
                // CanDelete decides whether the nutrient may be removed; a false result cancels
                // the delete.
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
                var oUDO = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Nutrient) as INutrient;
                (oUDO as API.Core.UIUDOBean).LoadFromForm(objectForm);
                (oUDO as API.Core.UIUDOBean).LoadToForm(objectForm);
                // Returning the form to OK mode, unless it is in view mode, keeps the values just
                // written back from counting as user edits.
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
            // Only events from the "DORBEFEN_Nutrient" form type reach these handlers.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Nutrient";
        }
    }
}
