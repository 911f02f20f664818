/*
 * Handles SAP Business One form data events for the Allergen form. Before an add, update or delete
 * reaches the client, it checks the data through an allergen document object, and after loads and
 * updates it refreshes the form from that object. Each handler builds the object with
 * UdoFactoryClass and fills it from the form with LoadFromForm, then asks it to check or rewrite
 * the form. A failed check or an exception shows a status bar error and, in Before events, cancels
 * the action with SetBubbleEvent(false). The update pair shares state: OnFormDataUpdateBefore
 * stores the form and object in tempForm and tempUdo, and OnFormDataUpdateAfter reuses them, so it
 * depends on the Before handler having run for the same update.
 */
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Allergen
{
    using System;

    using CylaLia.Core.UI.Events;
    using CylaLia.ProcessForce.API.Core;
    using CylaLia.ProcessForce.API.Core.Factory;
    using CylaLia.ProcessForce.API.Documents.Ingredients;

    using SAPbouiCOM;
    using CylaLia.Core.UI;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.Tools;
    [EnableEvent("DORBEFEN_Allergen")]
    partial class AllergenDataEventHandler:ApplicationDataEvent
    {
        public AllergenDataEventHandler()
        {
        } 

        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops the form from redrawing while the object reads it, and the
                    // finally block unfreezes it whether the check passes, fails or throws.
                    form.Freeze(true);
                    // A new object is created on each event, so nothing from an earlier add is
                    // reused.
                    IAllergen Udo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OIGN) as IAllergen;
                    (Udo as UIUDOBean).LoadFromForm(form);
                    // LoadToFormBeforeAdd returns false when the object rejects the data, and its
                    // ErrorDescription is the message shown to the user.
                    if (!(Udo as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", Udo.ErrorDescription);
                        // Clearing the bubble flag in a Before event cancels the add in the
                        // client, so the record is not added.
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception Ex1)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", Ex1.Message);
                    // The exception is shown and registered, and the add is then cancelled rather
                    // than rethrown, so an error inside the check blocks the save.
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(Ex1.Message, true, Ex1);
                    SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception Ex2)
            {
                throw;
            }
        }
        /// <summary>
        /// No work is done after an add; unlike the update path, the form is not refreshed here.
        /// </summary>
        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception Ex2)
            {
                throw;
            }
        } 
        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These are kept in fields rather than locals because OnFormDataUpdateAfter needs
                // the same form and object once the update has finished.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OIGN) as IAllergen;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                // A false result cancels the update and shows the object's ErrorDescription.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception Ex1)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", Ex1.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(Ex1.Message, true, Ex1);
                SetBubbleEvent(false);
            } 
        }
        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Creates a user data source named Load; any exception from Add is swallowed
                    // so that repeated updates on the same form still reach the assignment further
                    // down.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (Exception ex) { }
                // Writes the object's values back into the form after the save; there is no
                // finally block here, so the unfreeze appears in both branches.
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    tempForm.Freeze(false);
                }
                catch (Exception Ex1)
                {
                    tempForm.Freeze(false);
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", Ex1.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(Ex1.Message, true, Ex1);
                }
                try
                {
                    // Sets Load to 1 once the refresh has been tried, whether or not LoadToForm
                    // succeeded; failures here are also ignored.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch (Exception ex) { }
            }
            catch (Exception Ex2)
            {
                throw;
            }
        }

        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {

                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IAllergen Udo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OIGN) as IAllergen;
                    (Udo as UIUDOBean).LoadFromForm(form);
                    // CanDelete lets the object refuse the deletion; a false result keeps the
                    // record and shows the object's reason.
                    if (!Udo.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", Udo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception Ex1)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", Ex1.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(Ex1.Message, true, Ex1);
                    // Any exception also cancels the delete, so a failure during the check does
                    // not remove the record.
                    SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception Ex2)
            {
                throw;
            }
        }
        [Log]
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception Ex2)
            {
                throw;
            }
        }
        [Log]
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
            }
            catch (Exception Ex2)
            {
                throw;
            }
        }
        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IAllergen Udo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_OIGN) as IAllergen;
                    (Udo as UIUDOBean).LoadFromForm(form);
                    (Udo as UIUDOBean).LoadToForm(form);
                    // After the values are written back, the form is put in OK mode, except in
                    // view mode, which is left unchanged.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                        form.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (Exception Ex1)
                {
                    // Load errors are reported, but nothing is cancelled, because this runs after
                    // the data has been read.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", Ex1.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(Ex1.Message, true, Ex1);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception Ex2)
            {
                throw;
            }
        }
        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Filters events by form type: only the exact, case-sensitive string
                // DORBEFEN_Allergen returns true, and any other value, including an empty one,
                // returns false.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_Allergen";
            }
            catch (Exception Ex2)
            {
                throw;
            }
        }
 
    }
}
