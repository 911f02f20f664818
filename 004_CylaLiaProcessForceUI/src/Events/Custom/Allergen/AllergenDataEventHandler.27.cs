/*
 * Checks and reloads allergen records as they move between the form and the database. Before an
 * add, update or delete, it builds an allergen document from the form's current values and lets it
 * check the action. If the check fails or anything throws, it shows a status-bar error and cancels
 * the event with SetBubbleEvent(false). An update spans two calls: the before handler keeps the
 * form and document in tempForm and tempUdo, and the after handler reuses them to write the
 * document back, so update-before must run first. After a load, the document is rebuilt from the
 * form and written back onto it.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Allergen
{
    [EnableEvent("DORBEFEN_Allergen")]
    class AllergenDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// The form is frozen so it does not redraw while the document reads and writes it, and the
        /// finally block unfreezes it on success, rejection and exception alike.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {

                form.Freeze(true);
                // The factory result is cast with as, so if it is not an IAllergen, udo is null
                // and the next call throws; the catch below then cancels the add.
                IAllergen udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_Allergens) as IAllergen;
                ((UIUDOBean)(udo as UIUDOBean)).LoadFromForm(form);

                // A false result means the document rejected the add, with the reason in
                // ErrorDescription; clearing bubble stops the save.
                if (!((UIUDOBean)(udo as UIUDOBean)).LoadToFormBeforeAdd(form))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception oException)
            {
                // An exception during loading or checking also cancels the add, after it is shown
                // to the user and registered with the error handler.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", oException.Message);
                Exceptions.ExceptionHandler.RegisterError(oException.Message, true, oException);
                SetBubbleEvent(false);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        /// <summary>
        /// No work is needed after a successful add.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These are stored in fields rather than locals because OnFormDataUpdateAfter
                // reuses this exact form and document.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_Allergens) as IAllergen;

                ((UIUDOBean)(tempUdo as UIUDOBean)).LoadFromForm(tempForm);

                // if the UDO cannot be updated, show a message to the user, then cancel the event.
                if (!((UIUDOBean)(tempUdo as UIUDOBean)).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception oException)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", oException.Message);
                Exceptions.ExceptionHandler.RegisterError(oException.Message, true, oException);
                SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// This handler depends on tempForm and tempUdo set by OnFormDataUpdateBefore; it reads no
        /// data from businessObjectInfo.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {

            try
            {
                // Adding a user data source that already exists throws, as on a second update of
                // the same form; the empty catch ignores that and the existing "Load" source is
                // reused.
                tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
            }
            catch (Exception) { }

            try
            {
                ((UIUDOBean)(tempUdo as UIUDOBean)).LoadToForm(tempForm);
                // Freeze(false) appears on both paths because there is no finally block here; the
                // error path shows and registers the failure but does not cancel anything.
                tempForm.Freeze(false);
            }
            catch (Exception oException)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", oException.Message);
                Exceptions.ExceptionHandler.RegisterError(oException.Message, true, oException);
            }

            try
            {
                // "Load" is set to "1" only after the write-back attempt; a failure here is
                // ignored.
                tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Deletion follows the same load-then-check pattern as add, but asks CanDelete instead of
        /// preparing the form.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;

            try
            {
                form.Freeze(true);
                IAllergen udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_Allergens) as IAllergen;
                ((UIUDOBean)(udo as UIUDOBean)).LoadFromForm(form);

                // When CanDelete returns false, the delete is cancelled and ErrorDescription is
                // shown.
                if (!udo.CanDelete())
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }

            }
            catch (Exception oException)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", oException.Message);
                Exceptions.ExceptionHandler.RegisterError(oException.Message, true, oException);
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
        /// Reading from the form and then writing back lets the document fill in the values it
        /// derives on the freshly loaded record.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IAllergen udo = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.DORBEFEN_Allergens) as IAllergen;
                ((UIUDOBean)(udo as UIUDOBean)).LoadFromForm(form);
                ((UIUDOBean)(udo as UIUDOBean)).LoadToForm(form);
                // Outside view mode the form is set to OK mode after the write-back; a form in
                // view mode keeps its mode.
                if (form.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception oException)
            {
                // Load errors are shown and registered but do not cancel anything, since the data
                // has already loaded.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", oException.Message);
                Exceptions.ExceptionHandler.RegisterError(oException.Message, true, oException);
            }
            finally
            {
                form.Freeze(false);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from forms of type DORBEFEN_Allergen are handled; this matches the
            // EnableEvent attribute.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_Allergen";
        }
    }

}
