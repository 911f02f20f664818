/*
 * Moves bill-of-materials configuration rows between the substitute document object (udo) and the
 * form's "Data" data table, which the "DataMtx" matrix displays. Before refilling the table for a
 * newly chosen revision line, the load path writes the table's current rows back into the UDO. The
 * drop path first flushes matrix edits into the table and then does the same write-back. The
 * write-back replaces every UDO configuration line for the parent line and revision read from the
 * table's first row. Each COM object these methods obtain is passed to Memory.ReleaseComObject in
 * a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using CylaLia.Core.DI.Tools;

using CylaLia.ProcessForce.API.Documents.Inventory.Substitute;
using CylaLia.ProcessForce.API.Enumerators;

namespace CylaLia.ProcessForce.UI.Events.Custom.Substitute.Data
{
    /// <summary>
    /// Holds no state of its own: all members are static and share data only through the form's
    /// "Data" table (columns RowNo, ParLineNo, ParRevCode, BomCode, BomName, BomRevCode, Disable,
    /// ValidFrom, ValidTo, Ratio, BomRemarks, Remarks) and the ISubstitute passed in.
    /// </summary>
    internal class SubstituteDataManager
    {
        /// <summary>
        /// Empties the table without writing it back to the UDO, so edits still in the grid are
        /// dropped rather than saved; unlike the other entry points it does not check the form
        /// type.
        /// </summary>
        internal static void ClearBomConfigurations(SAPbouiCOM.Form form)
        {
            var datSrc = form.DataSources;
            var datTab = datSrc.DataTables;
            var dat = datTab.Item("Data");
            var rows = dat.Rows;

            var items = form.Items;
            var matrix = items.Item("DataMtx");
            var mtx = matrix.Specific as SAPbouiCOM.Matrix;

            try
            {
                rows.Clear();
                // Reloads the matrix from the now-empty table so the grid stops showing the old
                // rows.
                mtx.LoadFromDataSourceEx();

                matrix.Enabled = false;
            }
            finally
            {
                // Releases run in reverse order of acquisition, child objects before the
                // collections they came from.
                Memory.ReleaseComObject(mtx);
                Memory.ReleaseComObject(matrix);
                Memory.ReleaseComObject(items);
                Memory.ReleaseComObject(rows);
                Memory.ReleaseComObject(dat);
                Memory.ReleaseComObject(datTab);
                Memory.ReleaseComObject(datSrc);
            }
        }

        /// <summary>
        /// Returns true only when the matrix has been enabled and filled for the given line and
        /// revision; every other path leaves the table empty and the matrix disabled, for example
        /// lineNo 0.
        /// </summary>
        internal static bool LoadBomConfigurations(SAPbouiCOM.Form form, SAPbouiCOM.Item matrix, ISubstitute udo, int lineNo, string revCode)
        {
            if (form.TypeEx != "DORBEFEN_Substitute")
                return false;

            var datSrc = form.DataSources;
            var datTab = datSrc.DataTables;
            var dat = datTab.Item("Data");
            var rows = dat.Rows;

            try
            {
                // The write-back must come before rows.Clear, because it reads the parent line and
                // revision from row 0; matrix edits that were never flushed into the table are not
                // included.
                ProcessCurrentBomConfigurations(dat, rows, udo);

                rows.Clear();

                // A zero line number or empty revision code means no revision is selected.
                if (lineNo == 0 || string.IsNullOrEmpty(revCode))
                {
                    matrix.Enabled = false;
                    return false;
                }

                // Only the first revision matching both line and revision code is used.
                var rev = udo.Revisions.Where(x => x.U_LineNum == lineNo && x.U_Revision == revCode).FirstOrDefault();
                if (rev == null)
                {
                    matrix.Enabled = false;
                    return false;
                }

                // Editing is allowed only in add, OK or update mode and only for a non-default
                // revision; in find mode, or for a default revision, the table stays cleared and
                // the matrix disabled.
                if ((form.Mode != SAPbouiCOM.BoFormMode.fm_ADD_MODE
                    && form.Mode != SAPbouiCOM.BoFormMode.fm_OK_MODE
                    && form.Mode != SAPbouiCOM.BoFormMode.fm_UPDATE_MODE)
                    || rev.U_IsDefault == YesNoType.Yes)
                {
                    matrix.Enabled = false;
                    return false;
                }

                matrix.Enabled = true;

                // One-based counter passed by ref so the blank row continues the numbering: two
                // loaded configurations get RowNo 1 and 2, and the blank row gets 3.
                var rowNo = 1;

                // The line number is passed as text because the UDO stores U_ParentLineNo as a
                // string and the comparisons are string equality.
                LoadBomConfigurationsForSelectedRevision(dat, rows, ref rowNo, lineNo.ToString(), revCode, udo);
                AddEmptyBomConfigurationRow(dat, rows, ref rowNo, lineNo.ToString(), revCode, rev);

                return true;
            }
            finally
            {
                Memory.ReleaseComObject(rows);
                Memory.ReleaseComObject(dat);
                Memory.ReleaseComObject(datTab);
                Memory.ReleaseComObject(datSrc);
            }
        }

        /// <summary>
        /// Only acts on the substitute form type; the table is left filled afterwards.
        /// </summary>
        internal static void DropBomConfigurationsToUdo(SAPbouiCOM.Form form, ISubstitute udo)
        {
            if (form.TypeEx != "DORBEFEN_Substitute")
                return;

            var datSrc = form.DataSources;
            var datTab = datSrc.DataTables;
            var dat = datTab.Item("Data");
            var rows = dat.Rows;

            var items = form.Items;
            var matrix = items.Item("DataMtx");
            var mtx = matrix.Specific as SAPbouiCOM.Matrix;

            try
            {
                // Copies what the user typed in the matrix cells into the table, so the write-back
                // sees the current edits.
                mtx.FlushToDataSource();
                ProcessCurrentBomConfigurations(dat, rows, udo);
            }
            finally
            {
                Memory.ReleaseComObject(mtx);
                Memory.ReleaseComObject(matrix);
                Memory.ReleaseComObject(items);
                Memory.ReleaseComObject(rows);
                Memory.ReleaseComObject(dat);
                Memory.ReleaseComObject(datTab);
                Memory.ReleaseComObject(datSrc);
            }
        }

        /// <summary>
        /// Takes the parent key from row 0 only, so the table is expected to hold rows for a single
        /// line and revision; an empty table or a line of "0" or empty leaves the UDO untouched.
        /// </summary>
        internal static void ProcessCurrentBomConfigurations(SAPbouiCOM.DataTable dataTable, SAPbouiCOM.DataRows rows, ISubstitute udo)
        {
            if (rows.Count == 0)
                return;

            string currentLineNo = dataTable.GetValue("ParLineNo", 0).ToString();
            string currentRevCode = dataTable.GetValue("ParRevCode", 0);

            if (!string.IsNullOrEmpty(currentLineNo) && currentLineNo != "0")
            {
                DeleteBomConfigurationsFromUdo(udo, currentLineNo, currentRevCode);
                CopyCurrentBomConfigurationsToUdo(dataTable, rows, udo, currentLineNo, currentRevCode);
            }
        }

        #region #### ProcessCurrentBomConfigurations methods ####
        private static void DeleteBomConfigurationsFromUdo(ISubstitute udo, string currentLineNo, string currentRevCode)
        {
            // Positions are gathered from the end downward, so removal runs from the highest
            // position to the lowest and no earlier removal moves a position still to be removed.
            List<int> deletingRows = new List<int>(1);
            for (int i = udo.BomConfigurations.Count - 1; i >= 0; i--)
            {
                // The U_ fields read from the current line, so each position must be made current
                // before it is compared.
                udo.BomConfigurations.SetCurrentLine(i);

                if (udo.BomConfigurations.U_ParentLineNo == currentLineNo
                    && udo.BomConfigurations.U_ParentRevCode == currentRevCode)
                {
                    deletingRows.Add(i);
                }
            }

            foreach (var i in deletingRows)
            {
                udo.BomConfigurations.DelRowAtPos(i);
            }
        }

        /// <summary>
        /// Rows with an empty BomCode are skipped; this includes the blank entry row added on load
        /// unless the user filled in a code.
        /// </summary>
        private static void CopyCurrentBomConfigurationsToUdo(SAPbouiCOM.DataTable dataTable, SAPbouiCOM.DataRows rows, ISubstitute udo, string currentLineNo, string currentRevCode)
        {
            var rowsCount = rows.Count;

            for (var i = 0; i < rowsCount; i++)
            {
                string parentLineNo = dataTable.GetValue("ParLineNo", i).ToString();
                string parentRevCode = dataTable.GetValue("ParRevCode", i);
                string bomCode = dataTable.GetValue("BomCode", i);

                if (parentLineNo == currentLineNo
                    && parentRevCode == currentRevCode
                    && !string.IsNullOrEmpty(bomCode))
                {
                    // The UDO's last line is filled here when it is the blank line that Add()
                    // appends; a saved bill there (as read from the form) gets a new line after it.
                    udo.BomConfigurations.SetCurrentLine(udo.BomConfigurations.Count - 1);
                    if (udo.BomConfigurations.IsRowFilled())
                        udo.BomConfigurations.Add();

                    udo.BomConfigurations.U_ParentLineNo = parentLineNo;
                    udo.BomConfigurations.U_ParentRevCode = parentRevCode;
                    udo.BomConfigurations.U_BomCode = bomCode;
                    udo.BomConfigurations.U_BomRevCode = dataTable.GetValue("BomRevCode", i);
                    // Any value other than "Y" maps to No.
                    udo.BomConfigurations.U_DisableSubs = dataTable.GetValue("Disable", i).ToString() == "Y" ? YesNoType.Yes : YesNoType.No;
                    // A MinValue date counts as empty, and the UDO field is then left as the new
                    // line holds it.
                    if (dataTable.GetValue("ValidFrom", i) != null
                        && dataTable.GetValue("ValidFrom", i) != DateTime.MinValue)
                    {
                        udo.BomConfigurations.U_ValidFrom = dataTable.GetValue("ValidFrom", i);
                    }
                    if (dataTable.GetValue("ValidTo", i) != null
                        && dataTable.GetValue("ValidTo", i) != DateTime.MinValue)
                    {
                        udo.BomConfigurations.U_ValidTo = dataTable.GetValue("ValidTo", i);
                    }

                    udo.BomConfigurations.U_Ratio = dataTable.GetValue("Ratio", i);
                    udo.BomConfigurations.U_BomRemarks = dataTable.GetValue("BomRemarks", i);
                    udo.BomConfigurations.U_Remarks = dataTable.GetValue("Remarks", i);

                    // Appending after each fill leaves a blank last line, which the IsRowFilled
                    // check on the next match then reuses instead of adding another.
                    udo.BomConfigurations.Add();
                }
            }
        }

        /// <summary>
        /// Appends one table row per UDO configuration whose parent line and revision match, in UDO
        /// order, advancing rowNo once per added row.
        /// </summary>
        private static void LoadBomConfigurationsForSelectedRevision(SAPbouiCOM.DataTable dataTable, SAPbouiCOM.DataRows rows, ref int rowNo, string lineNo, string revCode, ISubstitute udo)
        {
            foreach (var bomConfiguration in udo.BomConfigurations)
            {
                if (bomConfiguration.U_ParentLineNo == lineNo.ToString()
                    && bomConfiguration.U_ParentRevCode == revCode)
                {
                    rows.Add();
                    // rows.Count - 1 is the index of the row just appended.
                    var rowNumber = rows.Count;

                    dataTable.SetValue("RowNo", rowNumber - 1, rowNo);
                    dataTable.SetValue("ParLineNo", rowNumber - 1, lineNo.ToString());
                    dataTable.SetValue("ParRevCode", rowNumber - 1, revCode);

                    dataTable.SetValue("BomCode", rowNumber - 1, bomConfiguration.U_BomCode);
                    if (!string.IsNullOrEmpty(bomConfiguration.U_BomCode))
                    {
                        // The name is looked up per code; when the lookup returns nothing, BomName
                        // stays unset.
                        var bomName = CylaLia.Core.DI.Tools.ItemUtils.GetItemName(string.Empty, bomConfiguration.U_BomCode);
                        if (!string.IsNullOrEmpty(bomName))
                        {
                            dataTable.SetValue("BomName", rowNumber - 1, bomName);
                        }
                    }

                    dataTable.SetValue("BomRevCode", rowNumber - 1, bomConfiguration.U_BomRevCode);

                    dataTable.SetValue("Disable", rowNumber - 1, bomConfiguration.U_DisableSubs == YesNoType.Yes ? "Y" : "N");

                    if (bomConfiguration.U_ValidFrom != DateTime.MinValue)
                    {
                        // Dates are written as eight-digit year-month-day text; MinValue dates are
                        // left blank.
                        dataTable.SetValue("ValidFrom", rowNumber - 1, bomConfiguration.U_ValidFrom.ToString("yyyyMMdd"));
                    }
                    if (bomConfiguration.U_ValidTo != DateTime.MinValue)
                    {
                        dataTable.SetValue("ValidTo", rowNumber - 1, bomConfiguration.U_ValidTo.ToString("yyyyMMdd"));
                    }
                    // Parsed with the invariant culture so a decimal point is read the same under
                    // any regional setting.
                    dataTable.SetValue("Ratio", rowNumber - 1, Convert.ToDouble(bomConfiguration.U_Ratio, System.Globalization.CultureInfo.InvariantCulture));
                    dataTable.SetValue("BomRemarks", rowNumber - 1, bomConfiguration.U_BomRemarks);
                    dataTable.SetValue("Remarks", rowNumber - 1, bomConfiguration.U_Remarks);

                    rowNo++;
                }
            }
        }

        /// <summary>
        /// Prefills the entry row from the revision's validity dates, ratio and remarks; its
        /// BomCode stays empty, so the write-back ignores it until a code is entered.
        /// </summary>
        private static void AddEmptyBomConfigurationRow(SAPbouiCOM.DataTable dataTable, SAPbouiCOM.DataRows rows, ref int rowNo, string lineNo, string revCode, ISubstituteRevision revision)
        {
            rows.Add();
            int rowNumber = rows.Count - 1;

            dataTable.SetValue("RowNo", rowNumber, rowNo);
            dataTable.SetValue("ParLineNo", rowNumber, lineNo.ToString());
            dataTable.SetValue("ParRevCode", rowNumber, revCode);

            if (revision.U_ValidFrom != null && revision.U_ValidFrom != DateTime.MinValue)
            {
                dataTable.SetValue("ValidFrom", rowNumber, revision.U_ValidFrom.ToString("yyyyMMdd"));
            }
            if (revision.U_ValidTo != null && revision.U_ValidTo != DateTime.MinValue)
            {
                dataTable.SetValue("ValidTo", rowNumber, revision.U_ValidTo.ToString("yyyyMMdd"));
            }
            var ratio = Convert.ToDouble(revision.U_Ratio, System.Globalization.CultureInfo.InvariantCulture);
            // A zero ratio defaults to 1: a revision ratio of 0 gives 1, while 2.5 stays 2.5.
            dataTable.SetValue("Ratio", rowNumber, ratio == 0 ? 1 : ratio);
            dataTable.SetValue("Remarks", rowNumber, revision.U_Remarks);
        }

        /// <summary>
        /// Unlike the row added on load, RowNo here comes from the row's position (the third row
        /// gets 3), dates are written as DateTime values, and a null or MinValue date is skipped.
        /// </summary>
        internal static void AddEmptyBomConfiguration(SAPbouiCOM.DataTable dataTable, SAPbouiCOM.DataRows rows, string parentLineNo, string parentRevCode, DateTime? validFrom, DateTime? validTo, double ratio, string remarks)
        {
            rows.Add();
            int rowNumber = rows.Count - 1;

            dataTable.SetValue("RowNo", rowNumber, rowNumber + 1);
            dataTable.SetValue("ParLineNo", rowNumber, parentLineNo);
            dataTable.SetValue("ParRevCode", rowNumber, parentRevCode);

            if (validFrom != null && validFrom.HasValue && validFrom != DateTime.MinValue)
            {
                dataTable.SetValue("ValidFrom", rowNumber, validFrom.Value);
            }
            if (validTo != null && validTo.HasValue && validTo != DateTime.MinValue)
            {
                dataTable.SetValue("ValidTo", rowNumber, validTo.Value);
            }
            dataTable.SetValue("Ratio", rowNumber, ratio == 0 ? 1 : ratio);
            dataTable.SetValue("Remarks", rowNumber, remarks);
        }
        #endregion

        /// <summary>
        /// Works on the "DORBEFEN_SIT1" matrix, not "DataMtx"; rowNo is the matrix's one-based row,
        /// selected as a single selection, optionally after clicking the first row's RowNo cell.
        /// </summary>
        internal static void SelectRow(SAPbouiCOM.Items items, int rowNo, bool clickFirstRow = false)
        {
            var item = items.Item("DORBEFEN_SIT1");
            var mtx = item.Specific as SAPbouiCOM.Matrix;

            try
            {
                if (clickFirstRow)
                {
                    var columns = mtx.Columns;
                    var col = columns.Item("RowNo");
                    var cells = col.Cells;
                    var cell = cells.Item(1);
                    // The inner finally releases the cell chain even if the click throws, while
                    // the outer finally still releases the matrix.
                    try
                    {
                        cell.Click();
                    }
                    finally
                    {
                        Memory.ReleaseComObject(cell);
                        Memory.ReleaseComObject(cells);
                        Memory.ReleaseComObject(col);
                        Memory.ReleaseComObject(columns);
                    }
                }

                mtx.SelectRow(rowNo, true, false);
            }
            finally
            {
                Memory.ReleaseComObject(mtx);
                Memory.ReleaseComObject(item);
            }
        }

        /// <summary>
        /// Moves focus by clicking the "RmkTbx" item; any exception from the click is swallowed,
        /// but an exception while fetching the item still propagates.
        /// </summary>
        internal static void SetFocus(SAPbouiCOM.Items items)
        {
            var item = items.Item("RmkTbx");
            try
            {
                item.Click();
            }
            catch
            {
            }
            finally
            {
                Memory.ReleaseComObject(item);
            }
        }
    }
}
