/*
 * Runs validation and refresh logic around add, update, delete and load events on SAP Business One
 * forms whose type is "DORBEFEN_Nutrient". Each handler follows the same pattern. It builds a
 * Nutrient UDO from the factory, fills it from the form with LoadFromForm, and then either
 * validates it or writes it back to the form. A failed check shows a status-bar error and calls
 * SetBubbleEvent(false) to cancel the event. The update pair shares state: OnFormDataUpdateBefore
 * stores the form and UDO in class members, and OnFormDataUpdateAfter reuses them.
 */
using CylaLia.Core.DI;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Nutrient;
using PostSharp.Patterns.Diagnostics;
using System;
using CylaLia.Core.UI.Attributes;
using SAPbouiCOM;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Nutrient
{
    [EnableEvent("DORBEFEN_Nutrient")]
    internal partial class NutrientDataEventHandler : ApplicationDataEvent
    {
        #region Event Handlers

        /// <summary>
        /// Captures the form's current values into a new UDO and asks it to validate before SAP
        /// adds the record. The form is frozen so it does not redraw during the work.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);

                INutrient tempUdo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_ONutrient) as INutrient;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                // A false result means the UDO rejected the add. Its ErrorDescription is shown,
                // and the add is cancelled.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(tempForm))
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription);
                    // Clearing the bubble flag stops SAP from going on with the add. Without it,
                    // the invalid record would be saved.
                    SetBubbleEvent(false);
                    return;
                }
            }
            catch (Exception Ex)
            {
                // Any exception also cancels the add, so an unexpected failure never lets the
                // record through.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", Ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(Ex.Message, true, Ex);
                SetBubbleEvent(false);
                return;
            }
            finally
            {
                // Runs on every path, including the early returns, so the form is never left
                // frozen.
                tempForm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Unlike the add and delete handlers, this one writes to class members instead of locals.
        /// OnFormDataUpdateAfter reads the same form and UDO once the update completes.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_ONutrient) as INutrient;

                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                // A false result from LoadToFormBeforeUpdate cancels the update, with the UDO's
                // ErrorDescription as the message.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                    return;
                }
            }
            catch (Exception Ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", Ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(Ex.Message, true, Ex);
                SetBubbleEvent(false);
                return;
            }
        }

        /// <summary>
        /// Refreshes the form from the UDO captured in OnFormDataUpdateBefore. It depends on that
        /// handler having run first for the same form.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Adding a user data source that already exists throws. The empty catch lets this
                // step pass on the second and later updates of the same form.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception)
            {
            }

            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // Freeze(false) appears in both the success and the error branch, so the form is
                // unfrozen whether or not LoadToForm throws.
                tempForm.Freeze(false);
            }
            catch (Exception Ex)
            {
                tempForm.Freeze(false);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", Ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(Ex.Message, true, Ex);
            }

            try
            {
                // The "Load" source is set to "1" only after the reload attempt. Failures here are
                // ignored, like the add above.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Blocks deletion when the UDO built from the form reports through CanDelete that it
        /// cannot be deleted.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                INutrient tempUdo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_ONutrient) as INutrient;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                // On refusal, the UDO's ErrorDescription is shown and the delete is cancelled. An
                // exception cancels it the same way.
                if (!tempUdo.CanDelete())
                {
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                    return;
                }
            }
            catch (Exception Ex)
            {
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", Ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(Ex.Message, true, Ex);
                SetBubbleEvent(false);
                return;
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }


        /// <summary>
        /// After SAP loads a record, this handler reads the form into a UDO and writes it straight
        /// back. Changing the mode afterwards means that refill does not leave the form marked as
        /// edited.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                INutrient tempUdo = UdoFactoryClass.CreateDocument(string.Empty, CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_ONutrient) as INutrient;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                (tempUdo as UIUDOBean).LoadToForm(tempForm);

                // View mode is kept as is. Any other mode, such as update mode after the refill,
                // becomes OK mode.
                if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    tempForm.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception Ex)
            {
                // This event has already happened, so there is nothing to cancel. The error is
                // only displayed and registered.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", Ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(Ex.Message, true, Ex);
                return;
            }
            finally
            {
                tempForm.Freeze(false);
            }
        }

        #endregion Event Handlers

        #region Functions

        /// <summary>
        /// Filters the events so that every handler above runs only for forms whose FormTypeEx
        /// equals "DORBEFEN_Nutrient".
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Nutrient";
        }

        #endregion Functions
    }
}
