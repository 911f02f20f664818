/*
 * Handles data events for forms of type DORBEFEN_IgdTmpl by building a fresh ingredient template
 * document from the form on each event and letting it check or rewrite the form data. Before add,
 * update and delete, a failed check shows a status bar error and calls SetBubbleEvent(false) to
 * cancel the action. After load and after update, document data is written back to the form. The
 * update events share state through the tempForm and tempUdo fields, so OnFormDataUpdateAfter
 * relies on OnFormDataUpdateBefore having set them for the same form.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Template
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_IgdTmpl")]
    class IngredientTemplateDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public IngredientTemplateDataEventHandler() : base()
        { }

        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // Stored in the shared field. The form is also used locally below, so the freeze and
            // unfreeze calls all act on the same form.
            tempForm = businessObjectInfo.CurrentForm;
            try
            {
                // The form stays frozen when the add succeeds. Only the failure paths here
                // unfreeze it, and OnFormDataAddAfter unfreezes it after a successful add.
                tempForm.Freeze(true);
                // Because of the "as" cast, a null or mismatched result makes the next line throw.
                // That exception reaches the catch block, which cancels the add.
                IIngredientTemplate udo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.otIngredientTemplate) as IIngredientTemplate;
                (udo as API.Core.UIUDOBean).LoadFromForm(tempForm);
                // The document is first filled from the form and then given the form back to
                // prepare it for adding. A false result cancels the add and shows the document's
                // ErrorDescription.
                if (!(udo as API.Core.UIUDOBean).LoadToFormBeforeAdd(tempForm))
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                    tempForm.Freeze(false);
                }
            }
            catch (Exception e)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
                tempForm.Freeze(false);
            }
        }

        
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Unfreezing comes before Update so that the form can redraw with the added data.
                businessObjectInfo.CurrentForm.Freeze(false);
                businessObjectInfo.CurrentForm.Update();
            }
            catch (Exception e)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }

       
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Both fields are kept so that OnFormDataUpdateAfter can write this same document
                // back once the update has completed.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.otIngredientTemplate) as IIngredientTemplate;
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Any exception from adding the "Load" short-number source (size 5) is
                    // swallowed, so the write-back below still runs.
                    tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                }
                catch (Exception) { }
                // The document loaded before the update is written back to the form. The form is
                // unfrozen on both the success path and the failure path.
                try
                {
                    (tempUdo as API.Core.UIUDOBean).LoadToForm(tempForm);
                    tempForm.Freeze(false);
                }
                catch (Exception e)
                {
                    tempForm.Freeze(false);
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                }
                try
                {
                    // "Load" is set to "2" only after the write-back. Errors here are ignored,
                    // like those from adding the source.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "2";
                }
                catch (Exception) { }
            }
            catch (Exception e)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }

       
        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // A local variable is used instead of tempForm, so a delete leaves the fields used by
            // the update events untouched.
            var frm = businessObjectInfo.CurrentForm;
            try
            {
                frm.Freeze(true);
                IIngredientTemplate can = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.otIngredientTemplate) as IIngredientTemplate;
                (can as API.Core.UIUDOBean).LoadFromForm(frm);

                // The delete is cancelled with the document's ErrorDescription when CanDelete
                // returns false.
                if (!can.CanDelete())
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", can.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
            finally
            {
                // Runs on every path, so the form never stays frozen after a delete check, whether
                // it passed, failed or threw.
                frm.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            var frm = businessObjectInfo.CurrentForm;
            try
            {
                frm.Freeze(true);
                IIngredientTemplate frm_can = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.otIngredientTemplate) as IIngredientTemplate;
                (frm_can as API.Core.UIUDOBean).LoadFromForm(frm);
                (frm_can as API.Core.UIUDOBean).LoadToForm(frm);
                // After the form-to-document-to-form round trip, view mode is left as it is. Any
                // other mode is set to OK mode.
                if (frm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    frm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (Exception e)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                frm.Freeze(false);
            }
        }
        
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // The comparison is exact and case-sensitive against the same form type string given
            // in the class attribute. Events from any other form are not handled.
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_IgdTmpl");
        }
    }
}
