/*
 * Handles the data events of forms of type DORBEFEN_ComplaintRsn, using a complaint reason
 * document from UdoFactoryClass as the go-between. Before add, update and delete, and after load,
 * it reads the form into a new document, then lets that document validate the data or write values
 * back. A failure reported by the document, or an exception, cancels the event through
 * SetBubbleEvent or is shown on the status bar. Update spans two events: OnFormDataUpdateBefore
 * stores the form and document in the fields tempForm and tempUdo, and OnFormDataUpdateAfter reads
 * them, so they must run in that order.
 */
using System;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Documents.QualityControl.ComplaintReason;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ComplaintReason
{
    [EnableEvent("DORBEFEN_ComplaintRsn")]
    partial class ComplaintReasonDataEventHandler : ApplicationDataEvent
    {
        #region --- Constructors ---
        public ComplaintReasonDataEventHandler()
        {

        }
        #endregion

        #region --- Methods ---
        /// <summary>
        /// Builds a document from the current form contents and asks it to prepare the form for
        /// adding; cancels the add when it refuses.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    // Freezing stops the form from redrawing while the document reads and writes
                    // its items; the finally block always unfreezes it.
                    form.Freeze(true);

                    IComplaintReason tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ComplaintReason);
                    (tempUdo as UIUDOBean).LoadFromForm(form, true);

                    // A false result cancels the add, and the document's own ErrorDescription is
                    // placed inside the translated add-error message.
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(form))
                    {
                        SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", (tempUdo as IComplaintReason).ErrorDescription));
                    }
                }
                catch (Exception ex)
                {
                    // An exception also cancels the add, so a check that fails part way never lets
                    // the record be saved.
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                    ExceptionHandler.RegisterError(ex.Message, showMsgBox: true, ex);
                }
                finally
                {
                    // Runs on success, refusal and exception alike, so the form is never left
                    // frozen and its COM reference is always released.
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
        /// Prepares the form for the next entry after a successful add: it re-enables the three
        /// combo boxes and clears the user data sources CrsGNmDs and CrsGTCDs.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                var boItems = form.Items;
                var custCbx = boItems.Item("CustCbx");
                var suppCbx = boItems.Item("SuppCbx");
                var intCbx = boItems.Item("IntCbx");
                var dataSources = form.DataSources;
                var userDataSources = dataSources.UserDataSources;
                var custName = userDataSources.Item("CrsGNmDs");
                var custTCode = userDataSources.Item("CrsGTCDs");
                try
                {
                    form.Freeze(true);
                    custCbx.Enabled = true;
                    suppCbx.Enabled = true;
                    intCbx.Enabled = true;
                    custName.ValueEx = "";
                    custTCode.ValueEx = "";
                }
                finally
                {
                    // The objects are released in reverse order of acquisition, the data sources
                    // and items before the collections and the form that supplied them.
                    form.Freeze(false);
                    Memory.ReleaseComObject(custTCode);
                    Memory.ReleaseComObject(custName);
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(dataSources);
                    Memory.ReleaseComObject(intCbx);
                    Memory.ReleaseComObject(suppCbx);
                    Memory.ReleaseComObject(custCbx);
                    Memory.ReleaseComObject(boItems);
                    Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Unlike the add and delete handlers, this one keeps the form and document in the class
        /// fields so that OnFormDataUpdateAfter can write the document back to the same form.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    tempForm = businessObjectInfo.CurrentForm;
                    tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ComplaintReason);
                    (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);

                    // A false result from LoadToFormBeforeUpdate cancels the update with the
                    // document's ErrorDescription in the translated message.
                    if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    {
                        SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", (tempUdo as IComplaintReason).ErrorDescription));
                        // Only the failure paths release tempForm here; on success the reference
                        // is kept for OnFormDataUpdateAfter, which releases it.
                        Memory.ReleaseComObject(tempForm);
                    }
                }
                catch (Exception ex)
                {
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                    Memory.ReleaseComObject(tempForm);
                    ExceptionHandler.RegisterError(ex.Message, showMsgBox: true, ex);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// This relies on tempForm and tempUdo set by OnFormDataUpdateBefore for the same update.
        /// The form is unfrozen on both the success and the error path, and it is released here
        /// once the update is done.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                try
                {
                    (tempUdo as UIUDOBean).LoadToForm(tempForm);
                    tempForm.Freeze(false);
                }
                catch (Exception ex)
                {
                    tempForm.Freeze(false);
                    // This event comes after the update has run, so the error goes to the status
                    // bar and the registered error log rather than through SetBubbleEvent.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, showMsgBox: true, ex);
                }
                finally
                {
                    Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Lets the document decide whether the record may be deleted; when it may, the two user
        /// data sources are cleared before the delete goes ahead.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);

                    IComplaintReason tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ComplaintReason);
                    (tempUdo as UIUDOBean).LoadFromForm(form, true);

                    // When CanDelete returns false the delete is cancelled with a fixed translated
                    // message; no document error text is added here.
                    if (!tempUdo.CanDelete())
                    {
                        SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    }
                    else
                    {
                        // The user data sources are cleared only on the allowed path, so a refused
                        // delete leaves the shown values untouched.
                        var dataSources = form.DataSources;
                        var userDataSources = dataSources.UserDataSources;
                        var custName = userDataSources.Item("CrsGNmDs");
                        var custTCode = userDataSources.Item("CrsGTCDs");
                        try
                        {
                            custName.ValueEx = "";
                            custTCode.ValueEx = "";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(custTCode);
                            Memory.ReleaseComObject(custName);
                            Memory.ReleaseComObject(userDataSources);
                            Memory.ReleaseComObject(dataSources);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // An exception anywhere in the check cancels the delete, so a record is not
                    // removed when its check could not finish.
                    SetBubbleEvent(false, Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                    ExceptionHandler.RegisterError(ex.Message, showMsgBox: true, ex);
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
        /// Copies the freshly loaded record into a document and lets it fill the form's extra
        /// fields through LoadToFormAfterLoad.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                var form = businessObjectInfo.CurrentForm;
                try
                {
                    form.Freeze(true);
                    IComplaintReason tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ComplaintReason);
                    (tempUdo as UIUDOBean).LoadFromForm(form, true);

                    (tempUdo as UIUDOBean).LoadToFormAfterLoad(form);
                    // Writing values into the form can mark it as changed, so the mode is reset to
                    // OK, which shows the loaded record as unmodified; a form in view mode keeps
                    // that mode.
                    if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    {
                        form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                    }
                }
                catch (Exception ex)
                {
                    // A load error is reported on the status bar and logged; the record itself
                    // stays loaded.
                    StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                    ExceptionHandler.RegisterError(ex.Message, showMsgBox: true, ex);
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
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Only forms whose FormTypeEx equals DORBEFEN_ComplaintRsn, the same type named in
                // the EnableEvent attribute, are passed to the handlers above; any other form type
                // returns false.
                return businessObjectInfo.FormTypeEx == "DORBEFEN_ComplaintRsn";
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion
    }
}
