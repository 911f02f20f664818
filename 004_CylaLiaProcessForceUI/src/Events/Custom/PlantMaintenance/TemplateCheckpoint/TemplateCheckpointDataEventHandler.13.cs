/*
 * Handles the add, update, delete and load data events of the DORBEFEN_TempCheck form by
 * rebuilding a template checkpoint document from the form's contents and handing each step to it.
 * Each Before handler stores the current form and a newly created document in the shared
 * TemporaryForm and TemporaryUdo fields, freezes the form and loads it into the document. The
 * matching After handler reuses those two fields, so a Before call must come first. The After
 * handler then reports the action's success to the document, unfreezes the form and releases it.
 * The load handler works only on local variables and does everything in one pass.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.Exceptions;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.TemplateCheckpoint;
using System;
using CylaLia.Core.UI.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.TemplateCheckpoint
{
    [EnableEvent("DORBEFEN_TempCheck")]
    partial class TemplateCheckpointDataEventHandler : ApplicationDataEvent
    {
        public TemplateCheckpointDataEventHandler()
        {

        }
        /// <summary>
        /// Runs before a new entry is saved: it fills the document from the form, writes pre-add
        /// values back to the form and refreshes the controls.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataAddBefore(ref businessObjectInfo);
            try
            {
                // Kept in a field because OnFormDataAddAfter unfreezes and releases this same
                // form.
                TemporaryForm = businessObjectInfo.CurrentForm;
                // The document is built from scratch for each event, so no values carry over from
                // an earlier action.
                TemporaryUdo = UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.ctTemplateCheckpointAssociation);
                try
                {
                    // On success the form stays frozen here; OnFormDataAddAfter unfreezes it.
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as API.Core.UIUDOBean).LoadFromForm(TemporaryForm, true);
                    (TemporaryUdo as API.Core.UIUDOBean).LoadToFormBeforeAdd(TemporaryForm);
                    // Runs after the document has written its pre-add values, so the controls
                    // reflect those values.
                    Forms.Custom.PlantMaintenance.TemplateCheckpoint.TemplateCheckpointForm.SetControls(TemporaryForm, TemporaryUdo);
                }
                catch (Exception ee)
                {
                    // On failure the form is unfrozen and released here, and SetBubbleEvent(false,
                    // ...) passes the exception message along with a false flag.
                    TemporaryForm.Freeze(false);
                    Memory.ReleaseComObject(TemporaryForm);
                    SetBubbleEvent(false, ee.Message);
                }

            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Tells the document whether the add succeeded, then always unfreezes and releases the
        /// form that OnFormDataAddBefore stored.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataAddAfter(ref businessObjectInfo);
            {
                try
                {
                    (TemporaryUdo as API.Core.UIUDOBean).AfterAdd(businessObjectInfo.ActionSuccess);
                }
                catch (Exception erer)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(erer.Message, true, erer);
                }
                finally
                {
                    // Runs even when AfterAdd throws, so the form is not left frozen.
                    TemporaryForm.Freeze(false);
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
        }
        /// <summary>
        /// Same steps as the add path, but calls LoadToFormBeforeUpdate and does not refresh the
        /// controls.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataUpdateBefore(ref businessObjectInfo);

            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.ctTemplateCheckpointAssociation);
                try
                {
                    // The form is unfrozen only in the catch below or later in
                    // OnFormDataUpdateAfter.
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as API.Core.UIUDOBean).LoadFromForm(TemporaryForm, true);
                    (TemporaryUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(TemporaryForm);
                }
                catch (Exception ee)
                {
                    TemporaryForm.Freeze(false);
                    Memory.ReleaseComObject(TemporaryForm);
                    SetBubbleEvent(false, ee.Message);
                }

            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Reports the update result, reloads the form from the document and sets the form's user
        /// data source "Load" to "1".
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataUpdateAfter(ref businessObjectInfo);
            {
                try
                {
                    (TemporaryUdo as API.Core.UIUDOBean).AfterUpdate(businessObjectInfo.ActionSuccess);
                    (TemporaryUdo as API.Core.UIUDOBean).LoadToForm(TemporaryForm);
                    // The DataSources and UserDataSources COM wrappers are held in locals so the
                    // finally block below can release both.
                    var dataSource = TemporaryForm.DataSources;
                    var UserDataSources = dataSource.UserDataSources;
                    try
                    {
                        try
                        {
                            // The Item call is expected to throw when no "Load" source exists yet;
                            // the catch below then creates it.
                            var dataSourceObject = UserDataSources.Item("Load");
                            try
                            {
                                dataSourceObject.ValueEx = "1";
                            }
                            finally
                            {
                                Memory.ReleaseComObject(dataSourceObject);
                            }
                        }
                        catch
                        {
                            // The new source is created as a short number of size 5 and is given
                            // the same value "1".
                            var dataSourceObject = UserDataSources.Add("Load", SAPbouiCOM.BoDataType.dt_SHORT_NUMBER, 5);
                            try
                            {
                                dataSourceObject.ValueEx = "1";
                            }
                            finally
                            {
                                Memory.ReleaseComObject(dataSourceObject);
                            }
                        }
                    }
                    finally
                    {
                        // Released in reverse order of acquisition: the collection first, then its
                        // parent.
                        Memory.ReleaseComObject(UserDataSources);
                        Memory.ReleaseComObject(dataSource);
                    }
                }
                catch (Exception erer)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(erer.Message, true, erer);
                }
                finally
                {
                    TemporaryForm.Freeze(false);
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
        }
        /// <summary>
        /// Asks the document whether the entry may be deleted and passes SetBubbleEvent(false, ...)
        /// a translated message with the entry's Code if it may not.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataDeleteBefore(ref businessObjectInfo);
            try
            {
                TemporaryForm = businessObjectInfo.CurrentForm;
                TemporaryUdo = UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.ctTemplateCheckpointAssociation);
                // Tracks whether SetBubbleEvent(false, ...) was called, which decides below
                // whether the form is released here.
                bool cancelled = false;
                try
                {
                    TemporaryForm.Freeze(true);
                    (TemporaryUdo as API.Core.UIUDOBean).LoadFromForm(TemporaryForm);

                    // The code that CanDelete returns false for is inserted into the translated
                    // message.
                    if (!TemporaryUdo.CanDelete())
                    {
                        cancelled = true;
                        SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_TemplateCheckpoint_CannotDeleteThisEntry", new object[] { TemporaryUdo.Code }));
                    }
                }
                catch (Exception ee)
                {
                    cancelled = true;
                    SetBubbleEvent(false, ee.Message);
                }
                finally
                {
                    TemporaryForm.Freeze(false);
                    // On a cancel the form is released here. Otherwise it stays stored in
                    // TemporaryForm for OnFormDataDeleteAfter, which releases it.
                    if (cancelled)
                        Memory.ReleaseComObject(TemporaryForm);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Reports the delete result to the document, then unfreezes and releases the form stored
        /// by OnFormDataDeleteBefore.
        /// </summary>
        public override void OnFormDataDeleteAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataDeleteAfter(ref businessObjectInfo);
            {
                try
                {
                    (TemporaryUdo as API.Core.UIUDOBean).AfterDelete(businessObjectInfo.ActionSuccess);
                }
                catch (Exception erer)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(erer.Message, true, erer);
                }
                finally
                {
                    TemporaryForm.Freeze(false);
                    Memory.ReleaseComObject(TemporaryForm);
                }
            }
        }
        /// <summary>
        /// Rebuilds the document from a freshly loaded record and lets it adjust the form and its
        /// controls.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            base.OnFormDataLoadAfter(ref businessObjectInfo);
            try
            {
                // Local variables are used here instead of the shared fields, so this handler does
                // not affect a pending Before/After pair.
                var _form = businessObjectInfo.CurrentForm;
                API.Documents.PlantMaintenance.TemplateCheckpoint.ITemplateCheckpoint udo = UdoFactoryClass.CreateDocument(String.Empty, API.Core.ObjectTypes.ctTemplateCheckpointAssociation);
                try
                {
                    _form.Freeze(true);
                    (udo as API.Core.UIUDOBean).LoadFromForm(_form);
                    (udo as API.Core.UIUDOBean).LoadToFormAfterLoad(_form);

                    // Any mode other than view mode becomes OK mode, so the loaded record is shown
                    // without pending changes. View mode is left unchanged.
                    if (_form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                        _form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;

                    // Runs after the mode change, so the controls are set for the form's final
                    // mode.
                    Forms.Custom.PlantMaintenance.TemplateCheckpoint.TemplateCheckpointForm.SetControls(_form, udo);

                }
                catch (Exception ee)
                {
                    ExceptionHandler.RegisterErrorAndDisplay(ee.Message, true, ee);
                }
                finally
                {
                    _form.Freeze(false);
                    // The form is released in every case, because nothing after this handler uses
                    // it.
                    Memory.ReleaseComObject(_form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Only events from the DORBEFEN_TempCheck form type reach the handlers above. This
            // matches the form type named in the EnableEvent attribute.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_TempCheck";
        }
    }
}
