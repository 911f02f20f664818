/*
 * Handles data events for complaint-reason forms. Before add, update and delete it builds a
 * temporary document, fills it from the form, and cancels the event through SetBubbleEvent(false)
 * with a translated message when the document rejects it. After add and after load it resets or
 * refills the form. Updates are split over two calls that share the tempForm and tempUdo fields,
 * so OnFormDataUpdateBefore must run before OnFormDataUpdateAfter. Most handlers freeze the form
 * and then unfreeze and release it in finally.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.ComplaintReason;
using PostSharp.Patterns.Diagnostics;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ComplaintReason
{
    [EnableEvent("DORBEFEN_ComplaintRsn")]
    partial class ComplaintReasonDataEventHandler : ApplicationDataEvent
    {
        public ComplaintReasonDataEventHandler() : base()
        {
        }

        /// <summary>
        /// Cancels the add when LoadToFormBeforeAdd returns false, using the document's
        /// ErrorDescription in the message. Any exception also cancels the add and is registered
        /// with the exception handler.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing happens inside the try, so the finally always unfreezes, even when
                // creating or loading the document throws.
                form.Freeze(true);

                // A new document of the complaint-reason object type is created on each call, and
                // it is not kept after this method returns.
                IComplaintReason tempUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.ComplaintReason);
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean)
                    .LoadFromForm(form: form);
                // LoadToFormBeforeAdd receives the form and can write to it before the add goes
                // ahead. A false result is treated as a rejection.
                if (!(tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(form))
                    this.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
            }
            catch (System.Exception ex)
            {
                this.SetBubbleEvent(false,
                    CylaLia.Core.Translations.Translation
                    .GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // The form reference is released here, so nothing after this point may touch it.
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// After a successful add, re-enables the three combo boxes and sets both user data sources
        /// to empty strings. There is no catch, so an exception propagates once the finally has
        /// run.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            var items = form.Items;
            var custCbx = items.Item("CustCbx");
            var suppCbx = items.Item("SuppCbx");
            var intCbx = items.Item("IntCbx");
            var datasources = form.DataSources;
            var userSources = datasources.UserDataSources;
            var crsGNmDs = userSources.Item("CrsGNmDs");
            var crsGTCDs = userSources.Item("CrsGTCDs");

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
                // Objects are released in the reverse order they were fetched, data sources before
                // their collections and items before the form.
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(crsGTCDs);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(crsGNmDs);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userSources);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(datasources);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(intCbx);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(suppCbx);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(custCbx);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(items);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }

        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and UDO are kept in fields so that OnFormDataUpdateAfter can reload the
                // same instance; this handler does not freeze the form and releases it only when
                // the update is cancelled, and the after-handler only unfreezes it.
                tempForm = businessObjectInfo.CurrentForm;
                // The document is stored in the tempUdo field rather than a local, because
                // OnFormDataUpdateAfter calls LoadToForm on this same instance.
                tempUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.ComplaintReason);
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean)
                    .LoadFromForm(form: tempForm);
                // When the document rejects the update, the message carries its ErrorDescription
                // and the stored form is released. The fields still hold their references
                // afterwards.
                if (!(tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    this.SetBubbleEvent(false, CylaLia.Core.Translations.Translation
                        .GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                }
            }
            catch (System.Exception ex)
            {
                this.SetBubbleEvent(false,
                    CylaLia.Core.Translations.Translation
                    .GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                // The form is released before the error is registered, so the release happens even
                // if registering throws.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }
        /// <summary>
        /// Writes the document prepared in OnFormDataUpdateBefore back into the form held in
        /// tempForm. Failures only show a status-bar error, because the update cannot be cancelled
        /// at this point.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (System.Exception ex)
            {
                // Unfreezing is repeated in the catch because the finally block only releases the
                // form; without it a failed reload would leave the form frozen.
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // This finally releases the form kept since OnFormDataUpdateBefore, whether or not
                // the reload succeeded.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }
        /// <summary>
        /// Deletion is allowed only when CanDelete on the loaded document returns true. In that
        /// case the two user data sources are set to empty strings. Otherwise the delete is
        /// cancelled with a message that takes no arguments, and exceptions cancel it with the
        /// error text.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);
                IComplaintReason tempUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.ComplaintReason);
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean)
                    .LoadFromForm(form: form);
                if (tempUdo.CanDelete())
                {
                    // These data-source objects are fetched only on the allowed branch, so the
                    // inner finally releases them there. The outer finally then handles the form.
                    var datasources = form.DataSources;
                    var userSources = datasources.UserDataSources;
                    var crsGNmDs = userSources.Item("CrsGNmDs");
                    var crsGTCDs = userSources.Item("CrsGTCDs");

                    try
                    {
                        crsGNmDs.ValueEx = "";
                        crsGTCDs.ValueEx = "";
                    }
                    finally { 
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(crsGTCDs);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(crsGNmDs);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(datasources);
                    }
                }
                else
                    this.SetBubbleEvent(false,
                        CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
            }
            catch (System.Exception ex)
            {
                this.SetBubbleEvent(false,
                    CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// After a record loads, the document is read from the form and LoadToFormAfterLoad writes
        /// its values back into the same form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            var form = businessObjectInfo.CurrentForm;
            try
            {
                form.Freeze(true);

                IComplaintReason tempUdo = UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.ComplaintReason);
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(form: form);
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(form: form);
                // A form in view mode keeps its mode. Every other mode, such as update mode, is
                // set to OK mode after the values are written.
                if (form.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                    form.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
            }
            catch (System.Exception ex)
            {
                // Load errors go to the status bar instead of SetBubbleEvent, and the finally
                // still unfreezes and releases the form.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                form.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(form);
            }
        }
        /// <summary>
        /// Only events from forms whose type is DORBEFEN_ComplaintRsn are handled here.
        /// </summary>
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            // The comparison is exact and case-sensitive, so any other form type returns false.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ComplaintRsn";
        }
    }
}
