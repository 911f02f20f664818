/*
 * Validates and refreshes Nutrient forms around their add, update, delete and load data events.
 * Each handler builds a new INutrient document through the UDO factory and copies the form into it
 * with LoadFromForm. It then either has the document validate itself or writes it back to the
 * form. A failed check shows a status-bar error and calls SetBubbleEvent(false) to cancel the
 * action. Only the update pair shares state: OnFormDataUpdateBefore stores the form and document
 * in tempForm and tempUdo, and OnFormDataUpdateAfter reuses them, so it depends on the before
 * handler having run first.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.Ingredients;
using SAPbouiCOM;
using System;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.Ingredients.Nutrient
{
    [EnableEvent("DORBEFEN_Nutrient")]
    partial class NutrientDataEventHandler : ApplicationDataEvent
    {
        public NutrientDataEventHandler()
        {
        }

        /// <summary>
        /// Builds a document from the form and lets LoadToFormBeforeAdd decide validity; a false
        /// result cancels the add and shows the document's ErrorDescription.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
          try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing suspends redraw while data moves between form and document; the
                    // finally block unfreezes on every path, including exceptions, so the form is
                    // not left frozen.
                    form.Freeze(true);
                    INutrient udo = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.otNutrient) as INutrient;
                    (udo as UIUDOBean).LoadFromForm(form);
                    bool valid = (udo as UIUDOBean).LoadToFormBeforeAdd(form);
                    if (!valid)
                    {
                        StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription);
                        SetBubbleEvent(false);
                    }
                }
                catch (Exception e)
                {
                    // An exception while building or validating also cancels the add, so a failure
                    // in validation does not let the record through.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_AddError", e.Message);
                    ExceptionHandler.RegisterError(e.Message, true, e);
                    SetBubbleEvent(false);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;

            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try { }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Kept in fields rather than locals because OnFormDataUpdateAfter needs the
                    // same form and document after the save; each update overwrites them.
                    tempForm = businessObjectInfo.CurrentForm;
                    tempUdo = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.otNutrient) as INutrient;
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                    bool isOk = (tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm);
                    // Same rule as the add path: a false result cancels the update and shows the
                    // document's ErrorDescription.
                    if (!isOk)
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
            catch (Exception ex)
            {
                throw;

            }
        }

        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // Adding a user data source fails if one with that UID already exists, as on a
                    // second update of the same form; the empty catch ignores that and any other
                    // failure.
                    tempForm.DataSources.UserDataSources.Add("Load", BoDataType.dt_SHORT_NUMBER, 1);
                }
                catch { }

                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    // With no finally block here, the form is unfrozen in both the success and the
                    // catch branch; a reported error does not stop the "Load" value from being set
                    // below.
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
                    // Runs after LoadToForm; any failure is swallowed, so this step never surfaces
                    // an error from the after-update event.
                    tempForm.DataSources.UserDataSources.Item("Load").Value = "1";
                }
                catch { }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    INutrient udo = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.otNutrient) as INutrient;
                    (udo as UIUDOBean).LoadFromForm(form);
                    // Deletion goes ahead only when CanDelete, on the document loaded from the
                    // current form, returns true; otherwise the delete is cancelled, and an
                    // exception cancels it too.
                    bool valid = udo.CanDelete();
                    if (!valid)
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
            catch (Exception ex)
            {
                throw;

            }
        }

        /// <summary>
        /// Reads the loaded record from the form and writes it straight back through the document,
        /// so the form shows whatever LoadToForm sets from that data.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    INutrient udo = Factory.UdoFactoryClass.CreateDocument("", ObjectTypes.otNutrient) as INutrient;
                    (udo as UIUDOBean).LoadFromForm(form);
                    (udo as UIUDOBean).LoadToForm(form);
                    // Any mode other than view is set to OK mode after the reload; view mode is
                    // kept so a read-only form stays read-only.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                        form.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (Exception e)
                {
                    // Unlike the other handlers, load errors are shown and registered but
                    // SetBubbleEvent is not called.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", e.Message);
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            catch (Exception ex)
            {
                throw;

            }
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // This handler acts only on forms whose FormTypeEx is exactly "DORBEFEN_Nutrient".
                // Case and spacing must match.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_Nutrient";
            }
            catch (Exception ex)
            {
                throw;

            }
        }
    }
}
