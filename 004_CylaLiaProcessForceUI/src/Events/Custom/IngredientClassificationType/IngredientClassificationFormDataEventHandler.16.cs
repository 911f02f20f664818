/*
 * Validates and refreshes Ingredient Classification Type records on the form whose type is
 * "DORBEFEN_IgdClTp", which is the only form type HandleEvent accepts. Each handler builds a fresh
 * ingredient classification type document from the factory, fills it from the form, and then
 * either checks it or writes it back. The add, update and delete checks cancel the form action
 * when they fail. Update spans two calls: the before handler keeps the form and document in the
 * tempForm and tempUdo fields, and the after handler reuses them, so it relies on the before
 * handler running first.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.Services;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.Application;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.IngredientClassificationType
{
    [EnableEvent("DORBEFEN_IgdClTp")]
    partial class IngredientClassificationFormDataEventHandler : ApplicationDataEvent
    {
        public IngredientClassificationFormDataEventHandler() : base()
        {
        }

        /// <summary>
        /// Before an add, loads the form into a new document and lets LoadToFormBeforeAdd check it.
        /// If that returns false or anything throws, the add is cancelled and the error is shown.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var currentForm = businessObjectInfo.CurrentForm;
            try
            {
                currentForm.Freeze(true);
                // A failed "as" cast gives null, so the next call throws and control goes to the
                // catch block, which cancels the add.
                var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoIngredientClassificationType) as IIngredientClassificationType;
                (udo as UIUDOBean).LoadFromForm(currentForm);
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(currentForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    // Turning off bubbling stops the add from going ahead.
                    this.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                this.SetBubbleEvent(false);
            }
            finally
            {
                // Runs on success, failure and exceptions alike, so the form never stays frozen.
                currentForm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Unlike add, this does not freeze the form. It stores the form and document in the shared
        /// fields for OnFormDataUpdateAfter.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoIngredientClassificationType) as IIngredientClassificationType;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                // A false result cancels the update, and the stored document then keeps the
                // rejected state.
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

        /// <summary>
        /// After an update, reloads the stored document into the stored form. It then sets the
        /// "Load" user data source to "1" once LoadToForm has run.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Adding a user data source that already exists throws, for example on a second
                // update of the same form. The empty catch keeps that from stopping the refresh.
                tempForm.DataSources.UserDataSources.Add("Load"
                  , SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception)
            {
            }

            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                // Unfreezes here as well, because no finally block covers this try.
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            try
            {
                tempForm.DataSources.UserDataSources.Item("Load")
                .Value = "1";
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Cancels the delete when CanDelete on the document built from the form returns false, or
        /// when any step throws.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var currentForm = businessObjectInfo.CurrentForm;
            try
            {
                currentForm.Freeze(true);
                var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoIngredientClassificationType) as IIngredientClassificationType;
                (udo as UIUDOBean).LoadFromForm(currentForm);
                if (!(udo as IUDOBean).CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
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
                currentForm.Freeze(false);
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// After a record loads, fills a document from the form and writes it back, so the
        /// document's LoadToForm logic runs on every displayed record.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var currentForm = businessObjectInfo.CurrentForm;
            try
            {
                currentForm.Freeze(true);
                var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.udoIngredientClassificationType) as IIngredientClassificationType;
                (udo as UIUDOBean).LoadFromForm(currentForm);
                (udo as UIUDOBean).LoadToForm(currentForm);
                // Writing values back can mark the form as changed. OK mode resets that, but view
                // mode is kept so a read-only form stays read-only.
                if (currentForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    currentForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                currentForm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of this exact type reach the handlers above.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IgdClTp";
        }
    }
}
