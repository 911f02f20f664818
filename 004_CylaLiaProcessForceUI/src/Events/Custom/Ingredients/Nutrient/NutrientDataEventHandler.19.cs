/*
 * Checks and refreshes nutrient records on the "DORBEFEN_Nutrient" form around the add, update,
 * delete and load data events. Each handler asks the factory for a new nutrient document, fills it
 * from the form with LoadFromForm, and then validates it or writes it back to the form. A failed
 * check or an exception shows a status-bar error and calls SetBubbleEvent(false), which stops the
 * pending action. The update pair shares the tempForm and tempUdo fields, so OnFormDataUpdateAfter
 * relies on OnFormDataUpdateBefore having run first for the same form.
 */
using System;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Nutrient
{
    [EnableEvent("DORBEFEN_Nutrient")]

    class NutrientDataEventHandler : ApplicationDataEvent
    {
        public NutrientDataEventHandler() { }

        /// <summary>
        /// Freezes the form while the document is built and validated, and the finally block
        /// unfreezes it whether validation passes, fails or throws.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                INutrient udo;
                udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Nutrient) as INutrient;
                udo.LoadFromForm(form);

                // If LoadToFormBeforeAdd returns false, its ErrorDescription is shown and the add
                // is stopped.
                if (!udo.LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                    return;
                }
            }
            catch (Exception Error)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", Error.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(Error.Message, true, Error);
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
        /// Keeps the form and the loaded document in tempForm and tempUdo so the after-update
        /// handler can write the same document back.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Nutrient) as INutrient;
                tempUdo.LoadFromForm(tempForm);

                if (!tempUdo.LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                    return;
                }
            }
            catch (Exception Error)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", Error.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(Error.Message, true, Error);
                SetBubbleEvent(false);
                return;
            }
        }

        /// <summary>
        /// Needs tempForm and tempUdo from OnFormDataUpdateBefore; if they were never set, the
        /// middle block fails and only reports an error.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Any failure while adding the "Load" user data source is ignored, so a form that
                // already has it still gets reloaded.
                tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception)
            {
            }
            try
            {
                // Unfreezes in both the success path and the catch, so a failed reload does not
                // leave the form frozen.
                tempUdo.LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception Error)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", Error.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(Error.Message, true, Error);
            }
            try
            {
                // Sets "Load" to "1" after the reload; a failure here is ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception)
            {
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                INutrient udo;
                udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Nutrient) as INutrient;
                udo.LoadFromForm(form);

                // If CanDelete returns false, its ErrorDescription is shown and the delete is
                // stopped.
                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                    return;
                }
            }
            catch (Exception Error)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", Error.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(Error.Message, true, Error);
                SetBubbleEvent(false);
                return;
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Reloads the document from the form and writes it back, but does not cancel the event on
        /// failure, because the record is already loaded.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                INutrient udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Nutrient) as INutrient;
                udo.LoadFromForm(form);
                udo.LoadToForm(form);
                // Writing values back can change the form mode, so it is reset to OK mode unless
                // the form is in view mode, which is left as it is.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (Exception Error)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", Error.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(Error.Message, true, Error);
                return;
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms whose FormTypeEx is exactly "DORBEFEN_Nutrient" are handled; any other
            // form type returns false.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Nutrient";
        }
    }
}
