/*
 * Reacts to data events of forms whose type is DORBEFEN_TestPrp. Before an add, update or delete,
 * it creates a test property document through the factory, fills it from the form and lets that
 * document decide whether the operation may go ahead. A false result or an exception cancels the
 * operation through SetBubbleEvent with a translated message. After an add, and on an allowed
 * delete, four user data sources are emptied; after a load, the document writes back into the
 * form. Update is split across two handlers that share the form and document through fields, so
 * update-before must run before update-after.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl.TestProperty;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.TestProperty
{
    [EnableEvent("DORBEFEN_TestPrp")] 
    partial class TestPropertyDataEventHandler:ApplicationDataEvent
    {
        public TestPropertyDataEventHandler() 
            :base()
        {
           
        }

        /// <summary>
        /// Validates a new record before it is saved. The form's current values are copied into a
        /// fresh document, and LoadToFormBeforeAdd returns false to veto the add; the document's
        /// ErrorDescription then becomes part of the cancellation message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form is read outside the inner try so the finally below can unfreeze and
                // release it on every path, including after an exception.
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops the form from redrawing while the document reads from it and
                    // writes to it.
                    form.Freeze(true);
                    ITestProperty udo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestPropertyDocument);
                    (udo as UIUDOBean).LoadFromForm(form);
                    //Checking TestPropertys
                    if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        // Setting the bubble event to false cancels the add, so the record is not
                        // written.
                        base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
                    }
                }
                catch (Exception ex)
                {
                    // Any exception also cancels the add, using the exception message, and is then
                    // registered with the error handler.
                    base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally { form.Freeze(false); Memory.ReleaseComObject(form); }

            }
            catch (Exception error)
            {
                throw;
            }
        }

        /// <summary>
        /// Runs once the add has completed and empties the four user data sources, so they no
        /// longer hold values from the record just added.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                // Each intermediate COM object is kept in its own variable so that the finally can
                // release it explicitly.
                var datasource = form.DataSources;
                var userDataSources = datasource.UserDataSources;
                var TsGrCodDs = userDataSources.Item("TsGrCodDs");
                var TsGrNamDs = userDataSources.Item("TsGrNamDs");
                var TsGrRmkDs = userDataSources.Item("TsGrRmkDs");
                var TsPrUseDs = userDataSources.Item("TsPrUseDs");
                try
                {
                    form.Freeze(true);
                    TsGrCodDs.ValueEx = "";
                    TsGrNamDs.ValueEx = "";
                    TsGrRmkDs.ValueEx = "";
                    TsPrUseDs.ValueEx = "";
                }
                finally { form.Freeze(false); Memory.ReleaseComObject(TsPrUseDs);
                   // Release runs from the individual items back up to the form, the reverse of
                   // the order in which they were obtained.
                   Memory.ReleaseComObject(TsGrRmkDs);
                   Memory.ReleaseComObject(TsGrNamDs);
                    Memory.ReleaseComObject(TsGrCodDs);
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(datasource);
                    Memory.ReleaseComObject(form); }
            }
            catch (Exception error)
            {
                throw;
            }
        }

        /// <summary>
        /// First half of an update. It validates the edited values through LoadToFormBeforeUpdate.
        /// If that succeeds, the form stays frozen and the document stays in fields for the
        /// update-after handler.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    // The form and object are kept in fields rather than locals because the
                    // update-after handler reloads the same object into the same form; the form is
                    // not released here for that reason unless the update is cancelled.
                    tempForm = businessObjectInfo.CurrentForm;
                    // Unless the update is cancelled here, the freeze set here stays on when this
                    // method returns and is lifted in the update-after handler.
                    tempForm.Freeze(true);
                    // The document is filled from the form before the update, and the update-after
                    // handler later writes this same document back with LoadToForm.
                    tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestPropertyDocument);
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm);
                    //Checking TestPropertys
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    {
                        // A veto cancels the update, so the freeze and the form reference are
                        // given up here instead of being left for the after handler.
                        base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                        tempForm.Freeze(false);
                        Memory.ReleaseComObject(tempForm);
                        tempForm = null;
                    }
                }
                catch (Exception ex)
                {
                    base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                    // Guards the case where tempForm holds no form when the exception occurs, so
                    // that nothing null is unfrozen or released.
                    if (tempForm != null)
                    {
                        tempForm.Freeze(false);
                        Memory.ReleaseComObject(tempForm);
                        tempForm = null;
                    }
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
            }
            catch (Exception error)
            {
                throw;
            }
        }

        /// <summary>
        /// Second half of an update. It reuses the form and document stored by update-before and
        /// writes the document back into the form. It then releases the form and clears the field
        /// so a later update starts without a stale form.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    // Unfrozen on both the success and failure paths, since this is where a
                    // completed update releases the freeze taken before it.
                    tempForm.Freeze(false);
                }
                catch (Exception ex)
                {
                    tempForm.Freeze(false);
                    // Unlike the before handlers, this one does not call SetBubbleEvent; errors
                    // are shown on the status bar and registered.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally { Memory.ReleaseComObject(tempForm); tempForm = null; }
            }
            catch (Exception error)
            {
                throw;
            }
        }

        /// <summary>
        /// Checks CanDelete on a document filled from the form. If the check refuses, the delete is
        /// cancelled with a fixed translated message that carries no error detail; otherwise the
        /// four user data sources are emptied before the delete proceeds.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    ITestProperty udo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestPropertyDocument);
                    (udo as UIUDOBean).LoadFromForm(form);
                    //Checking TestPropertys
                    if (!udo.CanDelete())
                    {
                        base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    }
                    else
                    {
                        // The data sources are fetched only when the delete is allowed. They get
                        // their own try/finally so they are released even if clearing a value
                        // throws, while the outer finally still unfreezes and releases the form.
                        var datasource = form.DataSources;
                        var userDataSources = datasource.UserDataSources;
                        var TsGrCodDs = userDataSources.Item("TsGrCodDs");
                        var TsGrNamDs = userDataSources.Item("TsGrNamDs");
                        var TsGrRmkDs = userDataSources.Item("TsGrRmkDs");
                        var TsPrUseDs = userDataSources.Item("TsPrUseDs");
                        try
                        {
                            TsGrCodDs.ValueEx = "";
                            TsGrNamDs.ValueEx = "";
                            TsGrRmkDs.ValueEx = "";
                            TsPrUseDs.ValueEx = "";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(TsPrUseDs);
                            Memory.ReleaseComObject(TsGrRmkDs);
                            Memory.ReleaseComObject(TsGrNamDs);
                            Memory.ReleaseComObject(TsGrCodDs);
                            Memory.ReleaseComObject(userDataSources);
                            Memory.ReleaseComObject(datasource);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions raised while checking or clearing cancel the delete as well.
                    base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally { form.Freeze(false); Memory.ReleaseComObject(form); }
            }
            catch (Exception error)
            {
                throw;
            }
        }

        /// <summary>
        /// After a record is loaded, a document is rebuilt from the form and LoadToFormAfterLoad
        /// writes it back into the same form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    ITestProperty udo = UdoFactoryClass.CreateDocument("", ObjectTypes.TestPropertyDocument);
                    (udo as UIUDOBean).LoadFromForm(form);
                    (udo as UIUDOBean).LoadToFormAfterLoad(form);
                    // Writing values into the form can leave it in update mode; setting OK mode
                    // marks the loaded record as unchanged, while a form in view mode is left as
                    // it is.
                    if (form.Mode!= SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    {
                        form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                    }
                   
                }
                catch (Exception ex)
                {
                    // As in update-after, errors are shown on the status bar instead of being
                    // passed through SetBubbleEvent.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally { form.Freeze(false); Memory.ReleaseComObject(form); }
            }
            catch (Exception error)
            {
                throw;
            }
        }

        /// <summary>
        /// Limits this handler to events whose FormTypeEx is exactly DORBEFEN_TestPrp, using an
        /// ordinal, case-sensitive string comparison; any exception is rethrown unchanged.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                return businessObjectInfo.FormTypeEx == "DORBEFEN_TestPrp";
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
