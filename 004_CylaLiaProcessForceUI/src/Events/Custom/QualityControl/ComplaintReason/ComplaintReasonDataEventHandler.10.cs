/*
 * Handles data events of the complaint reason form. Before an add, update or delete, it builds a
 * complaint reason object from the form through UdoFactoryClass. That object's result either lets
 * the operation go ahead or cancels it through SetBubbleEvent with a translated message. After an
 * add, update or load, it refreshes form controls and values. An update is split across two calls:
 * OnFormDataUpdateBefore stores the form and object in tempForm and tempUdo, and
 * OnFormDataUpdateAfter reads them, so the Before call must run first. HandleEvent limits
 * processing to forms whose FormTypeEx is DORBEFEN_ComplaintRsn.
 */
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl.ComplaintReason;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using System;
using CylaLia.Core.Exceptions;
namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ComplaintReason
{
    [EnableEvent("DORBEFEN_ComplaintRsn")]
    internal partial class ComplaintReasonDataEventHandler : ApplicationDataEvent
    {

        public ComplaintReasonDataEventHandler() : base() { }
        /// <summary>
        /// Runs before a new complaint reason is saved. It cancels the add when LoadToFormBeforeAdd
        /// returns false or when any step throws, and shows the translated add error with the
        /// reason.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            try
            {
                // This is read before the inner try, so a failure here skips the finally block and
                // reaches the outer catch, which rethrows it unchanged.
                form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    // The factory is called with an empty first argument and the complaint reason
                    // object type, and the result is filled from the form's current values before
                    // it is checked.
                    IComplaintReason complaintReasonUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_ComplaintRsn);
                    (complaintReasonUdo as UIUDOBean).LoadFromForm(form, true);
                    if (!((complaintReasonUdo as UIUDOBean).LoadToFormBeforeAdd(form)))
                    {
                        // SetBubbleEvent(false, ...) stops the add, and the object's
                        // ErrorDescription supplies the detail in the translated message.
                        SetBubbleEvent(false, Translation.GetTranslatedMessage(Messages.DORBEFEN_ProcessForceForm_AddError, complaintReasonUdo.ErrorDescription));
                    }
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage(Messages.DORBEFEN_ProcessForceForm_AddError, ex.Message));
                    // The exception is logged as well as shown, while the add is cancelled on the
                    // line above.
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    // Runs on both the success and failure paths, so the form is unfrozen and its
                    // COM reference released even after a cancelled add.
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                    form = null;
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// After a successful add, re-enables the CustCbx, SuppCbx and IntCbx check boxes and
        /// empties the CrsGNmDs and CrsGTCDs user data sources.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            try
            {
                form = businessObjectInfo.CurrentForm;
                // Each COM object taken from the form is kept in a local so the finally block can
                // release it. They are fetched before the try, so an item ID that is not found
                // throws before the form is frozen.
                var items = form.Items;
                var customerCheckBoxItem = items.Item("CustCbx");
                var supplierCheckBoxItem = items.Item("SuppCbx");
                var couseGTCheckBoxItem = items.Item("IntCbx");
                var dataSources = form.DataSources;
                var userDataSources = dataSources.UserDataSources;
                var couseGTNmDataSource = userDataSources.Item("CrsGNmDs");
                var couseGTCdDataSource = userDataSources.Item("CrsGTCDs");
                // There is no catch here, so errors inside the try propagate to the caller once
                // cleanup has run.
                try
                {
                    form.Freeze(true);
                    customerCheckBoxItem.Enabled = true;
                    supplierCheckBoxItem.Enabled = true;
                    couseGTCheckBoxItem.Enabled = true;
                    couseGTNmDataSource.ValueEx = "";
                    couseGTCdDataSource.ValueEx = "";
                }
                finally
                {
                    form.Freeze(false);
                    // Objects are released in reverse order of acquisition: child objects first,
                    // then the collections and the form that produced them.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(couseGTCdDataSource);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(couseGTNmDataSource);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(couseGTCheckBoxItem);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(supplierCheckBoxItem);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(customerCheckBoxItem);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                    customerCheckBoxItem = null;
                    items = null;
                    supplierCheckBoxItem = null;
                    couseGTCheckBoxItem = null;
                    dataSources = null;
                    userDataSources = null;
                    couseGTNmDataSource = null;
                    couseGTCdDataSource = null;
                    form = null;
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// Checks an update before it is written. It builds the object from the form and cancels
        /// with the translated update error when LoadToFormBeforeUpdate returns false or anything
        /// throws.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // These are fields rather than locals because OnFormDataUpdateAfter reuses this
                // form and object.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_ComplaintRsn);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!((tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm)))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage(Messages.DORBEFEN_ProcessForceForm_UpdateError, tempUdo.ErrorDescription));
                    // The form is released here only when the update is cancelled. On success the
                    // reference stays in tempForm for OnFormDataUpdateAfter, which releases it.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage(Messages.DORBEFEN_ProcessForceForm_UpdateError, ex.Message));
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Completes the update with the tempForm and tempUdo stored by OnFormDataUpdateBefore, so
        /// it depends on that call having run for the same form. It writes the object's values back
        /// into the form through LoadToForm.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                // Unlike the Before handlers, errors here are shown on the status bar and logged,
                // without calling SetBubbleEvent.
                StatusBarTools.DisplayErrorMessage(Messages.DORBEFEN_ProcessForceForm_UpdateError, ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Releases tempForm on both paths, ending the hold taken in
                // OnFormDataUpdateBefore. The field itself is not cleared.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }

        }

        /// <summary>
        /// Blocks deletion when the object's CanDelete returns false and shows the translated
        /// cannot-delete message. Otherwise it clears the CrsGNmDs and CrsGTCDs user data sources
        /// and lets the delete go ahead.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            try
            {
                form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IComplaintReason complaintReasonUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_ComplaintRsn);
                    (complaintReasonUdo as UIUDOBean).LoadFromForm(form, true);
                    // CanDelete is reached through the IUDOBean interface, while loading used the
                    // UIUDOBean cast.
                    if (!((IUDOBean)complaintReasonUdo).CanDelete())
                    {
                        SetBubbleEvent(false, Translation.GetTranslatedMessage(Messages.DORBEFEN_QualityControl_DataCannotBeDeleted));
                    }
                    else
                    {
                        var dataSources = form.DataSources;
                        var userDataSources = dataSources.UserDataSources;
                        var couseGTNmDataSource = userDataSources.Item("CrsGNmDs");
                        var couseGTCdDataSource = userDataSources.Item("CrsGTCDs");
                        try
                        {
                            couseGTNmDataSource.ValueEx = "";
                            couseGTCdDataSource.ValueEx = "";
                        }
                        finally
                        {
                            // Released in reverse order of acquisition, before the outer finally
                            // releases the form itself.
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(couseGTCdDataSource);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(couseGTNmDataSource);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                            dataSources = null;
                            userDataSources = null;
                            couseGTNmDataSource = null;
                            couseGTCdDataSource = null;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while checking or clearing cancels the delete with the
                    // translated delete error and logs the exception.
                    SetBubbleEvent(false, Translation.GetTranslatedMessage(Messages.DORBEFEN_ProcessForceForm_DeleteError, ex.Message));
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }
                finally
                {
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                    form = null;
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// After a record is loaded into the form, lets the object rebuilt from the form adjust the
        /// form through LoadToFormAfterLoad, then sets the form mode. Errors are shown on the
        /// status bar and logged, not rethrown.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            try
            {
                form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IComplaintReason complaintReasonUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.DORBEFEN_ComplaintRsn);
                    (complaintReasonUdo as UIUDOBean).LoadFromForm(form, true);
                    (complaintReasonUdo as UIUDOBean).LoadToFormAfterLoad(form);
                    // View mode is kept, and any other mode, for example update mode, is set to OK
                    // mode.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                        form.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (Exception exc)
                {
                    StatusBarTools.DisplayErrorMessage(Messages.DORBEFEN_ProcessForceForm_LoadError, exc.Message);
                    ExceptionHandler.RegisterError(exc.Message, true, exc);
                }
                finally
                {
                    form.Freeze(false);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                    form = null;
                }
            }
            catch (Exception ex)
            {
                throw;
            }

        }

        /// <summary>
        /// Lets this handler process an event only when the form's FormTypeEx is exactly
        /// DORBEFEN_ComplaintRsn. The string comparison is ordinal and case-sensitive.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ComplaintRsn";
        }
    }
}
