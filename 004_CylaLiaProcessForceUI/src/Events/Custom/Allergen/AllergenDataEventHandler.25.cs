/*
 * Handles data events for the DORBEFEN_Allergen form by passing each add, update, delete and load
 * through an allergen document created by the factory. Each handler reads the form into a fresh
 * document, asks it to check or refresh the data, and writes the results back to the form. A
 * failed check or an exception shows a status bar error, and in a before-event it also calls
 * SetBubbleEvent(false) to cancel the action. Update is split across two calls: the before handler
 * stores the form and document in tempForm and tempUdo, and the after handler reuses them, so it
 * relies on the before handler having run first.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;

namespace CylaLia.ProcessForce.UI.Events.Custom.Allergen
{
    using CylaLia.Core.Exceptions;
    using CylaLia.Core.UI.Tools;
    using SAPbouiCOM;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Documents.Ingredients;

    [EnableEvent("DORBEFEN_Allergen")]
    partial class AllergenDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Builds a document from the form's current values and lets LoadToFormBeforeAdd check or
        /// adjust them; a false result cancels the add and shows the document's ErrorDescription.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form redrawing while values are read and written; the finally
                // block unfreezes it on every path, including exceptions.
                form.Freeze(true);
                IAllergen udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Allergen) as IAllergen;
                (udo as UIUDOBean).LoadFromForm(form);

                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
            {
                // Any exception also cancels the add, after it is shown and registered with the
                // exception handler.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo) { }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and document go into fields rather than locals because
                // OnFormDataUpdateAfter reads them back once the update has been saved.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Allergen) as IAllergen;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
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
                // Adds a short-number user data source named Load with length 1; any exception
                // here is ignored so that the reload below still runs.
                tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (System.Exception)
            { }
            // Writes the document kept by the before handler back into the form and unfreezes it
            // on success and failure alike; errors are reported, but nothing is cancelled here.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (System.Exception ex)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            try
            {
                // Sets Load to 1 after the reload; failures are ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (System.Exception)
            { }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {

            Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                IAllergen udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Allergen) as IAllergen;
                (udo as UIUDOBean).LoadFromForm(form);

                // CanDelete alone decides here; a false result cancels the delete and shows the
                // document's ErrorDescription.
                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (System.Exception ex)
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

        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo) { }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Reads the loaded record into a document and writes it back through LoadToForm, so
            // the document can refresh the form's values.
            Form form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                IAllergen udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Allergen) as IAllergen;
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToForm(form);

                // Forces OK mode after the values are written, except in view mode, which is left
                // unchanged.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (System.Exception ex)
            {
                // Load errors are only reported; this handler never calls SetBubbleEvent.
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
            // Returns true only for the exact form type DORBEFEN_Allergen, compared with
            // case-sensitive string equality.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Allergen";
        }
    }
}
