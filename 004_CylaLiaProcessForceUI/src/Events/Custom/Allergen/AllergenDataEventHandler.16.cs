/*
 * Validates Allergen records and keeps them in step with an SAP Business One form around the
 * form's add, update, delete and load data events. Each before handler builds an empty Allergen
 * document through the factory, fills it from the form and asks it to validate. On failure it
 * shows a status bar error and sets the bubble flag false to cancel the action. Update is split
 * across two handlers: the before handler stores the form and document in shared fields that the
 * after handler reads, so update-after depends on update-before having run first for the same
 * form. After a load or update, the document writes its values back into the form, and HandleEvent
 * limits all of this to forms of type "DORBEFEN_Allergen".
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using SAPbouiCOM;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;

namespace CylaLia.ProcessForce.UI.Events.Custom.Allergen
{
    [EnableEvent("DORBEFEN_Allergen")]
    partial class AllergenDataEventHandler : ApplicationDataEvent
    {
        public AllergenDataEventHandler()
            : base()
        {
        }

        /// <summary>
        /// Runs before an add is saved. The form is frozen while the document reads it and may
        /// write back, and the finally block unfreezes it even when an exception is thrown.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var mainForm = businessObjectInfo.CurrentForm;
            try
            {
                mainForm.Freeze(true);
                IAllergen udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Allergen) as IAllergen;
                (udo as UIUDOBean).LoadFromForm(mainForm);

                // LoadToFormBeforeAdd returns false when the document rejects the add, and the
                // document's ErrorDescription then holds the reason shown to the user.
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(mainForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    // Setting the bubble flag false stops the add from being committed.
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception e)
            {
                // Any exception also cancels the add, after being shown and registered.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
            finally
            {
                mainForm.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and document are kept in the shared fields so OnFormDataUpdateAfter can
                // reuse this same document instead of building a new one.
                tempForm = businessObjectInfo.CurrentForm;

                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Allergen) as IAllergen;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);

                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception e)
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
                // Adds a one-wide short-number user data source named Load. Any exception from
                // adding it is ignored, so the reload below still runs.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (System.Exception) 
            { 
            }

            // Reloads the stored document into the form. Errors are shown and registered, but this
            // runs after the save, so nothing is cancelled.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }                
            catch (System.Exception e)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }

            try
            {
                // Sets Load to "1" once the reload has been attempted, and failures here are
                // ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (System.Exception) { }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var mainForm = businessObjectInfo.CurrentForm;
            try
            {
                mainForm.Freeze(true);
                IAllergen udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Allergen) as IAllergen;
                (udo as UIUDOBean).LoadFromForm(mainForm);

                // CanDelete decides whether the record may be removed. When it returns false, the
                // delete is cancelled and the document's ErrorDescription is shown.
                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
            finally
            {
                mainForm.Freeze(false);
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
                IAllergen udo = UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Allergen) as IAllergen;
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToForm(form);
                // LoadToForm writes into the form, so the mode is set back to OK unless the form
                // is in view mode, which is left unchanged.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    form.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (System.Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only forms whose FormTypeEx is exactly "DORBEFEN_Allergen" are handled, and every
            // other form returns false.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Allergen";
        }
    }
}
