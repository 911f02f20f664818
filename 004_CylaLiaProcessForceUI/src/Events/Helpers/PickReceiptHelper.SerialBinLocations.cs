/*
 * Helpers for the pick receipt form that work on the serial rows in the dtSerials data table. One
 * clears every row's bin, one fills rows with the default bin of the item selected in the items
 * grid, and one opens item details for a picked item row. Whether a serial row counts as empty
 * depends on the SriUniqFld value read from OADM. Bin edits run inside a form freeze that is
 * released in finally, switch the form from OK to update mode, and put back the allocation
 * buttons' enabled state read before the edits.
 */
using System;
using CylaLia.Core.DI.Database;
using CylaLia.ProcessForce.API.Services.Production;
using CylaLia.ProcessForce.API.UI;
using SAPbouiCOM;

namespace CylaLia.ProcessForce.UI.Events.Helpers
{
    internal partial class PickReceiptHelper
    {
        /// <summary>
        /// Opens item details
        /// </summary>
        public static bool OpenItemDetails(Form frm, int selectedRow)
        {
            // Passes the item code of the given picked-items row to the item details opener; the
            // method always returns false.
            DataTable dt = frm.DataSources.DataTables.Item("dtPickItms");
            FormOpener.OpenItemDetails((string)dt.GetValue("ItemCode", selectedRow));
            return false;
        }

        public static void ClearSerialBinLocations(SAPbouiCOM.Form frm)
        {
            // Button states are read before any change so they can be written back after the rows
            // and the form mode are modified.
            bool btnAllocEnabled = frm.Items.Item("btnAlloc").Enabled;
            bool btnClAllocEnabled = frm.Items.Item("btnClAlloc").Enabled;
            DataTable dtSerials = frm.DataSources.DataTables.Item("dtSerials");
            try
            {
                frm.Freeze(true);
                // A cleared row has BinAbs 0 and an empty BinCode; with an empty table no row
                // changes, but the mode step still runs.
                for (int i = 0; i < dtSerials.Rows.Count; i++)
                {
                    dtSerials.SetValue("BinAbs", i, 0);
                    dtSerials.SetValue("BinCode", i, "");
                }
                // Only OK mode is switched to update mode; other modes are left as they are.
                if (frm.Mode == BoFormMode.fm_OK_MODE)
                {
                    frm.Mode = BoFormMode.fm_UPDATE_MODE;
                }
                frm.Items.Item("btnAlloc").Enabled = btnAllocEnabled;
                frm.Items.Item("btnClAlloc").Enabled = btnClAllocEnabled;

            }
            finally
            {
                // Unfreezing in finally keeps the form from staying frozen if a data table or item
                // call throws.
                frm.Freeze(false);
            }
        }

        /// <summary>
        /// Sets the default bin locations for the selected item.
        /// If the form mode is OK mode, it will be changed to UPDATE mode.
        /// </summary>
        public static void SetDefaultSerialBinLocations(SAPbouiCOM.Form frm, int row = -1)
        {
            DataTable dtSerials = frm.DataSources.DataTables.Item("dtSerials");

            // When a specific row is given and it is empty, the method returns before any lookup.
            if (row != -1 && CheckIfConcreteRowIsEmptyConsideringOptionInGeneralSettings(dtSerials, row))
            {
                return;
            }


            DataTable dt = frm.DataSources.DataTables.Item("dtPickItms");
            Grid grd = frm.Items.Item("grdItms").Specific as Grid;
            if (!(grd.Rows.SelectedRows is null))
            {
                if (grd.Rows.SelectedRows.Count > 0)
                {
                    // Maps the selected grid row to its data table row, because the grid's order
                    // may differ from the order of dtPickItms.
                    int sRow = grd.GetDataTableRowIndex(grd.Rows.SelectedRows.Item(0, BoOrderType.ot_RowOrder));

                    string ItemCode = dt.GetValue("ItemCode", sRow);
                    string whsCode = dt.GetValue("WhsCode", sRow);

                    int defaultBinAbs = global::CylaLia.Core.DI.Tools.ItemUtils.GetDefaultItemBinLocationForWarehouse(string.Empty, whsCode, ItemCode);
                    // A result of zero or less means there is no default bin, and nothing is
                    // changed.
                    if (defaultBinAbs > 0)
                    {
                        bool btnAllocEnabled = frm.Items.Item("btnAlloc").Enabled;
                        bool btnClAllocEnabled = frm.Items.Item("btnClAlloc").Enabled;
                        string binCode = String.Empty;
                        binCode = global::CylaLia.Core.DI.Tools.ItemUtils.GetBinCode(string.Empty, defaultBinAbs);

                        try
                        {
                            frm.Freeze(true);
                            if (row == -1)
                            {
                                // The setting is read once and passed to each row check with
                                // getOptionFromDb false, so the query is not repeated for every
                                // row. An unparsable value leaves option at 0.
                                string valueOptionInGeneralSetting = QueryManager.ExecuteSimpleQuery<string>(string.Empty, "OADM", "SriUniqFld");
                                int option = 0;
                                int.TryParse(valueOptionInGeneralSetting, out option);

                                for (int i = 0; i < dtSerials.Rows.Count; i++)
                                {
                                    // Rows that are empty under the option are skipped, so only
                                    // rows with serial data get the default bin.
                                    if (CheckIfConcreteRowIsEmptyConsideringOptionInGeneralSettings(dtSerials, i, false, option))
                                    {
                                        continue;
                                    }
                                    dtSerials.SetValue("BinAbs", i, defaultBinAbs);
                                    dtSerials.SetValue("BinCode", i, binCode);
                                }
                            }
                            else
                            {
                                dtSerials.SetValue("BinAbs", row, defaultBinAbs);
                                dtSerials.SetValue("BinCode", row, binCode);
                            }

                            if (frm.Mode == BoFormMode.fm_OK_MODE)
                            {
                                frm.Mode = BoFormMode.fm_UPDATE_MODE;
                            }
                            frm.Items.Item("btnAlloc").Enabled = btnAllocEnabled;
                            frm.Items.Item("btnClAlloc").Enabled = btnClAllocEnabled;
                        }
                        finally
                        {
                            frm.Freeze(false);
                        }
                    }
                }
            }
        }



        /// <summary>
        /// Checks if the serial is empty considering the option in general settings
        /// </summary>
        public static bool CheckIfConcreteRowIsEmptyConsideringOptionInGeneralSettings(CylaLia.ProcessForce.API.Documents.PickReceipt.IPickReceiptPickedItems serial, bool getOptionFromDb = true, int option = 0)
        {
            // When false is passed, the caller's option is used as given; a failed parse sets
            // option to 0.
            if (getOptionFromDb)
            {
                string valueOptionInGeneralSetting = QueryManager.ExecuteSimpleQuery<string>(string.Empty, "OADM", "SriUniqFld");
                int.TryParse(valueOptionInGeneralSetting, out option);
            }
            switch (option)
            {
                case 0:
                case 1:
                default:

                    // Options 0, 1 and any unlisted value count the serial as empty only when the
                    // lot, manufacturer and distribution numbers are all empty, so a row with only
                    // a lot number is not empty.
                    if (string.IsNullOrEmpty(serial.U_SnLotNumber) && string.IsNullOrEmpty(serial.U_SnMnfNumber) &&
                        string.IsNullOrEmpty(serial.U_SnDistNumber))
                    {
                        return true;
                    }

                    break;

                // Options 2, 3 and 4 each test a single field: manufacturer, distribution and lot
                // number. For example, under option 3 a row with a lot number but no distribution
                // number counts as empty.
                case 2:
                    if (string.IsNullOrEmpty(serial.U_SnMnfNumber))
                    {
                        return true;
                    }

                    break;

                case 3:
                    if (string.IsNullOrEmpty(serial.U_SnDistNumber))
                    {
                        return true;
                    }
                    break;

                case 4:
                    if (string.IsNullOrEmpty(serial.U_SnLotNumber))
                    {
                        return true;
                    }
                    break;
            }

            return false;
        }




    }
}
