/*
 * Runs the data events of the complaint reason form, which is the form whose type HandleEvent
 * accepts. Each handler takes the event's current form and freezes it while working. Most handlers
 * build a complaint reason document through UdoFactoryClass with ObjectTypes.CT_CRSN_CC_CC and
 * fill it from the form. The document's own check or load step then runs, and a failed
 * before-event is cancelled through SetBubbleEvent(false, message). Updating is split in two:
 * OnFormDataUpdateBefore stores the form and document in the tempForm and tempUdo fields, and
 * OnFormDataUpdateAfter reads them back and releases the form. The after-event therefore relies on
 * the before-event having set those fields. COM objects taken from the form are passed to
 * ReleaseComObject once the handler is done with them.
 */
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.ComplaintReason;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ComplaintReason
{
    [EnableEvent("DORBEFEN_ComplaintRsn")]
    internal partial class ComplaintReasonDataEventHandler : ApplicationDataEvent
    {
        public ComplaintReasonDataEventHandler()
        {
        }

        /// <summary>
        /// Before an add, the form is loaded into a fresh document and LoadToFormBeforeAdd is run.
        /// A false result or any exception cancels the add with a translated error.
        /// </summary>
        [LogDebug]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            try
            {
                // The form is read outside the inner try, so the inner finally always has a form
                // to unfreeze and release. A failure while reading it reaches the outer catch
                // instead.
                form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IComplaintReason udo = (dynamic) UdoFactoryClass.CreateDocument("", ObjectTypes.CT_CRSN_CC_CC);
                    (udo as UIUDOBean).LoadFromForm(form, true);

                    // On a false result the add is cancelled, and the document's ErrorDescription
                    // is passed into the translated message.
                    if (!(udo as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
                    }
                }
                catch (Exception ex)
                {
                    // An exception also cancels the add, so a failed check never lets the record
                    // be added. The error is registered as well.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    // Unfreezing in finally keeps the form from staying frozen when the check
                    // throws. The form reference is then released.
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                // The outer catch only rethrows, so errors from reading CurrentForm reach the
                // caller with their stack intact.
                throw;
            }
        }

        /// <summary>
        /// After an add, the CustCbx, SuppCbx and IntCbx combo boxes are enabled again and the
        /// CrsGNmDs and CrsGTCDs user data sources are set to empty strings.
        /// </summary>
        [LogDebug]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            try
            {
                form = businessObjectInfo.CurrentForm;
                Items items = form.Items;

                // These lookups run before the inner try. An unknown item or data source id throws
                // to the outer catch before any freeze, and nothing is released.
                Item custCbxItem = items.Item("CustCbx");
                Item supCbxItem = items.Item("SuppCbx");
                Item intCbxItem = items.Item("IntCbx");

                DataSource dataSources = form.DataSources;
                UserDataSources dSources = dataSources.UserDataSources;

                UserDataSource groupNameNDS = dSources.Item("CrsGNmDs");
                UserDataSource groupTypeCDS = dSources.Item("CrsGTCDs");

                try
                {
                    form.Freeze(true);
                    custCbxItem.Enabled = true;
                    supCbxItem.Enabled = true;
                    intCbxItem.Enabled = true;
                    groupNameNDS.ValueEx = "";
                    groupTypeCDS.ValueEx = "";
                }
                finally
                {
                    form.Freeze(false);
                    // Objects are released in the reverse order in which they were taken from the
                    // form, ending with the form itself.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(groupTypeCDS);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(groupNameNDS);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(intCbxItem);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(supCbxItem);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(custCbxItem);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        [LogDebug]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // tempForm and tempUdo are kept for OnFormDataUpdateAfter. The form reference
                // taken here is released there on success, or here on failure.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = (dynamic) UdoFactoryClass.CreateDocument("", ObjectTypes.CT_CRSN_CC_CC);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

                // If LoadToFormBeforeUpdate returns false, the update is cancelled with the
                // document's ErrorDescription and tempForm is released at once.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                // The release is only attempted when tempForm holds a reference.
                if (tempForm != null)
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                }
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// After an update, the document kept by OnFormDataUpdateBefore is loaded back into the
        /// stored form with LoadToForm.
        /// </summary>
        [LogDebug]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // This unfreeze has no matching Freeze(true) in either update handler.
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                // On failure the form is unfrozen here too, and the error is shown on the status
                // bar and registered. It is not sent through SetBubbleEvent.
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // tempForm is released whether or not LoadToForm succeeded.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// Before a delete, the form is loaded into a document whose CanDelete decides whether the
        /// delete may go ahead.
        /// </summary>
        [LogDebug]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            try
            {
                form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);

                    IComplaintReason udo = (dynamic) UdoFactoryClass.CreateDocument("", ObjectTypes.CT_CRSN_CC_CC);
                    (udo as UIUDOBean).LoadFromForm(form, true);

                    // When CanDelete returns false, the delete is cancelled with a translated
                    // message that takes no arguments.
                    if (!udo.CanDelete())
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    }
                    else
                    {
                        // When deletion is allowed, the two group user data sources are cleared.
                        // Their COM objects are released in finally, even if setting a value
                        // throws.
                        DataSource dataSources = form.DataSources;
                        UserDataSources dSources = dataSources.UserDataSources;

                        UserDataSource groupNameNDS = dSources.Item("CrsGNmDs");
                        UserDataSource groupTypeCDS = dSources.Item("CrsGTCDs");

                        try
                        {
                            groupNameNDS.ValueEx = "";
                            groupTypeCDS.ValueEx = "";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(groupTypeCDS);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(groupNameNDS);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dSources);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any exception, including one from CanDelete, cancels the delete.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// After a record loads, the document is filled from the form and LoadToFormAfterLoad
        /// writes its values back to the form.
        /// </summary>
        [LogDebug]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            try
            {
                form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IComplaintReason udo = (dynamic) UdoFactoryClass.CreateDocument("", ObjectTypes.CT_CRSN_CC_CC);
                    (udo as UIUDOBean).LoadFromForm(form, true);
                    (udo as UIUDOBean).LoadToFormAfterLoad(form);
                    // View mode is left as it is. Any other mode, such as add or update, is
                    // switched to OK mode.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                    {
                        form.Mode = BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception ex)
                {
                    // Load errors are only shown on the status bar and registered, since this
                    // handler has no event to cancel.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// The string comparison is exact and case-sensitive, so a form type that differs only in
        /// letter case is not handled.
        /// </summary>
        [LogDebug]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only forms of type DORBEFEN_ComplaintRsn are handled; for every other form type the
                // handlers here are not used.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_ComplaintRsn";
            }
            catch (Exception)
            {
                throw;
            }
        }

    }
}
