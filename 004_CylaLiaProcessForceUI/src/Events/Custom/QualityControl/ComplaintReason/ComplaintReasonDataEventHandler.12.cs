/*
 * Handles the data events of forms whose type is DORBEFEN_ComplaintRsn, with HandleEvent filtering
 * on that exact form type. Before add and update, a complaint reason object is created from the
 * factory and filled from the form. That object then adjusts the form, and the operation is
 * cancelled with a translated error when it returns false or throws. The update pair shares state:
 * OnFormDataUpdateBefore stores the form and object in fields, and OnFormDataUpdateAfter reads
 * them, so the before event must run first. The other handlers keep everything local and release
 * their COM wrappers in finally blocks.
 */
using CylaLia.Core.Translations;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.ComplaintReason;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.ComplaintReason
{
    /// <summary>
    /// The attribute string is the same form type that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_ComplaintRsn")]
    class ComplaintReasonDataEventHandler : ApplicationDataEvent
    {
        public ComplaintReasonDataEventHandler() : base() { }

        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops redraw while the object rewrites form values; the finally block
                // unfreezes and releases the form even when loading throws, so the form is not
                // left frozen.
                tempForm.Freeze(true);
                IComplaintReason tempUdo = UdoFactoryClass.CreateDocument(objectType: CylaLia.ProcessForce.API.Core.ObjectTypes.ProcessForceDocument_ComplaintReason);

                tempUdo.LoadFromForm(tempForm, true);
                // A false result means the object rejected the data; its ErrorDescription goes
                // into the translated add error, and the bubble event is set to false so the add
                // does not go ahead.
                if (tempUdo.LoadToFormBeforeAdd(tempForm) == false)
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
                }
            }
            catch (Exception exc)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", exc.Message));
                // The exception is both reported through the cancelled event and registered with
                // the shared exception handler.
                Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            finally
            {
                tempForm.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }

        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            // All COM wrappers are obtained before the try so the finally block can release each
            // one. They are released in exactly the reverse order of acquisition, from CrsGTCDs
            // back to the form.
            Items items = tempForm.Items;
            Item CustCbx = items.Item("CustCbx");
            Item SuppCbx = items.Item("SuppCbx");
            Item IntCbx = items.Item("IntCbx");

            DataSource dataSources = tempForm.DataSources;
            UserDataSources userDataSources = dataSources.UserDataSources;
            UserDataSource CrsGNmDs = userDataSources.Item("CrsGNmDs");
            UserDataSource CrsGTCDs = userDataSources.Item("CrsGTCDs");
            try
            {
                tempForm.Freeze(true);
                // After a successful add, the three checkboxes are enabled again and both user
                // data sources are set to empty strings.
                CustCbx.Enabled = true;
                SuppCbx.Enabled = true;
                IntCbx.Enabled = true;
                CrsGNmDs.ValueEx = "";
                CrsGTCDs.ValueEx = "";
            }
            finally
            {
                tempForm.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(CrsGTCDs);
                Core.DI.Tools.Memory.ReleaseComObject(CrsGNmDs);
                Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                Core.DI.Tools.Memory.ReleaseComObject(IntCbx);
                Core.DI.Tools.Memory.ReleaseComObject(SuppCbx);
                Core.DI.Tools.Memory.ReleaseComObject(CustCbx);
                Core.DI.Tools.Memory.ReleaseComObject(items);
                Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// These are fields rather than locals because they carry the form and object from
        /// OnFormDataUpdateBefore to OnFormDataUpdateAfter. One instance therefore handles one
        /// update at a time, and any later update overwrites them.
        /// </summary>
        private Form tempForm;
        private IComplaintReason tempUdo;
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Unlike the add and delete handlers, this one does not freeze the form. The form
                // is released here only when the update is rejected or throws; otherwise it stays
                // held for OnFormDataUpdateAfter to release.
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument(objectType: CylaLia.ProcessForce.API.Core.ObjectTypes.ProcessForceDocument_ComplaintReason);
                tempUdo.LoadFromForm(tempForm, true);
                if (tempUdo.LoadToFormBeforeUpdate(tempForm) == false)
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                    Core.DI.Tools.Memory.ReleaseComObject(tempForm);
                }
            }
            catch (Exception exc) { SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", exc.Message)); Core.DI.Tools.Memory.ReleaseComObject(tempForm); Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc); }
        }

        /// <summary>
        /// This handler only unfreezes the form and never freezes it, and releases the form once
        /// the update is done.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                // Reuses the object prepared in OnFormDataUpdateBefore to write its values back
                // into the form after the save.
                tempUdo.LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception exc)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exc.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            finally
            {
                Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }

        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;

            try
            {
                tempForm.Freeze(true);
                IComplaintReason tempUdo = UdoFactoryClass.CreateDocument(objectType: CylaLia.ProcessForce.API.Core.ObjectTypes.ProcessForceDocument_ComplaintReason);
                tempUdo.LoadFromForm(tempForm, true);
                // CanDelete decides whether the record may be removed. When it returns false, the
                // delete is cancelled with a fixed translated message and the data sources are
                // left as they are.
                if (!tempUdo.CanDelete())
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                else
                {
                    DataSource dataSources = tempForm.DataSources;
                    UserDataSources userDataSources = dataSources.UserDataSources;
                    UserDataSource CrsGNmDs = userDataSources.Item("CrsGNmDs");
                    UserDataSource CrsGTCDs = userDataSources.Item("CrsGTCDs");
                    try
                    {
                        // The two user data sources are emptied only once deletion is allowed. The
                        // inner finally releases these wrappers separately from the outer finally,
                        // which unfreezes and releases the form.
                        CrsGNmDs.ValueEx = "";
                        CrsGTCDs.ValueEx = "";
                    }
                    finally
                    {
                        Core.DI.Tools.Memory.ReleaseComObject(CrsGTCDs);
                        Core.DI.Tools.Memory.ReleaseComObject(CrsGNmDs);
                        Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                        Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                    }
                }
            }
            catch (Exception exc)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", exc.Message));
                Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            finally
            {
                tempForm.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }

        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;

            try
            {
                tempForm.Freeze(true);
                IComplaintReason tempUdo = UdoFactoryClass.CreateDocument(objectType: CylaLia.ProcessForce.API.Core.ObjectTypes.ProcessForceDocument_ComplaintReason);
                tempUdo.LoadFromForm(tempForm, true);
                tempUdo.LoadToFormAfterLoad(tempForm);

                // A form in view mode keeps that mode; any other mode becomes OK mode, so the form
                // shows the record just loaded as unmodified after LoadToFormAfterLoad has written
                // to it.
                if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                    tempForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception exc)
            {
                // Load errors are shown on the status bar and registered; no bubble event is set
                // in this handler.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", exc.Message);
                Core.Exceptions.ExceptionHandler.RegisterError(exc.Message, true, exc);
            }
            finally
            {
                tempForm.Freeze(false);
                Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }

        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            // Returns true only when FormTypeEx equals DORBEFEN_ComplaintRsn exactly, since string
            // equality here is ordinal and case-sensitive.
            return businessObjectInfo.FormTypeEx == "DORBEFEN_ComplaintRsn";
        }
    }
}
