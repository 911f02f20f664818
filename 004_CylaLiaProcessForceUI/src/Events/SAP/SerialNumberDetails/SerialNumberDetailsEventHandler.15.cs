/*
 * Customises SAP Business One form type 65051, to which both the attribute and HandleEvent limit
 * it. On load, the form's layout is updated from an XML file, and a revision-code choose-from-list
 * is then attached to the U_Revision column of matrix item 43. Before that list opens, its
 * conditions are narrowed to the ItemCode read from the OSRN data source. After a pick, the chosen
 * code and description are written into the event's matrix row. Data-selector results of two types
 * either create or open a quality control test.
 */
#region using

using System;
using CylaLia.Core.Connection;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools.DataSelector;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest;
using SAPbouiCOM;
using CylaLia.ProcessForce.API.Services;
using CylaLia.ProcessForce.UI.Events.Helpers;
using CylaLia.ProcessForce.UI.Forms.SAP.SerialNumberDetails;
using PostSharp.Patterns.Diagnostics;
using CylaLia.ProcessForce.Tools.FormUpdater.Engine;

#endregion using

namespace CylaLia.ProcessForce.UI.Events.SAP.SerialNumberDetails
{
    [EnableEvent("65051")]
    internal class SerialNumberDetailsEventHandler : ApplicationItemEvent
    {
        public SerialNumberDetailsEventHandler()
        {
        }

        public override void OnFormLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // Runs before the form loads, merging the layout from the XML file, with the given
            // title, into the form.
            FormUpdater.UpdateFormEx(itemEvent.CurrentForm, itemEvent.FormTypeEx, @"UI\Forms\SAP\SerialNumberDetails\DORBEFEN_SerialNumberDetailsForm.xml", "Serial Number Details");
        }
        public override void OnFormLoadAfter(string FormUID, ref PItemEvent itemEvent)
        {
            ItemRevisionsHelper.AddRevisionCodeCfl(itemEvent.CurrentForm, "43", "U_Revision");
        }

        public override void OnChooseFromListBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var cflEvent = itemEvent.CFL_Event;
            var cflUID = cflEvent.ChooseFromListUID;
            if (cflUID == "CFL_RevisionCode")
            {
                var form = itemEvent.CurrentForm;
                var dataSources = form.DataSources;
                var dbDataSources = dataSources.DBDataSources;
                // Only row 0 of OSRN is read, so the list is filtered by that row's ItemCode.
                var oitmDatasource = dbDataSources.Item("OSRN");

                try
                {
                    ItemRevisionsHelper.SetRevisionChooseFromListConditions(form, cflEvent.ChooseFromListUID, oitmDatasource.GetValue("ItemCode", 0));

                }
                finally
                {
                    // The finally block frees the data-source COM wrappers even if setting the
                    // conditions throws.
                    Memory.ReleaseComObject(oitmDatasource, dbDataSources, dataSources);
                }

            }
        }

        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var cflEvent = itemEvent.CFL_Event;
            // This skips events with no selection, such as a cancelled list. Only the first
            // selected row (index 0) is used, even if several were picked.
            if (cflEvent != null && cflEvent.SelectedObjects != null && cflEvent.SelectedObjects.Rows.Count > 0)
            {

                var cflUID = cflEvent.ChooseFromListUID;

                if (cflUID == "CFL_RevisionCode")
                {
                    var form = itemEvent.CurrentForm;
                    ItemRevisionsHelper.FillRevisionInMatrixRow(form, "43", "U_Revision", "U_RevisionDesc", itemEvent.Row, cflEvent.SelectedObjects.GetValue("U_Code", 0), cflEvent.SelectedObjects.GetValue("U_Description", 0), true);
                }

            }
        }

		
        public override void OnDataSelectionAfter(string FormUID, DataSelectotEventArgs evargs)
        {
            // This proceeds only when the data selector has a recorded form and the event's form
            // is type 65051.
            if (!string.IsNullOrEmpty(DataSelectorHolder.FormUid) && ConnectionHolder.Application.Forms.Item(FormUID).TypeEx == "65051")
            {
                // The two type strings differ, so at most one of these branches runs per event.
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
            return itemEvent.FormTypeEx == "65051";
        }
    }
}
