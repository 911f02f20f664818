/*
 * Handles data events of the DORBEFEN_Substitute form. Before an add, update or delete, it builds
 * a substitute document through UdoFactoryClass, loads it from the form and lets the document
 * check or prepare the data. When a check fails or an exception is thrown, it calls
 * SetBubbleEvent(false) with a translated message. The Before handlers store the document in
 * temporaryUdo, and the update and delete handlers also store the form in temporaryForm, so each
 * After handler depends on its own Before handler having run first. COM objects taken from the
 * form are released through Memory.ReleaseComObject.
 */
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Custom.Substitute.Data;
using System;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using SAPbouiCOM;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.Inventory.Substitute;
using CylaLia.Core.Translations;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.Substitute
{
    [EnableEvent("DORBEFEN_Substitute")]
    partial class SubstitutesDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// The document created here is kept in temporaryUdo so that OnFormDataAddAfter can report
        /// the outcome of the add to the same instance.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try {
                // Freezing stops repaints while the document reads and writes the form; the
                // finally block unfreezes and releases the form on every path, even if creating
                // the document throws.
                form.Freeze(true);
                temporaryUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.ptSubstitute);
                (temporaryUdo as UIUDOBean).LoadFromForm(form, true);
                // A false return calls SetBubbleEvent(false), and the message carries the
                // document's ErrorDescription.
                if (!(temporaryUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteAddError", temporaryUdo.ErrorDescription));
            }
            catch (Exception e) {
                // Any exception is logged and also calls SetBubbleEvent(false), so a failure while
                // loading does not let the event pass unchecked.
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteAddError", e.Message));
            }
            finally {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// Passes the add result to the document stored by OnFormDataAddBefore, then empties the
        /// ItemName user data source.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try {
                (temporaryUdo as UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
            }
            catch (Exception e) {
                ExceptionHandler.RegisterError(e.Message, true, e);
                // Here an error only shows a status bar message; no SetBubbleEvent call is made
                // after the add.
                StatusBarTools.DisplayErrorMessage("SubstituteAddError", e.Message);
            }
            // Errors while clearing ItemName, such as the source not existing, are swallowed, and
            // the form is still released by the outer finally.
            try {
                var datasource = form.DataSources;
                var usds = datasource.UserDataSources;
                var udo = usds.Item("ItemName");
                try {
                    udo.ValueEx = "";
                }
                finally {
                    // Objects are released innermost first: the data source item, then the
                    // collection, then DataSources.
                    Memory.ReleaseComObject(udo);
                    Memory.ReleaseComObject(usds);
                    Memory.ReleaseComObject(datasource);
                }

            }
            catch {
            }
            finally {
                Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// Unlike the add path, the form is kept in temporaryForm and not released here; on success
        /// it stays frozen until OnFormDataUpdateAfter unfreezes and releases it.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try {
                temporaryForm = businessObjectInfo.CurrentForm;
                temporaryForm.Freeze(true);
                temporaryUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.ptSubstitute);
                (temporaryUdo as UIUDOBean).LoadFromForm(temporaryForm, true);
                // BOM configurations on the form are moved into the document before its update
                // check runs, so the check sees them.
                SubstituteDataManager.DropBomConfigurationsToUdo(temporaryForm, temporaryUdo);

                if (!(temporaryUdo as UIUDOBean).LoadToFormBeforeUpdate(temporaryForm)) {
                    // When the check fails, the form is unfrozen here instead of waiting for
                    // OnFormDataUpdateAfter.
                    temporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteUpdateError", temporaryUdo.ErrorDescription));
                }
            }
            catch (Exception e) {
                temporaryForm.Freeze(false);
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteUpdateError", e.Message));
            }
        }
        /// <summary>
        /// Reports the update result to the stored document, writes the document back to the form,
        /// then sets the Load user data source to "2".
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try {
                (temporaryUdo as UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (temporaryUdo as UIUDOBean).LoadToForm(temporaryForm);
                try {
                    var datasource = temporaryForm.DataSources;
                    var usds = datasource.UserDataSources;
                    // Item throws when no "Load" source exists yet; the catch then creates it as a
                    // short number of size 5 and sets the same value, so later updates find it
                    // directly.
                    var udo = usds.Item("Load");
                    try {
                        udo.ValueEx = "2";
                    }
                    finally {
                        Memory.ReleaseComObject(udo);
                        Memory.ReleaseComObject(usds);
                        Memory.ReleaseComObject(datasource);
                    }
                }
                catch {
                    var datasource = temporaryForm.DataSources;
                    var usds = datasource.UserDataSources;
                    try {
                        var udo = usds.Add("Load", BoDataType.dt_SHORT_NUMBER, 5);
                        try {
                            udo.ValueEx = "2";
                        }
                        finally {
                            Memory.ReleaseComObject(udo);
                        }
                    }
                    finally {
                        Memory.ReleaseComObject(usds);
                        Memory.ReleaseComObject(datasource);
                    }
                }
            }
            catch (Exception e) {
                ExceptionHandler.RegisterError(e.Message, true, e);
                StatusBarTools.DisplayErrorMessage("SubstituteUpdateError", e.Message);
            }
            finally {
                // Here the freeze begun in OnFormDataUpdateBefore ends, and temporaryForm is
                // released whether or not the update steps threw.
                temporaryForm.Freeze(false);
                Memory.ReleaseComObject(temporaryForm);
            }
        }

        /// <summary>
        /// A false CanDelete calls SetBubbleEvent(false) with a fixed translated message; otherwise
        /// BOM configurations are cleared from the form before the delete goes ahead.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try {
                temporaryForm = businessObjectInfo.CurrentForm;
                temporaryUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.ptSubstitute);
                // The inner try handles failures after the form is taken and always unfreezes it;
                // the outer try catches failures in getting the form or creating the document.
                try
                {
                    temporaryForm.Freeze(true);
                    (temporaryUdo as UIUDOBean).LoadFromForm(temporaryForm);
                    if (!temporaryUdo.CanDelete())
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteCannotDeleteThisEntry"));
                    else {
                        try {
                            // Errors from clearing BOM configurations are ignored, so this step
                            // never triggers SetBubbleEvent(false).
                            SubstituteDataManager.ClearBomConfigurations(temporaryForm);
                        }
                        catch {

                        }
                    }
                }
                catch (Exception e)
                {
                    ExceptionHandler.RegisterError(e.Message, true, e);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteDeleteError", e.Message));
                }
                finally
                {
                    temporaryForm.Freeze(false);
                }
             }
            catch (Exception e) {
                ExceptionHandler.RegisterError(e.Message, true, e);
                SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteDeleteError", e.Message));
            }
        }
        /// <summary>
        /// Reports the delete result to the document stored by OnFormDataDeleteBefore and releases
        /// the form that handler kept.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try {
                (temporaryUdo as UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
            }
            catch (Exception e) {
                ExceptionHandler.RegisterError(e.Message, true, e);
                StatusBarTools.DisplayErrorMessage("SubstituteDeleteError", e.Message);
            }
            finally {
                temporaryForm.Freeze(false);
                Memory.ReleaseComObject(temporaryForm);
            }
        }
        /// <summary>
        /// The document here is a local variable, not temporaryUdo, so a load does not replace the
        /// document a pending Before/After pair relies on.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;            
            try {
                ISubstitute udo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.ptSubstitute);
                (udo as UIUDOBean).LoadFromForm(form);
                (udo as UIUDOBean).LoadToFormAfterLoad(form);
                SubstituteDataManager.ClearBomConfigurations(form);

            }
            catch (Exception e) {
                // After a load, errors are logged and displayed, and no SetBubbleEvent call is
                // made.
                ExceptionHandler.RegisterErrorAndDisplay(e.Message, true, e);
            }
            finally {
                Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// Only the DORBEFEN_Substitute form type is handled.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // String == is an ordinal, case-sensitive comparison, so the form type must match
            // exactly.
            var result = businessObjectInfo.FormTypeEx == "DORBEFEN_Substitute";
            return result;
        }
    }
}
