/*
 * Routes the data events of one form type (add, update, delete and load) through a
 * complaint-reason business object built from the form's current values. Each before-handler fills
 * a new object from the form and lets it check or adjust the form. If the object reports failure
 * or anything throws, the handler cancels the event with a translated message. Update is split
 * over two events: OnFormDataUpdateBefore stores the form and object in fields, and
 * OnFormDataUpdateAfter reloads the form from that pair and releases it, so it depends on the
 * before-event having run first. The add, delete and load handlers freeze the form while working
 * and unfreeze it and release their COM references in finally blocks.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.ComplaintReason;
using PostSharp.Patterns.Diagnostics;
using System;
using CylaLia.Core.Translations;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ComplaintReason
{
    [EnableEvent("DORBEFEN_ComplaintRsn")]
    partial class ComplaintReasonDataEventHandler : ApplicationDataEvent
    {

        public ComplaintReasonDataEventHandler()
        {
        }

        [Log]
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            // This form reference is released in finally on every path, so nothing may use it
            // after the method returns.
            SAPbouiCOM.Form originalForm = businessObjectInfo.CurrentForm;
            try
            {
                originalForm.Freeze(true);

                // The object is created for this event only, filled from the form's current
                // values, and not kept afterwards.
                IComplaintReason tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ComplaintReason);
                (tempUdo as UIUDOBean).LoadFromForm(originalForm, true);
                // A false result cancels the add through SetBubbleEvent(false, ...), putting the
                // object's ErrorDescription into the translated message.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeAdd(originalForm))
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                // Exceptions also cancel the add, so an add never goes ahead when validation
                // failed part way.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                originalForm.Freeze(false);
                Memory.ReleaseComObject(originalForm);
            }
        }

        [Log]
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form objectForm = businessObjectInfo.CurrentForm;
            // The items, the three combo boxes and the data sources fetched here are released in
            // finally in the reverse order they were fetched, with the form released last.
            SAPbouiCOM.Items items = objectForm.Items;

            SAPbouiCOM.Item customerTypeCBox = items.Item("CustCbx");
            SAPbouiCOM.Item vendorTypeCBox = items.Item("SuppCbx");
            SAPbouiCOM.Item internalTypeCBox = items.Item("IntCbx");

            SAPbouiCOM.DataSource dataSource = objectForm.DataSources;
            SAPbouiCOM.UserDataSources udSources = dataSource.UserDataSources;

            SAPbouiCOM.UserDataSource udsCounterName = udSources.Item("CrsGNmDs");
            SAPbouiCOM.UserDataSource udsCounterTotalCount = udSources.Item("CrsGTCDs");
            // There is no catch, so an exception here still unfreezes and releases everything and
            // then propagates to the caller.
            try
            {
                objectForm.Freeze(true);

                // After a successful add, the three type combo boxes are enabled again.
                customerTypeCBox.Enabled = true;
                vendorTypeCBox.Enabled = true;
                internalTypeCBox.Enabled = true;

                // Both counter user data sources are cleared after the add.
                udsCounterName.ValueEx = "";
                udsCounterTotalCount.ValueEx = "";
            }
            finally
            {
                objectForm.Freeze(false);
                Memory.ReleaseComObject(udsCounterTotalCount);
                Memory.ReleaseComObject(udsCounterName);
                Memory.ReleaseComObject(udSources);
                Memory.ReleaseComObject(dataSource);
                Memory.ReleaseComObject(internalTypeCBox);
                Memory.ReleaseComObject(vendorTypeCBox);
                Memory.ReleaseComObject(customerTypeCBox);
                Memory.ReleaseComObject(items);
                Memory.ReleaseComObject(objectForm);
            }
        }

        [Log]
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // The form and UDO are kept in fields because OnFormDataUpdateAfter reloads from
                // this same pair; this handler does not freeze the form and releases it only when
                // the update is cancelled, so otherwise the pair outlives the event.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ComplaintReason);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                // When the update is cancelled, the form reference is released here; on success it
                // stays in the field for OnFormDataUpdateAfter to release.
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm)) 
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    Memory.ReleaseComObject(tempForm);
                } 
            }
            catch (Exception ex)
            {
                // Any exception cancels the update the same way and releases the stored form.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                Memory.ReleaseComObject(tempForm);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        [Log]
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                // Unfreezes on success and again in the catch, since the finally here only
                // releases the form.
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                // Unlike the before-handlers, this one cannot cancel anything, so errors are only
                // shown on the status bar and logged.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Releases the form reference stored by OnFormDataUpdateBefore, whether or not
                // reloading succeeded.
                Memory.ReleaseComObject(tempForm);
            }
        }

        [Log]
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form originalForm = businessObjectInfo.CurrentForm;
            try
            {
                originalForm.Freeze(true);
                IComplaintReason tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ComplaintReason);
                (tempUdo as UIUDOBean).LoadFromForm(originalForm, true);
                // A refused deletion cancels the event with a fixed message and returns early; the
                // outer finally still unfreezes and releases the form.
                if (!tempUdo.CanDelete()) 
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    return;
                }

                // The counter data sources are cleared only once deletion is allowed, and the
                // inner finally releases them before the form is released.
                SAPbouiCOM.DataSource dataSource = originalForm.DataSources;
                SAPbouiCOM.UserDataSources udSource = dataSource.UserDataSources;
                SAPbouiCOM.UserDataSource udsCounterName = udSource.Item("CrsGNmDs");
                SAPbouiCOM.UserDataSource udsCounterTotalCount = udSource.Item("CrsGTCDs");
                try
                {
                    udsCounterName.ValueEx = "";
                    udsCounterTotalCount.ValueEx = "";
                }
                finally
                {
                    Memory.ReleaseComObject(udsCounterTotalCount);
                    Memory.ReleaseComObject(udsCounterName);
                    Memory.ReleaseComObject(udSource);
                    Memory.ReleaseComObject(dataSource);
                }
            }
            catch (Exception ex)
            {
                // Exceptions from loading, the CanDelete check or clearing the counters all cancel
                // the delete.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                originalForm.Freeze(false);
                Memory.ReleaseComObject(originalForm);
            }
        }

        [Log]
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form originalForm = businessObjectInfo.CurrentForm;
            try
            {
                originalForm.Freeze(true);

                IComplaintReason tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.ComplaintReason);
                (tempUdo as UIUDOBean).LoadFromForm(originalForm, true);
                (tempUdo as UIUDOBean).LoadToFormAfterLoad(originalForm);
                // A form in view mode keeps that mode. Any other mode is reset to OK mode after
                // LoadToFormAfterLoad has written to the form.
                if (originalForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                {
                    originalForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                // Load errors cannot cancel the load, so they are only shown on the status bar and
                // logged.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                originalForm.Freeze(false);
                Memory.ReleaseComObject(originalForm);
            }
        }

        [Log]
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Events are handled only when FormTypeEx exactly equals the type named in the
            // EnableEvent attribute. Any other value, including one that differs only in case,
            // returns false.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ComplaintRsn";
        }
    }
}
