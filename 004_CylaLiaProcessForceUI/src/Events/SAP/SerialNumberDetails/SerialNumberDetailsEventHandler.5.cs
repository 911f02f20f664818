/*
 * Extends form type 65051 and reacts to its events. Before load, the form is rebuilt from an XML
 * layout. After load, a revision choose-from-list is attached to column U_Revision of matrix item
 * 43. That list is narrowed by the item code from the OSRN data source before it opens. After a
 * pick, the chosen revision is written into the matrix row. Data-selector results open or create
 * quality control tests.
 */
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.SAP;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.SAP.SerialNumberDetails;
using SAPbouiCOM;
using System;


namespace CylaLia.ProcessForce.UI.Events.SAP.SerialNumberDetails
{
    [CylaLia.Core.UI.Attributes.EnableEvent("65051")]
    class SerialNumberDetailsEventHandler : ApplicationItemEvent
    {
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx, "UI\\Forms\\SAP\\SerialNumberDetails\\DORBEFEN_SerialNumberDetailsForm.xml",
                "Serial Number Details");
        }

        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            ItemRevisionsHelper.AddRevisionCodeCfl(itemEvent.CurrentForm, "43", 
                "U_Revision");
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            ChooseFromListEvent cflEvent = itemEvent.CFL_Event;
            // Only the revision list is filtered here; other lists on the form open unchanged.
            if (cflEvent.ChooseFromListUID == "CFL_RevisionCode")
            {
                Form sbo_f7 = itemEvent.CurrentForm;

                DataSource dataSources = sbo_f7.DataSources;
                DBDataSources dBDataSources = dataSources.DBDataSources;
                DBDataSource dBSerialNumberDetails = dBDataSources.Item("OSRN");

                try
                {
                    // Row 0 of OSRN supplies the item code, so the revisions offered belong to the
                    // item of the current serial number.
                    ItemRevisionsHelper.SetRevisionChooseFromListConditions(sbo_f7, cflEvent.ChooseFromListUID, dBSerialNumberDetails.GetValue("ItemCode", 0));
                }
                finally
                {
                    // The three COM wrappers are released in a finally block so they are freed
                    // even when setting the conditions throws.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(dBSerialNumberDetails, dBDataSources, dataSources);
                }
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            ChooseFromListEvent cflEvent = itemEvent.CFL_Event;

            // A cancelled or empty selection has no rows, so the matrix is not touched.
            if (cflEvent != null && cflEvent.SelectedObjects != null && cflEvent.SelectedObjects.Rows.Count > 0)
            {
                if (cflEvent.ChooseFromListUID == "CFL_RevisionCode")
                {
                    Form sbo_f7 = itemEvent.CurrentForm;
                    // Only the first selected row is used, and its code and description fill the
                    // row the event came from.
                    ItemRevisionsHelper.FillRevisionInMatrixRow(sbo_f7, "43", "U_Revision",
                        "U_RevisionDesc", itemEvent.Row, cflEvent.SelectedObjects.GetValue("U_Code", 0),
                        cflEvent.SelectedObjects.GetValue("U_Description", 0), true);
                }
            }
        }

        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            // Runs only when a data-selector form is recorded and the event's form is of type
            // 65051.
            if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid) && CylaLia.Core.Connection.ConnectionHolder.Application.Forms.Item(FormUID).TypeEx ==
                "65051")
            {
                if (evargs.Type == "DORBEFEN_CreateQCT")
                {
                    QualityControlTestTools.CreateQCTestOrPool(evargs, FormUID, SerialNumberDetailsForm.QualityControlData);
                }
                if (evargs.Type == "DORBEFEN_OpenQCT")
                {
                    QualityControlTestTools.OpenQCTestOrPool(evargs);
                }
            }
        }

        /// <summary>
        /// Returning true only for type 65051 keeps this handler off every other form.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "65051";
        }
    }
}
