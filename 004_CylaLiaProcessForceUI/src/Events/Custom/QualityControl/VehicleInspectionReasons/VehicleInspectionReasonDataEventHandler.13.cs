/*
 * Handles SAP Business One form data events for the vehicle inspection reason form: add, update,
 * delete and load. Each handler builds a fresh business object through UdoFactoryClass, fills it
 * from the form with LoadFromForm, and then lets the object validate the data or write it back
 * through one of its LoadToForm* methods. In a Before handler, a false result or an exception
 * cancels the action through SetBubbleEvent with a translated message. Update is the only pair
 * that shares state: OnFormDataUpdateBefore stores the form and object in fields that
 * OnFormDataUpdateAfter then uses.
 */
using CylaLia.Core.UI.Events.AddChooseFromLists;
using CylaLia.ProcessForce.API.Query;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspectionReasons;
using CylaLia.ProcessForce.Forms.Core;
using CylaLia.ProcessForce.UI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.VehicleInspectionReasons
{
    /// <summary>
    /// Registered for form type DORBEFEN_VehInspRsn; HandleEvent checks the same type again for each
    /// event it receives.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_VehInspRsn")]
    class VehicleInspectionReasonDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {
        /// <summary>
        /// Set only by OnFormDataUpdateBefore and read by OnFormDataUpdateAfter; the other handlers
        /// declare a local of the same name that hides this field.
        /// </summary>
        private Form tempForm;
        /// <summary>
        /// Has the same lifetime as tempForm: the object built before an update is kept so it can
        /// be loaded back into the form after the update.
        /// </summary>
        private IVehicleInspectionReason tempUdo;

        /// <summary>
        /// Validates a new record before it is saved; if the object rejects the form content, the
        /// add is cancelled with the object's ErrorDescription as the message detail.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form from repainting while the object reads its items. The
                // finally block unfreezes and releases the COM form on every path, including the
                // early return.
                tempForm.Freeze(true);
                IVehicleInspectionReason tempUdo = (IVehicleInspectionReason)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.VehicleInspectionReason);
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm, true);
                // A false return from LoadToFormBeforeAdd cancels the add. An exception also
                // cancels it and is registered with ExceptionHandler as well.
                if (!(tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeAdd(tempForm))
                {
                    this.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ((CylaLia.ProcessForce.API.Core.IUDOBean)tempUdo).ErrorDescription));
                    return;
                }
            }
            catch (System.Exception ex)
            {
                this.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// Runs after the record has been added and empties the user data sources CviGNmDs and
        /// CviGTCDs.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            // formItems is not read in this method; it is fetched and then released along with the
            // other COM objects.
            Items formItems = tempForm.Items;
            DataSources cds = tempForm.DataSources;
            UserDataSources userDataSources = cds.UserDataSources;
            UserDataSource usorNameDataSource = userDataSources.Item("CviGNmDs");
            UserDataSource tableCodeDataSource = userDataSources.Item("CviGTCDs");
            try
            {
                tempForm.Freeze(true);
                usorNameDataSource.ValueEx = "";
                tableCodeDataSource.ValueEx = "";
            }
            finally
            {
                tempForm.Freeze(false);
                // COM wrappers are released in reverse order of acquisition, each child before the
                // parent it was obtained from.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tableCodeDataSource);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(usorNameDataSource);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cds);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(formItems);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// Unlike the other handlers, this one keeps the form and object in fields rather than
        /// locals and does not release the form, because OnFormDataUpdateAfter reads both fields.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = (IVehicleInspectionReason)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.VehicleInspectionReason);

                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm, true);
                // A false result cancels the update with the object's ErrorDescription; the fields
                // keep their values either way.
                if (!(tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                {
                        this.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ((CylaLia.ProcessForce.API.Core.IUDOBean)tempUdo).ErrorDescription));
                        return;
                }
            }
            catch (System.Exception ex)
            {
                this.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Writes the object built in OnFormDataUpdateBefore back into the stored form, so that
        /// method must have run earlier on this same handler instance.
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
                // The update has already happened at this point, so an error is shown on the
                // status bar and registered instead of cancelling anything.
                tempForm.Freeze(false);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Cancels deletion when the object's CanDelete returns false. Otherwise it empties the
        /// same two user data sources that OnFormDataAddAfter clears, then lets the delete
        /// continue.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                IVehicleInspectionReason tempUdo = (IVehicleInspectionReason)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.VehicleInspectionReason);
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm, true);
                if (!((CylaLia.ProcessForce.API.Core.IUDOBean)tempUdo).CanDelete())
                {
                    this.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    return;
                }
                // Reached only when deletion is allowed. The inner finally releases the
                // data-source wrappers even if setting a value throws, and the outer finally still
                // unfreezes and releases the form.
                DataSources usorDataSources = tempForm.DataSources;
                UserDataSources userDataSources = usorDataSources.UserDataSources;
                UserDataSource userNameDataSource = userDataSources.Item("CviGNmDs");
                UserDataSource tableCodeDataSource = userDataSources.Item("CviGTCDs");
                try
                {
                    userNameDataSource.ValueEx = "";
                    tableCodeDataSource.ValueEx = "";
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tableCodeDataSource);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userNameDataSource);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(userDataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(usorDataSources);
                }
            }
            catch (System.Exception ex)
            {
                this.SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// After a record is read into the form, the object loads from the form and then writes
        /// back through LoadToFormAfterLoad.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                IVehicleInspectionReason tempUdo = (IVehicleInspectionReason)CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument("", CylaLia.ProcessForce.API.Core.ObjectTypes.VehicleInspectionReason);
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadFromForm(tempForm, true);
                (tempUdo as CylaLia.ProcessForce.API.Core.UIUDOBean).LoadToFormAfterLoad(tempForm);

                // Sets OK mode so the freshly loaded record does not count as edited; a form in
                // view mode is left as it is.
                if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                    tempForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (System.Exception ex)
            {
                // This handler does not cancel anything; load failures are shown on the status bar
                // and registered.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }

        /// <summary>
        /// Returns true only when the form type matches the one named in the EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_VehInspRsn";
        }
    }
}
