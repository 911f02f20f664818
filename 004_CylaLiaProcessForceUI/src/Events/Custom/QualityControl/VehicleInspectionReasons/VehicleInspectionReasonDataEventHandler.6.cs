/*
 * Handles the data events of the vehicle inspection reason form. Before add, update and delete it
 * builds a vehicle inspection reason UDO from the form's fields and lets that object validate or
 * prepare the form. It cancels the event through SetBubbleEvent with a translated message when the
 * object refuses or an exception is thrown. After an add, and before a permitted delete, the user
 * data sources CviGNmDs and CviGTCDs are blanked. After a load, the object writes its values back
 * and the form mode is reset. The update pair shares tempForm and tempUdo, so
 * OnFormDataUpdateAfter relies on OnFormDataUpdateBefore having run first.
 */
using System;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.Exceptions;
using CylaLia.Core.Translations;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.API.Documents.BillOfMaterials;
using CylaLia.Core;
using CylaLia.Core.DI.BaseClasses;
using CylaLia.Core.DataBinding;
using CylaLia.Core.UI.Controls;
using CylaLia.Core.UI.Controls.Base;
using CylaLia.Core.UI.Controls.Enums;
using CylaLia.Core.UI.Events.Arguments;
using CylaLia.ProcessForce.API.Documents.Production.WorkOrders;
using SAPbouiCOM;
using CylaLia.ProcessForce.UI.Documents.ManageBillOfMaterials;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.UI.Documents.CreateResourceCalendar;
using CylaLia.Core.DI.MasterData;
using CylaLia.ProcessForce.API.Documents.PlanningManagement;
using CylaLia.Core.DI.Search;
using DateTime = System.DateTime;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.VehicleInspectionReasons
{
    [EnableEvent("DORBEFEN_VehInspRsn")]
    internal partial class VehicleInspectionReasonDataEventHandler : ApplicationDataEvent
    {
        public VehicleInspectionReasonDataEventHandler()
        {
        }

        /// <summary>
        /// Runs before a new record is saved; if LoadToFormBeforeAdd returns false, the add is
        /// cancelled and the object's ErrorDescription goes into the message.
        /// </summary>
        public override void OnFormDataAddBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                // A fresh object is built on each call from the current form contents, so nothing
                // from earlier events takes part in this check.
                var tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.VehicleInspectionReason);

                ((UIUDOBean)tempUdo)?.LoadFromForm(tempForm);

                if (!((UIUDOBean)tempUdo).LoadToFormBeforeAdd(tempForm))
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ((CylaLia.ProcessForce.API.Core.IUDOBean)tempUdo).ErrorDescription));

            }
            catch (Exception ex)
            {
                // Any exception also cancels the add, so a thrown error blocks the save instead of
                // letting it go ahead; the error is logged as well as shown.
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_AddError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                // Unfreezing in finally keeps the form from staying frozen when loading or
                // validation throws.
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }
        /// <summary>
        /// Runs after a successful add and blanks the two user data sources on the form.
        /// </summary>
        public override void OnFormDataAddAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
            SAPbouiCOM.Items tempItems = tempForm.Items;
            DataSources tempDataSources = tempForm.DataSources;
            SAPbouiCOM.UserDataSources tempUserDataSources = tempDataSources.UserDataSources;
            SAPbouiCOM.UserDataSource tempInspReasonUDS = tempUserDataSources.Item("CviGNmDs");
            SAPbouiCOM.UserDataSource tempInspReasonTCUDS = tempUserDataSources.Item("CviGTCDs");
            try
            {
                tempForm.Freeze(true);
                tempInspReasonUDS.ValueEx = "";
                tempInspReasonTCUDS.ValueEx = "";
            }
            finally
            {
                tempForm.Freeze(false);
                // COM objects are released in the reverse order they were fetched, each child
                // before its parent.
                Memory.ReleaseComObject(tempInspReasonTCUDS);
                Memory.ReleaseComObject(tempInspReasonUDS);
                Memory.ReleaseComObject(tempUserDataSources);
                Memory.ReleaseComObject(tempDataSources);
                Memory.ReleaseComObject(tempItems);
                Memory.ReleaseComObject(tempForm);
            }
        }
        /// <summary>
        /// Unlike the other handlers, this one stores the form and object in class-level fields
        /// rather than locals, because OnFormDataUpdateAfter writes the same object back to the
        /// form. It neither freezes nor releases the form here.
        /// </summary>
        public override void OnFormDataUpdateBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                tempForm = businessObjectInfo.CurrentForm;
                tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.VehicleInspectionReason);

                ((UIUDOBean)tempUdo)?.LoadFromForm(tempForm);
              
             
                    // A false result cancels the update, with the object's ErrorDescription in the
                    // message.
                    if (!((UIUDOBean)tempUdo).LoadToFormBeforeUpdate(tempForm))
                        SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ((CylaLia.ProcessForce.API.Core.IUDOBean)tempUdo).ErrorDescription));
               
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
        }
        /// <summary>
        /// Writes the object kept by OnFormDataUpdateBefore back to the form; Freeze(false) is
        /// called on both paths because this method has no finally block.
        /// </summary>
        public override void OnFormDataUpdateAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            try
            {
                ((UIUDOBean)tempUdo).LoadToForm(tempForm);
                tempForm.Freeze(false);
            }
            catch (Exception ex)
            {
                tempForm.Freeze(false);
                // The update has already been saved at this point, so an error is only reported on
                // the status bar rather than cancelling the event.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_UpdateError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }

        }
        /// <summary>
        /// Refuses the delete when CanDelete returns false; the early return still runs the outer
        /// finally, which unfreezes and releases the form.
        /// </summary>
        public override void OnFormDataDeleteBefore(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                var tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.VehicleInspectionReason);
                ((UIUDOBean)tempUdo)?.LoadFromForm(tempForm);
                if (!((CylaLia.ProcessForce.API.Core.IUDOBean)tempUdo).CanDelete())
                {
                    SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_QualityControl_DataCannotBeDeleted"));
                    return;
                }
                // These data sources are fetched only after the delete check passes, so a refused
                // delete leaves their values untouched.
                DataSources tempDataSources = tempForm.DataSources;
                SAPbouiCOM.UserDataSources tempUserDataSources = tempDataSources.UserDataSources;
                SAPbouiCOM.UserDataSource tempInspReasonUDS = tempUserDataSources.Item("CviGNmDs");
                SAPbouiCOM.UserDataSource tempInspReasonTCUDS = tempUserDataSources.Item("CviGTCDs");
                // The inner finally releases the data source objects even if setting a value
                // throws; the outer catch then cancels the delete.
                try
                {
                    tempInspReasonUDS.ValueEx = "";
                    tempInspReasonTCUDS.ValueEx = "";
                }
                finally
                {
                    Memory.ReleaseComObject(tempInspReasonTCUDS);
                    Memory.ReleaseComObject(tempInspReasonUDS);
                    Memory.ReleaseComObject(tempUserDataSources);
                    Memory.ReleaseComObject(tempDataSources);
                }
            }
            catch (Exception ex)
            {
                SetBubbleEvent(false, Translation.GetTranslatedMessage("DORBEFEN_ProcessForceForm_DeleteError", ex.Message));
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }
        /// <summary>
        /// After a record is loaded, the object reads the form and then writes its own values back
        /// through LoadToFormAfterLoad.
        /// </summary>
        public override void OnFormDataLoadAfter(ref PBusinessObjectInfo businessObjectInfo)
        {
            SAPbouiCOM.Form tempForm = businessObjectInfo.CurrentForm;
            try
            {
                tempForm.Freeze(true);
                var tempUdo = UdoFactoryClass.CreateDocument("", ObjectTypes.VehicleInspectionReason);

                ((UIUDOBean)tempUdo).LoadFromForm(tempForm);
       
                    ((UIUDOBean)tempUdo)?.LoadToFormAfterLoad(tempForm);
                    // Setting OK mode marks the freshly loaded form as having no pending changes,
                    // while view mode is left alone so a read-only form stays read-only.
                    if (tempForm.Mode != SAPbouiCOM.BoFormMode.fm_VIEW_MODE)
                        tempForm.Mode = SAPbouiCOM.BoFormMode.fm_OK_MODE;
                
            }
            catch (Exception ex)
            {
                // A load failure cannot be cancelled, so it is only shown on the status bar and
                // logged.
                StatusBarTools.DisplayErrorMessage("DORBEFEN_ProcessForceForm_LoadError", ex.Message);
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }
            finally
            {
                tempForm.Freeze(false);
                Memory.ReleaseComObject(tempForm);
            }
        }
        /// <summary>
        /// Routes events to this handler only for forms whose FormTypeEx matches the type named in
        /// the EnableEvent attribute.
        /// </summary>
        public override bool HandleEvent(ref PBusinessObjectInfo businessObjectInfo)
        {
            return businessObjectInfo.FormTypeEx == "DORBEFEN_VehInspRsn";
        }
    }
}
