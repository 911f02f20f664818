/*
 * Validates and reloads Allergen records around the SAP Business One data events of the
 * DORBEFEN_Allergen form. Each Before handler creates a new IAllergen through the UDO factory,
 * fills it from the form with LoadFromForm, and cancels the add, update or delete by setting the
 * bubble event to false when the check fails or throws. An update spans two events:
 * OnFormDataUpdateBefore stores the form and the object in the tempForm and tempUdo fields, and
 * OnFormDataUpdateAfter reads them back, so it relies on the Before handler having run first.
 * Errors are shown in the status bar and also passed to ExceptionHandler.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.Utils;

namespace CylaLia.ProcessForce.UI.Events.Custom.Allergen
{
    [EnableEvent("DORBEFEN_Allergen")]
    partial class AllergenDataEventHandler : ApplicationDataEvent
    {
        #region BasicOperation
        /// <summary>
        /// Lets LoadToFormBeforeAdd check the allergen built from the form. A false result shows
        /// the object's ErrorDescription, and an exception shows its message; either one cancels
        /// the add.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // The form stays frozen while it is read and written, and the finally block
                // unfreezes it on every path, including exceptions.
                form.Freeze(true);

                var udoAllergen = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.Allergen) as IAllergen;

                (udoAllergen as UIUDOBean).LoadFromForm(form);
                if (!(udoAllergen as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udoAllergen.ErrorDescription);
                    // A false bubble event stops SAP Business One from carrying out the add.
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
        /// Unlike add and delete, this handler keeps the form and the object in fields, because
        /// OnFormDataUpdateAfter reuses them after the update is saved.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.Allergen) as IAllergen;

                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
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

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Adds a user data source named Load. Any exception here is ignored, so the reload
                // below still runs.
                tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception)
            {
            }

            // Writes tempUdo back to the form and unfreezes the form on both the success path and
            // the error path.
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
                // Sets Load to 1 once the reload has been tried. As with the add above, any
                // failure here is swallowed.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception)
            {
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                var udoAllergen = Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.Allergen) as IAllergen;

                (udoAllergen as UIUDOBean).LoadFromForm(form);
                // CanDelete decides whether the delete may go ahead. When it returns false, or
                // when the check throws, the reason is shown and the delete is cancelled.
                if (!udoAllergen.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udoAllergen.ErrorDescription);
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

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                // After a load, a new object is filled from the form and written straight back, so
                // every record shown passes through the object's LoadToForm.
                var udoAllergen= Factory.UdoFactoryClass.CreateDocument(String.Empty, ObjectTypes.Allergen) as IAllergen;

                (udoAllergen as UIUDOBean).LoadFromForm(form);
                (udoAllergen as UIUDOBean).LoadToForm(form);

                // Forces OK mode after the writes made by LoadToForm, while a form in view mode
                // stays read-only.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                // No bubble event is set here, because the load has already happened. The error is
                // only reported.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
           // Returns true only when FormTypeEx exactly equals DORBEFEN_Allergen, the same string
           // given in the EnableEvent attribute.
           return businessObjectInfo.FormTypeEx == "DORBEFEN_Allergen";
        }
        #endregion

    }
}
