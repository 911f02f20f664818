/*
 * Handles the add, update, delete and load data events of the "DORBEFEN_IgdTmpl" form through an
 * ingredient template document from UdoFactoryClass. Each handler creates a fresh document, fills
 * it from the form's current data, and lets it validate the action or write its values back to the
 * form. Add and update span two events. The before-handler stores the form in tempForm, and for
 * update also the document in tempUdo; the after-handler then uses what was stored. Failures show
 * a status bar message and are passed to ExceptionHandler. In before-events they also cancel the
 * action through SetBubbleEvent(false).
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.UI.Forms;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Template
{
    [EnableEvent("DORBEFEN_IgdTmpl")]
    partial class IngredientTemplateDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// On success the form is left frozen. Only a failure unfreezes it here; otherwise
        /// OnFormDataAddAfter does so once the add has run.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                var temp = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ing_Template) as IIngredientTemplate;
                (temp as UIUDOBean).LoadFromForm(tempForm);
                // A false result means the document rejected the add, so its ErrorDescription is
                // shown and bubbling is stopped to cancel it.
                if (!(temp as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", temp.ErrorDescription);
                    SetBubbleEvent(false);
                    tempForm.Freeze(false);
                }
            }
            catch (System.Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
                tempForm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Releases the freeze that OnFormDataAddBefore left in place, then redraws the form.
            businessObjectInfo.CurrentForm.Freeze(false);
            businessObjectInfo.CurrentForm.Update();
        }

        /// <summary>
        /// Unlike the add path, this handler freezes nothing, yet OnFormDataUpdateAfter unfreezes
        /// the form anyway.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                // The document is kept in tempUdo rather than a local so that
                // OnFormDataUpdateAfter can write it back to the form after the update.
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ing_Template) as IIngredientTemplate;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Works on the tempForm and tempUdo assigned by OnFormDataUpdateBefore, not on
        /// businessObjectInfo.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Adding the "Load" data source can throw, for example if it already exists on the
                // form; the empty catch ignores that so the reload below still runs.
                tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
            }
            catch (System.Exception) { }
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (System.Exception e)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            try
            {
                // Sets "Load" to "2" once the reload has been attempted; any error here is ignored
                // as well.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "2";
            }
            catch (System.Exception) { }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // The finally block unfreezes the form whether the check passes, fails or throws.
                form.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ing_Template) as IIngredientTemplate;
                (udo as UIUDOBean).LoadFromForm(form);
                // CanDelete lets the document veto the deletion; false cancels it and shows the
                // document's error text.
                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
            finally { form.Freeze(false); }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ing_Template) as IIngredientTemplate;
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToForm(form);
                // Writing the document back can change the form's mode. Any mode other than view
                // is reset to OK mode, and view mode is left as it is.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (System.Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally { form.Freeze(false); }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Limits these handlers to forms whose FormTypeEx equals the id given in the
            // EnableEvent attribute.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdTmpl";
        }
    }
}
