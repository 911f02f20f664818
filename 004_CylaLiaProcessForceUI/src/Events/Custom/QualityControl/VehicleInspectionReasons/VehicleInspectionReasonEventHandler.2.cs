/*
 * Handles item events on the vehicle inspection reason form: a link item opens the related vehicle
 * inspection group, and a choose-from-list pick copies the chosen group into the reason. Both
 * paths get a vehicle inspection reason document from the factory and load it from the current
 * form. They release the COM objects taken from the event in finally blocks. Exceptions are
 * registered but do not turn off the bubble event.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.Exceptions;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Core.Factory;
using CylaLia.ProcessForce.API.Documents.QualityControl.VehicleInspections.VehicleInspectionReasons;
using CylaLia.ProcessForce.API.UI;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.VehicleInspectionReasons
{
    [EnableEvent("DORBEFEN_VehInspRsn")]
    internal class VehicleInspectionReasonEventHandler : ApplicationItemEvent
    {
        public VehicleInspectionReasonEventHandler() : base()
        {
        }

        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Only presses on CmpGCdLnk are handled; presses on any other item keep their normal
            // behaviour.
            if (itemEvent.ItemUID == "CmpGCdLnk")
            {
                Form currentForm = itemEvent.CurrentForm;
                try
                {
                    IVehicleInspectionReason vehicleInspectionReason = UdoFactoryClass.CreateDocument("", ObjectTypes.VehicleInspectionReason);
                    vehicleInspectionReason.LoadFromForm(currentForm);
                    // The bubble event is turned off before the lookup, so the default link action
                    // is suppressed even when the query throws or finds nothing.
                    SetBubbleEvent(false);
                    // Looks up the Code in @DORBEFEN_OCVR that goes with the reason's U_VGrpCode.
                    // A null or empty result means no group form is opened.
                    string text = CylaLia.Core.DI.Database.QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OCVR", "Code", "U_VGrpCode", vehicleInspectionReason.U_VGrpCode);
                    if (!string.IsNullOrEmpty(text))
                    {
                        FormOpener.OpenMasterDataForm("DORBEFEN_VIG", text, ObjectTypes.VehicleInspectionGroup, false);
                    }
                }
                catch (Exception exception)
                {
                    ExceptionHandler.RegisterError(exception.Message, true, exception);
                }
                finally
                {
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(currentForm);
                }
            }
        }

        /// <summary>
        /// Copies the group picked in the CFL_GroupCode list into the reason. Only row 0 of the
        /// selection is read, so with several rows selected the rest are ignored. Its U_VGrpCode,
        /// U_VGrpName and Code columns set the group code and the two DS_ values, and LoadToForm
        /// then writes them to the form. Selections from other lists are released without any
        /// change.
        /// </summary>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form currentForm = itemEvent.CurrentForm;
            ChooseFromListEvent cFL_Event = itemEvent.CFL_Event;
            DataTable selectedObjects = cFL_Event.SelectedObjects;
            try
            {
                if (selectedObjects != null)
                {
                    DataRows rows = selectedObjects.Rows;
                    if (cFL_Event.SelectedObjects.Rows.Count > 0)
                    {
                        try
                        {
                            if (cFL_Event.ChooseFromListUID == "CFL_GroupCode")
                            {
                                IVehicleInspectionReason vehicleInspectionReason = UdoFactoryClass.CreateDocument("", ObjectTypes.VehicleInspectionReason);
                                vehicleInspectionReason.LoadFromForm(currentForm);
                                vehicleInspectionReason.U_VGrpCode = selectedObjects.GetValue("U_VGrpCode", 0);
                                vehicleInspectionReason.DS_GroupName = selectedObjects.GetValue("U_VGrpName", 0);
                                vehicleInspectionReason.DS_GroupTableCode = selectedObjects.GetValue("Code", 0);
                                vehicleInspectionReason.LoadToForm(currentForm);
                                // A changed group must mark an existing record as modified so that
                                // it can be saved. Add and find modes are kept so a new record or a search is not
                                // switched to update.
                                if (currentForm.Mode != BoFormMode.fm_ADD_MODE && currentForm.Mode != BoFormMode.fm_FIND_MODE)
                                {
                                    currentForm.Mode = BoFormMode.fm_UPDATE_MODE;
                                }
                            }
                            // Returning here still runs the inner finally, which releases rows,
                            // and then the outer finally.
                            return;
                        }
                        finally
                        {
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(rows);
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                ExceptionHandler.RegisterError(exception.Message, true, exception);
            }
            finally
            {
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(selectedObjects);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(cFL_Event);
                CylaLia.Core.DI.Tools.Memory.ReleaseComObject(currentForm);
            }
        }

        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_VehInspRsn";
        }
    }
}
