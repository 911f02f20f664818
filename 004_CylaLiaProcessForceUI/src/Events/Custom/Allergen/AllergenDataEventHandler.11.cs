/*
 * Validates allergen records on the form whose type is "DORBEFEN_Allergen" before the SAP Business
 * One client adds, updates or deletes them, and refreshes the form from the record after loads and
 * updates. Each handler builds a fresh allergen UDO from the factory and fills it from the form
 * with LoadFromForm before doing its own step. A failed check or any exception shows a status-bar
 * error, is registered with ExceptionHandler, and sets the bubble event to false so the client
 * cancels the action. The update pair shares tempForm and tempUdo, so OnFormDataUpdateAfter
 * depends on OnFormDataUpdateBefore having run first for the same form.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.Allergen
{
    [EnableEvent("DORBEFEN_Allergen")]
    internal partial class AllergenDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// The form is frozen while the UDO reads from it and writes back to it, and the finally
        /// block unfreezes it on every path.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                var udo =
                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UDO_T_DORBEFEN_O_INGREDIENT_ALLERGEN) as
                        IAllergen;
                (udo as UIUDOBean).LoadFromForm(form);
                // LoadToFormBeforeAdd returns false when the record must not be added; the UDO's
                // ErrorDescription then holds the reason shown to the user.
                var loadSucceeded = (udo as UIUDOBean).LoadToFormBeforeAdd(form);
                if (!loadSucceeded)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    // Clearing the bubble event in this before-event stops the client from saving
                    // the new record.
                    SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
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
        /// The form and UDO go into shared fields instead of locals so that OnFormDataUpdateAfter
        /// can write the same UDO back to the same form. Unlike add and delete, this handler does
        /// not freeze the form.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;

                tempUdo =
                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UDO_T_DORBEFEN_O_INGREDIENT_ALLERGEN) as
                        IAllergen;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                var loadSucceeded = (tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm);
                if (!loadSucceeded)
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

        /// <summary>
        /// Uses tempForm and tempUdo as OnFormDataUpdateBefore left them. The steps run in three
        /// separate try blocks, so a failure in one does not skip the next.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((SAPbouiCOM.UserDataSources) tempForm.DataSources.UserDataSources).Add("Load",
                    BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception)
            {
            }

            // Writes the UDO's values back into the form after the save. The form is unfrozen on
            // both the success path and the error path.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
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
                // The "Load" value is set only after the form has been reloaded. As with adding
                // the source above, any failure here is ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception)
            {
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                var udo =
                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UDO_T_DORBEFEN_O_INGREDIENT_ALLERGEN) as
                        IAllergen;
                (udo as UIUDOBean).LoadFromForm(form);
                // Unlike add and update, deletion writes nothing back to the form; the decision
                // rests only on the UDO's CanDelete result.
                var canDelete = udo.CanDelete();
                if (!canDelete)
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
                form.Freeze(false);
            }
        }

        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        /// <summary>
        /// Re-reads the record shown after navigation, then runs it through the UDO so its
        /// LoadToForm logic fills the form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                var udo =
                    UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.UDO_T_DORBEFEN_O_INGREDIENT_ALLERGEN) as
                        IAllergen;
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToForm(form);
                // After the values are written back, a form that is not in view mode is set to OK
                // mode; a form in view mode keeps that mode.
                if (form.Mode != BoFormMode.fm_VIEW_MODE) form.Mode = BoFormMode.fm_OK_MODE;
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

        /// <summary>
        /// Only events whose FormTypeEx exactly equals "DORBEFEN_Allergen" reach the handlers
        /// above; events from any other form type are not handled here.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Allergen";
        }
    }
}
