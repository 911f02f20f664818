/*
 * Validates and reloads allergen form data around add, update, delete and load events. HandleEvent
 * limits handling to forms whose FormTypeEx is the allergen form type. Before add, update and
 * delete, each handler builds an allergen object from the form's contents and cancels the event
 * with SetBubbleEvent(false) when the object rejects the change or an exception occurs. Update is
 * split across two calls: OnFormDataUpdateBefore stores the form and object in tempForm and
 * tempUdo, and OnFormDataUpdateAfter reuses them, so the before call must run first. Errors are
 * shown on the status bar and registered with ExceptionHandler.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.LoadWay;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events.DataEvents;

namespace CylaLia.ProcessForce.UI.Events.Custom.Allergen
{
    [EnableEvent("DORBEFEN_Allergen")]
    partial class AllergenDataEventHandler : ApplicationDataEvent
    {
        public AllergenDataEventHandler()
        {
        }

        /// <summary>
        /// Returns true only when FormTypeEx equals "DORBEFEN_Allergen" exactly, so events from any
        /// other form type are not handled here.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            var result = businessObjectInfo.FormTypeEx == ("DORBEFEN_Allergen") ? true : false;
            return result;
        }
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                //------------------------- Handling Event -------------------------           
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops the form redrawing while the object reads it; the finally
                    // block unfreezes it whether validation passes, fails or throws.
                    form.Freeze(true);
                    // The factory result is cast with "as", so a result of another type becomes
                    // null and the following cast call throws into the catch below, which cancels
                    // the add.
                    IAllergen udo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Allergen) as IAllergen;
                    (udo as API.Core.UIUDOBean).LoadFromForm(form);

                    // A false result means the object refused the add; its ErrorDescription is
                    // shown and clearing the bubble flag stops the record from being added.
                    if ((!(udo as API.Core.UIUDOBean).LoadToFormBeforeAdd(form)))
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                        base.SetBubbleEvent(false);
                    }
                }
                catch (Exception exception)
                {
                    // Any exception during the check also cancels the add, so a failed check never
                    // lets the record through.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", exception.Message);
                    ExceptionHandler.RegisterError(exception.Message, true, exception);
                    base.SetBubbleEvent(false);
                }

                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception Ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Nothing runs after an add; the catch only rethrows.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                //------------------------- Handling Event -------------------------       
            }
            catch (Exception Ex)
            {
                throw;
            }

        }

        /// <summary>
        /// Unlike add and delete, this handler does not freeze the form.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                //------------------------- Handling Event -------------------------
                tempForm = businessObjectInfo.CurrentForm;
                // Kept in fields rather than locals so that OnFormDataUpdateAfter can write this
                // same object back to the same form after the update.
                tempUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Allergen) as IAllergen;
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm);

                // A false result from LoadToFormBeforeUpdate cancels the update and shows the
                // object's ErrorDescription.
                if (!(tempUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription);
                    base.SetBubbleEvent(false);
                }
            }
            catch (Exception ex)
            {
                // Exceptions also cancel the update, matching the add and delete handlers.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
                base.SetBubbleEvent(false);
            }
        }

        /// <summary>
        /// Depends on tempForm and tempUdo set by OnFormDataUpdateBefore; without that call they
        /// hold nothing for this event.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                //------------------------- Handling Event ------------------------- 
                try
                {
                    // Adds a one-character short-number user data source named "Load"; the empty
                    // catch lets the method carry on if the add throws.
                    tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (Exception) { }

                try
                {
                    (tempUdo as API.Core.UIUDOBean).LoadToForm(tempForm);
                    // The form is unfrozen both here and in the catch, so it is released whether
                    // or not LoadToForm succeeds.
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
                    // "Load" is set to "1" only after the object has been written back; a failure
                    // here is silently ignored.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch (Exception) { }
            }
            catch (Exception ex)
            {
                // Unlike the before handlers, errors here do not clear the bubble flag.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Before a delete, the object built from the form decides through CanDelete whether the
        /// delete may go ahead.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                //------------------------- Handling Event -------------------------            
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IAllergen udo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Allergen) as IAllergen;
                    (udo as API.Core.UIUDOBean).LoadFromForm(form);

                    // When CanDelete returns false, its ErrorDescription is shown and the delete
                    // is cancelled.
                    if (!udo.CanDelete())
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", udo.ErrorDescription);
                        base.SetBubbleEvent(false);
                    }
                }
                catch (Exception exception)
                {
                    // An exception while checking also cancels the delete.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_DeleteError", exception.Message);
                    ExceptionHandler.RegisterError(exception.Message, true, exception);
                    base.SetBubbleEvent(false);
                }

                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception Ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Nothing runs after a delete; the catch only rethrows.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                //------------------------- Handling Event -------------------------            
            }
            catch (Exception Ex)
            {
                throw;
            }

        }


        /// <summary>
        /// Nothing runs before a load; the catch only rethrows.
        /// </summary>
        public override void OnFormDataLoadBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                //------------------------- Handling Event -------------------------
            }
            catch (Exception Ex)
            {
                throw;
            }
        }

        /// <summary>
        /// After a record loads, the object reads the form and then writes itself back, so the form
        /// shows what the object makes of the loaded data.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                //Freeze form and load to it
                SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;

                try
                {
                    form.Freeze(true);
                    IAllergen udo = API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, API.Core.ObjectTypes.Allergen) as IAllergen;
                    (udo as API.Core.UIUDOBean).LoadFromForm(form);
                    (udo as API.Core.UIUDOBean).LoadToForm(form);
                    // View mode is left as it is; any other mode becomes OK mode, which marks the
                    // just-loaded data as unchanged.
                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    {
                        form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                    }
                }

                catch (Exception exception)
                {
                    // Load errors are only shown and registered; the bubble flag is left as it is.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", exception.Message);
                    ExceptionHandler.RegisterError(exception.Message, true, exception);
                }

                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception Ex)
            {
                throw;
            }
        }
    }
}
