/*
 * Handles data events of the nutrient form by building a fresh nutrient document, filling it from
 * the form, and letting that document check or rewrite the form around add, update, delete and
 * load. HandleEvent limits the handler to forms of type "DORBEFEN_Nutrient". Failures are shown on
 * the status bar under a message key for the operation; caught exceptions are also registered with
 * ExceptionHandler, and in the Before events a failure cancels the operation by turning bubbling
 * off. Update is split in two: the Before event stores the form and document in tempForm and
 * tempUdo, and the After event reuses them, so it depends on the Before event having run first.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Nutrient
{
    [EnableEvent("DORBEFEN_Nutrient")]
    internal class NutrientDataEventHandler : ApplicationDataEvent
    {
        public NutrientDataEventHandler()
        {
        }


        /// <summary>
        /// Before an add, the document read from the form may adjust and check the form; a false
        /// result cancels the add and shows the document's own error text. The form stays frozen
        /// meanwhile, and the finally block unfreezes it even after an exception.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                INutrient udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.NUTRIENT_OBJECT_CODE) as INutrient;
                (udo as UIUDOBean).LoadFromForm(form);
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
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
        /// Unlike add and delete, this does not freeze the form; the document built here is kept in
        /// tempUdo so the After event can write it back without reading the form again.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.NUTRIENT_OBJECT_CODE) as INutrient;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // If adding the "Load" user data source throws, the exception is ignored, so the
                // steps below run either way.
                tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception)
            {
            }

            // The stored document is written back to the form, and the form is unfrozen on both
            // the success and the error path.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception e)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }

            try
            {
                // Sets the "Load" data source to "1" only after the document has been written
                // back; failures here are ignored as well.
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
                INutrient udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.NUTRIENT_OBJECT_CODE) as INutrient;
                (udo as UIUDOBean).LoadFromForm(form);

                // Only the document's CanDelete result decides; unlike add and update, the form is
                // not rewritten before a delete.
                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                INutrient udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.NUTRIENT_OBJECT_CODE) as INutrient;
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToForm(form);
                // After a load the form is put in OK mode unless it is in view mode, which is kept
                // as it is.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// Events from any form whose type differs from this string are not handled here.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Nutrient";
        }
    }
}
