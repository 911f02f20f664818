/*
 * Validates and refreshes Nutrient documents on the DORBEFEN_Nutrient form around its add, update,
 * delete and load events. Each handler asks the UDO factory for a new Nutrient object and fills it
 * from the form with LoadFromForm. That object then decides whether the action may go on. A
 * refusal shows a status-bar error, and an exception is also registered with the exception
 * handler; both cancel the event through SetBubbleEvent(false). In the update pair, the
 * before-update handler stores the form and object in tempForm and tempUdo, and the after-update
 * handler reuses them, so it relies on the before handler having run first.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Nutrient
{
    [EnableEvent("DORBEFEN_Nutrient")]
    internal partial class NutrientDataEventHandler : ApplicationDataEvent
    {
        public NutrientDataEventHandler()
        {
        }

        /// <summary>
        /// Runs before the add is committed. Freezing the form stops redraws while the object reads
        /// and writes it, and the finally block releases the freeze on every path, including the
        /// early returns.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                INutrient udo = UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Nutrient) as INutrient;
                (udo as API.Core.UIUDOBean).LoadFromForm(form);
                // A false result from LoadToFormBeforeAdd means the object rejected the add. Its
                // ErrorDescription gives the reason, and cancelling the bubble stops the record
                // from being saved.
                if (!(udo as API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                    return;
                }
            }
            catch (Exception exception)
            {
                // Any exception while building or validating the object also blocks the add, so a
                // record that was not fully checked is not saved.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", exception.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(exception.Message, true, exception);

                SetBubbleEvent(false);
                return;
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Unlike the add handler, this one does not freeze the form. The object is kept in fields
        /// rather than locals because the after-update handler writes it back to the form.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.Nutrient) as INutrient;
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                    return;
                }
            }
            catch (Exception exception)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exception.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(exception.Message, true, exception);

                SetBubbleEvent(false);
                return;
            }
        }

        /// <summary>
        /// Runs once the update is saved, using the tempForm and tempUdo captured before the
        /// update.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Adds a user data source named Load. If the add throws, the error is ignored and
                // the code goes on to write the object back.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception)
            {
            }
            // Writing the object back after the save puts any values the object derives onto the
            // refreshed form. Failures here are only reported and registered; the update is not
            // cancelled.
            try
            {
                (tempUdo as API.Core.UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception exception)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exception.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(exception.Message, true, exception);
            }
            try
            {
                // Load is set to "1" only after the write-back attempt, whether or not it
                // succeeded. Errors here are ignored as well.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Only CanDelete decides here. When it refuses, the error text comes from the object and
        /// the delete is cancelled.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                INutrient dialog = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Nutrient) as INutrient;
                (dialog as API.Core.UIUDOBean).LoadFromForm(form);

                if (!dialog.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", dialog.ErrorDescription);
                    SetBubbleEvent(false);
                }
                else
                {
                    // Returning leaves the bubble untouched, so the delete goes ahead. The finally
                    // block still unfreezes the form.
                    return;
                }
            }
            catch (Exception exception)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", exception.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(exception.Message, true, exception);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// After a record loads, the object is filled from the form and written straight back. The
        /// form then shows whatever the object computes from the loaded data.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var dialog = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Nutrient) as INutrient;
                (dialog as API.Core.UIUDOBean).LoadFromForm(form);
                (dialog as API.Core.UIUDOBean).LoadToForm(form);
                // After the write-back, the mode is reset to OK unless the form is in view mode,
                // which is kept as it is.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception exception)
            {
                // Load errors are reported and registered, but the event is not cancelled.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", exception.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(exception.Message, true, exception);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms of type DORBEFEN_Nutrient are handled by this class.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Nutrient";
        }
    }
}
