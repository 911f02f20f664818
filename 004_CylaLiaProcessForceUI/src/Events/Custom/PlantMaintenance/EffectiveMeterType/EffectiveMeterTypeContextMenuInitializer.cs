/*
 * Decides whether the "DeleteRow" context-menu entry is enabled when the user right-clicks a form
 * of the type named in the attribute. Only rows of the "DataMtx" matrix whose meter-type code
 * passes the plant-maintenance delete check can be deleted. The chosen row is written to the
 * "DeletedRow" user data source as a zero-based index, or -1 when deletion is disabled. Every COM
 * object obtained is released in a finally block.
 */
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.PlantMaintenance.Common;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.EffectiveMeterType
{
    [EnableEvent("DORBEFEN_EMType")]
    class EffectiveMeterTypeContextMenuInitializer : ApplicationRightClickEvent
    {
        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                SAPbouiCOM.Form form = eventInfo.CurrentForm;
                SAPbouiCOM.Menus menus = form.Menu;
                SAPbouiCOM.MenuItem mi = menus.Item("DeleteRow");

                SAPbouiCOM.DataSource ds = form.DataSources;
                SAPbouiCOM.DataTables dts = ds.DataTables;
                SAPbouiCOM.DataTable dt = dts.Item("Data");
                SAPbouiCOM.DataRows drs = dt.Rows;
                try
                {
                    // A right-click outside the matrix disables deletion and clears the stored
                    // row.
                    if (eventInfo.ItemUID != "DataMtx")
                    {
                        mi.Enabled = false;
                        SetRowNo(ds, -1);
                        return;
                    }
                    int rowNo = eventInfo.Row;
                    int rowCount = drs.Count;

                    // eventInfo.Row is one-based, so valid rows run from 1 to rowCount, and values
                    // at or below zero or past the last row fail.
                    if (rowNo > 0 && rowNo <= rowCount && CanDelete(dt, rowNo))
                    {
                        mi.Enabled = true;
                        // Stores the zero-based data-table index, so right-clicking matrix row 3
                        // stores "2".
                        SetRowNo(ds, eventInfo.Row - 1);
                    }
                    else
                    {
                        mi.Enabled = false;
                        SetRowNo(ds, -1);
                    }
                }
                finally
                {
                    // Releases the COM objects in reverse order of acquisition, even on an early
                    // return.
                    Memory.ReleaseComObject(drs);
                    Memory.ReleaseComObject(dt);
                    Memory.ReleaseComObject(dts);
                    Memory.ReleaseComObject(ds);
                    Memory.ReleaseComObject(mi);
                    Memory.ReleaseComObject(menus);
                    Memory.ReleaseComObject(form);
                }


            }
            catch (Exception)
            {
                // A bare throw rethrows the exception with its stack trace intact.
                throw;
            }
        }
        private bool CanDelete(SAPbouiCOM.DataTable dataTable, int  rowNo)
        {
            bool result = false;
            try
            {
                // Converts the one-based matrix row to the table's zero-based index.
                string code = dataTable.GetValue("Code", rowNo - 1).ToString();
                // A blank code, a null result from the manager, or any exception all yield false.
                if (!string.IsNullOrWhiteSpace(code))
                    return PlantMaintenanceDeleteManager.CanDelete("", code, ObjectTypes.PlantMeterType).GetValueOrDefault();
            }
            catch (Exception)
            {
                result = false;
            }
            return result;
        }

        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
        }

        /// <summary>
        /// Overwrites the stored row index as text.
        /// </summary>
        private void SetRowNo(SAPbouiCOM.DataSource ds, int rowNo)
        {
            SAPbouiCOM.UserDataSources uds = ds.UserDataSources;
            SAPbouiCOM.UserDataSource uds2 = uds.Item("DeletedRow");
            try
            {
                uds2.ValueEx = rowNo.ToString();
            }
            finally
            {
                Memory.ReleaseComObject(uds2);
                Memory.ReleaseComObject(uds);
            }

        }
    }
}
