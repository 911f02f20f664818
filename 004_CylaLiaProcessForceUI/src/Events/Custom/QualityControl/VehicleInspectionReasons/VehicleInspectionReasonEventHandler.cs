/*
 * Handles two UI events on forms whose FormTypeEx is "DORBEFEN_VehInspRsn". Pressing CmpGCdLnk
 * loads the form into a vehicle inspection reason object, looks up the Code of the @DORBEFEN_OCVR
 * row whose U_VGrpCode matches, and opens the DORBEFEN_VIG master data form for it. After a
 * CFL_GroupCode choose-from-list pick, the chosen group code, name and Code are copied into the
 * reason object and written back to the form. Both handlers pass exceptions to ExceptionHandler
 * and release the COM objects they took in finally blocks.
 */
using CylaLia.Core.Callbacks;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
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
    /// <summary>
    /// The attribute names the same form type string that HandleEvent compares against.
    /// </summary>
    [EnableEvent("DORBEFEN_VehInspRsn")]
    class VehicleInspectionReasonEventHandler : ApplicationItemEvent
    {
        /// <summary>
        /// It handles event: ITEM_PRESSED BEFORE Action
        /// Note: You can handle event after Action - override OnItemPressedAfter method
        /// </summary>
        /// <param name="itemEvent">PItemEvent</param>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {

            // Any other item press is left alone and keeps bubbling.
            if (itemEvent.ItemUID == "CmpGCdLnk")
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    IVehicleInspectionReason reason = UdoFactoryClass.CreateDocument("");
                    (reason as UIUDOBean).LoadFromForm(form);

                    // Bubbling is turned off before the lookup, so the default link action is
                    // cancelled even when no Code is found or the query throws.
                    this.SetBubbleEvent(false);
                    string Code = QueryManager.ExecuteSimpleQuery<string>("", "@DORBEFEN_OCVR", "Code", "U_VGrpCode", reason.U_VGrpCode);
                    // A null or empty Code means no matching group row, so no form opens.
                    if (!string.IsNullOrEmpty(Code))
                        FormOpener.OpenMasterDataForm("DORBEFEN_VIG", Code, API.Core.ObjectTypes.otUDO, false);
                }
                catch (Exception ex)
                {
                    /*Handle handle exception*/
                    ExceptionHandler.RegisterError(ex.Message, true, ex);
                }


                finally
                {

                    // Runs whether or not the lookup failed, releasing the form taken from the
                    // event.
                    Memory.ReleaseComObject(form);
                }
            }

        }
         /// <summary>
         /// It handles event: CHOOSE_FROM_LIST AFTER Action
         /// </summary>
         /// <param name="itemEvent">PItemEvent</param>
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;
            ChooseFromListEvent CFLEventInfo = itemEvent.CFL_Event;
            DataTable dataTable = CFLEventInfo.SelectedObjects;
            try
            {


                if (dataTable != null)
                {

                    var rows = dataTable.Rows;

                    if (CFLEventInfo.SelectedObjects.Rows.Count > 0)
                    {

                        try
                        {

                            if (CFLEventInfo.ChooseFromListUID == "CFL_GroupCode")
                            {
                                IVehicleInspectionReason reason = UdoFactoryClass.CreateDocument("");
                                (reason as UIUDOBean).LoadFromForm(form);

                                // Only row 0 is read, so if several objects were chosen, the rest
                                // are ignored.
                                reason.U_VGrpCode = dataTable.GetValue("U_VGrpCode", 0);
                                reason.DS_GroupName = dataTable.GetValue("U_VGrpName", 0);
                                reason.DS_GroupTableCode = dataTable.GetValue("Code", 0);

                                (reason as UIUDOBean).LoadToForm(form);
                                // A form in add mode stays in add mode; any other mode becomes
                                // update mode so the form counts as changed.
                                if (form.Mode != BoFormMode.fm_ADD_MODE)
                                    form.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                        }
                        finally
                        {


                            // The Rows collection is released in this inner finally, before the
                            // outer one releases the data table, event info and form.
                            Memory.ReleaseComObject(rows);
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                /*Handle handle exception*/
                ExceptionHandler.RegisterError(ex.Message, true, ex);
            }


            finally
            {
                Memory.ReleaseComObject(dataTable);
                Memory.ReleaseComObject(CFLEventInfo);
                Memory.ReleaseComObject(form);
            }

        }
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {

            // Only this form type is passed on to the handlers above.
            return itemEvent.FormTypeEx == "DORBEFEN_VehInspRsn";
        }
    }
}
