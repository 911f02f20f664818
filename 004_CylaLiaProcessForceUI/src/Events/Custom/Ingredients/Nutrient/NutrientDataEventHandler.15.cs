/*
 * Handles the data events of SAP Business One forms of type DORBEFEN_Nutrient. Before an add,
 * update or delete, each handler builds a new nutrient object, fills it from the form and asks it
 * to validate. If that fails or throws, the handler shows a status bar error and cancels the
 * action with SetBubbleEvent(false). An update runs in two steps: OnFormDataUpdateBefore stores
 * the form and object in tempForm and tempUdo, and OnFormDataUpdateAfter reuses them, so the
 * before handler must run first.
 */
using CylaLia.ProcessForce.API.Core.Factory;
using System;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Forms;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Nutrient
{
    [EnableEvent("DORBEFEN_Nutrient")]
    partial class NutrientDataEventHandler : ApplicationDataEvent
    {
        public NutrientDataEventHandler() : base()
        {
        }
        /// <summary>
        /// Reads the form into a new nutrient object, then lets LoadToFormBeforeAdd prepare and
        /// check it. If it returns false, the object's ErrorDescription is shown and the add is
        /// cancelled.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form redrawing while it is read and written. The finally
                // block unfreezes it even after an exception.
                form.Freeze(true);

                INutrient udo = UdoFactoryClass.CreateDocument("", ObjectTypes.otNutrient) as INutrient;
                (udo as UIUDOBean).LoadFromForm(form);
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form)) { StatusBarTools.DisplayErrorMessage(messageKey: "DORBEFEN_ProcessForceForm_AddError", parameters: new object[] { udo.ErrorDescription }); SetBubbleEvent(false); }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage(messageKey: "DORBEFEN_ProcessForceForm_AddError", parameters: new object[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                // An exception also cancels the add, so a record is never added after a failed
                // check.
                SetBubbleEvent(false);
            }
            finally { form.Freeze(false); }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }
        /// <summary>
        /// Keeps the form and object in fields rather than locals so the after-update handler can
        /// write back the same object. This handler does not freeze the form.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.otNutrient) as INutrient;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm)) { StatusBarTools.DisplayErrorMessage(messageKey: "DORBEFEN_ProcessForceForm_UpdateError", parameters: new object[] { tempUdo.ErrorDescription }); SetBubbleEvent(false); }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage(messageKey: "DORBEFEN_ProcessForceForm_UpdateError", parameters: new object[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Uses tempForm and tempUdo exactly as OnFormDataUpdateBefore left them. Any exception
        /// from adding the "Load" user data source is ignored, so the handler goes on to reload the
        /// form either way.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try { tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1); }
            catch (Exception)
            {
            }
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // There is no finally block here, so Freeze(false) is called on both the success
                // and the error path.
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage(messageKey: "DORBEFEN_ProcessForceForm_UpdateError", parameters: new object[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            // Sets "Load" to "1" after the reload. Failures are ignored, as with the Add above.
            try { tempForm.DataSources.UserDataSources.Item("Load").Value = "1"; }
            catch (Exception) { }
        }
        /// <summary>
        /// Cancels the delete when the object's CanDelete returns false or the check throws.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                INutrient udo = UdoFactoryClass.CreateDocument("", ObjectTypes.otNutrient) as INutrient;
                (udo as UIUDOBean).LoadFromForm(form);
                if (!udo.CanDelete()) { StatusBarTools.DisplayErrorMessage(messageKey: "DORBEFEN_ProcessForceForm_DeleteError", parameters: new object[] { udo.ErrorDescription }); SetBubbleEvent(false); }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage(messageKey: "DORBEFEN_ProcessForceForm_DeleteError", parameters: new object[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally { form.Freeze(false); }
        }
        /// <summary>
        /// Refreshes the form from a nutrient object read back from it. Any mode other than view is
        /// set to OK mode so the loaded record does not appear changed.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                INutrient udo = UdoFactoryClass.CreateDocument("", ObjectTypes.otNutrient) as INutrient;
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToForm(form);
                if (form.Mode != BoFormMode.fm_VIEW_MODE) form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage(messageKey: "DORBEFEN_ProcessForceForm_LoadError", parameters: new object[] { ex.Message }); ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally { form.Freeze(false); }
        }
        /// <summary>
        /// Only events from DORBEFEN_Nutrient forms reach these handlers; events from any other
        /// form type return false.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Nutrient";
        }
    }
}
