/*
 * Reads numbering series for the "DORBEFEN_PickReceipt" document type through the DI API series
 * service, and adds rows to a pick receipt form's serial grid. Both series methods build
 * DocumentTypeParams for that type and return -1 when nothing is found.
 * AddNewRowToPickReceiptSerialSelector takes the warehouse of the first selected item row and
 * checks whether bins are enabled there. It then freezes the form and calls AddNewRowToTable. That
 * method appends a row only when no blank row exists, judged by the SriUniqFld value read from
 * OADM.
 */
using System;
using System.Linq;
using CylaLia.Core.Connection;
using SAPbobsCOM;
using SAPbouiCOM;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.SBO;
using CylaLia.Core.Helpers;
using System.Windows;
using CylaLia.Core.UI.WinForms;
using CylaLia.Core.Helpers;
using CylaLia.Core.DI.Tools;
using Grid = SAPbouiCOM.Grid;

namespace CylaLia.ProcessForce.UI.Events.Helpers
{
    internal partial class PickReceiptHelper
    {
        /// <summary>
        /// Format template with the column UID at {0} and the cell value at {1}.
        /// </summary>
        private const string CellTemplate = @"<Cell>
                                                <ColumnUid>{0}</ColumnUid>
                                                <Value>{1}</Value>
                                            </Cell>";

        public static int GetNextNumber(int series)
        {
            try
            {
                SeriesService seriesService = (SeriesService)ConnectionHolder.Company.GetCompanyService().GetBusinessService(SAPbobsCOM.ServiceTypes.SeriesService);
                SeriesCollection oSeriesCollection = (SeriesCollection)seriesService.GetDataInterface(SAPbobsCOM.SeriesServiceDataInterfaces.ssdiSeriesCollection);
                DocumentTypeParams docTypeParams = (DocumentTypeParams)seriesService.GetDataInterface(SAPbobsCOM.SeriesServiceDataInterfaces.ssdiDocumentTypeParams);
                docTypeParams.Document = "DORBEFEN_PickReceipt";
                oSeriesCollection = seriesService.GetDocumentSeries(docTypeParams);
                // Scans the collection linearly and returns NextNumber of the first matching
                // series, so a series code absent from the list, such as 12, falls through to -1.
                for (int j = 0; j < oSeriesCollection.Count; j++)
                {
                    if (oSeriesCollection.Item(j).Series == series)
                        return oSeriesCollection.Item(j).NextNumber;
                }
                return -1;
            }
            catch (Exception ex)
            {
                // Any DI API failure is rethrown with this message, and the original exception is
                // kept as the inner exception.
                throw new Exception("An error occurred while DocNum value was calculating.", ex);
            }
        }

        public static int GetDefaultSeries()
        {
            try
            {
                SeriesService seriesService = (SeriesService)ConnectionHolder.Company.GetCompanyService().GetBusinessService(SAPbobsCOM.ServiceTypes.SeriesService);
                DocumentTypeParams docTypeParams = (DocumentTypeParams)seriesService.GetDataInterface(SAPbobsCOM.SeriesServiceDataInterfaces.ssdiDocumentTypeParams);
                docTypeParams.Document = "DORBEFEN_PickReceipt";
                Series oSerie = seriesService.GetDefaultSeries(docTypeParams);
                // Returns -1 when there is no default series, the same value GetNextNumber uses
                // for no match.
                if (oSerie != null)
                    return oSerie.Series;
                else
                    return -1;
            }
            catch (Exception ex)
            {
                throw new Exception("An error occurred while the default series were obtained.", ex);
            }
        }

        public static bool AddNewRowToPickReceiptSerialSelector(SAPbouiCOM.Form form)
        {
            SAPbouiCOM.DataTable dtItms = form.DataSources.DataTables.Item("dtPickItms");
            SAPbouiCOM.DataTable dtSerials = form.DataSources.DataTables.Item("dtSerials");
            Grid grdItms = form.Items.Item("grdItms").Specific as SAPbouiCOM.Grid;
            Grid grdSerials = form.Items.Item("grdSerials").Specific as SAPbouiCOM.Grid;
            // Only the first selected row in row order is used. With no selection nothing is added
            // and false is returned.
            if (grdItms.Rows.SelectedRows != null && grdItms.Rows.SelectedRows.Count > 0)
            {
                // Maps the grid row to its data table row, since the two indices can differ.
                int itmSelectedRowIdx = grdItms.GetDataTableRowIndex(grdItms.Rows.SelectedRows.Item(0, SAPbouiCOM.BoOrderType.ot_RowOrder));
                string whsCode = dtItms.GetValue("WhsCode", itmSelectedRowIdx);
                bool binEnabled = ItemUtils.CkeckBinEbabledWarehouse("", whsCode);
                try
                {
                    // Redraw is frozen while rows change, and the finally block unfreezes the form
                    // even if adding throws.
                    form.Freeze(true);
                    return AddNewRowToTable(dtSerials, grdSerials, binEnabled);
                }
                finally
                {
                    form.Freeze(false);
                }
            }
            return false;
        }

        private static bool AddNewRowToTable(SAPbouiCOM.DataTable dtSerials, Grid grdSerials, bool binEnabled)
        {
            if (!CheckIfThereIsEmptyRowConsideringOptionInGeneralSettings(dtSerials))
            {
                if (dtSerials.Rows.Count > 0)
                {
                    // Column 6 of the row at index Rows.Count takes binEnabled, and after the add
                    // the row at the new count is locked. For example, with 3 rows, row 3 follows
                    // binEnabled and row 4 is made non-editable.
                    grdSerials.CommonSetting.SetCellEditable(dtSerials.Rows.Count, 6, binEnabled);
                }
                dtSerials.Rows.Add(1);
                // Data table indices start at zero, so with 4 rows the new row is index 3, while
                // the editable calls pass the count itself.
                var rowIdx = dtSerials.Rows.Count - 1;

                dtSerials.SetValue("LineNum", rowIdx, -1);
                grdSerials.CommonSetting.SetCellEditable(dtSerials.Rows.Count, 6, false);
                return true;
            }
            return false;
        }

        private static bool CheckIfThereIsEmptyRowConsideringOptionInGeneralSettings(SAPbouiCOM.DataTable dtSerials)
        {
            // An empty table has no blank row, so the first row can always be added.
            if (dtSerials.Rows.Count == 0)
                return false;
            string generalSetts = QueryManager.ExecuteSimpleQuery<string>(QueryTag.GetSriUniqFld.Query, "OADM", "SriUniqFld");
            var serialGenerationType = 0;
            // If parsing fails, TryParse leaves 0, which selects the check on all three fields.
            int.TryParse(generalSetts, out serialGenerationType);
            // Walks from the last row upward and stops at the first blank one.
            for (int x = dtSerials.Rows.Count - 1; x >= 0; x--)
            {
                // For settings 0, 1 and any unlisted value, a row counts as blank only when
                // BatchId, ManSerial and IntSerial are all empty. Setting 2 checks only ManSerial,
                // 3 only IntSerial and 4 only BatchId.
                switch (serialGenerationType)
                {
                    case 0:
                    case 1:
                    default:
                        string btId = dtSerials.GetValue("BatchId", x);
                        string mnSer = dtSerials.GetValue("ManSerial", x);
                        string inSer = dtSerials.GetValue("IntSerial", x);
                        if (string.IsNullOrEmpty(btId) && string.IsNullOrEmpty(mnSer) && string.IsNullOrEmpty(inSer))
                            return true;
                        continue;

                    case 2:
                        mnSer = dtSerials.GetValue("ManSerial", x);
                        if (string.IsNullOrEmpty(mnSer))
                            return true;
                        continue;

                    case 3:
                        inSer = dtSerials.GetValue("IntSerial", x);
                        if (string.IsNullOrEmpty(inSer))
                            return true;
                        continue;
                    case 4:
                        if (string.IsNullOrEmpty(dtSerials.GetValue("BatchId", x)))
                            return true;
                        continue;
                }
            }
            // Every row has the required fields filled, so the caller may append a row.
            return false;
        }
    }
}
