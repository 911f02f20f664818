/*
 * Handles choose-from-list selections on forms enabled by the attribute and writes the chosen
 * values into the form's "Data" data table at the event row. Item code and item name lists fill
 * one row per selected object, starting at the event row: they copy code, name and revision, look
 * up the default routing and set quantity to 1. Routing and revision lists write only the first
 * selected value into the event row. Unless the selection is null, the handler then makes sure a
 * row exists below the event row.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Queries;
using CylaLia.Core.DI.Database;
using System;
using System.Collections.Generic;
using SAPbouiCOM;
using CylaLia.Core.UI.Events;


namespace CylaLia.ProcessForce.UI.Events.Custom.MORScheduleResults
{
    [EnableEvent("DORBEFEN_ADDMORROWS")]
    internal class AddRowsEventHandler : ApplicationItemEvent
    {
        public override void OnChooseFromListAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var cfl = itemEvent.CFL_Event;

            switch (cfl.ChooseFromListUID)
            {
                case "ItmCodeCFL":
                case "ItmNameCFL":
                    DataTable dt;
                    dt = cfl.SelectedObjects;
                    if (dt != null)
                    {
                        // Each selected object i goes to row itemEvent.Row + i. For example, event
                        // row 3 with two selections writes rows 3 and 4.
                        for (int i = 0; i < cfl.SelectedObjects.Rows.Count; i++)
                        {
                            var SourceDT = itemEvent.CurrentForm.DataSources.DataTables.Item("Data");
                            SourceDT.SetValue("ItemCode"
                                  , itemEvent.Row + i, dt.GetValue("U_ItemCode", i));
                            SourceDT.SetValue("ItemName"
                                   , itemEvent.Row + i, dt.GetValue("U_Description", i));
                            SourceDT.SetValue("Revision"
                                   , itemEvent.Row + i, dt.GetValue("U_Revision", i));

                            QueryManager qM = new QueryManager();
                            qM.SimpleTableName = "@DORBEFEN_BOM11";
                            qM.SimpleReultFields = new string[] { "U_RtgCode" };
                            qM.SimpleWhereFields = new string[] { "Code", "U_IsDefault" };
                            // Arguments pair with SimpleWhereFields in order, so this asks for the
                            // row whose Code is the selection's Code and whose U_IsDefault is "Y".
                            CTRecordset recordSetR = qM.ExecuteSimpleParameters("", dt.GetValue("Code", i), "Y");
                            string name;
                            try
                            {
                                // The routing is read from the recordset's current record, and the
                                // finally block disposes the recordset even when this read throws.
                                name = recordSetR.Fields.Item("U_RtgCode").Value;
                            }
                            finally
                            {
                                ((IDisposable)recordSetR)?.Dispose();
                            }
                            SourceDT.SetValue("Routing"
                              , itemEvent.Row + i, name);
                            // Every row filled from an item selection starts with quantity 1,
                            // whatever it held before.
                            SourceDT.SetValue("Quantity", itemEvent.Row + i, 1);

                            // Appends a row when the filled one is the last, so the next selection
                            // index always has a row to write into.
                            if (SourceDT.Rows.Count <= itemEvent.Row + i + 1)
                                SourceDT.Rows.Add();
                        }

                    }
                    else
                        return;
                    break;

                // Only row 0 of the selection is used, so a multi-row pick still sets just the
                // event row's routing.
                case "RtgCodeCFL":
                    DataTable dt2;
                    dt2 = cfl.SelectedObjects;
                    if (dt2 != null)
                    {
                        var SourceDT = itemEvent.CurrentForm.DataSources.DataTables.Item("Data");
                        SourceDT.SetValue("Routing"
                                , itemEvent.Row, dt2.GetValue("U_RtgCode", 0));
                    }
                    else
                        return;
                    break;

                case "ReviCFL":
                    DataTable dt3;
                    dt3 = cfl.SelectedObjects;
                    if (dt3 != null)
                    {
                        var SourceDT = itemEvent.CurrentForm.DataSources.DataTables.Item("Data");
                        SourceDT.SetValue("Revision"
                                , itemEvent.Row, dt3.GetValue("U_Code", 0));
                    }
                    else
                        return;
                    break;

                // Lists not named above change nothing here but still reach the row-append step
                // below.
                default:
                    break;

            }

            // Runs after every case that does not return early. With 4 rows and event row 3, the
            // check 4 <= 4 is true and a fifth row is appended.
            DataTable settingTable;
            settingTable = itemEvent.CurrentForm.DataSources.DataTables.Item("Data");
            if(settingTable.Rows.Count <= itemEvent.Row + 1)
            {
                settingTable.Rows.Add();
            }
        }
        /// <summary>
        /// Collects the first column of each record, stepping with MoveNext for RecordCount
        /// records, and disposes the recordset through the using block.
        /// </summary>
        private List<string> GetAvalibleRouting(string itemcode, string revision)
        {
            using (var recordset = Query.TechnologyQueries.GetAvalibleRouting(string.Empty, itemcode, revision))
            {
                List<string> routings = new List<string>();
                for (int i = 0; i < recordset.RecordCount; i++)
                {
                    routings.Add(recordset.Fields.Item(0).Value);
                    recordset.MoveNext();
                }

                return routings;
            }
        }
    }
}
