/*
 * Decides, just before the context menu opens on the point type form, whether "DeleteRow" may be
 * used. It also records which data row the menu would act on. It writes a zero-based "Data" row
 * index, or -1 when deletion is not allowed, into the "DeletedRow" user data source, which
 * PointTypeContextMenuEventHandler reads after the menu click.
 */
using System;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using CylaLia.Core.Connection;
using CylaLia.ProcessForce.UI.Forms.Custom.PlantMaintenance.Inspection.PointType;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms.Custom;

namespace CylaLia.ProcessForce.UI.Events.Custom.PlantMaintenance.Inspection.PointType
{
    [EnableEvent("DORBEFEN_InsPntType")]
	class PointTypeContextMenuInitializer : ApplicationRightClickEvent
	{
		public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
		{
			var form = eventInfo.CurrentForm;
			var menus = form.Menu;
			var deleteMenuItem = menus.Item("DeleteRow");
            var dataSource = form.DataSources;
            var dataTables = dataSource.DataTables;
            var dataTable = dataTables.Item("Data");
            var dataRows = dataTable.Rows;
            try
			{
				// Resetting to -1 here keeps a stale index from an earlier click from being
				// deleted.
				if (eventInfo.ItemUID != "DataMtx")
				{
					deleteMenuItem.Enabled = false;
					SetRowNo(dataSource, -1);
					return;
				}
				// Rows 0 and -1 are not data rows, and the last matrix row is excluded. With 5
				// data rows, clicking row 5 disables the item, while row 3 enables it and stores
				// 2.
				if (eventInfo.Row == -1 || eventInfo.Row == 0 || eventInfo.Row == dataRows.Count ||
				    eventInfo.Row - 1 >= dataRows.Count)
				{
					deleteMenuItem.Enabled = false;
					SetRowNo(dataSource, -1);
					return;
				}

				deleteMenuItem.Enabled = true;
                // Matrix rows start at 1 and data-table rows at 0, hence the minus one.
                SetRowNo(dataSource, eventInfo.Row - 1);
            }
			finally
            {
				Memory.ReleaseComObject(dataRows);
				Memory.ReleaseComObject(dataTable);
				Memory.ReleaseComObject(dataTables);
				Memory.ReleaseComObject(dataSource);
				Memory.ReleaseComObject(deleteMenuItem);
				Memory.ReleaseComObject(menus);
				Memory.ReleaseComObject(form);
            }
		}

		public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
		{
		}

        /// <summary>
        /// Writes the index as text into "DeletedRow" and releases the two COM objects it fetched.
        /// </summary>
        private void SetRowNo(SAPbouiCOM.DataSource ds, int rowNo)
        {
            var userDataSources = ds.UserDataSources;
            var deletedRow = userDataSources.Item("DeletedRow");
            try
            {
                deletedRow.ValueEx = rowNo.ToString();
            }
            finally
            {
				Memory.ReleaseComObject(deletedRow);
				Memory.ReleaseComObject(userDataSources);
			}
		}
	}
}
