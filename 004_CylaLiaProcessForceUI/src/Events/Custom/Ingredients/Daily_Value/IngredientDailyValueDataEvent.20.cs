/*
 * Validates and synchronises Ingredient Daily Value forms around SAP Business One data events by
 * building a fresh document object from the form for each event. Before add, update and delete it
 * checks the form's data and, on a failed check or any exception, shows a status-bar error and
 * cancels the operation through SetBubbleEvent(false). The update path spans two events:
 * OnFormDataUpdateBefore stores the form and document in the shared tempForm and tempUdo fields,
 * and OnFormDataUpdateAfter reads them, so the before event must run first.
 */
namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Daily_Value
{
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Events;
    using CylaLia.Core.UI.Tools;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Documents.Ingredients;
    using SAPbouiCOM;
    using System;

    [EnableEvent("DORBEFEN_IdgDV")]
    internal partial class IngredientDailyValueDataEvent : ApplicationDataEvent
    {
        public IngredientDailyValueDataEvent()
        {
        }

        /// <summary>
        /// Freezes the form while the document reads its values and validates them. The finally
        /// block unfreezes it on success, failure or exception.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form currentForm = businessObjectInfo.CurrentForm;
            try
            {
                currentForm.Freeze(true);
                var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.IngredientDailyValueObject) as IIngredientDailyValueMasterData;
                (udo as UIUDOBean).LoadFromForm(currentForm);
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(currentForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { udo.ErrorDescription });
                    // Returning false from the bubble flag stops Business One from carrying out
                    // the add.
                    base.SetBubbleEvent(false);
                }
            }
            catch (Exception exception)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { exception.Message });
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exception.Message, true, exception);
                base.SetBubbleEvent(false);
            }
            finally
            {
                currentForm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            businessObjectInfo.CurrentForm.Freeze(false);
        }

        /// <summary>
        /// The form and document are kept in fields rather than locals because
        /// OnFormDataUpdateAfter reuses them once the update has been saved.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.IngredientDailyValueObject) as IIngredientDailyValueMasterData;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                // A false result from LoadToFormBeforeUpdate cancels the update; the document's
                // ErrorDescription becomes the message argument.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { tempUdo.ErrorDescription });
                    base.SetBubbleEvent(false);
                }
            }
            catch (Exception exception)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { exception.Message });
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exception.Message, true, exception);
                base.SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Relies on tempForm and tempUdo set by OnFormDataUpdateBefore; any exception from writing
        /// the document back to the form is reported but does not rethrow.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Adding a user data source that already exists throws, so the empty catch lets a
                // second update on the same form continue.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception)
            {
            }
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // Unfreezes in both the success and catch branches, since this method has no
                // finally block.
                tempForm.Freeze(false);
            }
            catch (Exception exception)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { exception.Message });
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exception.Message, true, exception);
            }
            try
            {
                // Sets the "Load" data source only after LoadToForm, with its own empty catch so a
                // failure here is silent.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception)
            {
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form currentForm = businessObjectInfo.CurrentForm;
            try
            {
                currentForm.Freeze(true);
                var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.IngredientDailyValueObject) as IIngredientDailyValueMasterData;
                (udo as UIUDOBean).LoadFromForm(currentForm);
                // CanDelete alone decides whether the delete proceeds; when it returns false, the
                // document's ErrorDescription is shown and the delete is cancelled.
                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] { udo.ErrorDescription });
                    base.SetBubbleEvent(false);
                }
            }
            catch (Exception exception)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] { exception.Message });
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exception.Message, true, exception);
                base.SetBubbleEvent(false);
            }
            finally
            {
                currentForm.Freeze(false);
            }
        }

        /// <summary>
        /// Rebuilds the document from the freshly loaded form and writes it straight back, so the
        /// document can refresh the form's contents after each record load.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form currentForm = businessObjectInfo.CurrentForm;
            try
            {
                currentForm.Freeze(true);
                var udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.IngredientDailyValueObject) as IIngredientDailyValueMasterData;
                (udo as UIUDOBean).LoadFromForm(currentForm);
                (udo as UIUDOBean).LoadToForm(currentForm);
                // Forces OK mode after the write-back, which would otherwise leave the form marked
                // as changed; view mode is left alone so a read-only form stays read-only.
                if (currentForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    currentForm.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception exception)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", new object[] { exception.Message });
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(exception.Message, true, exception);
            }
            finally
            {
                currentForm.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms whose FormTypeEx equals the same identifier used in the EnableEvent
            // attribute are handled; any other form type returns false.
            return (businessObjectInfo.FormTypeEx == "DORBEFEN_IdgDV");
        }
    }
}
