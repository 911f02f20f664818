/*
 * Handles the data events of forms of type DORBEFEN_ReasonNcmr. Before an add, update or delete, a
 * reason document from UdoFactoryClass is filled from the form and checked, and the event is
 * cancelled with a translated message when the check fails or throws. After an add, and during
 * delete, four reason-group user data sources are emptied; after a load, the document writes its
 * values back into the form. The update handlers share the form and document through the tempForm
 * and tempUdo fields, so the after-handler relies on the before-handler having stored them.
 */
using CylaLia.Core.UI;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.ReasonNcmr;
using CylaLia.ProcessForce.UI.UIUtils;
using SAPbouiCOM;

using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ReasonNcmr
{

    [Log]
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_ReasonNcmr")]
    partial class ReasonNcmrDataEventHandler : ApplicationDataEvent
    {
        public ReasonNcmrDataEventHandler()
        {
        }

        /// <summary>
        /// Builds a fresh document, copies the form's values into it, then lets LoadToFormBeforeAdd
        /// decide whether the add may go on; a false result becomes a cancelled event carrying the
        /// document's ErrorDescription.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing suspends redrawing while the document reads and writes form items;
                    // the finally block unfreezes even when validation throws.
                    form.Freeze(true);
                    IReasonNcmr udo = UdoFactoryClass.CreateDocument("", ObjectTypes.otProdProdNcmr);
                    (udo as UIUDOBean).LoadFromForm(form, true);
                    if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                        SetBubbleEvent(false,Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
                }
                catch (System.Exception ex)
                {
                    // Exceptions are turned into a cancelled add with the exception message and
                    // logged here, so they do not reach the outer catch.
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message,true,ex);

                }
                finally
                {
                    form.Freeze(false);
                    Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (System.Exception)
            {
                // Only exceptions raised outside the inner try, such as reading CurrentForm or a
                // failure inside the finally block, arrive here; they are rethrown unchanged.
                throw;
            }
        }

        /// <summary>
        /// After a successful add, the four user data sources are reset to empty strings, so the
        /// values entered for the added record do not stay on the form.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                DataSource dataSources = form.DataSources;
                UserDataSources userDataSources = dataSources.UserDataSources;

                UserDataSource rnGrCodDs = userDataSources.Item("RnGrCodDs");
                UserDataSource rnGrNamDs = userDataSources.Item("RnGrNamDs");
                UserDataSource rnGrRmkDs = userDataSources.Item("RnGrRmkDs");
                UserDataSource rnUseDs = userDataSources.Item("RnUseDs");
                
                // The data sources are fetched before this try, so a failed Item lookup skips the
                // freeze and the releases and goes straight to the outer rethrow.
                try
                {
                    form.Freeze(true);
                    rnGrCodDs.ValueEx = "";
                    rnGrNamDs.ValueEx = "";
                    rnGrRmkDs.ValueEx = "";
                    rnUseDs.ValueEx = "";
                }
                finally
                {
                    form.Freeze(false);
                    // Releases run in the reverse order of acquisition, ending with the form
                    // itself.
                    Core.DI.Tools.Memory.ReleaseComObject(rnUseDs);
                    Core.DI.Tools.Memory.ReleaseComObject(rnGrRmkDs);
                    Core.DI.Tools.Memory.ReleaseComObject(rnGrNamDs);
                    Core.DI.Tools.Memory.ReleaseComObject(rnGrCodDs);
                    Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                    Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                    Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Unlike the add and delete handlers, the form and document are kept in fields instead of
        /// locals, because OnFormDataUpdateAfter needs the same document to write its results back.
        /// On success, tempForm stays unreleased on purpose.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.otProdProdNcmr);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

                // When validation fails, the update is cancelled, and tempForm is released and
                // cleared at once, because the after-handler is not expected to clean it up.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
            catch(System.Exception ex)
            {
                SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                // The exception may come from reading CurrentForm itself, in which case tempForm
                // may still be null, so the release is guarded.
                if (tempForm != null)
                    Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }

        /// <summary>
        /// Writes the document prepared in OnFormDataUpdateBefore back into the stored form, then
        /// releases and clears tempForm whether or not this succeeds. Errors are only shown on the
        /// status bar, because the update has already happened.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            { 
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // The before-handler never freezes tempForm; the form is unfrozen here on both the
                // normal and error paths, and is released in finally.
                tempForm.Freeze(false);
            }
            catch (System.Exception ex)
            {
                tempForm.Freeze(false);
                Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message,true,ex);
            }
            finally
            {
                Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }

        /// <summary>
        /// Deletion is refused when the document's CanDelete returns false. Otherwise the four
        /// reason-group user data sources are cleared before the delete proceeds.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IReasonNcmr udo = UdoFactoryClass.CreateDocument("", ObjectTypes.otProdProdNcmr);
                    (udo as UIUDOBean).LoadFromForm(form, true);
                    if(!(udo as IUDOBean).CanDelete())
                    {
                        SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                        // Returning from inside the try still runs the outer finally, so the form
                        // is unfrozen and released on this path too.
                        return;
                    }
                    DataSource dataSources = form.DataSources;
                    UserDataSources userDataSources = dataSources.UserDataSources;

                    UserDataSource rnGrCodDs = userDataSources.Item("RnGrCodDs");
                    UserDataSource rnGrNamDs = userDataSources.Item("RnGrNamDs");
                    UserDataSource rnGrRmkDs = userDataSources.Item("RnGrRmkDs");
                    UserDataSource rnUseDs = userDataSources.Item("RnUseDs");

                    try
                    {
                        // Only the user data sources are emptied here; the deletion itself is left
                        // to the event continuing.
                        rnGrCodDs.ValueEx = "";
                        rnGrNamDs.ValueEx = "";
                        rnGrRmkDs.ValueEx = "";
                        rnUseDs.ValueEx = "";
                    }
                    finally
                    {
                        Core.DI.Tools.Memory.ReleaseComObject(rnUseDs);
                        Core.DI.Tools.Memory.ReleaseComObject(rnGrRmkDs);
                        Core.DI.Tools.Memory.ReleaseComObject(rnGrNamDs);
                        Core.DI.Tools.Memory.ReleaseComObject(rnGrCodDs);
                        Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                        Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                    }
                }
                catch (System.Exception ex)
                {
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// After a record loads, the document reads the form and then writes its derived values
        /// back through LoadToFormAfterLoad.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IReasonNcmr udo = UdoFactoryClass.CreateDocument("", ObjectTypes.otProdProdNcmr);
                    (udo as UIUDOBean).LoadFromForm(form, true);
                    (udo as UIUDOBean).LoadToFormAfterLoad(form);
                    // Writing values into the form can move it out of OK mode, making a freshly
                    // loaded record look edited; resetting to OK avoids that, while view mode is
                    // left untouched so a read-only form stays read-only.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                        form.Mode = BoFormMode.fm_OK_MODE;

                }
                catch (System.Exception ex)
                {
                    // A load cannot be cancelled, so failures are only reported on the status bar
                    // and logged.
                    Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (System.Exception)
            {
                throw;
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The handler acts only on events whose FormTypeEx equals the same form type named in
            // the EnableEvent attribute; the comparison is exact and case-sensitive.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ReasonNcmr";
        }
    }
}
