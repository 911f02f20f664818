/*
 * Handles SAP Business One data events for forms of type DORBEFEN_VehInspRsn by passing the form's
 * contents through a vehicle inspection reason document built by UdoFactoryClass. Before an add or
 * update, the document is filled from the form and its checks run; a failure cancels the event
 * through SetBubbleEvent with a translated message. Before a delete it asks CanDelete, and after
 * an add or an allowed delete it clears the user data sources CviGNmDs and CviGTCDs. The update
 * pair shares state: OnFormDataUpdateBefore stores the form and document in tempForm and tempUdo,
 * which OnFormDataUpdateAfter then reads, so the before call must come first.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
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
        public VehicleInspectionReasonDataEventHandler()
        {
        }
        /// <summary>
        /// Builds a fresh document and copies the form into it, then LoadToFormBeforeAdd decides
        /// whether the add may go on; false cancels the add with the document's ErrorDescription.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                // The form is frozen inside the try and unfrozen in finally, so it cannot stay
                // frozen if any step throws.
                tempForm.Freeze(true);
                {
                    IVehicleInspectionReason tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Cti_UI_VehicleInspectionReasons);
                    (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm, true);
                    if (!(tempUdo as API.Core.UIUDOBean).LoadToFormBeforeAdd(tempForm))
                        SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", tempUdo.ErrorDescription));
                }
            }
            catch (Exception ex)
            {
                // Any exception also cancels the add, so a record whose checks did not finish is
                // not saved; the error is then registered.
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
                // The form is released only after it has been unfrozen, and no later step touches
                // it.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(tempForm);
            }
        }
        /// <summary>
        /// Runs once the record has been added and empties the two user data sources so they keep
        /// no values from the record just saved.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form Form;
            Items Items;
            DataSource DataSource;
            UserDataSources UserDataSources;
            UserDataSource NameDs, TypeOfcomponentDS;
            Form = businessObjectInfo.CurrentForm;
            Items = Form.Items;
            DataSource = Form.DataSources;
            UserDataSources = DataSource.UserDataSources;
            NameDs = UserDataSources.Item("CviGNmDs");
            TypeOfcomponentDS = UserDataSources.Item("CviGTCDs");
            try
            {
                Form.Freeze(true);
                NameDs.ValueEx = "";
                TypeOfcomponentDS.ValueEx = "";
            }
            finally
            {

                Form.Freeze(false);
                // COM references are released child-first, the reverse of the order in which they
                // were fetched from the form.
                Memory.ReleaseComObject(TypeOfcomponentDS);
                Memory.ReleaseComObject(NameDs);
                Memory.ReleaseComObject(UserDataSources);
                Memory.ReleaseComObject(DataSource);
                Memory.ReleaseComObject(Items);
                Memory.ReleaseComObject(Form);
            }
        }
        /// <summary>
        /// Unlike the add path, the form and document go into fields and are neither frozen nor
        /// released here, because OnFormDataUpdateAfter reuses both.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Cti_UI_VehicleInspectionReasons);
                (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm, true);
                // False from LoadToFormBeforeUpdate cancels the update with the document's
                // ErrorDescription.
                if (!(tempUdo as API.Core.UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", tempUdo.ErrorDescription));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Writes the document stored by OnFormDataUpdateBefore back onto the same form. Errors
        /// here are only shown on the status bar and logged, because the update has already been
        /// performed.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as API.Core.UIUDOBean).LoadToForm(tempForm);
                // The unfreeze is repeated in both branches rather than placed in a finally block.
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }
        /// <summary>
        /// Loads the form into a new document and asks CanDelete. If it refuses, the delete is
        /// cancelled with a translated message; otherwise the two user data sources are cleared
        /// before the delete goes on.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form Form;
            DataSource DataSource;
            UserDataSources UserDataSources;
            UserDataSource NameDs, TypeOfcomponentDS;
            Form = businessObjectInfo.CurrentForm;
            try
            {
                Form.Freeze(true);
                {
                    IVehicleInspectionReason tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Cti_UI_VehicleInspectionReasons);
                    (tempUdo as API.Core.UIUDOBean).LoadFromForm(Form, true);
                    if (!tempUdo.CanDelete())
                        SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    else
                    {
                        DataSource = Form.DataSources;
                        UserDataSources = DataSource.UserDataSources;
                        NameDs = UserDataSources.Item("CviGNmDs");
                        TypeOfcomponentDS = UserDataSources.Item("CviGTCDs");
                        // The inner finally releases the data-source objects even if clearing them
                        // fails, while the outer finally still unfreezes and releases the form.
                        try
                        {
                            NameDs.ValueEx = "";
                            TypeOfcomponentDS.ValueEx = "";
                        }
                        finally
                        {
                            Memory.ReleaseComObject(TypeOfcomponentDS);
                            Memory.ReleaseComObject(NameDs);
                            Memory.ReleaseComObject(UserDataSources);
                            Memory.ReleaseComObject(DataSource);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally

            {
                Form.Freeze(false);
                Memory.ReleaseComObject(Form);
            }
        }
        /// <summary>
        /// After a record is loaded, the document is filled from the form and LoadToFormAfterLoad
        /// writes its values back onto it.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            Form tempForm = null;
            tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                {
                    IVehicleInspectionReason tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.Cti_UI_VehicleInspectionReasons);
                    (tempUdo as API.Core.UIUDOBean).LoadFromForm(tempForm, true);
                    (tempUdo as API.Core.UIUDOBean).LoadToFormAfterLoad(tempForm);
                    // Setting OK mode marks the freshly loaded record as unchanged. View mode is
                    // left as it is, so a read-only form does not become editable.
                    if (tempForm.Mode != BoFormMode.fm_VIEW_MODE)
                        tempForm.Mode = BoFormMode.fm_OK_MODE;
                }
            }
            catch (Exception ex)
            {
                // Load errors are only shown and logged; nothing is cancelled here.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }
        /// <summary>
        /// Only events from forms whose FormTypeEx equals DORBEFEN_VehInspRsn, the same id given in
        /// EnableEvent, reach the handlers above.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo) => businessObjectInfo.FormTypeEx == "DORBEFEN_VehInspRsn";
    }
}
