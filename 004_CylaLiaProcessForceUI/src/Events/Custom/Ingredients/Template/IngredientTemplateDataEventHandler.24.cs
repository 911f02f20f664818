/*
 * Runs the same add, update, delete and load pattern as the ingredient-category data handler, here
 * for ingredient templates. Before an add, update or delete, a new template object is filled from
 * the form, and a failed or throwing check cancels the event with an error on the status bar. The
 * main difference is the add path: OnFormDataAddBefore leaves the form frozen when the check
 * passes, and OnFormDataAddAfter unfreezes and updates it. The update path shares tempForm and
 * tempUdo between its before and after handlers.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Template
{
    /// <summary>
    /// The attribute and HandleEvent both filter on "DORBEFEN_IgdTmpl".
    /// </summary>
    [EnableEvent("DORBEFEN_IgdTmpl")]
    internal class IngredientTemplateDataEventHandler : ApplicationDataEvent
    {
        public IngredientTemplateDataEventHandler() : base()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            tempForm = businessObjectInfo.CurrentForm;
            try
            {
                // When the check passes, the form stays frozen after this method returns;
                // OnFormDataAddAfter is where it is unfrozen.
                tempForm.Freeze(true);
                IIngredientTemplate Template = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.IngredientTemplate) as IIngredientTemplate;
                (Template as UIUDOBean).LoadFromForm(tempForm);
                if (!(Template as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", Template.ErrorDescription);
                    // The add is cancelled here, so the form is unfrozen in this branch.
                    SetBubbleEvent(false);
                    tempForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
                // Unfreezes here on an exception; a failed check unfreezes the form in its own
                // branch.
                tempForm.Freeze(false);
            }
        }

        /// <summary>
        /// Unfreezes the form left frozen by a successful OnFormDataAddBefore, and Update then
        /// redraws it.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            businessObjectInfo.CurrentForm.Freeze(false);
            businessObjectInfo.CurrentForm.Update();
        }

        /// <summary>
        /// Unlike add, no freeze is applied here; OnFormDataUpdateAfter still unfreezes the form.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;

                // Stored in tempUdo so that OnFormDataUpdateAfter can write the same object back
                // to tempForm.
                tempUdo = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.IngredientTemplate) as IIngredientTemplate;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Created with size 5, where the category handler uses size 1. A failure, such as
                // the source already existing, is swallowed so the later steps still run.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
            }
            catch (Exception)
            {
            }

            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // The form is unfrozen whether LoadToForm succeeds or throws.
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            try
            {
                // This handler writes "2", where the category handler writes "1" to its "Load"
                // source.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "2";
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The delete goes ahead only when CanDelete on a template loaded from the form returns
        /// true; otherwise, or on an exception, it is cancelled.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IIngredientTemplate Template = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.IngredientTemplate) as IIngredientTemplate;
                (Template as UIUDOBean).LoadFromForm(form);
                if (!(Template.CanDelete()))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", Template.ErrorDescription);
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                this.SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Round-trips the newly loaded form through a template object, so values set by LoadToForm
        /// appear on the form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IIngredientTemplate Template = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.IngredientTemplate) as IIngredientTemplate;
                (Template as UIUDOBean).LoadFromForm(form);
                (Template as UIUDOBean).LoadToForm(form);
                // View mode is kept; any other mode is reset to OK so the written values do not
                // leave the record marked as changed.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // String == is ordinal and case-sensitive.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdTmpl";
        }
    }
}
