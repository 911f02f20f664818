/*
 * Checks and syncs Ingredient Category records on a SAP Business One form around its add, update,
 * delete and load data events. Each handler builds an IIngredientCategory through UdoFactoryClass
 * and fills it from the form with LoadFromForm. It then either checks the record (before add,
 * update or delete) or writes values back to the form (after load or update). A failed check shows
 * a status-bar message and calls SetBubbleEvent(false) to stop the action. Update is split across
 * two calls that share the tempForm and tempUdo members, so OnFormDataUpdateAfter relies on
 * OnFormDataUpdateBefore having run first for the same form.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.Ingredients;
    using PostSharp.Patterns.Diagnostics;
    using SAPbouiCOM;

    [EnableEvent("DORBEFEN_IdgCategory")]
    internal partial class IngredientCategoryDateEventHandler : ApplicationDataEvent
    {
        public IngredientCategoryDateEventHandler()
        {
        }

        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    // The form stays frozen while the object reads and may rewrite it; the finally
                    // block unfreezes it even when the check throws.
                    form.Freeze(true);
                    var udo = (IIngredientCategory)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_IngredientCategory);
                    (udo as UIUDOBean).LoadFromForm(form);
                    // LoadToFormBeforeAdd returns false when the record may not be added; its
                    // ErrorDescription is shown and the add is stopped.
                    if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (System.Exception e)
                {
                    // Any exception also stops the add, after the message is shown and registered.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                    ExceptionHandler.RegisterError(e.Message, true, e);
                    SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception e)
            {
                // Rethrows unchanged, which keeps the original stack trace.
                throw;
            }
        }

        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Nothing is done after an add.
            try { }
            catch (System.Exception e)
            {
                throw;
            }
        }

        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and object go into members, not locals, because OnFormDataUpdateAfter
                // works on this same object after the save.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = (IIngredientCategory)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_IngredientCategory);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                // A false result stops the update and shows tempUdo.ErrorDescription.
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

        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Adding the Load user data source throws if an earlier update on this form
                    // already added it; the empty catch ignores that, so this step can run on
                    // every update.
                    _ = tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch
                {
                }
                // Writes the stored object's values back to the form after the save, then
                // unfreezes it. The catch also unfreezes, and it only reports the error, since the
                // update has already happened.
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
                    // Load is set to "1" only after LoadToForm has run; any failure here is
                    // ignored.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch
                {
                }
            }
            catch (System.Exception e)
            {
                throw;
            }
        }

        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var udo = (IIngredientCategory)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_IngredientCategory);
                    (udo as UIUDOBean).LoadFromForm(form);

                    // CanDelete decides from the values read off the form; on false the delete is
                    // stopped and its ErrorDescription shown.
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
                finally
                {
                    // Unfreezes the form whether the check passed, failed or threw.
                    form.Freeze(false);
                }
            }
            catch (System.Exception e)
            {
                throw;
            }
        }

        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    // The record is read from the form and written straight back, so the object
                    // can fill in the values it derives.
                    var udo = (IIngredientCategory)UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.PF_IngredientCategory);
                    (udo as UIUDOBean).LoadFromForm(form);
                    (udo as UIUDOBean).LoadToForm(form);
                    // Any mode except view is reset to OK, so a freshly loaded record shows as
                    // unchanged; view mode is kept.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                        form.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (System.Exception e)
                {
                    // Load errors are shown and logged but stop nothing, since the data is already
                    // loaded.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (System.Exception e)
            {
                throw;
            }
        }

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Returns true only for the form type also named in EnableEvent, so other forms'
                // data events are skipped.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_IdgCategory";
            }
            catch (System.Exception e)
            {
                throw;
            }
        }
    }
}
