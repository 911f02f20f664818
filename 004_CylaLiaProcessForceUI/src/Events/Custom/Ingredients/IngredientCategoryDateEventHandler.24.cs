/*
 * Keeps an ingredient category form in step with its document across SAP Business One form data
 * events. Each handler builds a fresh IIngredientCategory from UdoFactoryClass and fills it from
 * the form with LoadFromForm. The before-add, before-update and before-delete handlers cancel the
 * event with SetBubbleEvent(false) when the document's check fails or an exception is thrown, and
 * show the error on the status bar. Update is split across two calls: OnFormDataUpdateBefore
 * stores the form and document in tempForm and tempUdo, and OnFormDataUpdateAfter reuses them to
 * write the document back into the form, so it depends on the before handler having run for the
 * same update.
 */
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    /// <summary>
    /// The attribute names the same form type that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal class IngredientCategoryDateEventHandler : ApplicationDataEvent
    {
        public IngredientCategoryDateEventHandler()
            : base() { }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The form is read before the try block so that the finally block can unfreeze it.
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form redrawing while the document reads and writes it; the
                // finally block thaws it on every path, including after an exception.
                form.Freeze(true);
                CylaLia.ProcessForce.API.Documents.Ingredients.IIngredientCategory objIdgCategory = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Udo_F_IngredientCategory) as CylaLia.ProcessForce.API.Documents.Ingredients.IIngredientCategory;
                (objIdgCategory as UIUDOBean).LoadFromForm(form);
                // A false result means the document rejected the add, and its ErrorDescription
                // supplies the text shown to the user.
                if (!(objIdgCategory as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { (objIdgCategory as IUDOBean).ErrorDescription });
                    // Passing false to SetBubbleEvent cancels the add.
                    base.SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                // A thrown exception also cancels the add, so a failed check can never let it
                // through.
                base.SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These are fields rather than locals because OnFormDataUpdateAfter reads them; if
                // this block throws before they are assigned, they keep the values from an earlier
                // update.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Udo_F_IngredientCategory) as CylaLia.ProcessForce.API.Documents.Ingredients.IIngredientCategory;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { (tempUdo as IUDOBean).ErrorDescription });
                    base.SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                base.SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Any exception from Add is swallowed, so a form that already has a Load data
                // source from an earlier update still reaches the reload below.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (System.Exception)
            {
            }

            // Each step has its own try block, so a failure in one does not skip the next.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // Freeze(false) is called in both the success and the error branch, so the form is
                // unfrozen whether or not LoadToForm throws.
                tempForm.Freeze(false);
            }
            catch (System.Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { ex.Message });
                // No SetBubbleEvent call follows here; errors in the after-update step are only
                // shown and logged.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }

            try
            {
                // The flag is set only after LoadToForm has been attempted, and any failure to set
                // it is ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (System.Exception)
            {
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                CylaLia.ProcessForce.API.Documents.Ingredients.IIngredientCategory ingredientCategory = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Udo_F_IngredientCategory) as CylaLia.ProcessForce.API.Documents.Ingredients.IIngredientCategory;
                (ingredientCategory as UIUDOBean).LoadFromForm(form);

                // CanDelete is the only check; when it returns false the delete is cancelled with
                // the document's error text.
                if (!(ingredientCategory as IUDOBean).CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] { (ingredientCategory as IUDOBean).ErrorDescription });
                    base.SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] { ex.Message });
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                base.SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                CylaLia.ProcessForce.API.Documents.Ingredients.IIngredientCategory ingredientCategory = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Udo_F_IngredientCategory) as CylaLia.ProcessForce.API.Documents.Ingredients.IIngredientCategory;
                (ingredientCategory as UIUDOBean).LoadFromForm(form);
                (ingredientCategory as UIUDOBean).LoadToForm(form);
                // View mode is left unchanged; any other mode, for example add or update mode,
                // becomes OK mode after the reload.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (System.Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", new object[] { ex.Message });
                // Load errors are only shown and logged; the event is not cancelled.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Events from any other form type are ignored, so the handlers above run only for
            // DORBEFEN_IdgCategory.
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_IdgCategory");
        }
    }
}
