/*
 * Handles the data events of the form whose FormTypeEx is DORBEFEN_ComplaintRsn, as HandleEvent
 * checks. The add, update and delete before-events each create a fresh complaint reason document
 * from the factory and fill it from the form. For add and update, the document then validates or
 * rewrites the form, and a false result or an exception cancels the action through SetBubbleEvent
 * with a translated message. Update spans two calls: OnFormDataUpdateBefore stores the form and
 * document in the shared fields tempForm and tempUdo, and OnFormDataUpdateAfter reads and releases
 * them. COM objects taken from the form are released in finally blocks, and most handlers freeze
 * the form while changing it.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.QualityControl.ComplaintReason;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;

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
        /// Checks a new record before it is saved. The document is filled from the form, then
        /// LoadToFormBeforeAdd decides whether the add may go on; if it returns false, its
        /// ErrorDescription becomes the cancel message. The form is unfrozen and released in
        /// finally whatever happens.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form;
            form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IComplaintReason udo = UdoFactoryClass.CreateDocument("", ObjectTypes.ComplaintReason);
                (udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form, true);
                if (!(udo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", udo.ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                // The exception both becomes the cancel message and is registered with the
                // exception handler.
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// After a successful add, resets the form for the next entry: the items CustCbx, SuppCbx
        /// and IntCbx are enabled again, and the user data sources CrsGNmDs and CrsGTCDs are
        /// cleared.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form;
            form = businessObjectInfo.CurrentForm;
            // All items and data sources are looked up before the try, so a failed lookup throws
            // before Freeze is called; this method has no catch.
            var items = form.Items;
            var custItem = items.Item("CustCbx");
            var suppItem = items.Item("SuppCbx");
            var intItem = items.Item("IntCbx");
            var dataSources = form.DataSources;
            var userDataSources = dataSources.UserDataSources;
            var cGroupNmDs = userDataSources.Item("CrsGNmDs");
            var cGroupTCDs = userDataSources.Item("CrsGTCDs");
            try
            {
                form.Freeze(true);
                custItem.Enabled = true;
                suppItem.Enabled = true;
                intItem.Enabled = true;
                cGroupNmDs.ValueEx = "";
                cGroupTCDs.ValueEx = "";
            }
            finally {
                form.Freeze(false);
                // Released in reverse order of acquisition: each child before the collection it
                // came from, and the form last.
                Memory.ReleaseComObject(cGroupTCDs);
                Memory.ReleaseComObject(cGroupNmDs);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSources);
                Memory.ReleaseComObject(intItem);
                Memory.ReleaseComObject(suppItem);
                Memory.ReleaseComObject(custItem);
                Memory.ReleaseComObject(items);
                Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// Fills a document from the form and keeps both in tempForm and tempUdo for
        /// OnFormDataUpdateAfter. On success the form is not released here because the after-event
        /// still uses it; when LoadToFormBeforeUpdate rejects the update or an exception occurs,
        /// the form is released at once.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = (IComplaintReason)UdoFactoryClass.CreateDocument("", ObjectTypes.ComplaintReason);
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                Memory.ReleaseComObject(tempForm);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// This relies on OnFormDataUpdateBefore having set tempForm and tempUdo first; nothing
        /// here creates them. The form is unfrozen in both branches and released once the update
        /// is done.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            // LoadToForm writes the document held since the before-event back onto the form.
            try
            {
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                // Freeze(false) is repeated here because the call in the try is skipped when
                // LoadToForm throws.
                tempForm.Freeze(false);
                // The after-event reports errors on the status bar instead of through
                // SetBubbleEvent.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// Asks the document whether the record may be deleted. If CanDelete is false, the delete
        /// is cancelled, and the early return still passes through finally, so the form is unfrozen
        /// and released. Otherwise CrsGNmDs and CrsGTCDs are cleared before the delete proceeds.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form;
            form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IComplaintReason ComplaintReason = UdoFactoryClass.CreateDocument("", ObjectTypes.ComplaintReason);
                (ComplaintReason as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form, true);
                if (!ComplaintReason.CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    return;
                }
                var dataSources = form.DataSources;
                var userDataSources = dataSources.UserDataSources;
                var cGroupNmDs = userDataSources.Item("CrsGNmDs");
                var cGroupTCDs = userDataSources.Item("CrsGTCDs");
                // The inner try releases the data source objects even when clearing fails; the
                // outer catch then cancels the delete.
                try
                {
                    cGroupNmDs.ValueEx = "";
                    cGroupTCDs.ValueEx = "";
                }
                finally {
                    Memory.ReleaseComObject(cGroupTCDs);
                    Memory.ReleaseComObject(cGroupNmDs);
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(dataSources);
                }

            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// After a record loads, the document is filled from the form and LoadToFormAfterLoad
        /// adjusts the form to match it; load errors are only shown on the status bar.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form form;
            form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IComplaintReason ComplaintReason = UdoFactoryClass.CreateDocument("", ObjectTypes.ComplaintReason);
                (ComplaintReason as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form, true);
                (ComplaintReason as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(form);
                // Any mode other than view mode is set to OK mode, so the freshly loaded record
                // does not appear changed; view mode is kept as it is.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(form);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // The == comparison is ordinal, so only an exact, case-sensitive match of
            // DORBEFEN_ComplaintRsn lets these handlers run.
            var res = businessObjectInfo.FormTypeEx == "DORBEFEN_ComplaintRsn";

            return res;
        }
    }
}
