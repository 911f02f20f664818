/*
 * Validates and refreshes allergen documents on the SAP Business One form whose type is
 * DORBEFEN_Allergen by handling that form's data add, update, delete and load events. Each handler
 * builds a fresh allergen object through the UDO factory and fills it from the form with
 * LoadFromForm. It then either asks the object to check the pending change or writes it back with
 * LoadToForm. Failed checks and exceptions show a status bar error, and in the before handlers
 * they also call SetBubbleEvent(false) so the action does not go ahead. The update path is split
 * across two calls: OnFormDataUpdateBefore stores the form and allergen in tempForm and tempUdo,
 * and OnFormDataUpdateAfter reuses them, so the after handler depends on the before handler having
 * run for the same update.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using System;

using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Allergen
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_Allergen")]
    class AllergenDataEventHandler : ApplicationDataEvent
    {
        #region AddBefore

        /// <summary>
        /// Runs before a new allergen is saved. The form is frozen while the object is read and
        /// checked, and the finally block unfreezes it on every path, including exceptions. A false
        /// result from LoadToFormBeforeAdd shows the object's ErrorDescription and cancels the add
        /// through SetBubbleEvent(false). An exception is also logged through ExceptionHandler and
        /// cancels the add the same way.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                var inspection = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Allergen) as CylaLia.ProcessForce.API.Documents.Ingredients.IAllergen;
                (inspection as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                if (!(inspection as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", inspection.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        #endregion
        #region AddAfter

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }
        #endregion
        #region UpdateBefore

        /// <summary>
        /// Unlike the add and delete handlers, this one keeps its form and allergen in the tempForm
        /// and tempUdo fields instead of locals, because OnFormDataUpdateAfter reads them after the
        /// save. It does not freeze the form. A false LoadToFormBeforeUpdate or any exception
        /// cancels the update.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Allergen) as CylaLia.ProcessForce.API.Documents.Ingredients.IAllergen;
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
        }
        #endregion
        #region UpdateAfter

        /// <summary>
        /// Writes the allergen stored by OnFormDataUpdateBefore back onto the same form after the
        /// update has been saved. Freeze(false) is called on both the success and the error path,
        /// so the form is left unfrozen either way.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Any failure to add the Load user data source is swallowed, so the reload below
                // still runs.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception) { }
            try
            {
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception e)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            try
            {
                // Set to 1 only after LoadToForm has been attempted; a failure here is ignored as
                // well.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception) { }
        }
        #endregion
        #region DeleteBefore

        /// <summary>
        /// Reads the allergen from the form and asks CanDelete before the delete goes ahead. A
        /// false answer shows ErrorDescription and cancels the delete, and any exception does the
        /// same.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                var inspection = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Allergen) as CylaLia.ProcessForce.API.Documents.Ingredients.IAllergen;
                (inspection as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                if (!inspection.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", inspection.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        #endregion
        #region DeleteAfter

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }
        #endregion
        #region LoadBefore

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }
        #endregion
        #region LoadAfter

        /// <summary>
        /// After a record is loaded, the allergen is read from the form and written straight back
        /// with LoadToForm, under a freeze that the finally block always releases. Errors are shown
        /// and logged, but nothing is cancelled because this handler never calls SetBubbleEvent.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                var inspection = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Allergen) as CylaLia.ProcessForce.API.Documents.Ingredients.IAllergen;
                (inspection as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);

                (inspection as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(form);
                // View mode is kept; any other mode is set to OK mode after the reload.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
            }
        }
        #endregion
        #region HandleEvent

        /// <summary>
        /// Returns true only when the event's FormTypeEx is exactly DORBEFEN_Allergen, the same ID
        /// given to EnableEvent above. The string comparison is case-sensitive.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {

            return businessObjectInfo.FormTypeEx == "DORBEFEN_Allergen";
        }
        #endregion
    }
}
