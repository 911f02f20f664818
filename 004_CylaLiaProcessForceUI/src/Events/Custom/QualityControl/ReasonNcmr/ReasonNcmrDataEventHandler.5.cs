/*
 * Handles SAP Business One data events for the form whose type is DORBEFEN_ReasonNcmr, so that
 * adding, updating, deleting and loading its records goes through a reason-NCMR document object.
 * Each before-event builds a new document from the form's current contents and lets it check or
 * prepare the form. When that fails, the action is cancelled with a translated message. After an
 * add, and during an accepted delete, the four user data sources on the form are emptied. An
 * update is split across two calls: the before-event keeps the form and document in instance
 * fields, and the after-event writes the document back and releases them.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Extensions;
using CylaLia.Core.Exceptions;
using SAPbouiCOM;
using System;
using CylaLia.Core.Wrappers;
using CylaLia.ProcessForce.API.Documents.QualityControl.ReasonNcmr;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Forms;
using PostSharp.Patterns.Diagnostics;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ReasonNcmr
{
    [EnableEvent("DORBEFEN_ReasonNcmr")]
    internal partial class ReasonNcmrDataEventHandler : ApplicationDataEvent
    {
        /// <summary>
        /// Runs before the add is committed: the document is loaded from the form and may then
        /// adjust the form. A false result cancels the add and shows the document's own error text.
        /// </summary>
        [ExtremeDebug]
        [ExtremeWarning]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    // A new document object is created on each call, so nothing carries over from
                    // an earlier add.
                    IReasonNcmr udo = API.Core.Factory.UdoFactoryClass.CreateDocument(ObjectTypes.thrReasonNCMRs);
                    (udo as API.Core.UIUDOBean).LoadFromForm(form);
                    // Even when LoadToFormBeforeAdd returns false, the form is still unfrozen and
                    // released in the finally block.
                    if (!(udo as API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { udo.ErrorDescription }));
                    }
                }
                catch (Exception e)
                {
                    // Any exception also cancels the add, shows its message and logs it through
                    // ExceptionHandler.
                    base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { e.Message }));
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    form.Freeze(false);
                    // The form reference is released only after unfreezing, because Freeze needs
                    // the live object.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                // The outer catch only rethrows and keeps the original stack trace, so failures
                // outside the inner block, such as reading CurrentForm, reach the caller.
                throw;
            }
        }

        /// <summary>
        /// After a successful add, the entry fields are blanked so the form is ready for the next
        /// record.
        /// </summary>
        [ExtremeDebug]
        [ExtremeWarning]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                var dataSources = form.DataSources;
                var userDataSources = dataSources.UserDataSources;

                // Each data source is fetched before the try block so that the finally block can
                // release every one of them.
                var textCode = userDataSources.Item("RnGrCodDs");
                var textName = userDataSources.Item("RnGrNamDs");
                var textDescription = userDataSources.Item("RnGrRmkDs");
                var useForNcmr = userDataSources.Item("RnUseDs");
                try
                {
                    form.Freeze(true);
                    textCode.ValueEx = "";
                    textName.ValueEx = "";
                    textDescription.ValueEx = "";
                    useForNcmr.ValueEx = "";
                }
                finally
                {
                    form.Freeze(false);
                    // Releases run from the innermost objects outward: the single data sources,
                    // then their collection, then the DataSources object, then the form.
                    Memory.ReleaseComObject(useForNcmr);
                    Memory.ReleaseComObject(textDescription);
                    Memory.ReleaseComObject(textName);
                    Memory.ReleaseComObject(textCode);

                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(dataSources);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// This is the first half of an update. It checks the record and stores the state that
        /// OnFormDataUpdateAfter consumes, so the two must run in that order on the same handler
        /// instance.
        /// </summary>
        [ExtremeDebug]
        [ExtremeWarning]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form is not frozen here and is released here only when the update is cancelled;
                // OnFormDataUpdateAfter unfreezes and releases it, so the reference must stay valid until then.
                tempForm = businessObjectInfo.CurrentForm;
                // tempUdo keeps the document as loaded from the form before saving, and the
                // after-event writes it back with LoadToForm.
                tempUdo = API.Core.Factory.UdoFactoryClass.CreateDocument(ObjectTypes.thrReasonNCMRs);
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm);
                if (!(tempUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { tempUdo.ErrorDescription }));
                    // Releasing tempForm and clearing it here keeps a cancelled update from
                    // holding on to the form reference.
                    Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
            catch (Exception e)
            {
                base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { e.Message }));
                ExceptionHandler.RegisterError(e.Message, true, e);
                // tempForm may still be null if reading CurrentForm itself threw, hence the check.
                if (tempForm != null)
                {
                    Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
        }

        /// <summary>
        /// Completes the update using the tempUdo and tempForm set by OnFormDataUpdateBefore. The
        /// form is released and the field cleared whether or not writing back succeeds.
        /// </summary>
        [ExtremeDebug]
        [ExtremeWarning]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as API.Core.UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception e)
            {
                tempForm.Freeze(false);
                // At this point the save has already happened, so errors are shown on the status
                // bar instead of cancelling an event.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { e.Message });
                ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                Memory.ReleaseComObject(tempForm);
                tempForm = null;
            }
        }

        /// <summary>
        /// Deletion is refused when the document's CanDelete check fails. Otherwise the four entry
        /// fields are cleared before the delete goes ahead.
        /// </summary>
        [ExtremeDebug]
        [ExtremeWarning]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IReasonNcmr udo = API.Core.Factory.UdoFactoryClass.CreateDocument(ObjectTypes.thrReasonNCMRs);
                    (udo as API.Core.UIUDOBean).LoadFromForm(form);
                    if (!udo.CanDelete())
                    {
                        // Unlike the add and update errors, this message takes no arguments.
                        base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    }
                    else
                    {
                        var dataSources = form.DataSources;
                        var userDataSources = dataSources.UserDataSources;

                        var textCode = userDataSources.Item("RnGrCodDs");
                        var textName = userDataSources.Item("RnGrNamDs");
                        var textDescription = userDataSources.Item("RnGrRmkDs");
                        var useForNcmr = userDataSources.Item("RnUseDs");
                        try
                        {
                            textCode.ValueEx = "";
                            textName.ValueEx = "";
                            textDescription.ValueEx = "";
                            useForNcmr.ValueEx = "";
                        }
                        finally
                        {
                            // Only the data-source objects are released here; the outer finally
                            // block unfreezes and releases the form afterwards.
                            Memory.ReleaseComObject(useForNcmr);
                            Memory.ReleaseComObject(textDescription);
                            Memory.ReleaseComObject(textName);
                            Memory.ReleaseComObject(textCode);

                            Memory.ReleaseComObject(userDataSources);
                            Memory.ReleaseComObject(dataSources);
                        }
                    }
                }
                catch (Exception e)
                {
                    base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] { e.Message }));
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// After a record is loaded, the document rebuilds the form's content from what was read,
        /// and the form is put in OK mode so it shows as unchanged.
        /// </summary>
        [ExtremeDebug]
        [ExtremeWarning]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                Form form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IReasonNcmr udo = API.Core.Factory.UdoFactoryClass.CreateDocument(ObjectTypes.thrReasonNCMRs);
                    (udo as API.Core.UIUDOBean).LoadFromForm(form);
                    (udo as API.Core.UIUDOBean).LoadToFormAfterLoad(form);
                    // View mode is left as it is; any other mode, for example add or update mode
                    // after loading, is switched to OK mode.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        form.Mode = BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception e)
                {
                    // A load failure cannot cancel anything, so it goes only to the status bar and
                    // the log.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", new object[] { e.Message });
                    ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                throw;
            }

        }

        /// <summary>
        /// Routes events to this handler only when the form type string matches exactly. It is the
        /// same value used in the EnableEvent attribute.
        /// </summary>
        [ExtremeDebug]
        [ExtremeWarning]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                return businessObjectInfo.FormTypeEx == "DORBEFEN_ReasonNcmr";
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
