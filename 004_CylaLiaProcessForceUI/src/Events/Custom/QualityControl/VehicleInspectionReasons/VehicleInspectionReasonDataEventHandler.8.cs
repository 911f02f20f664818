/*
 * Handles SAP Business One form data events (add, update, delete and load) for forms of type
 * "DORBEFEN_VehInspRsn", as selected by HandleEvent. Each handler gets a vehicle inspection reason
 * object from UdoFactoryClass, fills it from the form, and lets it check or rewrite the form's
 * values. A failed check cancels the action through SetBubbleEvent with a translated message.
 * Update is split across two events: the before handler keeps the form and object in tempForm and
 * tempUdo, and the after handler reuses them, so it depends on the before handler having run first
 * for the same update.
 */
using System;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspectionReasons;
using CylaLia.ProcessForce.UI.Events;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.VehicleInspectionReasons
{
    [global::CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_VehInspRsn")]
    partial class VehicleInspectionReasonDataEventHandler : CylaLia.Core.UI.Events.ApplicationDataEvent
    {

        public VehicleInspectionReasonDataEventHandler() : base()
        {

        }

        /// <summary>
        /// Runs before the record is added. The object reads the form through LoadFromForm, and
        /// when LoadToFormBeforeAdd returns false the add is cancelled and the object's
        /// ErrorDescription is shown.
        /// </summary>
        public override void OnFormDataAddBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form CurrentForm = businessObjectInfo.CurrentForm;
            try
            {
                // Freezing stops the form from repainting while values are read and written. The
                // finally block always unfreezes it, whether the add goes ahead, is cancelled or
                // throws.
                CurrentForm.Freeze(true);
                IVehicleInspectionReason udo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_O_VehicleInspectonReasons);
                (udo as UIUDOBean).LoadFromForm(CurrentForm, true);
                if (!(udo as UIUDOBean).LoadToFormBeforeAdd(CurrentForm))
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { udo.ErrorDescription }));
            }
            catch (Exception ex)
            {
                // An exception also cancels the add, so nothing is saved from a check that did not
                // finish, and the error is logged through ExceptionHandler.
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", new object[] { ex.Message }));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                CurrentForm.Freeze(false);
                // The form reference is released last, after the unfreeze that still needs it.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(CurrentForm);
            }
        }
        /// <summary>
        /// Runs after a successful add and empties the two user data sources "CviGNmDs" and
        /// "CviGTCDs", so they start blank for the next entry.
        /// </summary>
        public override void OnFormDataAddAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form CurrentForm = businessObjectInfo.CurrentForm;
            SAPbouiCOM.Items Items = CurrentForm.Items;
            SAPbouiCOM.DataSource oDataSource = CurrentForm.DataSources;
            SAPbouiCOM.UserDataSources UserDataSources = oDataSource.UserDataSources;
            SAPbouiCOM.UserDataSource oDSName = UserDataSources.Item("CviGNmDs");
            SAPbouiCOM.UserDataSource oDSNameTranslated = UserDataSources.Item("CviGTCDs");
            try
            {
                CurrentForm.Freeze(true);
                oDSName.ValueEx = "";
                oDSNameTranslated.ValueEx = "";
            }
            finally
            {
                CurrentForm.Freeze(false);
                // COM objects are released in reverse order of acquisition, data sources first and
                // the form last.
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oDSNameTranslated);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oDSName);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(UserDataSources);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oDataSource);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(Items);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(CurrentForm);
            }
        }

        /// <summary>
        /// Stores the form and the object in tempForm and tempUdo instead of locals, because
        /// OnFormDataUpdateAfter writes this same object back to this same form. For the same
        /// reason the form is not released here. A false result from LoadToFormBeforeUpdate, or an
        /// exception, cancels the update.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_O_VehicleInspectonReasons);
                (tempUdo as UIUDOBean).LoadFromForm(tempForm, true);
                if (!(tempUdo as UIUDOBean).LoadToFormBeforeUpdate(tempForm))
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { tempUdo.ErrorDescription }));
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { ex.Message }));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }
        /// <summary>
        /// Writes tempUdo back to tempForm once the update has been saved. Because the update has
        /// already happened, errors here cancel nothing and are only shown on the status bar and
        /// logged.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                (tempUdo as UIUDOBean).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", new object[] { ex.Message });
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }

        /// <summary>
        /// Runs before a delete. The object is filled from the form so that CanDelete can decide
        /// whether this record may be removed.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form CurrentForm = businessObjectInfo.CurrentForm;
            try
            {
                
                CurrentForm.Freeze(true);
                IVehicleInspectionReason udo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_O_VehicleInspectonReasons);
                (udo as UIUDOBean).LoadFromForm(CurrentForm, true);
                if (!udo.CanDelete())
                {
                    // The message takes no arguments. The return still passes through the outer
                    // finally, so the form is unfrozen and released.
                    SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    return;
                }
                // The two user data sources are emptied only once the delete is allowed. The inner
                // finally releases them even if a write throws, and the outer catch then cancels
                // the delete.
                SAPbouiCOM.DataSource oDataSource = CurrentForm.DataSources;
                SAPbouiCOM.UserDataSources UserDataSources = oDataSource.UserDataSources;
                SAPbouiCOM.UserDataSource oDSName = UserDataSources.Item("CviGNmDs");
                SAPbouiCOM.UserDataSource oDSNameTranslated = UserDataSources.Item("CviGTCDs");
                try
                {
                    oDSName.ValueEx = "";
                    oDSNameTranslated.ValueEx = "";
                    
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oDSNameTranslated);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oDSName);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(UserDataSources);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oDataSource);   
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, CylaLia.Core.Translations.Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", new object[] { ex.Message }));
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                CurrentForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(CurrentForm);
            }
        }
        /// <summary>
        /// Runs after a record is loaded into the form. The object reads the loaded values and
        /// LoadToFormAfterLoad writes its version of them back to the form.
        /// </summary>
        public override void OnFormDataLoadAfter(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form CurrentForm = businessObjectInfo.CurrentForm;
            try
            {
                CurrentForm.Freeze(true);
                IVehicleInspectionReason udo = UdoFactoryClass.CreateDocument("", ObjectTypes.DORBEFEN_O_VehicleInspectonReasons);
                (udo as UIUDOBean).LoadFromForm(CurrentForm, true);
                (udo as UIUDOBean).LoadToFormAfterLoad(CurrentForm);
                // Sets OK mode so the form is not left marked as changed after the values are
                // written back. View mode is left alone so a read-only form stays read-only.
                if(CurrentForm.Mode != BoFormMode.fm_VIEW_MODE)
                    CurrentForm.Mode = BoFormMode.fm_OK_MODE;
            }
            catch (Exception ex)
            {
                // A load cannot be cancelled here, so errors are only reported on the status bar
                // and logged.
                CylaLia.Core.UI.Tools.StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", new object[] { ex.Message });
                CylaLia.Core.Exceptions.ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                CurrentForm.Freeze(false);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(CurrentForm);
            }
        }

        /// <summary>
        /// Returns true only when FormTypeEx equals "DORBEFEN_VehInspRsn" exactly, as a
        /// case-sensitive string comparison, so data events from other forms are not handled by
        /// this class.
        /// </summary>
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_VehInspRsn";
        }
    }
}
