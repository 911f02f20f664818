/*
 * Customizes the serial number details form (type "65051") by reacting to its UI events. Before
 * the form loads, its layout is updated from an XML definition. After it loads, a revision
 * choose-from-list is attached to column "U_Revision" of matrix item "43". While that list opens,
 * its choices are narrowed by the item code read from the OSRN data source. When a choice is made,
 * the code and description are written into the matrix row. Data-selector results create or open
 * quality control tests. HandleEvent passes only events from form type "65051".
 */
using System;
using SAPbouiCOM;

using CylaLia.ProcessForce.UI.Forms.SAP.SerialNumberDetails; // [REVISION MANAGEMENT 'SerialNumberDetailsForm.cs']
using CylaLia.ProcessForce.Tools.FormUpdater.Engine; // [REVISION MANAGEMENT 'SerialNumberDetailsForm.cs']
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.UI.Forms.SAP.SerialNumberDetails;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.Core.UI.Tools;


namespace CylaLia.ProcessForce.UI.Events.SAP.SerialNumberDetails {
    /// <summary>
    /// The form type id here matches the one HandleEvent checks, so both must change together.
    /// </summary>
    [EnableEvent("65051")]
    internal class SerialNumberDetailsEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent {
        public SerialNumberDetailsEventHandler() { }

#region Item's Events Methods

#region [REVISION MANAGEMENT 'SerialNumberDetailsForm.cs']

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent) {
            try {

                // The XML path is relative and is passed along with the form title "Serial Number
                // Details".
                FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx, "UI\\Forms\\SAP\\SerialNumberDetails\\DORBEFEN_SerialNumberDetailsForm.xml", "Serial Number Details");

            } catch (Exception ex) {

                throw;


            } finally {

            }
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent) {
            try {

                // Item "43" and column "U_Revision" must match the matrix used in
                // OnChooseFromListAfter, or the chosen revision lands in the wrong place.
                ItemRevisionsHelper.AddRevisionCodeCfl(itemEvent.CurrentForm, "43", "U_Revision");

            } catch (Exception ex) { 
            
                throw;

            
            } finally {

            }
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent) {
            try {

                ChooseFromListEvent choose_from_lis_event = itemEvent.CFL_Event;
                string cfl_id = choose_from_lis_event.ChooseFromListUID;

                // Only "CFL_RevisionCode" is handled; any other list passes through untouched.
                switch (cfl_id) {

                    case "CFL_RevisionCode":

                        SAPbouiCOM.Form form = itemEvent.CurrentForm;

                        SAPbouiCOM.DataSources datasources = form.DataSources;
                        SAPbouiCOM.DBDataSources dbds = datasources.DBDataSources;
                        SAPbouiCOM.DBDataSource ds_ItemBatch = dbds.Item("OSRN");

                        try {

                            // The item code comes from record 0 of OSRN, so the filter follows the
                            // first record of that data source, not the matrix row clicked.
                            ItemRevisionsHelper.SetRevisionChooseFromListConditions(form, choose_from_lis_event.ChooseFromListUID, ds_ItemBatch.GetValue("ItemCode", 0));

                        } finally {

                            // The data source wrappers are released in finally so they are freed
                            // even when the helper throws; the form itself is left alone, since it
                            // belongs to the event.
                            CylaLia.Core.DI.Tools.Memory.ReleaseComObject(new object[] { ds_ItemBatch, dbds, datasources });
                        }

                        break;


                    default: break;

                }


            } catch (Exception ex) { 
            
                throw;


            } finally {

            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent) {
            try {

                ChooseFromListEvent choose_from_lis_event = itemEvent.CFL_Event;
                // These checks skip events with no event object, no selection table or zero
                // selected rows, so GetValue at index 0 is never reached on an empty result.
                if (choose_from_lis_event != null) {
                    if (choose_from_lis_event.SelectedObjects  != null) {
                        if (choose_from_lis_event.SelectedObjects.Rows.Count > 0) {

                            string cfl_id = choose_from_lis_event.ChooseFromListUID;

                            switch (cfl_id) {

                                case "CFL_RevisionCode":

                                    SAPbouiCOM.Form form = itemEvent.CurrentForm;

                                    // Only the first selected row is read, and the values go into
                                    // itemEvent.Row, the matrix row from which the list was
                                    // opened.
                                    ItemRevisionsHelper.FillRevisionInMatrixRow(form, "43", "U_Revision", "U_RevisionDesc", itemEvent.Row, choose_from_lis_event.SelectedObjects.GetValue("U_Code", 0), choose_from_lis_event.SelectedObjects.GetValue("U_Description", 0), true);

                                    break;


                                default: break;

                            }
                        }

                    }

                }


            } catch (Exception ex) {

                throw; 


            } finally {

            }
        }

#endregion

        #region DataSelection
        
#region [QUALITY CONTROL 'SerialNumberDetailsForm.cs']

        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs) {

            // Nothing happens unless the data selector holds a form UID.
            if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid)) {

                SAPbouiCOM.Form srnFm = ConnectionHolder.Application.Forms.Item(FormUID);
                // This method gets a form UID rather than an item event, so the form type is
                // checked again here.
                if (srnFm.TypeEx == "65051") {
                    if (evargs.Type == "DORBEFEN_CreateQCT") {

                        QualityControlTestTools.CreateQCTestOrPool(evargs, FormUID, SerialNumberDetailsForm.QualityControlData);
                    }

                    // The two type checks are separate ifs, but since the strings differ, at most
                    // one branch runs per call.
                    if (evargs.Type == "DORBEFEN_OpenQCT") {

                        QualityControlTestTools.OpenQCTestOrPool(evargs);
                    }
                }
            }
        }

#endregion

        #endregion
#endregion


        public override bool HandleEvent(ref PItemEvent itemEvent) {

            try {


                // fire all events only for the Serial Number Details form
                bool result = itemEvent.FormTypeEx == "65051";

                
                return result;
            } catch (Exception ex) {

                throw;

            } finally {

            }
        }
    }
}
