/*
 * Handles the "DeleteRow" context menu on the Qualification form by removing the selected row from
 * the "Data" data table behind matrix "DataMtx". QualificationContextMenuInitializer writes the
 * row's zero-based index into the "DeletedRow" user data source on right-click, or "-1" when the
 * row cannot be deleted. The removed row's OrgCode goes into the "Delete" data table, and the form
 * is switched to Update mode. In that mode QualificationEventHandler processes pending deletions
 * when item "1" is pressed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Qualification;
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

[EnableEvent("DORBEFEN_Qualifctn")]
class QualificationContextMenuEventHandler : ApplicationContextMenuEvent
{
    /// <summary>
    /// Left empty, so the menu action is neither checked nor cancelled beforehand.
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
                // Copies unsaved cell edits into "Data" so that LoadFromDataSourceEx below does
                // not overwrite them.
                mtx.FlushToDataSource();

                var row = deletedRow.ValueEx;

                // "-1" is what the initializer stores outside a deletable row. The finally block
                // still unfreezes the form on this return.
                if (string.IsNullOrEmpty(row) || row == "-1")
                {
                    return;
                }
                var idx = Convert.ToInt32(row);

                // Read before Remove shifts the following rows up by one.
                var orgCode = dt.GetValue("OrgCode", idx).ToString();

                rows.Remove(idx);
                // The code is written at the newly added last index. Example: when "Delete" has 0
                // rows, Add(1) gives Count 1 and Code is set at index 0.
                deletedRows.Add(1);

                deleted.SetValue("Code", deletedRows.Count - 1, orgCode);

                mtx.LoadFromDataSourceEx(false);

                // Column 1 of matrix row rows.Count is set editable again after the reload.
                cs.SetCellEditable(rows.Count, 1, true);
                // QualificationEventHandler only saves in Update mode, so without this change a
                // deletion made in OK mode would not be processed when the form is saved.
                if (form.Mode == FormMode.fm_OK_MODE)
                {
                    form.Mode = FormMode.fm_UPDATE_MODE;
                }
            }
            finally
            {
                // Unfreezing first keeps the form usable even if a release call throws.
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
