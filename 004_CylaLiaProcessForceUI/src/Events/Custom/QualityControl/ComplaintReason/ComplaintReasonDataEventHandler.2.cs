/*
 * Validates and refreshes complaint reason records as the form is added, updated, deleted and
 * loaded. Before add, update and delete, each handler builds a new complaint reason document from
 * the form's current values and asks it to validate. A failure cancels the event with a translated
 * message. Update is split across two events that share the tempForm and tempUdo fields. The
 * before handler fills them and keeps the form referenced, and the after handler writes the
 * document back and releases the form. Every other handler releases the COM objects it obtains in
 * a finally block.
 */
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.ComplaintReason;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ComplaintReason
{
    [EnableEvent("DORBEFEN_ComplaintRsn")]
    partial class ComplaintReasonDataEventHandler : ApplicationDataEvent
    {
        public ComplaintReasonDataEventHandler()
            : base()
        {
        }
        
        /// <summary>
        /// Copies the form into a fresh document, then calls LoadToFormBeforeAdd. A false result
        /// cancels the add and reports the document's ErrorDescription in the translated add error.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing suppresses redraws while the document reads and writes the form; the
                // finally block unfreezes the form even when validation throws.
                form.Freeze(true);
                IComplaintReason tempUdo;


                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ComplaintReasonType);
                ((tempUdo as UIUDOBean)).LoadFromForm(form, true);

                if (!((tempUdo as UIUDOBean)).LoadToFormBeforeAdd(form))
                {
                    base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
                }

            }
            catch (System.Exception ex)
            {

                // A thrown exception blocks the add exactly like a false validation result, and it
                // is also registered with the exception handler.
                base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
           }
            finally
            {
                form.Freeze(false);
                // The form is released here, so the CurrentForm reference in businessObjectInfo is
                // not used again by this handler.
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Runs after a successful add: enables the CustCbx, SuppCbx and IntCbx items again and
        /// sets both user data sources CrsGNmDs and CrsGTCDs to an empty value.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
           var items = form.Items;
            var custCbx = items.Item("CustCbx");
            var suppCbx = items.Item("SuppCbx");
            var intCbx = items.Item("IntCbx");
            var dataSources = form.DataSources;
            var userDataSources = dataSources.UserDataSources;
            var crsGNmDs = userDataSources.Item("CrsGNmDs");
            var crsGTCDs = userDataSources.Item("CrsGTCDs");

            try
            {
                form.Freeze(true);
                custCbx.Enabled = true;
                suppCbx.Enabled = true;
                intCbx.Enabled = true;
                crsGNmDs.ValueEx = "";
                crsGTCDs.ValueEx = "";
            }
            finally
            {
                form.Freeze(false);
                // Objects are released in the reverse order they were obtained, so children go
                // before the collections and the form they came from.
                Memory.ReleaseComObject(crsGTCDs);
                Memory.ReleaseComObject(crsGNmDs);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSources);
                Memory.ReleaseComObject(intCbx);
                Memory.ReleaseComObject(suppCbx);
                Memory.ReleaseComObject(custCbx);
                Memory.ReleaseComObject(items);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Unlike the add handler, this one neither freezes nor releases the form on success. It
        /// stores the form and document in fields so OnFormDataUpdateAfter can reuse them. On
        /// failure it releases tempForm at once.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                this.tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ComplaintReasonType);
                ((tempUdo as UIUDOBean)).LoadFromForm(tempForm, true);

                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    // The update is cancelled with the document's ErrorDescription; tempForm is
                    // released right after, because the after handler will not be reached for this
                    // update.
                    base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    Memory.ReleaseComObject(tempForm);
                }
            }
            catch (System.Exception ex)
            {
                base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                Memory.ReleaseComObject(tempForm);

                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Depends on OnFormDataUpdateBefore having set tempForm and tempUdo. It pushes the
        /// validated document back to the form with LoadToForm.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {


            // This method does not freeze tempForm first; the unfreeze below runs on both the
            // success and error paths, and the finally block releases it.
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (System.Exception ex)
            {
                tempForm.Freeze(false);
                // Errors here are shown on the status bar and registered; the handler does not
                // call SetBubbleEvent.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// Delete is refused with a translated message when the document's CanDelete returns false.
        /// Otherwise the two user data sources are emptied before the delete continues.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IComplaintReason tempUdo;

                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ComplaintReasonType);
                ((tempUdo as UIUDOBean)).LoadFromForm(form, true);
                if (!(tempUdo.CanDelete()))
                {
                    base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    // Returning inside the try still runs the outer finally, so the form is
                    // unfrozen and released on this path too.
                    return;
                }
                else
                {
                    // These data source objects are released in their own inner finally, so they
                    // are freed even if setting a value throws.
                    var dataSources = form.DataSources;
                    var userDataSources = dataSources.UserDataSources;
                    var crsGNmDs = userDataSources.Item("CrsGNmDs");
                    var crsGTCDs = userDataSources.Item("CrsGTCDs");
                    try
                    {
                        crsGNmDs.ValueEx = "";
                        crsGTCDs.ValueEx = "";
                    }
                    finally
                    {
                        Memory.ReleaseComObject(crsGTCDs);
                        Memory.ReleaseComObject(crsGNmDs);
                        Memory.ReleaseComObject(userDataSources);
                        Memory.ReleaseComObject(dataSources);
                    }
                }
            }
            catch (System.Exception ex)
            {
                base.SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// After a record loads, LoadToFormAfterLoad lets the document write its derived values
        /// into the form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IComplaintReason tempUdo;


                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ComplaintReasonType);
                ((tempUdo as UIUDOBean)).LoadFromForm(form, true);
                (tempUdo as UIUDOBean).LoadToFormAfterLoad(form);
                // A form in view mode is left as it is; every other mode, for example add or
                // update, is set to OK mode.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (System.Exception ex)
            {
                // Load errors are only displayed and registered; the load itself is not cancelled.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// Only events from forms whose FormTypeEx equals the same string given in the EnableEvent
        /// attribute are handled; any other form type returns false.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ComplaintRsn";
        }
    }
}
