/*
 * Handles SAP UI events for form type 65051, the serial number details form. Before the form
 * loads, it applies the layout from an XML file. After it loads, it adds a revision-code
 * choose-from-list to matrix item "43". The choose-from-list events limit revisions to the
 * record's item code, then write the chosen code and description into the matrix row.
 * Data-selector results on this form create or open quality control tests or pools. HandleEvent
 * returns true only when the event's form type is 65051.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;
using SAPbouiCOM;
using System;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.SAP.SerialNumberDetails;

namespace CylaLia.ProcessForce.UI.Events.SAP.SerialNumberDetails
{
    [EnableEvent("65051")]
    internal class SerialNumberDetailsEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public SerialNumberDetailsEventHandler()
        {
        }

        public override void OnFormLoadBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx, "UI\\Forms\\SAP\\SerialNumberDetails\\DORBEFEN_SerialNumberDetailsForm.xml", "Serial Number Details");
        }

        public override void OnFormLoadAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            ItemRevisionsHelper.AddRevisionCodeCfl(itemEvent.CurrentForm, "43",
                "U_Revision");
        }
        
        public override void OnChooseFromListBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            ChooseFromListEvent cflEvent = itemEvent.CFL_Event;

            if (cflEvent.ChooseFromListUID == "CFL_RevisionCode")
            {
                Form form = itemEvent.CurrentForm;
                DataSource dataSources = form.DataSources;
                DBDataSources dbDataSources = dataSources.DBDataSources;
                // OSRN is the form's serial number data source; the item code is read from its row
                // 0.
                DBDataSource dbDataSourceSerialNumberDetails = dbDataSources.Item("OSRN");
                try
                {
                    ItemRevisionsHelper.SetRevisionChooseFromListConditions(form, cflEvent.ChooseFromListUID, dbDataSourceSerialNumberDetails.GetValue("ItemCode", 0));
                }
                finally
                {
                    // Runs in finally, so these COM wrappers are released even when setting the
                    // conditions throws.
                    Memory.ReleaseComObject(dbDataSourceSerialNumberDetails, dbDataSources, dataSources);
                }
            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            ChooseFromListEvent cflEvent = itemEvent.CFL_Event;
            // A cancelled or empty selection ends here. Only the first selected row, index 0, is
            // used.
            if (cflEvent != null && cflEvent.SelectedObjects != null && cflEvent.SelectedObjects.Rows.Count > 0)
            {
                if (cflEvent.ChooseFromListUID == "CFL_RevisionCode")
                {
                    Form currentForm = itemEvent.CurrentForm;

                    // itemEvent.Row gives the matrix row that receives the selected U_Code and
                    // U_Description.
                    ItemRevisionsHelper.FillRevisionInMatrixRow(currentForm, "43",
                        "U_Revision", "U_RevisionDesc",
                        itemEvent.Row, cflEvent.SelectedObjects.GetValue("U_Code", 0),
                        cflEvent.SelectedObjects.GetValue("U_Description", 0), true);
                }
            }
        }
        
        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            // Both must hold: the data selector has a form UID set, and the form named by FormUID
            // is of type 65051.
            if (!String.IsNullOrEmpty(DataSelectorHolder.FormUid) && ConnectionHolder.Application.Forms.Item(FormUID).TypeEx == "65051")
            {
                if (evargs.Type == "DORBEFEN_CreateQCT")
                {
                    // Passes the static SerialNumberDetailsForm.QualityControlData to the tool
                    // that creates the test or pool.
                    QualityControlTestTools.CreateQCTestOrPool(evargs, FormUID, SerialNumberDetailsForm.QualityControlData);
                }

                if (evargs.Type == "DORBEFEN_OpenQCT")
                {
                    QualityControlTestTools.OpenQCTestOrPool(evargs);
                }
            }
        }
        
        public override bool HandleEvent(ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            bool isSerialNumberDetailsEvent = itemEvent.FormTypeEx == "65051";

            return isSerialNumberDetailsEvent;
        }
    }
}
