/*
 * Handles the data events of the complaint reason form. Before add, update and delete, it builds a
 * complaint reason document from the form through UdoFactoryClass and cancels the action with a
 * translated message when that document rejects it. After add, after an allowed delete check and
 * after load, it resets or refreshes form controls. Update is split across two calls that share
 * tempForm and tempUdo, so OnFormDataUpdateBefore must run before OnFormDataUpdateAfter. COM
 * objects fetched from the form are released through Memory.ReleaseComObject once used, and the
 * form is frozen while it is changed.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ComplaintReason
{
    [EnableEvent("DORBEFEN_ComplaintRsn")]
    internal partial class ComplaintReasonDataEventHandler : ApplicationDataEvent
    {
        public ComplaintReasonDataEventHandler()
        {
        }

        /// <summary>
        /// Checks a new record before it is saved. The form's values are copied into a fresh
        /// complaint reason document, and LoadToFormBeforeAdd decides whether the add may go on; on
        /// false, the document's ErrorDescription is shown and the add is cancelled through
        /// SetBubbleEvent(false, ...).
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm;

            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                try
                {
                    // Freeze suspends redraw while the document reads and writes the form; the
                    // finally below unfreezes even when an exception occurs, so the form never
                    // stays locked.
                    tempForm.Freeze(true);

                    API.Documents.QualityControl.ComplaintReason.IComplaintReason tempUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.ComplaintReason);

                    (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm, true);

                    if (!(tempUdo as API.Core.UIUDOBean).LoadToFormBeforeAdd(tempForm))
                    {
                        SetBubbleEvent(false,
                            CylaLia.Core.Translations.Translation.GetTranslatedMessage(
                                "DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
                    }
                }
                catch (Exception e)
                {
                    // Any exception also cancels the add, so a failing check never lets the record
                    // through; the error is logged as well as shown.
                    SetBubbleEvent(false,
                        CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError",
                            e.Message));
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    tempForm.Freeze(false);

                    // The form reference was fetched from businessObjectInfo in this method and is
                    // not used after it, so it is released here.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception exception)
            {
                // Rethrows unchanged, keeping the original stack trace.
                throw;
            }
        }

        /// <summary>
        /// After a successful add, re-enables the customer, supplier and internal combo boxes and
        /// empties the two user data sources.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form form;
            Items items;
            Item customerCombo;
            Item supplierCombo;
            Item internalCombo;
            DataSource dbDataSources;
            UserDataSources userDataSources;
            UserDataSource customerCardUDS;
            UserDataSource employeeCardUDS;

            try
            {
                // All nine COM references are taken before the inner try so its finally can
                // release each one; if a lookup throws here, nothing is released and the exception
                // goes to the outer catch and is rethrown.
                form = businessObjectInfo.CurrentForm;
                items = form.Items;
                customerCombo = items.Item("CustCbx");
                supplierCombo = items.Item("SuppCbx");
                internalCombo = items.Item("IntCbx");
                dbDataSources = form.DataSources;
                userDataSources = dbDataSources.UserDataSources;
                customerCardUDS = userDataSources.Item("CrsGNmDs");
                employeeCardUDS = userDataSources.Item("CrsGTCDs");

                try
                {
                    form.Freeze(true);

                    customerCombo.Enabled = true;
                    supplierCombo.Enabled = true;
                    internalCombo.Enabled = true;

                    // Setting ValueEx to an empty string clears the values held in CrsGNmDs and
                    // CrsGTCDs.
                    customerCardUDS.ValueEx = "";
                    employeeCardUDS.ValueEx = "";
                }

                finally
                {
                    form.Freeze(false);

                    // Released in reverse order of retrieval, children before the objects they
                    // came from, ending with the form.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(employeeCardUDS);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(customerCardUDS);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dbDataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(internalCombo);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(supplierCombo);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(customerCombo);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Starts a two-step update: the form and a document loaded from it are kept in tempForm
        /// and tempUdo for OnFormDataUpdateAfter. If LoadToFormBeforeUpdate returns false or
        /// anything throws, the update is cancelled and tempForm is released here; otherwise it is
        /// released only after the update.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.ComplaintReason);

                (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm, true);

                if (!(tempUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false,
                        CylaLia.Core.Translations.Translation.GetTranslatedMessage(
                            "DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception e)
            {
                SetBubbleEvent(false,
                    CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError",
                        e.Message));
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
        }

        /// <summary>
        /// Runs after the save and relies on tempUdo and tempForm set by OnFormDataUpdateBefore;
        /// LoadToForm writes the document back into the form. Freeze(false) is called on both the
        /// success and error paths, and tempForm is released in finally in every case. Errors only
        /// reach the status bar and the error log, since the update has already happened.
        /// </summary>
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
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError",
                    e.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// Before a delete, asks the document built from the form whether CanDelete allows it; if
        /// not, the delete is cancelled with a translated message. If allowed, the two user data
        /// sources are cleared and released in their own finally, before the outer finally
        /// unfreezes and releases the form.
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

                    API.Documents.QualityControl.ComplaintReason.IComplaintReason tempUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.ComplaintReason);

                    (tempUdo as API.Core.UIUDOBean).LoadFromForm(form, true);

                    if (!tempUdo.CanDelete())
                    {
                        SetBubbleEvent(false,
                            CylaLia.Core.Translations.Translation.GetTranslatedMessage(
                                "DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    }
                    else
                    {
                        // These references are fetched only on the allowed path, so the blocked
                        // path acquires and releases nothing beyond the form.
                        var dbDataSources = form.DataSources;
                        var userDataSources = dbDataSources.UserDataSources;
                        var customerCardUDS = userDataSources.Item("CrsGNmDs");
                        var employeeCardUDS = userDataSources.Item("CrsGTCDs");
                        try
                        {
                            customerCardUDS.ValueEx = "";
                            employeeCardUDS.ValueEx = "";
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(employeeCardUDS);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(customerCardUDS);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dbDataSources);
                        }
                    }
                }
                catch (Exception e)
                {
                    SetBubbleEvent(false,
                        CylaLia.Core.Translations.Translation.GetTranslatedMessage(
                            "DORBEFEN_ProcessForceForm_DeleteError", e.Message));
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    form.Freeze(false);

                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception exception)
            {
                throw;
            }
        }

        /// <summary>
        /// After a record is loaded, the document reads the form and LoadToFormAfterLoad writes
        /// back into it.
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

                    API.Documents.QualityControl.ComplaintReason.IComplaintReason tempUdo = UdoFactoryClass.CreateDocument("", API.Core.ObjectTypes.ComplaintReason);

                    (tempUdo as API.Core.UIUDOBean).LoadFromForm(form, true);

                    (tempUdo as API.Core.UIUDOBean).LoadToFormAfterLoad(form);

                    // Writing values into a form in OK mode switches it to update mode; resetting
                    // to OK keeps the freshly loaded record from showing as changed, while view
                    // mode is left as it is.
                    if (form.Mode != BoFormMode.fm_VIEW_MODE)
                        form.Mode = BoFormMode.fm_OK_MODE;
                }
                catch (Exception e)
                {
                    // At this stage there is nothing left to cancel, so load errors are only shown
                    // on the status bar and logged.
                    CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError",
                        e.Message);
                    CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(e.Message, true, e);
                }
                finally
                {
                    form.Freeze(false);

                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Filters events to the complaint reason form: returns true only when FormTypeEx equals
        /// "DORBEFEN_ComplaintRsn", the same type named in the EnableEvent attribute, so keep the
        /// two strings in step.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                return businessObjectInfo.FormTypeEx == "DORBEFEN_ComplaintRsn";
            }
            catch (Exception e)
            {
                throw;
            }
        }
    }
}
