/*
 * Validates ingredient template documents on one form type around add, update, delete and load,
 * and cancels the action when a check fails. Each handler builds a new ingredient template object
 * through the factory and fills it from the form. On a false check or an exception it shows a
 * status-bar error and calls SetBubbleEvent(false). Update-before stores the form and object in
 * the tempForm and tempUdo members, and update-after reads them back, so update-after depends on
 * update-before having run for the same form. HandleEvent limits all of this to forms whose
 * FormTypeEx matches the EnableEvent type.
 */
using System;
using CylaLia.Core.UI.Events;
using CustomEvents.Core;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Asserts;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Template
{
    [EnableEvent("DORBEFEN_IgdTmpl")]
    partial class IngredientTemplateDataEventHandler : ApplicationDataEvent
    {
        #region Events
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only the form is kept in the member here; the object below is a local.
            tempForm = businessObjectInfo.CurrentForm;
            try
            {
                // The form stays frozen on success and is released only in the add-after handler;
                // a failure unfreezes it where the add is cancelled, because no add-after event follows a
                // cancelled add.
                tempForm.Freeze(true);
                // The var declaration makes this a local that hides the tempUdo member, so an add
                // never changes what update-after will later write back.
                var tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientTemplate) as IIngredientTemplate;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                // LoadToFormBeforeAdd returns false when the object rejects the data, and the
                // object's ErrorDescription then becomes the message argument.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { tempUdo.ErrorDescription });
                    // Returning false from the bubble cancels the add, so it never reaches the
                    // database.
                    SetBubbleEvent(false);
                    tempForm.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new Object[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
                tempForm.Freeze(false);
            }
            finally
            {
            }
        }

        /// <summary>
        /// Ends the freeze started in add-before and redraws the form so the saved values show.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                businessObjectInfo.CurrentForm.Freeze(false);
                businessObjectInfo.CurrentForm.Update();
            }
            finally
            {
            }
        }

        /// <summary>
        /// Unlike add-before, this handler does not freeze the form.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                // Assigned to the member, not a local, because update-after reuses this same
                // object instance.
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientTemplate) as IIngredientTemplate;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { tempUdo.ErrorDescription });
                    SetBubbleEvent(false);
                }

            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new Object[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
            }
        }

        /// <summary>
        /// Each step has its own try, so a failure in one does not skip the later steps.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // If adding the "Load" source fails, for example because an earlier update
                    // already added it, the error is ignored and the existing source is used.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                }
                catch (Exception)
                {
                }

                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    // The freeze is released on both the success and error paths so the form does
                    // not stay locked.
                    tempForm.Freeze(false);
                }
                catch (Exception ex)
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new Object[] { ex.Message });
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }

                try
                {
                    // Runs whether or not the reload above succeeded; any failure here is ignored.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "2";
                }
                catch (Exception)
                {
                }
            }
            finally
            {
            }
        }

        /// <summary>
        /// The form is a local here and hides the tempForm member, so a delete leaves that member
        /// unchanged.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    tempForm.Freeze(true);
                    var tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientTemplate) as IIngredientTemplate;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                    // CanDelete returning false cancels the delete, and its ErrorDescription is
                    // shown as the reason.
                    if (! tempUdo.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] { tempUdo.ErrorDescription });
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new Object[] { ex.Message });
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                }
                finally
                {
                    // Unlike the add path, the freeze is released in finally, so it ends on
                    // success, rejection and exception alike.
                    tempForm.Freeze(false);
                }

            }
            finally
            {
            }
        }

        /// <summary>
        /// Loads the object from the form and writes it straight back, so the object can refill
        /// fields it computes from the stored data.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    tempForm.Freeze(true);
                    var udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.IngredientTemplate) as IIngredientTemplate;
                    (udo as UIUDOBean).LoadFromForm(tempForm);
                    (udo as UIUDOBean).LoadToForm(tempForm);
                    // Writing values can leave the form marked as changed; resetting to OK mode
                    // stops a freshly loaded record from looking edited. View mode is left as it
                    // is so it stays read-only.
                    if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        tempForm.Mode = BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", new Object[] { ex.Message });
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    tempForm.Freeze(false);
                }
            }
            finally
            {
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // A true result lets the handlers above run only for this form type.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdTmpl";
            }
            finally
            {
            }
        }
        #endregion
    }
}
