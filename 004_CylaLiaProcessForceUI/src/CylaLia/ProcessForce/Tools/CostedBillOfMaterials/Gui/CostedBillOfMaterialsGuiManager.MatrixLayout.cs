/*
 * Loads the "DataMtx" matrix from its bound data and styles it row by row from the "DataDt" data
 * table: alternating background colors, a font color chosen by item type, and bold text for
 * collapsed rows of some types. ColorAndResizeMatrixNew puts all row settings into one XML string
 * and applies it through CommonSetting.UpdateFromXML, and it scales sizes by font size.
 * ColorAndResizeMatrix does the same styling with one setter call per row and per cell, using
 * fixed pixel sizes. Both can first reset every row to plain font, and both release each COM
 * object they fetch in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SAPbouiCOM;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.Database;
using CylaLia.ProcessForce.API.DynamicCosting.CostedBillOfMaterials.Data;
using CylaLia.ProcessForce.API.Core;

namespace CylaLia.ProcessForce.Tools.CostedBillOfMaterials.Gui
{
    internal partial class CostedBillOfMaterialsGuiManager
    {
        /// <summary>
        /// Refreshes what the matrix shows from its bound data source, so it has to run after the
        /// data table holds the rows to display.
        /// </summary>
        private void LoadDataToMatrix()
        {
            Items items = Form.Items;
            Item matrixItem = items.Item("DataMtx");
            Matrix dataMatrix = (matrixItem.Specific as Matrix);
            try
            {
                ((IMatrix)dataMatrix).LoadFromDataSourceEx(false);
            }
            finally
            {
                // Releases happen in reverse order of acquisition (matrix, then item, then the
                // Items collection), and the finally block makes them run even if the load throws.
                Memory.ReleaseComObject(dataMatrix);
                Memory.ReleaseComObject(matrixItem);
                Memory.ReleaseComObject(items);
            }
        }

        /// <summary>
        /// Builds an XML fragment with one Row element per entry, holding only its 1-based row
        /// number and the font style as the enum's integer value. Two entries for rows 1 and 2
        /// yield two Row lines inside Rows and CommonSetting.
        /// </summary>
        private string GetLayoutXmlForRebuildingFontStyle(List<RowLayoutData> data)
        {
            StringBuilder layout = new StringBuilder();
            layout.AppendLine("<CommonSetting>");
            layout.AppendLine("<Rows>");
            foreach (var rowData in data)
            {
                layout.AppendLine(string.Format("<Row rowNum=\"{0}\" fontStyle=\"{1}\" />", rowData.RowNo, (int)rowData.FontStyle));
            }
            layout.AppendLine("</Rows>");
            layout.AppendLine("</CommonSetting>");

            return layout.ToString();
        }

        /// <summary>
        /// Same structure as the font-only layout, but each Row also carries backColor and
        /// fontColor as decimal integers. For example, BackgroundColor 0xC6FBFF is written as
        /// 13040639.
        /// </summary>
        private string GetLayoutXml(List<RowLayoutData> data)
        {
            StringBuilder layout = new StringBuilder();
            layout.AppendLine("<CommonSetting>");
            layout.AppendLine("<Rows>");
            foreach (var rowData in data)
            {
                layout.AppendLine(string.Format("<Row rowNum=\"{0}\" fontStyle=\"{1}\" backColor =\"{2}\" fontColor=\"{3}\" />", rowData.RowNo, (int)rowData.FontStyle, rowData.BackgroundColor, rowData.FontColor));
            }
            layout.AppendLine("</Rows>");
            layout.AppendLine("</CommonSetting>");

            return layout.ToString();
        }

        /// <summary>
        /// Passes a design-time pixel value through FormTools.UpdateByFontSize with a fixed second
        /// argument of 10. Every size threshold and result in the XML variant goes through this
        /// helper.
        /// </summary>
        private int UpdByFontSize(int value)
        {
            return CylaLia.Core.UI.Tools.FormTools.UpdateByFontSize(value, 10);
        }

        /// <summary>
        /// Styles whichever form is passed in, or the manager's own Form when currentForm is null,
        /// so the method can also run against another form instance.
        /// </summary>
        internal void ColorAndResizeMatrixNew(bool rebuildFontStyle, SAPbouiCOM.Form currentForm = null)
        {
            Form form = currentForm ?? Form;
            Items items = form.Items;
            Item matrixItem = items.Item("DataMtx");
            Matrix dataMatrix = (matrixItem.Specific as Matrix);
            Columns columns = dataMatrix.Columns;
            int colsCount = columns.Count;
            CommonSetting layout = dataMatrix.CommonSetting;
            DataSource dataSource = form.DataSources;
            DataTables dbSource = dataSource.DataTables;
            DataTable dt = dbSource.Item("DataDt");
            DataRows dataRows = dt.Rows;
            // The row count comes from the data table, not the matrix, so matrix row i + 1 is
            // styled from table index i. This assumes the matrix has already been loaded with
            // those rows.
            int rowsCount = dataRows.Count;
            try
            {
                // Below the scaled 800 threshold the width is pinned to the scaled 778; otherwise
                // the matrix fills the form minus a 22 margin. Without scaling, a form 1000 wide
                // gives 978.
                matrixItem.Width = form.Width < UpdByFontSize(800) ? UpdByFontSize(778) : form.Width - UpdByFontSize(22);
                // The height follows the same rule: below the scaled 510 it is pinned at 285,
                // otherwise it is the form height minus 225. Without scaling, a form 700 high
                // gives 475.
                matrixItem.Height = form.Height < UpdByFontSize(510) ? UpdByFontSize(285) : form.Height - UpdByFontSize(225);

                if (rebuildFontStyle)
                {
                    // A capacity of 1 is only the starting size; the list grows to rowsCount
                    // entries.
                    List<RowLayoutData> rowFontStyleData = new List<RowLayoutData>(1);
                    for (int i = 0; i < rowsCount; i++)
                    {
                        var lineData = new RowLayoutData();
                        lineData.RowNo = i + 1;
                        lineData.FontStyle = BoFontStyle.fs_Plain;

                        rowFontStyleData.Add(lineData);
                    }

                    string layoutForRebuildingFontStyle = GetLayoutXmlForRebuildingFontStyle(rowFontStyleData);
                    // The plain-font reset is applied as its own XML update before the coloring
                    // update below.
                    layout.UpdateFromXML(layoutForRebuildingFontStyle);
                }
                List<RowLayoutData> rowData = new List<RowLayoutData>(1);                
                for (int i = 0; i < rowsCount; i++)
                {
                    var lineData = new RowLayoutData();
                    lineData.RowNo = i + 1;                  

                    // Index 0 (row 1) gets 0xC6FBFF and index 1 (row 2) gets 0xC5E8EA, which gives
                    // alternating stripes. The Scrap comment shows these integers put red in the
                    // low byte.
                    lineData.BackgroundColor = (i % 2 == 0) ? 0xC6FBFF : 0xC5E8EA;
                    // Rows whose type matches no branch below keep RowLayoutData's default font
                    // color and style in the XML.
                    ItemType type = (ItemType)dt.GetValue("Type", i).ToString();
                    // Only an exact "Y" counts as collapsed; any other value, including empty,
                    // leaves the row expanded.
                    bool collapsed = dt.GetValue("Collapsed", (i)).ToString().Equals("Y");
                    // When collapsed, bold is applied only to FinalGood, SemiGood, Routing,
                    // Operation and Resource rows. RawMaterial, Coproduct, Scrap and
                    // ResourceDetails rows get only a color.
                    if (type == ItemType.FinalGood)
                    {
                        lineData.FontColor = 0x7F4A00;
                        if (collapsed)
                        {
                            lineData.FontStyle = BoFontStyle.fs_Bold;
                        }
                    }
                    else if (type == ItemType.SemiGood)
                    {
                        lineData.FontColor = 0xC69900;
                        if (collapsed)
                        {
                            lineData.FontStyle = BoFontStyle.fs_Bold;
                        }
                    }
                    else if (type == ItemType.RawMaterial)
                    {
                        lineData.FontColor = 0xA17000;
                    }
                    else if (type == ItemType.Coproduct)
                    {
                        lineData.FontColor = 0x6E007F;
                    }
                    else if (type == ItemType.Scrap)
                    {
                        lineData.FontColor = 0x0000D3; // RGB(211, 0, 0);
                    }
                    else if (type == ItemType.Routing)
                    {
                        lineData.FontColor = 0x00006D;
                        if (collapsed)
                        {
                            lineData.FontStyle = BoFontStyle.fs_Bold;
                        }
                    }
                    else if (type == ItemType.Operation)
                    {
                        lineData.FontColor = 0x001C90;
                        if (collapsed)
                        {
                            lineData.FontStyle = BoFontStyle.fs_Bold;
                        }
                    }
                    else if (type == ItemType.Resource)
                    {
                        lineData.FontColor = 0x0039B4;
                        if (collapsed)
                        {
                            lineData.FontStyle = BoFontStyle.fs_Bold;
                        }
                    }
                    else if (type == ItemType.ResourceDetails)
                    {
                        lineData.FontColor = 0x0056D8;                      
                    }

                    rowData.Add(lineData);
                }
                // All rows are sent to the matrix in one UpdateFromXML call rather than one call
                // per row.
                string layoutStr = GetLayoutXml(rowData);
                layout.UpdateFromXML(layoutStr);
            }
            finally
            {
                // Release runs in reverse order of acquisition, from the data rows back to the
                // Items collection.
                Memory.ReleaseComObject(dataRows);
                Memory.ReleaseComObject(dt);
                Memory.ReleaseComObject(dbSource);
                Memory.ReleaseComObject(dataSource);
                Memory.ReleaseComObject(layout);
                Memory.ReleaseComObject(columns);
                Memory.ReleaseComObject(dataMatrix);
                Memory.ReleaseComObject(matrixItem);
                Memory.ReleaseComObject(items);
            }
        }

        /// <summary>
        /// Styles the matrix on the manager's own Form only, with unscaled pixel sizes, and sets
        /// each row and cell through separate CommonSetting calls. Rows and types are handled the
        /// same way as in ColorAndResizeMatrixNew.
        /// </summary>
        private void ColorAndResizeMatrix(bool rebuildFontStyle)
        {
            Items items = Form.Items;
            Item matrixItem = items.Item("DataMtx");
            Matrix dataMatrix = (matrixItem.Specific as Matrix);
            Columns columns = dataMatrix.Columns;
            int colsCount = columns.Count;
            CommonSetting layout = dataMatrix.CommonSetting;
            DataSource dataSource = (Form.DataSources);
            DataTables dbSource = dataSource.DataTables;
            DataTable dt = dbSource.Item("DataDt");
            DataRows dataRows = dt.Rows;
            int rowsCount = dataRows.Count;
            try
            {
                // A form narrower than 800 gets a matrix width of 778; otherwise the width is the
                // form width minus 22, with no font-size scaling.
                matrixItem.Width = Form.Width < 800 ? 778 : Form.Width - 22;
                matrixItem.Height = Form.Height < 510 ? 285 : Form.Height - 225;

                if (rebuildFontStyle)
                {
                    // The loop below only ever sets rows to bold, so rows that are no longer
                    // collapsed stay bold unless this reset runs first.
                    for (int i = 0; i < rowsCount; i++)
                    {
                        layout.SetRowFontStyle(i + 1, BoFontStyle.fs_Plain);
                    }
                }

                for (int i = 0; i < rowsCount; i++)
                {
                    int colorCode = (i % 2 == 0) ? 0xC6FBFF : 0xC5E8EA;
                    // Background color is set cell by cell for column indices 1 through colsCount
                    // - 1, which costs one COM call per cell on every row.
                    for (int j = 1; j < colsCount; j++)
                    {
                        layout.SetCellBackColor(i + 1, j, colorCode);
                    }
                    // Despite its name, evenRow is just the 1-based matrix row number for table
                    // index i, not a parity flag.
                    int evenRow = i + 1;
                    ItemType type = (ItemType)dt.GetValue("Type", i).ToString();
                    bool collapsed = dt.GetValue("Collapsed", (i)).ToString().Equals("Y");
                    // Uses the same type-to-color table and collapsed-bold rule as the XML
                    // variant, so the two stay visually identical only if both are changed
                    // together.
                    if (type == ItemType.FinalGood)
                    {
                        layout.SetRowFontColor(evenRow, 0x7F4A00);
                        if (collapsed)
                        {
                            layout.SetRowFontStyle(evenRow, BoFontStyle.fs_Bold);
                        }
                    }
                    else if (type == ItemType.SemiGood)
                    {
                        layout.SetRowFontColor(evenRow, 0xC69900);
                        if (collapsed)
                        {
                            layout.SetRowFontStyle(evenRow, BoFontStyle.fs_Bold);
                        }
                    }
                    else if (type == ItemType.RawMaterial)
                    {
                        layout.SetRowFontColor(evenRow, 0xA17000);
                    }
                    else if (type == ItemType.Coproduct)
                    {
                        layout.SetRowFontColor(evenRow, 0x6E007F);
                    }
                    else if (type == ItemType.Scrap)
                    {
                        layout.SetRowFontColor(evenRow, 0x0000D3); // RGB(211, 0, 0);
                    }
                    else if (type == ItemType.Routing)
                    {
                        layout.SetRowFontColor(evenRow, 0x00006D);
                        if (collapsed)
                        {
                            layout.SetRowFontStyle(evenRow, BoFontStyle.fs_Bold);
                        }
                    }
                    else if (type == ItemType.Operation)
                    {
                        layout.SetRowFontColor(evenRow, 0x001C90);
                        if (collapsed)
                        {
                            layout.SetRowFontStyle(evenRow, BoFontStyle.fs_Bold);
                        }
                    }
                    else if (type == ItemType.Resource)
                    {
                        layout.SetRowFontColor(evenRow, 0x0039B4);
                        if (collapsed)
                        {
                            layout.SetRowFontStyle(evenRow, BoFontStyle.fs_Bold);
                        }
                    }
                    else if (type == ItemType.ResourceDetails)
                    {
                        layout.SetRowFontColor(evenRow, 0x0056D8);
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(dataRows);
                Memory.ReleaseComObject(dt);
                Memory.ReleaseComObject(dbSource);
                Memory.ReleaseComObject(dataSource);
                Memory.ReleaseComObject(layout);
                Memory.ReleaseComObject(columns);
                Memory.ReleaseComObject(dataMatrix);
                Memory.ReleaseComObject(matrixItem);
                Memory.ReleaseComObject(items);
            }
        }
    }
}
