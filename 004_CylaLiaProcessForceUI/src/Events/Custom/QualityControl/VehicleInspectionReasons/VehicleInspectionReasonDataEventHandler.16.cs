/*
 * Keeps the vehicle inspection reason form and its business object in step when a record is added,
 * updated, deleted or loaded. Each handler gets a vehicle inspection reason document from the
 * factory, fills it from the form, and lets it check or rewrite the form. A failed check turns off
 * the bubble event with a translated message, which stops the operation. An update spans two
 * events that share tempForm and tempUdo: the before handler stores them, and the after handler
 * writes the object back and then releases and clears tempForm, so the before handler must run
 * first. The form is frozen while it changes, and the COM objects taken from it are released in
 * finally blocks.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspectionReasons;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.VehicleInspectionReasons
{
    [EnableEvent("DORBEFEN_VehInspRsn")]
    internal partial class VehicleInspectionReasonDataEventHandler : ApplicationDataEvent
    {
        public VehicleInspectionReasonDataEventHandler() : base()
        {
        }

        /// <summary>
        /// Runs before a new record is added: the document is loaded from the form, and
        /// LoadToFormBeforeAdd decides whether the add may go on. A false result cancels the add
        /// with the document's error text; an exception cancels it with the exception message and
        /// is also registered.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form currentForm = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form from redrawing while the document reads and writes its
                // items. The finally block unfreezes and releases the form even when a step fails.
                currentForm.Freeze(true);
                IVehicleInspectionReason vehicleInspectionReason = UdoFactoryClass.CreateDocument("", ObjectTypes.VehicleInspectionReason);
                (vehicleInspectionReason as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(currentForm, true);
                if (!(vehicleInspectionReason as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(currentForm))
                {
                    this.SetBubbleEvent(bubbleEvent: false, message: Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", vehicleInspectionReason.ErrorDescription));
                }
            }
            catch (Exception exception)
            {
                this.SetBubbleEvent(bubbleEvent: false, message: Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", exception.Message));
                ExceptionHandler.RegisterError(exception.Message, readMore: true, innerException: exception);
            }
            finally
            {
                currentForm.Freeze(false);
                Memory.ReleaseComObject(currentForm);
            }
        }

        /// <summary>
        /// After a successful add, the user data sources CviGNmDs and CviGTCDs are set to empty
        /// strings. No document is involved here.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form currentForm = businessObjectInfo.CurrentForm;
            Items items = currentForm.Items;
            DataSource dataSources = currentForm.DataSources;
            UserDataSources userDataSources = dataSources.UserDataSources;
            UserDataSource userDataSource = userDataSources.Item("CviGNmDs");
            UserDataSource userDataSource2 = userDataSources.Item("CviGTCDs");
            try
            {
                currentForm.Freeze(true);
                userDataSource.ValueEx = "";
                userDataSource2.ValueEx = "";
            }
            finally
            {
                currentForm.Freeze(false);
                // COM objects are released in the reverse of the order they were taken, from the
                // two data source items back to the form. items is fetched only so it can be
                // released.
                Memory.ReleaseComObject(userDataSource2);
                Memory.ReleaseComObject(userDataSource);
                Memory.ReleaseComObject(userDataSources);
                Memory.ReleaseComObject(dataSources);
                Memory.ReleaseComObject(items);
                Memory.ReleaseComObject(currentForm);
            }
        }

        /// <summary>
        /// Stores the form and a freshly loaded document in tempForm and tempUdo for
        /// OnFormDataUpdateAfter. A false result from LoadToFormBeforeUpdate, or an exception,
        /// cancels the update with a translated message. The form is not released here, because the
        /// after handler still uses it.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.VehicleInspectionReason);
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                    this.SetBubbleEvent(bubbleEvent: false, message: Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
                }
            }
            catch (Exception exception)
            {
                this.SetBubbleEvent(bubbleEvent: false, message: Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", exception.Message));
                ExceptionHandler.RegisterError(exception.Message, readMore: true, innerException: exception);
            }
        }

        /// <summary>
        /// Writes tempUdo back to tempForm once the update has been saved, then unfreezes the form.
        /// Errors are shown on the status bar rather than turning off the bubble event.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception exception)
            {
                tempForm.Freeze(false);
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", exception.Message);
                ExceptionHandler.RegisterError(exception.Message, readMore: true, innerException: exception);
            }
            finally
            {
                // The null check and reset mean tempForm is released once per update, and a later
                // call sees null instead of an already released COM object.
                if (tempForm != null)
                {
                    Memory.ReleaseComObject(tempForm);
                    tempForm = null;
                }
            }
        }

        /// <summary>
        /// Cancels the delete with a fixed message, without error text, when the document's
        /// CanDelete check fails. Otherwise it empties the same two user data sources as after an
        /// add, and the delete goes ahead.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form currentForm = businessObjectInfo.CurrentForm;
            try
            {
                currentForm.Freeze(true);
                IVehicleInspectionReason vehicleInspectionReason = UdoFactoryClass.CreateDocument("", ObjectTypes.VehicleInspectionReason);
                (vehicleInspectionReason as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(currentForm, true);
                if (!vehicleInspectionReason.CanDelete())
                {
                    this.SetBubbleEvent(bubbleEvent: false, message: Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    // The early return still passes through the outer finally, so the form is
                    // unfrozen and released.
                    return;
                }
                DataSource dataSources = currentForm.DataSources;
                UserDataSources userDataSources = dataSources.UserDataSources;
                UserDataSource userDataSource = userDataSources.Item("CviGNmDs");
                UserDataSource userDataSource2 = userDataSources.Item("CviGTCDs");
                try
                {
                    userDataSource.ValueEx = "";
                    userDataSource2.ValueEx = "";
                }
                finally
                {
                    Memory.ReleaseComObject(userDataSource2);
                    Memory.ReleaseComObject(userDataSource);
                    Memory.ReleaseComObject(userDataSources);
                    Memory.ReleaseComObject(dataSources);
                }
            }
            catch (Exception exception)
            {
                this.SetBubbleEvent(bubbleEvent: false, message: Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", exception.Message));
                ExceptionHandler.RegisterError(exception.Message, readMore: true, innerException: exception);
            }
            finally
            {
                currentForm.Freeze(false);
                Memory.ReleaseComObject(currentForm);
            }
        }

        /// <summary>
        /// After a record is loaded, LoadToFormAfterLoad lets the document adjust the form. The
        /// mode is then set to OK unless the form is in view mode, so values written by this step
        /// do not leave the record marked as modified.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form currentForm = businessObjectInfo.CurrentForm;
            try
            {
                currentForm.Freeze(true);
                IVehicleInspectionReason vehicleInspectionReason = UdoFactoryClass.CreateDocument("", ObjectTypes.VehicleInspectionReason);
                (vehicleInspectionReason as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(currentForm, true);
                (vehicleInspectionReason as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(currentForm);
                if (currentForm.Mode != BoFormMode.fm_VIEW_MODE)
                {
                    currentForm.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception exception)
            {
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", exception.Message);
                ExceptionHandler.RegisterError(exception.Message, readMore: true, innerException: exception);
            }
            finally
            {
                currentForm.Freeze(false);
                Memory.ReleaseComObject(currentForm);
            }
        }

        /// <summary>
        /// Limits these handlers to forms whose type is DORBEFEN_VehInspRsn, the same type named in
        /// the EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_VehInspRsn";
        }
    }
}
