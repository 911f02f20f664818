/*
 * Checks and refreshes ingredient-category forms around business-object data events. Before an
 * add, update or delete, it fills a new ingredient-category object from the form and runs that
 * object's check. If the check fails or throws, it cancels the event with SetBubbleEvent(false)
 * and shows an error on the status bar. After a load, it writes the object back to the form and
 * puts any non-view form into OK mode. An update spans two calls: OnFormDataUpdateBefore stores
 * the form and object in tempForm and tempUdo, and OnFormDataUpdateAfter reuses them, so the after
 * handler relies on the before handler having run first.
 */
using System;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// The attribute and HandleEvent both filter on "DORBEFEN_IdgCategory", so a change to the form
    /// type must be made in both places.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    class IngredientCategoryDateEventHandler : ApplicationDataEvent
    {
        public IngredientCategoryDateEventHandler()
            : base()
        {
        }

        /// <summary>
        /// LoadFromForm copies the form's values into the object, and then LoadToFormBeforeAdd runs
        /// the pre-add check; a false result cancels the add.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form redrawing while the object reads and writes it; the
                // finally block unfreezes it on every path, including a cancel.
                form.Freeze(true);
                // A new object is created for each event, so nothing carries over from earlier
                // events on this form.
                IIngredientCategory Category = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.IngredientCategory) as IIngredientCategory;
                (Category as UIUDOBean).LoadFromForm(form);
                if (!(Category as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", Category.ErrorDescription);
                    // Stopping the bubble keeps the record from being added; the error text comes
                    // from the object's ErrorDescription.
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                // Unexpected exceptions are shown, registered and also cancel the add, so a
                // throwing check is treated as a failed one.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                this.SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Left empty; unlike the template handler, this one does not freeze across the add, so
        /// there is nothing to unfreeze here.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

        }

        /// <summary>
        /// Unlike add and delete, this handler does not freeze the form; OnFormDataUpdateAfter
        /// still unfreezes it afterwards.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Kept in fields because OnFormDataUpdateAfter reads tempForm and tempUdo instead
                // of building a new object.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.IngredientCategory) as IIngredientCategory;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                this.SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Adding "Load" can fail, for example when the source already exists; the empty
                // catch lets the later steps run either way.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception)
            {
            }
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // The form is unfrozen in both the success and failure branches.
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
                // Written only after the reload attempt. The template handler writes "2" to a
                // source with the same name, while this one writes "1".
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// A delete is allowed only when CanDelete on an object loaded from the current form
        /// returns true.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IIngredientCategory Recipe = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.IngredientCategory) as IIngredientCategory;
                (Recipe as UIUDOBean).LoadFromForm(form);
                // A false result cancels the delete and shows the object's ErrorDescription.
                if (!(Recipe.CanDelete()))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", Recipe.ErrorDescription);
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                this.SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Filling the object from the newly loaded form and writing it straight back makes
        /// whatever LoadToForm sets appear on the form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IIngredientCategory Recipe = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.IngredientCategory) as IIngredientCategory;
                (Recipe as UIUDOBean).LoadFromForm(form);
                (Recipe as UIUDOBean).LoadToForm(form);
                // Writing values can move the form out of OK mode; resetting it marks the loaded
                // record as unchanged, and view mode is left as it is.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                // This is an after event, so an error is only reported and nothing is cancelled.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // String == is ordinal and case-sensitive, so the form type must match exactly.
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_IdgCategory");
        }
    }
}
