/*
 * Validates and refreshes ingredient classification documents during SAP Business One form data
 * events for the DORBEFEN_IgdClass form type. Each handler creates a fresh document from
 * UdoFactoryClass and fills it with LoadFromForm. It then either checks the document (add, update,
 * delete) or writes it back to the form (load, after update). A failed check or an exception shows
 * a status bar error, and in the before events SetBubbleEvent(false) cancels the operation. The
 * update pair shares tempForm and tempUdo: OnFormDataUpdateBefore assigns them and
 * OnFormDataUpdateAfter reuses them, so the before event must run first.
 */
using System;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbobsCOM;
using SAPbouiCOM;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core;
using CylaLia.Core.Connection;
using com = SAPbouiCOM;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.IngredientClassification
{
    [EnableEvent("DORBEFEN_IgdClass")]
    internal class IngredientClassificationDataEventHandler : ApplicationDataEvent
    {

        public IngredientClassificationDataEventHandler() { }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            com.Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops redraw while the document reads and writes the form; the finally
                // block unfreezes it even after the early return below.
                form.Freeze(true);

                CylaLia.ProcessForce.API.Documents.Ingredients.IIngredientClassification ingClass = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_ODOCIgdClass) as CylaLia.ProcessForce.API.Documents.Ingredients.IIngredientClassification;
                ((ingClass as UIUDOBean).LoadFromForm(form));
                // LoadToFormBeforeAdd returns false when the document rejects the add, and
                // ErrorDescription then holds the reason shown to the user.
                if (!((ingClass as UIUDOBean).LoadToFormBeforeAdd(form)))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ingClass.ErrorDescription);
                    // Passing false to the bubble event cancels the add, so the record is not
                    // saved.
                    SetBubbleEvent(false);
                }
                return;
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally { form.Freeze(false); }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and document go into shared members rather than locals because
                // OnFormDataUpdateAfter writes the same document back to the same form.
                tempForm = ConnectionHolder.Application.Forms.Item(businessObjectInfo.FormUID);
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_ODOCIgdClass) as CylaLia.ProcessForce.API.Documents.Ingredients.IIngredientClassification;

                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!((tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm)))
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
            // Adds the Load user data source; the empty catch ignores any error here, such as when
            // an earlier update on this form already added it.
            try { businessObjectInfo.CurrentForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1); }
            catch (Exception) { }

            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // Freeze(false) appears on both the success and failure paths, so the form is
                // unfrozen whether or not LoadToForm throws.
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }

            // Load is set to 1 only after the document has been written back; a failure here is
            // ignored and does not undo the update.
            try { tempForm.DataSources.UserDataSources.Item("Load").Value = "1"; }
            catch (Exception) { }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            com.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                CylaLia.ProcessForce.API.Documents.Ingredients.IIngredientClassification ingClass = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_ODOCIgdClass) as CylaLia.ProcessForce.API.Documents.Ingredients.IIngredientClassification;
                (ingClass as UIUDOBean).LoadFromForm(form);

                // CanDelete judges the document read from the form; when it returns false, its
                // ErrorDescription is shown and the delete is cancelled.
                if (!(ingClass.CanDelete()))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ingClass.ErrorDescription);
                    SetBubbleEvent(false);
                }
                return;
            }
            catch(Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally { form.Freeze(false); }        
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            com.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                CylaLia.ProcessForce.API.Documents.Ingredients.IIngredientClassification ingClass = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_ODOCIgdClass) as CylaLia.ProcessForce.API.Documents.Ingredients.IIngredientClassification;
                (ingClass as UIUDOBean).LoadFromForm(form);
                (ingClass as UIUDOBean).LoadToForm(form);


                // Any mode other than view is set to OK mode after the reload, so the values
                // written by LoadToForm are not left as pending edits; a form in view mode stays
                // in view mode.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch(Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally { form.Freeze(false); }
        }

        /// <summary>
        /// Accepts only forms whose FormTypeEx is exactly DORBEFEN_IgdClass, the type named in the
        /// EnableEvent attribute; every other form type returns false.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            var isSelected = businessObjectInfo.FormTypeEx == "DORBEFEN_IgdClass";
            return isSelected;
        }
    }
}
