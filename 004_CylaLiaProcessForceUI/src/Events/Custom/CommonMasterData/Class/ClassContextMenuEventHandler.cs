/*
 * Handles the "DeleteRow" context menu after it runs on the class pop-up. It reads the row index
 * saved in the "DeletedRow" user data source and removes that row from the "Data" table. It then
 * adds that row's OrgCode to the "Delete" table and reloads the "DataMtx" matrix from "Data". The
 * form is frozen during the change, and the COM objects fetched are released in the finally block.
 */
using System;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Forms.Interfaces;
using CylaLia.ProcessForce.Database.DBSpecific.Extensions;
using PostSharp.Patterns.Diagnostics;
using PostSharp.Patterns.Contracts;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Custom.CommonMasterData.Class
{
    [EnableEvent("DORBEFEN_Class")]
    internal class ClassContextMenuEventHandler : ApplicationContextMenuEvent
    {
        /// <summary>
        /// Does nothing before the click; all the work happens after the menu action.
        /// </summary>
        public override void OnMenuClickBefore(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
        }

        public override void OnMenuClickAfter(ref PMenuEvent menuEvent, bool BubbleEvent)
        {
            if (menuEvent.MenuUID == "DeleteRow")
            {
                Form classPopUp = menuEvent.CurrentForm;
                DataSources dss = classPopUp.DataSources;
                DataTables dts = dss.DataTables;
                SAPbouiCOM.DataTable Data = dts.Item("Data");
                DataRows rows = Data.Rows;
                SAPbouiCOM.DataTable Delete = dts.Item("Delete");
                DataRows delrows = Delete.Rows;
                UserDataSources uds = dss.UserDataSources;
                UserDataSource DeletedRow = uds.Item("DeletedRow");
                Items items = classPopUp.Items;
                Item sItem = items.Item("DataMtx");
                Matrix DataMtx = sItem.Specific as Matrix;
                CommonSetting commonSetting = DataMtx.CommonSetting;
                try
                {
                    classPopUp.Freeze(true);
                    // Copies values typed into matrix cells back into "Data" first, so they
                    // survive the row removal and the later reload.
                    DataMtx.FlushToDataSource();

                    var deltedRowNo = DeletedRow.ValueEx;
                    // An empty value or "-1" means no row was recorded, so nothing is removed; the
                    // finally block still unfreezes the form and releases objects.
                    if (string.IsNullOrEmpty(deltedRowNo) || deltedRowNo == "-1")
                        return;

                    var rowNr = Convert.ToInt32(deltedRowNo);
                    // The code is read before Remove because the row is gone afterwards.
                    var orgCode = Data.GetValue("OrgCode", rowNr).ToString();
                    rows.Remove(rowNr);
                    delrows.Add();
                    // delrows.Count - 1 is the index of the row just added; with two earlier
                    // deletions it is 2.
                    Delete.SetValue("Code", delrows.Count - 1, orgCode);
                    DataMtx.LoadFromDataSourceEx();
                    // Makes column 1 editable at the row index equal to the remaining row count,
                    // so with 3 rows left that index is 3.
                    commonSetting.SetCellEditable(rows.Count, 1, true);
                    // Moving from OK to update mode marks the form as having unsaved changes.
                    if (classPopUp.Mode == BoFormMode.fm_OK_MODE)
                        classPopUp.Mode = BoFormMode.fm_UPDATE_MODE;
                }
                finally
                {
                    classPopUp.Freeze(false);
                    commonSetting.ReleaseComObject();
                    DataMtx.ReleaseComObject();
                    sItem.ReleaseComObject();
                    items.ReleaseComObject();
                    DeletedRow.ReleaseComObject();
                    uds.ReleaseComObject();
                    delrows.ReleaseComObject();
                    Delete.ReleaseComObject();
                    rows.ReleaseComObject();
                    Data.ReleaseComObject();
                    dts.ReleaseComObject();
                    dss.ReleaseComObject();
                    classPopUp.ReleaseComObject();
                }
            }
        }
    }
}
