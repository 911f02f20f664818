/*
 * Deletes the matrix row the user picked when the "DeleteRow" context menu fires on this form. The
 * row is read from the "DeletedRow" user data source, which holds a zero-based index into the
 * "Data" data table, or "-1" or empty when no row can be deleted. The chosen row leaves "Data",
 * its OrgCode is appended to the "Delete" data table, and matrix "DataMtx" is rebuilt from "Data".
 * All COM wrappers fetched here are released in the finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.EffectiveMeterType;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.ProcessForce.Core.Authorization;
using CylaLia.ProcessForce.UI.Forms.Custom.Containers;
using Application = SAPbouiCOM.Framework.Application;
using SAPbouiCOM;
using SAPbouiCOM.Framework;
using CylaLia.Core.Connection;
using FormMode = SAPbouiCOM.BoFormMode;
using System.Linq;

[EnableEvent("DORBEFEN_EMType")]
class EffectiveMeterTypeContextMenuEventHandler : ApplicationContextMenuEvent
{
    /// <summary>
    /// Left empty, so nothing is checked or cancelled before the menu action runs.
    /// </summary>
    public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
    {
    }

    public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
    {
        if (menuEvent.MenuUID == "DeleteRow")
        {
            var form = menuEvent.CurrentForm;

            var ds = form.DataSources;
            var tables = ds.DataTables;
            var dt = tables.Item("Data");
            var rows = dt.Rows;
            var deleted = tables.Item("Delete");
            var deletedRows = deleted.Rows;

            var uds = ds.UserDataSources;
            var deletedRow = uds.Item("DeletedRow");

            var items = form.Items;
            var item = items.Item("DataMtx");
            var mtx = item.Specific as Matrix;
            var cs = mtx.CommonSetting;
            try
            {
                form.Freeze(true);
                // Pushes any pending cell edits into "Data" first, because the reload below
                // rebuilds the matrix from "Data" and would otherwise drop them.
                mtx.FlushToDataSource();

                var row = deletedRow.ValueEx;

                // Empty or "-1" means no deletable row was selected. Returning here still runs the
                // finally block, so the form is unfrozen and the objects are released.
                if (string.IsNullOrEmpty(row) || row == "-1")
                {
                    return;
                }
                var idx = Convert.ToInt32(row);

                // OrgCode has to be read before Remove, since afterwards idx points at the
                // following row.
                var orgCode = dt.GetValue("OrgCode", idx).ToString();

                rows.Remove(idx);
                // The new row is always the last one. Example: with two codes already in "Delete",
                // Add(1) makes Count 3 and the code is written at index 2.
                deletedRows.Add(1);

                deleted.SetValue("Code", deletedRows.Count - 1, orgCode);

                mtx.LoadFromDataSourceEx(false);

                // After the reload, column 1 of matrix row rows.Count is made editable again.
                cs.SetCellEditable(rows.Count, 1, true);
                // Moving from OK to Update mode marks the form as changed after the row removal.
                if (form.Mode == FormMode.fm_OK_MODE)
                {
                    form.Mode = FormMode.fm_UPDATE_MODE;
                }
            }
            finally
            {
                // The form is unfrozen before the COM wrappers are released, roughly in the
                // reverse order they were fetched.
                form.Freeze(false);
                Memory.ReleaseComObject(cs);
                Memory.ReleaseComObject(mtx);
                Memory.ReleaseComObject(item);
                Memory.ReleaseComObject(items);

                Memory.ReleaseComObject(deletedRow);
                Memory.ReleaseComObject(uds);

                Memory.ReleaseComObject(deletedRows);
                Memory.ReleaseComObject(deleted);

                Memory.ReleaseComObject(rows);
                Memory.ReleaseComObject(dt);
                Memory.ReleaseComObject(tables);
                Memory.ReleaseComObject(ds);
                Memory.ReleaseComObject(form);

            }
        }
    }
}
