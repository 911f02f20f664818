/*
 * Validates and refreshes ingredient category documents around the data events of a form whose
 * type is DORBEFEN_IdgCategory. Each handler asks the factory for a new document, fills it from
 * the form with LoadFromForm, and then either validates it (add, update, delete) or writes it back
 * (load). A failed check or an exception shows a status bar message, registers the error and sets
 * the bubble flag to false to stop the action. Update is split over two events:
 * OnFormDataUpdateBefore keeps the form and document in tempForm and tempUdo, and
 * OnFormDataUpdateAfter reuses them, so the before event must run first.
 */
using CylaLia.Core.Exceptions;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_IdgCategory")]
    partial class IngredientCategoryDateEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        public IngredientCategoryDateEventHandler()
        {
        }

        /// <summary>
        /// Runs before a new record is saved; the add goes ahead only when LoadToFormBeforeAdd
        /// returns true and nothing throws.
        /// </summary>
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops the form redrawing while the document works on it; the
                    // finally block unfreezes it whether validation passes, fails or throws.
                    form.Freeze(true);

                    // The ObjectTypes value selects the ingredient category document; if the
                    // factory returns another type, the as cast yields null, the next line throws,
                    // and the catch below cancels the add.
                    var udo = (CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.IngredientCategory) as CylaLia.ProcessForce.API.Documents.Ingredients.IIngredientCategory);
                    udo.LoadFromForm(form);
                    // A false result means the document rejected the data; ErrorDescription
                    // carries the reason shown to the user.
                    if (udo.LoadToFormBeforeAdd(form) == false)
                    {
                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                        this.SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                    // The exception is both shown and passed to ExceptionHandler, and the add is
                    // cancelled, so an error during validation blocks the record rather than
                    // letting it save.
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    this.SetBubbleEvent(false);
                }
                finally
                {
                   form.Freeze(false);
                }
            }
            catch (Exception e)
            {
                // This outer catch only rethrows, so anything thrown outside the inner try, such
                // as reading CurrentForm, reaches the caller unchanged.
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Unlike the add handler, this one does not freeze the form, and it keeps the form and
        /// document in fields instead of locals so that OnFormDataUpdateAfter can reuse the same
        /// document after the save.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    tempForm = businessObjectInfo.CurrentForm;
                    tempUdo = (CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.IngredientCategory) as CylaLia.ProcessForce.API.Documents.Ingredients.IIngredientCategory);
                    (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm);
                    // These calls go through UIUDOBean, so the factory result must also be a
                    // UIUDOBean; otherwise the cast gives null and the call throws into the catch
                    // below.
                    if ((tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm) == false)
                    {
                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                        this.SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Must follow OnFormDataUpdateBefore, which sets tempForm and tempUdo; this handler
        /// creates no new document of its own.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Any failure to add the Load data source is ignored, so the reload below
                    // still runs.
                    tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (Exception)
                {
                }
                // LoadToForm writes the document kept since the before event back to the form, and
                // the form is unfrozen on both the success path and the error path.
                try
                {
                    (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(tempForm);
                    tempForm.Freeze(false);
                }
                catch (Exception ex)
                {
                    tempForm.Freeze(false);
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                try
                {
                    // Load is set to 1 only after the reload attempt, and a failure to set it is
                    // ignored.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch (Exception)
                {
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// Runs before a delete; CanDelete decides whether the record may be removed, and either a
        /// false result or an exception cancels the delete with the reason in the status bar.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {

                    form.Freeze(true);

                    var udo = (CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.IngredientCategory) as CylaLia.ProcessForce.API.Documents.Ingredients.IIngredientCategory);
                    udo.LoadFromForm(form);
                    if (udo.CanDelete() == false)
                    {
                        CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                        this.SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    this.SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        /// <summary>
        /// After a record is read into the form, the document is filled from the form and written
        /// back with LoadToForm; errors are only shown and registered, and the bubble flag is left
        /// alone.
        /// </summary>
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);

                    var udo = (CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.IngredientCategory) as CylaLia.ProcessForce.API.Documents.Ingredients.IIngredientCategory);
                    udo.LoadFromForm(form);
                    udo.LoadToForm(form);
                    // LoadToForm edits form items, which can move the form out of OK mode; for
                    // example, a form left in update mode returns to OK mode, while a form in view
                    // mode stays in view mode.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        form.Mode = BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception ex)
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The comparison is exact and case-sensitive, so any other FormTypeEx returns
                // false.
                return (businessObjectInfo.FormTypeEx == "DORBEFEN_IdgCategory");
            }
            catch (Exception e)
            {
                throw;
            }
        }
    }
}
