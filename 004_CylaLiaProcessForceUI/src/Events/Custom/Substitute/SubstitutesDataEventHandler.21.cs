/*
 * Handles the data events of the DORBEFEN_Substitute form. Before an add, update or delete it
 * builds a substitute document from the form and lets it check the action, cancelling the event
 * with a translated message when the check fails. After the action it passes the outcome back to
 * that same document. The document is kept in temporaryUdo, and for update and delete the form is
 * kept in temporaryForm, so each after handler relies on its before handler having run first. COM
 * form objects are frozen while values move and released in finally blocks.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.Inventory.Substitute;
using CylaLia.ProcessForce.UI.Events.Custom.Substitute.Data;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.Substitute
{
    [EnableEvent(FormID: @"DORBEFEN_Substitute")]
    internal partial class SubstitutesDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Creates a fresh substitute document, fills it from the form and asks it to prepare the
        /// form for adding. A false result cancels the add with the document's ErrorDescription,
        /// and an exception cancels it with the exception message. The document stays in
        /// temporaryUdo for OnFormDataAddAfter.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops redraws while values are read and written; the finally block
                // unfreezes and releases the form on every path.
                form.Freeze(true);
                temporaryUdo = UdoFactoryClass.CreateDocument(@"", CylaLia.ProcessForce.API.Core.ObjectTypes.SubstituteDocument);
                (temporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form, true);
                if (!(temporaryUdo as ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                { SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteAddError", temporaryUdo.ErrorDescription)); }
            }
            catch (Exception ex)
            { ExceptionHandler.RegisterError(ex.Message, true, ex); SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteAddError", ex.Message)); }
            finally
            { form.Freeze(false); CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form); }
        }
        /// <summary>
        /// Errors from AfterAdd are logged and shown on the status bar instead of cancelling the
        /// event, and the handler then goes on to clear ItemName.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                try
                { (temporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess); }
                catch (Exception ex)
                { ExceptionHandler.RegisterError(ex.Message, true, ex); StatusBarTools.DisplayErrorMessage("SubstituteAddError", ex.Message); }
                // Any failure while clearing the ItemName user data source is swallowed so it
                // cannot affect the completed add.
                try
                {
                    var dataSources = form.DataSources;
                    var useDataSources = dataSources.UserDataSources;
                    var item = useDataSources.Item("ItemName");
                    try
                    { item.ValueEx = string.Empty; }
                    finally { CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item); CylaLia.Core.DI.Tools.Memory.ReleaseComObject(useDataSources); CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources); }
                }
                catch { }
            }
            finally { CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form); }
        }
        /// <summary>
        /// Unlike the add path, the form is stored in temporaryForm and stays frozen and unreleased
        /// on success, because OnFormDataUpdateAfter unfreezes and releases it. On a failed check
        /// or an exception it is unfrozen here before the update is cancelled.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                temporaryForm = businessObjectInfo.CurrentForm;
                temporaryForm.Freeze(true);
                temporaryUdo = UdoFactoryClass.CreateDocument(@"", CylaLia.ProcessForce.API.Core.ObjectTypes.SubstituteDocument);
                (temporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(temporaryForm, true);
                // Runs after LoadFromForm, so the document already holds the form values when the
                // BOM configurations are passed to it, and before LoadToFormBeforeUpdate checks
                // the update.
                SubstituteDataManager.DropBomConfigurationsToUdo(temporaryForm, temporaryUdo);

                if (!(temporaryUdo as ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(temporaryForm))
                {
                    temporaryForm.Freeze(false);
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteUpdateError", temporaryUdo.ErrorDescription));
                }
            }
            catch (Exception ex)
            { temporaryForm.Freeze(false); ExceptionHandler.RegisterError(ex.Message, true, ex); SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteUpdateError", ex.Message)); }
        }
        /// <summary>
        /// Reports the update outcome and then reloads the form from the document. It then sets the
        /// Load user data source to "2". Errors are shown on the status bar. The finally block
        /// undoes the freeze from OnFormDataUpdateBefore and releases the stored form.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (temporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                (temporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(temporaryForm);
                try
                {
                    var dataSources = temporaryForm.DataSources;
                    var userDataSources = dataSources.UserDataSources;
                    var item = userDataSources.Item("Load");
                    try
                    { item.ValueEx = "2"; }
                    finally { CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item); CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources); CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources); }
                }
                catch
                {
                    // Reached when reading or setting Load throws. The source is then added as a
                    // short number of length 5 and given the same value "2".
                    var dataSources = temporaryForm.DataSources;
                    var userDataSources = dataSources.UserDataSources;
                    try
                    {
                        var item = userDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                        try
                        { item.ValueEx = "2"; }
                        finally { CylaLia.Core.DI.Tools.Memory.ReleaseComObject(item); }
                    }
                    finally { CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources); CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources); }
                }
            }
            catch (Exception ex)
            { ExceptionHandler.RegisterError(ex.Message, true, ex); StatusBarTools.DisplayErrorMessage("SubstituteUpdateError", ex.Message); }
            finally
            {
                temporaryForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(temporaryForm);
            }
        }
        /// <summary>
        /// Keeps the form and a new document in the fields for OnFormDataDeleteAfter. The document
        /// is created outside the try, so a factory exception propagates instead of cancelling
        /// through SetBubbleEvent. When CanDelete is false the delete is cancelled; otherwise BOM
        /// configurations are cleared and failures there are ignored. The form is unfrozen here but
        /// released only in OnFormDataDeleteAfter.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            temporaryForm = businessObjectInfo.CurrentForm;
            temporaryUdo = UdoFactoryClass.CreateDocument(@"", CylaLia.ProcessForce.API.Core.ObjectTypes.SubstituteDocument);
            try
            {
                temporaryForm.Freeze(true);
                (temporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(temporaryForm);
                if (!temporaryUdo.CanDelete()) SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteCannotDeleteThisEntry"));
                else { try { SubstituteDataManager.ClearBomConfigurations(temporaryForm); } catch { } }
            }
            catch (Exception ex)
            { ExceptionHandler.RegisterError(ex.Message, true, ex); SetBubbleEvent(false, Translation.GetTranslatedMessage("SubstituteDeleteError", ex.Message)); }
            finally
            { temporaryForm.Freeze(false); }
        }
        /// <summary>
        /// Uses the document and form stored by OnFormDataDeleteBefore. An AfterDelete error is
        /// only displayed, and the form is then unfrozen and released.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            { (temporaryUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess); }
            catch (Exception ex)
            { ExceptionHandler.RegisterError(ex.Message, true, ex); StatusBarTools.DisplayErrorMessage("SubstituteDeleteError", ex.Message); }
            finally { temporaryForm.Freeze(false); CylaLia.Core.DI.Tools.Memory.ReleaseComObject(temporaryForm); }
        }
        /// <summary>
        /// After a record loads, a local document is filled from the form and lets the form adjust
        /// itself, then BOM configurations are cleared. Errors are logged and displayed, and the
        /// form reference is released. Nothing is stored in the fields.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                var sub = (ISubstitute)UdoFactoryClass.CreateDocument(@"", CylaLia.ProcessForce.API.Core.ObjectTypes.SubstituteDocument);
                (sub as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form);
                (sub as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(form);

                SubstituteDataManager.ClearBomConfigurations(form);
            }
            catch (Exception ex)
            { ExceptionHandler.RegisterErrorAndDisplay(ex.Message, true, ex); }
            finally
            { CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form); }
        }
        /// <summary>
        /// Only forms of type DORBEFEN_Substitute reach the handlers in this class.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Exact, case-sensitive comparison; any other form type returns false.
            var substituteSelected = businessObjectInfo.FormTypeEx == "DORBEFEN_Substitute";
            return substituteSelected;
        }
    }
}
