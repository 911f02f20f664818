/*
 * Reacts, after the base handler, to the "DeleteRow" menu click. It takes the row index stored in
 * the "DeletedRow" user data source and removes that row from the "Data" table. The row's
 * "OrgCode" is appended to the "Delete" table, the "DataMtx" matrix is reloaded, and the form is
 * moved to update mode. Every COM object it takes is released in a finally block.
 */
using CylaLia.ProcessForce.UI.CommonMetods;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Attributes;
using CylaLia.ProcessForce.API.Core;
using CylaLia.Core.UI.VCL;
using CylaLia.ProcessForce.API.SBO;
using CylaLia.Core.UI.Attributes.Forms;
using CylaLia.Core.UI.Events.Attributes;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Qualification
{
    [EnableEvent("DORBEFEN_Qualifctn")]
    class QualificationContextMenuEventHandler : ApplicationContextMenuEvent
    {
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            base.OnMenuClickBefore(ref menuEvent, BubbleEvent);
        }
        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            base.OnMenuClickAfter(ref menuEvent, BubbleEvent);

            // Only "DeleteRow" is handled here; other menus get only the base behavior.
            if (menuEvent.MenuUID == "DeleteRow")
            {
                var oForm = menuEvent.CurrentForm;
                var oDBSource = oForm.DataSources;
                var oDataTables = oDBSource.DataTables;
                var oDataTable = oDataTables.Item("Data");
                var oDataRows = oDataTable.Rows;
                var oDeleteTable = oDataTables.Item("Delete");
                var oDeleteRows = oDeleteTable.Rows;
                var orUserDataSource = oDBSource.UserDataSources;
                var orUserDataSourceDR = orUserDataSource.Item("DeletedRow");
                var oItems = oForm.Items;
                var oMatrixItm = oItems.Item("DataMtx");
                var oMatrix = oMatrixItm.Specific as SAPbouiCOM.Matrix;
                var ocommonSettings = oMatrix.CommonSetting;
                try
                {
                    // Freezing stops repainting while rows change; the finally block unfreezes
                    // even on the early return or an exception.
                    oForm.Freeze(true);
                    // Copies the user's matrix edits into the "Data" table first, so the reload
                    // below does not overwrite them.
                    oMatrix.FlushToDataSource();
                    var deletdRow = orUserDataSourceDR.ValueEx;
                    // An empty value or "-1" means no row is marked; nothing is deleted, but the
                    // finally block still runs.
                    if (string.IsNullOrEmpty(deletdRow) || deletdRow == "-1")
                        return;
                    var idx = Convert.ToInt32(deletdRow);
                    // The code is read before Remove, because after removal index idx points at
                    // the following row.
                    var val = oDataTable.GetValue("OrgCode", idx).ToString();
                    oDataRows.Remove(idx);
                    oDeleteRows.Add();
                    // Add appends at the end, so Count - 1 is the new row; e.g. with two earlier
                    // deletions, Count is 3 and the code goes in row 2.
                    oDeleteTable.SetValue("Code", oDeleteRows.Count - 1, val);
                    oMatrix.LoadFromDataSourceEx(false);
                    // Matrix rows are 1-based, so oDataRows.Count is the last row after the
                    // reload; e.g. with 4 rows left, row 4's first column is made editable.
                    ocommonSettings.SetCellEditable(oDataRows.Count, 1, true);
                    // Only OK mode is switched, so the deletion can be saved; add mode is left as
                    // it is.
                    if (oForm.Mode == BoFormMode.fm_OK_MODE)
                        oForm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
                finally
                {
                    oForm.Freeze(false);
                    // Objects are released in reverse order of acquisition, ending with the form.
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(ocommonSettings);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oMatrix);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oMatrixItm);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oItems);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(orUserDataSourceDR);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(orUserDataSource);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oDeleteRows);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oDeleteTable);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oDataRows);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oDataTable);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oDataTables);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oDBSource);
                    CylaLia.Core.DI.Tools.Memory.ReleaseComObject(oForm);
                }
            }
        }
    }
}
