/*
 * Validates and refreshes the ingredient template form around its data events. Before add, update
 * and delete, each handler builds a fresh ingredient template object from the form's current
 * values and asks it to validate. If it refuses or throws, the handler cancels the event with
 * SetBubbleEvent(false) and shows a status-bar error. After load and after update, the object's
 * data is written back into the form. The update pair shares the fields tempForm and tempUdo, so
 * OnFormDataUpdateAfter relies on OnFormDataUpdateBefore having run first; errors are shown and
 * registered with ExceptionHandler, and the outer catch blocks only rethrow.
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using UdoFactory = CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Template
{
    [EnableEvent("DORBEFEN_IgdTmpl")]
    partial class IngredientTemplateDataEventHandler : ApplicationDataEvent
    {
        #region Event Handlers

        /// <summary>
        /// Before add: rebuilds the template from the form and cancels the add with a status-bar
        /// message when LoadToFormBeforeAdd reports failure. The form is frozen here and unfrozen
        /// in OnFormDataAddAfter, when the check fails, or in the catch below if anything throws.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Stored in the shared field so the inner catch can unfreeze the same form if
                // anything below throws.
                tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    // No finally here; a failed check that returns false unfreezes the form
                    // before the add is cancelled.
                    tempForm.Freeze(true);
                    // A new template object is created for each event and filled from the form in
                    // the next step, so validation sees the values being added, including unsaved
                    // edits.
                    var udo = UdoFactory.CreateDocument(string.Empty,ObjectTypes.otIngredientTemplate) as IIngredientTemplate;
                    
                    (udo as UIUDOBean).LoadFromForm(tempForm);
                    
                    // A false result means the template rejected the data; the reason is left in
                    // ErrorDescription for the message below.
                    if (!(udo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                        tempForm.Freeze(false);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    // An exception is treated like a rejection: it is shown, registered and the
                    // add is cancelled.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                    tempForm.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
               // Ends the freeze taken in OnFormDataAddBefore once the add has gone through;
               // Update then redraws the form.
               businessObjectInfo.CurrentForm.Freeze(false);
                businessObjectInfo.CurrentForm.Update();
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Both form and object go into the shared fields because OnFormDataUpdateAfter
                    // reloads the form from this same object after the save.
                    tempForm = businessObjectInfo.CurrentForm;
                    tempUdo = UdoFactory.CreateDocument(string.Empty, ObjectTypes.otIngredientTemplate) as IIngredientTemplate;

                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                    // Unlike add, the update path does not freeze the form before validating.
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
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
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Any failure while adding the "Load" user data source is swallowed so the
                    // reload below still runs.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                }
                catch (Exception)
                {
                }
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    // Unfreezing is repeated in the catch because this block has no finally.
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
                    // Marks the form's "Load" source with "2" after the reload; failures are
                    // ignored, as when the source could not be added above.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "2";
                }
                catch (Exception)
                {
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // A local variable is used instead of the shared field, since no after-delete
                // handler needs the form.
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    var udo = UdoFactory.CreateDocument(string.Empty, ObjectTypes.otIngredientTemplate) as IIngredientTemplate;
                    (udo as UIUDOBean).LoadFromForm(form);
                    // CanDelete decides alone whether the delete proceeds; on false its
                    // ErrorDescription is shown and the event is cancelled.
                    if (!udo.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                    SetBubbleEvent(false);
                }
                finally
                {
                    // Unlike add, the finally releases the freeze on every path, whether the
                    // delete is allowed, refused or throws.
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);

                    // The loaded record is read from the form into a new object and written
                    // straight back, so the object can fill or adjust the form.
                    var udo = UdoFactory.CreateDocument(string.Empty, ObjectTypes.otIngredientTemplate) as IIngredientTemplate;
                    (udo as UIUDOBean).LoadFromForm(form);
                    (udo as UIUDOBean).LoadToForm(form);
                    // Writing values into the form above can mark it as changed, so the mode is
                    // reset to OK; view mode is kept so a read-only form stays read-only.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        form.Mode = BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception ex)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Only forms of type "DORBEFEN_IgdTmpl" are handled here, matching the EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
           // Exact, case-sensitive comparison; events from any other form type are ignored.
           return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdTmpl";
        }

        #endregion
    }
}
