/*
 * Handles form data events for the ingredient category form. Before add, update and delete, it
 * builds a fresh ingredient category document from the form and runs that document's check; when
 * the check fails or throws, it shows a status bar error and cancels the event. Update is split
 * across two events: the before handler stores the form and document in tempForm and tempUdo, and
 * the after handler reuses them to write the document back to the form, so the before call must
 * run first. After a load, the document is read from the form and written back, and the form is
 * put in OK mode unless it is in view mode. HandleEvent limits all of this to forms whose
 * FormTypeEx matches the enabled form type.
 */
using System;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Ingredients;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients
{
    [EnableEvent("DORBEFEN_IdgCategory")]
    partial class IngredientCategoryDateEventHandler : ApplicationDataEvent
    {
        public IngredientCategoryDateEventHandler()
        {
        }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing suspends redraws while the document reads and writes the form; the
                // finally block unfreezes it whether the check passes, fails or throws.
                form.Freeze(true);

                // The factory result is cast with as, so an object of another type gives null, the
                // next line throws, and the catch turns that into a cancelled add.
                IIngredientCategory udo = UdoFactoryClass.CreateDocument(string.Empty, (ObjectTypes)((int)ObjectTypes.Production_IngredientCategory)) as IIngredientCategory;
                (udo as UIUDOBean).LoadFromForm(form);
                // A false result means the document rejected the data; its ErrorDescription is
                // shown and SetBubbleEvent(false) stops the add.
                if ((udo as UIUDOBean).LoadToFormBeforeAdd(form) == false)
                {
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                    SetBubbleEvent(false);
                }
            }
            catch (Exception e)
            {
                // Any exception also cancels the add, after the message is shown and the error is
                // registered.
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

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and document are kept in fields so OnFormDataUpdateAfter works on these
                // same instances; unlike add and delete, this path does not freeze the form.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(string.Empty, (ObjectTypes)((int)ObjectTypes.Production_IngredientCategory)) as IIngredientCategory;
                (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                if ((tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm) == false)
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
                // This step reads tempForm and tempUdo as set by the most recent
                // OnFormDataUpdateBefore call.
                try
                {
                    // Adding throws when a "Load" user data source already exists on the form, for
                    // example after an earlier update; the empty catch lets that case pass so the
                    // value can still be set below.
                    tempForm.DataSources.UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch (Exception)
                {
                }
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    // Unfreeze is repeated in the catch so the form is released whether or not
                    // LoadToForm throws.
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
                    // "Load" is set to "1" after LoadToForm has run, even when LoadToForm failed.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch (Exception)
                {
                }
            }
            catch (Exception e)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", e.Message);
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                IIngredientCategory udo = UdoFactoryClass.CreateDocument(string.Empty, (ObjectTypes)((int)ObjectTypes.Production_IngredientCategory)) as IIngredientCategory;
                (udo as UIUDOBean).LoadFromForm(form);
                // CanDelete makes the decision; on false, its ErrorDescription is shown and the
                // delete is cancelled.
                if (udo.CanDelete() == false)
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
            SAPbouiCOM.Form form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IIngredientCategory type = UdoFactoryClass.CreateDocument(string.Empty, (ObjectTypes)((int)ObjectTypes.Production_IngredientCategory)) as IIngredientCategory;
                (type as UIUDOBean).LoadFromForm(form);
                (type as UIUDOBean).LoadToForm(form);
                // View mode is left as it is; any other mode becomes OK mode after the document
                // has been written back to the form.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (Exception e)
            {
                // Load errors are reported and registered, but the event is not cancelled.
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
            // The match is exact and case-sensitive; events from other form types return false.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_IdgCategory";
        }
    }
}
