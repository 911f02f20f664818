/*
 * Adjusts the order recommendation form's matrix "3", which is backed by the data table
 * "OrdRecDT". Before the picker in column "7" opens, the handler picks a choose-from-list from the
 * row's column "8" value. After column "2" is pressed, the matrix is flushed to the table. If the
 * press is on the header (row 0), every row's column "2" is toggled and the matrix is reloaded.
 * Every COM object taken from the form is released once the handler is done with it.
 */
using CylaLia.Core.DI.Data;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using CylaLia.Core.DI.Tools;

namespace CylaLia.ProcessForce.UI.Events.Custom.MRP.OrderRecommendation
{
    [EnableEvent("DORBEFEN_OrdRec")]

    partial class OrderRecommendationEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        [Log]
        public override void OnPickerClickedBefore(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            try
            {
                // Only the picker of column "7" in matrix "3" is handled; other items and columns
                // fall through to releasing the form.
                if (itemEvent.ItemUID == "3" && itemEvent.ColUID == "7")
                {
                    Items items = form.Items;
                    Item item = items.Item("3");
                    Matrix matrix = item.Specific as Matrix;
                    Columns columns = matrix.Columns;
                    Column column = columns.Item("7");
                    DataSource dataSources = form.DataSources;
                    DataTables dataTables = dataSources.DataTables;
                    DataTable dataTable = dataTables.Item("OrdRecDT");
                    try
                    {

                        // Flushing first lets the data table see values just edited in the matrix
                        // before column "8" is read.
                        matrix.FlushToDataSource();
                        // Matrix rows are 1-based while data table rows are 0-based, so matrix row
                        // 1 reads table index 0.
                        if ((string)dataTable.GetValue("8", itemEvent.Row - 1) == "W")
                        {
                            // A "W" in column "8" switches the picker to list "3"; any other
                            // value, including an empty cell, uses "CFL_ItemCodes".
                            column.ChooseFromListUID = "3";
                        }
                        else
                        {
                            column.ChooseFromListUID = "CFL_ItemCodes";
                        }
                    }
                    finally
                    {
                        // Objects are released in roughly the reverse order of acquisition, inner
                        // objects before the collections they came from.
                        Memory.ReleaseComObject(dataTable);
                        Memory.ReleaseComObject(dataTables);
                        Memory.ReleaseComObject(dataSources);
                        Memory.ReleaseComObject(column);
                        Memory.ReleaseComObject(columns);
                        Memory.ReleaseComObject(matrix);
                        Memory.ReleaseComObject(item);
                        Memory.ReleaseComObject(items);
                    }
                }
            }
            finally
            {
                // The form is released in the outer finally, so it is freed whether or not the
                // column matched.
                Memory.ReleaseComObject(form);
            }
            return;
        }

        [Log]
        public override void OnItemPressedAfter(string FormUID, ref CylaLia.Core.UI.Events.PItemEvent itemEvent)
        {
            SAPbouiCOM.Form form = itemEvent.CurrentForm;
            if (itemEvent.ItemUID == "3" && itemEvent.ColUID == "2")
            {
                Items mtxItems = form.Items;
                Item mtxItem = mtxItems.Item("3");
                var mtx = mtxItem.Specific as SAPbouiCOM.Matrix;
                // Flushing stores the user's click in "OrdRecDT", so the values read later reflect
                // it.
                mtx.FlushToDataSource();
                Memory.ReleaseComObject(mtx);
                Memory.ReleaseComObject(mtxItem);
                Memory.ReleaseComObject(mtxItems);
            }
            if (itemEvent.ItemUID == "3" && itemEvent.ColUID == "2")
            {
                DataSource dataSources = form.DataSources;
                DataTables dataTables = dataSources.DataTables;
                DataTable dataTable = dataTables.Item("OrdRecDT");
                DataRows dataRows = dataTable.Rows;
                int rowsCount = dataRows.Count;
                Items items = form.Items;
                Item item = items.Item("3");
                SAPbouiCOM.Matrix matrix = item.Specific as SAPbouiCOM.Matrix;
                try
                {
                    // Freezing stops the form from repainting for each SetValue; the finally
                    // unfreezes it even if an update throws.
                    form.Freeze(true);
                    if (itemEvent.Row == 0)
                    {
                        // When GetCheckingStatus returns true for column "2", every row is set to
                        // "N", otherwise to "Y", so each header press flips the whole column.
                        if (GetCheckingStatus(dataTable, "2"))
                        {
                            for (int i = 0; i < rowsCount; i++)
                            {
                                dataTable.SetValue("2", i, "N");

                            }
                        }
                        else
                        {
                            for (int i = 0; i < rowsCount; i++)
                            {
                                dataTable.SetValue("2", i, "Y");
                            }
                        }

                        // Reloading copies the changed table values back into the visible matrix.
                        matrix.LoadFromDataSourceEx(false);
                        // Moving from OK mode to update mode marks the form as having unsaved
                        // changes.
                        if (form.Mode == BoFormMode.fm_OK_MODE)
                            form.Mode = BoFormMode.fm_UPDATE_MODE;
                    }
                }
                finally
                {
                    form.Freeze(false);
                    Memory.ReleaseComObject(matrix);
                    Memory.ReleaseComObject(item);
                    Memory.ReleaseComObject(items);
                    Memory.ReleaseComObject(dataRows);
                    Memory.ReleaseComObject(dataTable);
                    Memory.ReleaseComObject(dataTables);
                    Memory.ReleaseComObject(dataSources);
                }
            }
            Memory.ReleaseComObject(form);
        }
    }
}
