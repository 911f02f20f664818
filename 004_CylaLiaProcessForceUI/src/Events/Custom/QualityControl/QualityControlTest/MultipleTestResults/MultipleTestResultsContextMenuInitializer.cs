/*
 * Decides, on each right-click of the multiple test results form, whether the delete-row menu
 * entry is enabled. It records the clicked row in the static RowNo, which the menu click handler
 * reads. Clicks outside the "DataMtx" matrix, outside its data rows or on its last row disable the
 * entry and set RowNo to -1.
 */
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using SAPbouiCOM;
using System;

namespace CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest.MultipleTestResults
{
    [EnableEvent("DORBEFEN_QCTMulTsRs")]
    partial class MultipleTestResultsContextMenuInitializer : ApplicationRightClickEvent
    {
        /// <summary>
        /// Each new instance also clears the shared row, so it never starts with a row chosen
        /// earlier.
        /// </summary>
        public MultipleTestResultsContextMenuInitializer() : base()
        {
            RowNo = -1;
        }

        public override void OnRightClickBefore(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
                var form = eventInfo.CurrentForm;
                var menu = form.Menu;
                var deleteRowMenu = menu.Item("MTR_DelRow");
                try
                {
                    // Any other item disables deletion, so an earlier matrix click cannot be acted
                    // on from elsewhere on the form.
                    if (eventInfo.ItemUID != "DataMtx")
                    {
                        deleteRowMenu.Enabled = false;
                        RowNo = -1;
                        return;
                    }
                    else if (eventInfo.ItemUID == "DataMtx")
                    {
                        var dataSources = form.DataSources;
                        var dataTables = dataSources.DataTables;
                        var data = dataTables.Item("Data");
                        var rows = data.Rows;
                        var items = form.Items;
                        var dataMatrixItem = items.Item("DataMtx");
                        var dataMatrix = dataMatrixItem.Specific as SAPbouiCOM.Matrix;
                        try
                        {
                            // Flushing first makes rows.Count reflect what the matrix currently
                            // holds.
                            dataMatrix.FlushToDataSource();
                            // eventInfo.Row is one-based, so row 1 maps to data table index 0 and
                            // a row of 0 gives -1, which the check below rejects.
                            var rowNo = eventInfo.Row-1;
                            // The upper bound excludes the last data row: with five rows, index 4
                            // is rejected and indexes 0 to 3 are allowed.
                            if (rowNo >= 0 && rowNo < rows.Count -1)
                            {
                                deleteRowMenu.Enabled = true;
                                RowNo = rowNo;
                            }
                            else
                            {
                                deleteRowMenu.Enabled = false;
                                RowNo = -1;
                            }
                            return;
                        }
                        catch
                        {
                            // Any failure reading the matrix or table leaves the entry disabled
                            // rather than pointing at an unknown row.
                            deleteRowMenu.Enabled = false;
                            RowNo = -1;
                        }
                        finally
                        {
                            Core.DI.Tools.Memory.ReleaseComObject(dataMatrix);
                            Core.DI.Tools.Memory.ReleaseComObject(dataMatrixItem);
                            Core.DI.Tools.Memory.ReleaseComObject(items);
                            Core.DI.Tools.Memory.ReleaseComObject(rows);
                            Core.DI.Tools.Memory.ReleaseComObject(data);
                            Core.DI.Tools.Memory.ReleaseComObject(dataTables);
                            Core.DI.Tools.Memory.ReleaseComObject(dataSources);
                            Core.DI.Tools.Memory.ReleaseComObject(form);
                        }
                    }
                }
                finally
                {
                    Core.DI.Tools.Memory.ReleaseComObject(deleteRowMenu);
                    Core.DI.Tools.Memory.ReleaseComObject(menu);
                    Core.DI.Tools.Memory.ReleaseComObject(form);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Nothing runs after the menu opens; all the decisions are made in OnRightClickBefore.
        /// </summary>
        public override void OnRightClickAfter(ref PContextMenuInfo eventInfo, bool BubbleEvent, string formTypeEx)
        {
            try
            {
            }
            catch (Exception)
            {
                throw;
            }
        }
        static MultipleTestResultsContextMenuInitializer()
        {
            RowNo = -1;
        }

        /// <summary>
        /// Static so the separate menu click handler can read it; -1 means no deletable row is
        /// selected.
        /// </summary>
        public static int RowNo = -1;
    }
}
