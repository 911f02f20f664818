/*
 * Handles item events for forms of type 65051, the serial number details form. Before loading, it
 * updates the form from an XML layout. After loading, it adds a revision choose-from-list to
 * column U_Revision of matrix 43. When that list opens, its conditions are limited by the ItemCode
 * in the OSRN data source. After a pick, the revision code and description are written into the
 * event's row. Data selector results on this form type create or open quality control tests or
 * pools.
 */
using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.SAP.SerialNumberDetails;
using PostSharp.Patterns.Diagnostics;
using System;

namespace CylaLia.ProcessForce.UI.Events.SAP.SerialNumberDetails
{
    [EnableEvent("65051")]
    class SerialNumberDetailsEventHandler : ApplicationItemEvent
    {
        #region Constructor
        public SerialNumberDetailsEventHandler() { }
        #endregion

        #region On System Event Handlers
        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The path is relative, so the layout file must exist under the UI folder the updater
            // resolves from.
            global::CylaLia.ProcessForce.Tools.FormUpdater.Engine.FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx, "UI\\Forms\\SAP\\SerialNumberDetails\\DORBEFEN_SerialNumberDetailsForm.xml", "Serial Number Details");
        }
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            ItemRevisionsHelper.AddRevisionCodeCfl(itemEvent.CurrentForm, "43", "U_Revision");
        }
        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var cfl = itemEvent.CFL_Event;
            switch(cfl.ChooseFromListUID)
            {
                case "CFL_RevisionCode":
                    var form= itemEvent.CurrentForm;
                    var dataSources = form.DataSources;
                    var dbds = dataSources.DBDataSources;
                    // ItemCode is read from offset 0 of OSRN, so the list is filtered by the
                    // current serial number's item.
                    var osrnDs=dbds.Item("OSRN");
                    try
                    {
                        ItemRevisionsHelper.SetRevisionChooseFromListConditions(form, cfl.ChooseFromListUID, osrnDs.GetValue("ItemCode", 0));
                    }
                    finally
                    {
                        // Releasing in finally frees the COM objects even when setting the
                        // conditions throws.
                        Memory.ReleaseComObject(osrnDs, dbds, dataSources);
                    }

                    break;
                default:
                    break;
            }
        }
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var pevent = itemEvent.CFL_Event;
            // A cancelled or empty selection falls through without touching the matrix.
            if (pevent != null && pevent.SelectedObjects != null && pevent.SelectedObjects.Rows.Count > 0)
            {
                switch (pevent.ChooseFromListUID)
                {
                    case "CFL_RevisionCode":
                        // Only the first selected row (index 0) is used, even if several rows were
                        // chosen.
                        ItemRevisionsHelper.FillRevisionInMatrixRow(itemEvent.CurrentForm, "43", "U_Revision", "U_RevisionDesc", itemEvent.Row, pevent.SelectedObjects.GetValue("U_Code", 0), pevent.SelectedObjects.GetValue("U_Description", 0),true);

                        break;
                    default:
                        break;
                }
            }
        }
        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            // Both the data selector UID and the form type must match; the two Type checks below
            // are separate ifs.
            if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid) && ConnectionHolder.Application.Forms.Item(FormUID).TypeEx == "65051")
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
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            // Only events from forms of type 65051 are accepted here.
            return itemEvent.FormTypeEx == "65051";
        }
        #endregion
    }
}
