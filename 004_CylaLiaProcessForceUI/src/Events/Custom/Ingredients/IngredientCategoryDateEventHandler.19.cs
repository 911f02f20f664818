/*
 * Runs checks and reloads for the DORBEFEN_IdgCategory form when a record is added, updated,
 * deleted or loaded. Each handler gets an ingredient category document from UdoFactoryClass, fills
 * it from the form with LoadFromForm, and then lets it check the form or write values back to it.
 * The add, update and delete checks cancel the event with SetBubbleEvent(false) and show a status
 * bar message when the document refuses or an exception is thrown. An update spans two calls:
 * OnFormDataUpdateBefore stores the form and document in tempForm and tempUdo, and
 * OnFormDataUpdateAfter reuses both, so the before call must run first.
 */
using System;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.ProcessForce.API.Documents.Ingredients;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    internal partial class IngredientCategoryDateEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// The form stays frozen while the document reads it and runs LoadToFormBeforeAdd. The
        /// finally block unfreezes it even when that work throws.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form;
            try
            {
                form = businessObjectInfo.CurrentForm;

                try
                {
                    form.Freeze(true);
                    var udoUI = UdoFactoryClass.CreateDocument("", ObjectTypes.IngredientCategory) as IIngredientCategory;
                    (udoUI as UIUDOBean).LoadFromForm(form);

                    // A false result blocks the add. The document's ErrorDescription supplies the
                    // reason shown to the user.
                    if (!(udoUI as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udoUI.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception ex)
                {
                    // An exception also blocks the add. It is shown and registered here and is not
                    // passed on.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);

                    SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// This handler does not freeze the form. It keeps the form and document in fields so the
        /// after handler can reload the form from the same document.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                this.tempForm = businessObjectInfo.CurrentForm;
                this.tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.IngredientCategory) as IIngredientCategory;
                (this.tempUdo as UIUDOBean).LoadFromForm(this.tempForm);

                // A false result from LoadToFormBeforeUpdate blocks the update and shows the
                // document's ErrorDescription.
                if (!(this.tempUdo as UIUDOBean).LoadToFormBeforeUpdate(this.tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", this.tempUdo.ErrorDescription);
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

        /// <summary>
        /// This handler relies on tempForm and tempUdo having been set by OnFormDataUpdateBefore
        /// for the same form.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // This adds a one-character "Load" user data source. Any exception from the
                    // add is ignored, and the reload below still runs.
                    this.tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (Exception ex)
                {
                }

                // The form is refilled from the stored document and unfrozen whether or not this
                // succeeds. A failure is shown and registered but is not rethrown.
                try
                {
                    (this.tempUdo as UIUDOBean).LoadToForm(this.tempForm);
                    this.tempForm.Freeze(false);
                }
                catch (Exception ex)
                {
                    this.tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }

                try
                {
                    // "Load" is set to "1" only after the reload step. A failure here is ignored.
                    this.tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch (Exception ex)
                {
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// The delete goes ahead only if the document, filled from the form, returns true from
        /// CanDelete.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form;
            try
            {
                form = businessObjectInfo.CurrentForm;

                try
                {
                    form.Freeze(true);
                    var udo = UdoFactoryClass.CreateDocument("", ObjectTypes.IngredientCategory) as IIngredientCategory;
                    (udo as UIUDOBean).LoadFromForm(form);

                    if (!udo.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                        // Cancelling here stops the delete. An exception in the check below
                        // cancels it too.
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
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// After a record loads, the document reads the form and writes its values back into it.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form;
            try
            {
                form = businessObjectInfo.CurrentForm;

                try
                {
                    form.Freeze(true);
                    var udoUI = UdoFactoryClass.CreateDocument("", ObjectTypes.IngredientCategory) as IIngredientCategory;
                    (udoUI as UIUDOBean).LoadFromForm(form);
                    (udoUI as UIUDOBean).LoadToForm(form);

                    // OK mode is set so that values written during the reload do not leave the
                    // form looking edited. View mode is left alone, so a read-only form stays
                    // read-only.
                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    {
                        form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception ex)
                {
                    // Load errors are shown and registered only. SetBubbleEvent is not called
                    // here, so the load is not cancelled.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// The match is exact and case-sensitive, and it uses the same form type string as the
        /// EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only events from the DORBEFEN_IdgCategory form type are handled here.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_IdgCategory";
            }
            catch (Exception ex)
            {
                throw;
            }
        }
    }
}
