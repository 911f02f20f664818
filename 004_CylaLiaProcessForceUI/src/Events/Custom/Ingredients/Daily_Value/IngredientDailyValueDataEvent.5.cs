/*
 * Runs business checks for the "DORBEFEN_IdgDV" form's add, update and delete actions, and
 * refreshes the form after a record loads. Each handler gets a new ingredient daily value object
 * from UdoFactoryClass and fills it from the form. A failed check or an exception shows a status
 * bar error and calls SetBubbleEvent(false), which stops the action. The update handlers share the
 * tempForm and tempUdo fields, so OnFormDataUpdateAfter relies on OnFormDataUpdateBefore having
 * run first.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Daily_Value
{
    [EnableEvent("DORBEFEN_IdgDV")]
    partial class IngredientDailyValueDataEvent : ApplicationDataEvent
    {
        public IngredientDailyValueDataEvent()
        {
        }

        /// <summary>
        /// The form stays frozen while the object is loaded and checked, and the finally block
        /// unfreezes it whether the check passes, fails or throws.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form currentForm;
            currentForm = businessObjectInfo.CurrentForm;
            try
            {
                currentForm.Freeze(true);
                // The factory result is cast with as, so a null result makes the next line throw;
                // the catch below then cancels the add.
                IIngredientDailyValueMasterData master = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ingDailyValude) as IIngredientDailyValueMasterData;
                (master as UIUDOBean).LoadFromForm(currentForm);
                // A false result from LoadToFormBeforeAdd refuses the add, and the object's
                // ErrorDescription becomes the status bar message.
                if (!((master as UIUDOBean).LoadToFormBeforeAdd(currentForm)))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", master.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception exception)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", exception.Message);
                ExceptionHandler.RegisterError(exception.Message, true, exception);
                SetBubbleEvent(false);
            }
            finally
            {
                currentForm.Freeze(false);
            }
        }

        /// <summary>
        /// The form is only unfrozen here because the add has already gone through.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            businessObjectInfo.CurrentForm.Freeze(false);
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These fields keep the form and the loaded object so that OnFormDataUpdateAfter
                // can write the same object back into the form.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ingDailyValude) as IIngredientDailyValueMasterData;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                // Unlike the add and delete handlers, this handler does not freeze or unfreeze the
                // form.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception exception)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exception.Message);
                ExceptionHandler.RegisterError(exception.Message, true, exception);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Errors from adding the "Load" datasource are ignored, for example when it
                // already exists. This lets the reload and the value assignment below still run.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1); // to set recent changes in all opened formss
            }
            catch (Exception) { }
            // There is no finally block, so Freeze(false) appears in both the success branch and
            // the catch branch.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception exception)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exception.Message);
                ExceptionHandler.RegisterError(exception.Message, true, exception);
            }
            try
            {
                // The value is set only after the object has been written back into the form, and
                // any error from this step is also ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";// Required to set recent changes in all opened formss
            }
            catch (Exception) { }
        }

        /// <summary>
        /// This check comes from the object's CanDelete method rather than a form check, and the
        /// form is frozen while it runs.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IIngredientDailyValueMasterData master = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ingDailyValude) as IIngredientDailyValueMasterData;
                (master as UIUDOBean).LoadFromForm(form);
                if (!(master).CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", master.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception exception)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", exception.Message);
                ExceptionHandler.RegisterError(exception.Message, true, exception);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// The record the system just loaded is read into the object and then written back into the
        /// form, which refreshes the fields it manages.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IIngredientDailyValueMasterData master = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.ingDailyValude) as IIngredientDailyValueMasterData;
                (master as UIUDOBean).LoadFromForm(form);
                (master as UIUDOBean).LoadToForm(form);
                // A form in view mode keeps that mode, and any other mode is switched to OK mode.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE; //force ok mode after having been in ADD mode
            }
            catch (Exception exception)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", exception.Message);
                ExceptionHandler.RegisterError(exception.Message, true, exception);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// The form type must equal "DORBEFEN_IdgDV" exactly, using a case-sensitive string
        /// comparison; events from any other form type are not handled.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IdgDV";
        }
    }
}
