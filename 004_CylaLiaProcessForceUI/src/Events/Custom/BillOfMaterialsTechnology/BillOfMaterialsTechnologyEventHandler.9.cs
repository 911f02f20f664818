/*
 * Handles item events on a bill-of-materials technology form in an SAP Business One UI add-in.
 * Before a matrix loads, a countdown kept in the form's "Load" user data source cancels the load
 * and counts down, so a set number of loads are skipped. After an item is pressed, its UID routes
 * to helpers that add, delete or clear entries in the incoming and outgoing selection lists,
 * toggle time calculation, or unlock cycle capacity for a resource row. SwitchPanel then runs for
 * every press, except when the resource grid reports row -1.
 */
using NLog;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.Helpers;
using CylaLia.Core.Models;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.ProductionOrders;
using CylaLia.ProcessForce.API.Items;
using CylaLia.ProcessForce.API.Lookups.Groups;
using CylaLia.ProcessForce.API.Materials;
using CylaLia.ProcessForce.API.Models;
using CylaLia.ProcessForce.UI.PFDocumentManager;
using SAPbobsCOM;
using SAPbouiCOM;
using System;
using System.Data;
using Color = System.Drawing.Color;

namespace CylaLia.ProcessForce.UI.Events.Custom.BillOfMaterialsTechnology
{
    [EnableEvent("DORBEFEN_OBOMTech")]
    public partial class BillOfMaterialsTechnologyEventHandler : ApplicationItemEvent
    {
        public override void OnMatrixLoadBefore(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;

                // The empty catch swallows any failure here, such as a missing "Load" data source,
                // so the load then goes ahead unchanged.
                try
                {
                    int load = 0;
                    // A non-numeric value fails TryParse and leaves load at 0, so nothing is
                    // cancelled. With "2", this load is cancelled and the value becomes "1", the
                    // next is cancelled and it becomes "0", and the third goes ahead.
                    if (int.TryParse(form.DataSources.UserDataSources.Item("Load").Value, out load) && load > 0)
                    {
                        // Setting the bubble flag to false stops the framework from continuing the
                        // matrix load for this event.
                        SetBubbleEvent(false);
                        form.DataSources.UserDataSources.Item("Load").Value = (load - 1).ToString();
                    }
                }
                catch
                {
                }
            }
            catch (Exception e)
            {
                throw;
            }
        }

        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                switch (itemEvent.ItemUID)
                {
                    case "AddInBtn":
                        form = itemEvent.CurrentForm;
                        AddItemToSelectedItemsIN(form);
                        break;
                    // The picture variants call the same helper as their buttons, then set the
                    // picture again to a bitmap path built from the process's current directory.
                    case "AddInPct":
                        form = itemEvent.CurrentForm;
                        AddItemToSelectedItemsIN(form);
                        (form.Items.Item("AddInPct").Specific as PictureBox).Picture = System.IO.Path.Combine(System.Environment.CurrentDirectory, @"UI\Images\add.bmp");
                        break;
                    case "AddOutBtn":
                        form = itemEvent.CurrentForm;
                        AddItemToSelectedItemsOUT(form);
                        break;
                    case "AddOutPct":
                        form = itemEvent.CurrentForm;
                        AddItemToSelectedItemsOUT(form);
                        (form.Items.Item("AddOutPct").Specific as PictureBox).Picture = System.IO.Path.Combine(System.Environment.CurrentDirectory, @"UI\Images\add.bmp");
                        break;
                    case "DelInBtn":
                        form = itemEvent.CurrentForm;
                        DelItemToSelectedItemsIN(form);
                        break;
                    case "DelInPct":
                        form = itemEvent.CurrentForm;
                        DelItemToSelectedItemsIN(form);
                        (form.Items.Item("DelInPct").Specific as PictureBox).Picture = System.IO.Path.Combine(System.Environment.CurrentDirectory, @"UI\Images\del.bmp");
                        break;
                    case "DelOutBtn":
                        form = itemEvent.CurrentForm;
                        DelItemToSelectedItemsOUT(form);
                        break;
                    case "DelOutPct":
                        form = itemEvent.CurrentForm;
                        DelItemToSelectedItemsOUT(form);
                        (form.Items.Item("DelOutPct").Specific as PictureBox).Picture = System.IO.Path.Combine(System.Environment.CurrentDirectory, @"UI\Images\del.bmp");
                        break;
                    case "ClrInBtn":
                        form = itemEvent.CurrentForm;
                        ClarSelectedInItems(form);
                        break;
                    case "ClrOutBtn":
                        form = itemEvent.CurrentForm;
                        ClarSelectedOutItems(form);
                        break;
                    case "OBSelInGrd":
                    case "OBSelOutGr":
                        // Only presses on the time-calculation column at row 0 or above are passed
                        // on; other columns in these grids do nothing here.
                        if (itemEvent.ColUID == "U_InTimeCalc" && itemEvent.Row >= 0)
                            TimeCalculationCbChecked(FormUID, itemEvent);
                        break;
                    case "OprRscGrd":
                        if(itemEvent.ColUID.Equals("U_HasCycles")) {
                            var currentRow = itemEvent.Row;
                            var grid = (form.Items.Item(itemEvent.ItemUID).Specific as Grid);
                            // Row -1 leaves the whole handler, so SwitchPanel is not called for
                            // this press.
                            if (currentRow == -1) return;
                            var dt = grid.DataTable;
                            // The grid row is converted to its data table row before reading, and
                            // only the exact value "Y" counts as checked.
                            var isChecked = dt.GetValue("U_HasCycles", grid.GetDataTableRowIndex(currentRow)) == "Y";

                            var cycleCalcColumn = GetGridColumnNumber(grid,"U_CycleCap");
                            // The cell row is the event row plus one, so event row 0 maps to row
                            // 1; the cycle capacity cell becomes editable when HasCycles is
                            // checked and read-only when it is not.
                            grid.CommonSetting.SetCellEditable(currentRow + 1, cycleCalcColumn, isChecked);
                        }
                        break;
                }

                // Runs after every case, including presses on items no case matches.
                SwitchPanel(ref itemEvent);
            }
            catch (Exception e)
            {
                throw;
            }
        }
    }
}
