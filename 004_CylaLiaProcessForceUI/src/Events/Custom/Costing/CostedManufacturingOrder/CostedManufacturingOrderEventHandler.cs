/*
 * Handles SAP Business One item events for forms of type DORBEFEN_CstdMoMts. Link presses in the
 * resource matrix and on three link buttons look up a code and open the matching master data or
 * document form. Clicks on tabs and matrices point the form settings at the active matrix. A
 * resize lays out a bordering rectangle, the matrices inside it and three summary panels, then
 * copies column visibility and widths from MatMtx to SumMtx. Each handler takes the COM form from
 * the event and releases the COM objects it fetches in finally blocks, mostly in reverse order of
 * fetching.
 */
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Tools.ItemUtils;
using CylaLia.ProcessForce.API.UI;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostedManufacturingOrder
{
    /// <summary>
    /// The form type string in this attribute is the same one HandleEvent compares against, so both
    /// must change together.
    /// </summary>
    [EnableEvent("DORBEFEN_CstdMoMts")]
    internal class CostedManufacturingOrderEventHandler : ApplicationItemEvent
    {
        public CostedManufacturingOrderEventHandler()
        {
        }

        /// <summary>
        /// For the OprCode and RscCode columns of RscMtx, reads the stored code for the clicked row
        /// from the RscData data table and translates it through GetCode into a master data key.
        /// SetBubbleEvent(false) is called only after a form is opened, so when any lookup yields
        /// nothing the event carries on as usual.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;

            try
            {
                if (itemEvent.ItemUID == "RscMtx" && itemEvent.ColUID == "OprCode")
                {
                    DataSource resourceDataSource = form.DataSources;
                    DataTables dataTables = resourceDataSource.DataTables;
                    DataTable tableResource = dataTables.Item("RscData");
                    DataRows resourceRows = tableResource.Rows;

                    try
                    {
                        // Matrix rows in the event are 1-based and data table rows are 0-based, so
                        // clicking row 3 reads data table row 2. A row at or past the table's end
                        // is ignored.
                        int rowIndex = itemEvent.Row - 1;

                        if (rowIndex < resourceRows.Count)
                        {
                            // The code comes from the OrgOprCode column of the data table, not
                            // from the text of the clicked cell.
                            var operatorCode = tableResource.GetValue("OrgOprCode", rowIndex).ToString();
                            if (!string.IsNullOrEmpty(operatorCode))
                            {
                                // An operator code with no matching record in @DORBEFEN_OOPR gives
                                // an empty string, and then no form opens.
                                var masterDataCode = GetCode("@DORBEFEN_OOPR", "U_OprCode", operatorCode);
                                if (!string.IsNullOrEmpty(masterDataCode))
                                {
                                    FormOpener.OpenMasterDataForm("DORBEFEN_14", masterDataCode, ObjectTypes.Operator);
                                    SetBubbleEvent(false);
                                }
                            }
                        };
                    }
                    finally
                    {
                        // Runs whether or not a form was opened, so the data source objects are
                        // released on every path through this branch.
                        Memory.ReleaseComObject(resourceRows);
                        Memory.ReleaseComObject(tableResource);
                        Memory.ReleaseComObject(dataTables);
                        Memory.ReleaseComObject(resourceDataSource);
                    }
                    // Returning here skips the RscCode check, which cannot match once the column
                    // was OprCode.
                    return;
                }

                // Same flow as the operator branch, but reads OrgRscCode and resolves it against
                // @DORBEFEN_ORSC before opening DORBEFEN_12 as a resource.
                if (itemEvent.ItemUID == "RscMtx" && itemEvent.ColUID == "RscCode")
                {
                    DataSource resourceDataSource = form.DataSources;
                    DataTables dataTables = resourceDataSource.DataTables;
                    DataTable tableResource = dataTables.Item("RscData");
                    DataRows resourceRows = tableResource.Rows;

                    try
                    {
                        int rowIndex = itemEvent.Row - 1;

                        if (rowIndex < resourceRows.Count)
                        {
                            var resourceCode = tableResource.GetValue("OrgRscCode", rowIndex).ToString();
                            if (!string.IsNullOrEmpty(resourceCode))
                            {
                                var masterDataCode = GetCode("@DORBEFEN_ORSC", "U_RscCode", resourceCode);
                                if (!string.IsNullOrEmpty(masterDataCode))
                                {
                                    FormOpener.OpenMasterDataForm("DORBEFEN_12", masterDataCode, ObjectTypes.Resource);
                                    SetBubbleEvent(false);
                                }
                            }
                        };
                    }
                    finally
                    {
                        Memory.ReleaseComObject(resourceRows);
                        Memory.ReleaseComObject(tableResource);
                        Memory.ReleaseComObject(dataTables);
                        Memory.ReleaseComObject(resourceDataSource);
                    }
                }
            }
            finally
            {
                // The outer finally releases the form even for events whose item or column matches
                // neither branch.
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// A click on either the material matrix or the summary matrix makes that matrix the target
        /// of the form settings before the click is processed.
        /// </summary>
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "MatMtx" || itemEvent.ItemUID == "SumMtx")
            {
                Form form = itemEvent.CurrentForm;
                try
                {
                    SetFormSettingsForMatrix(form, itemEvent.ItemUID);
                }
                finally
                {
                    Memory.ReleaseComObject(form);
                }
            }
        }

        /// <summary>
        /// Handles the three link buttons. SetBubbleEvent(false) is called before any lookup, so
        /// default processing is suppressed even when the lookup comes back empty and nothing
        /// opens.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;

            try
            {
                if (itemEvent.ItemUID == "RevCodeLnk")
                {
                    SetBubbleEvent(false);
                    string itemCode = GetItemCode(form);
                    // The raw item code from the form's user data source is passed through
                    // ItemDetails.GetItemDetailCode. An empty result ends the handler without
                    // opening a form.
                    string actualItemCode = ItemDetails.GetItemDetailCode("", itemCode);
                    if (string.IsNullOrEmpty(actualItemCode))
                    {
                        return;
                    }
                    FormOpener.OpenMasterDataForm("DORBEFEN_1", actualItemCode, ObjectTypes.Item, false);
                    return;
                }

                if (itemEvent.ItemUID == "RtgCodeLnk")
                {
                    SetBubbleEvent(false);
                    string routingCode = GetRoutingCode(form);
                    // The routing code is resolved in the same way through
                    // Technology.GetRoutingCode before the routing master data form is opened.
                    string actualRoutingCode = Technology.GetRoutingCode("", routingCode);
                    if (string.IsNullOrEmpty(actualRoutingCode))
                    {
                        return;
                    }
                    FormOpener.OpenMasterDataForm("DORBEFEN_13", actualRoutingCode, ObjectTypes.Routing, false);
                    return;
                }
                if (itemEvent.ItemUID == "DocNoLnk")
                {
                    SetBubbleEvent(false);
                    // The DocId value is used directly as the document key, with no translation
                    // step, and only an empty value stops the form from opening.
                    string manufacturingOrderId = GetManufacturingOrderId(form);
                    if (string.IsNullOrEmpty(manufacturingOrderId))
                    {
                        return;
                    }
                    FormOpener.OpenDocumentForm("DORBEFEN_6", manufacturingOrderId, ObjectTypes.ManufacturingOrder);
                }
            }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// After a tab is pressed, enables the form settings and points them at the matrix shown on
        /// that tab: MatMtx for MatTab, RscMtx for RscTab. The empty catch discards any error here.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            Form form = itemEvent.CurrentForm;

            try
            {
                if (itemEvent.ItemUID == "MatTab")
                {
                    FormSettings formSettings = form.Settings;

                    try
                    {
                        // Freeze is called inside the try, so the matching Freeze(false) in
                        // finally still runs if changing the settings throws.
                        form.Freeze(true);
                        formSettings.Enabled = true;
                        formSettings.MatrixUID = "MatMtx";
                    }
                    finally
                    {
                        form.Freeze(false);
                        Memory.ReleaseComObject(formSettings);
                    }
                    return;
                }

                if (itemEvent.ItemUID == "RscTab")
                {
                    FormSettings formSettings = form.Settings;
                    try
                    {
                        form.Freeze(true);
                        formSettings.Enabled = true;
                        formSettings.MatrixUID = "RscMtx";
                    }
                    finally
                    {
                        form.Freeze(false);
                        Memory.ReleaseComObject(formSettings);
                    }
                }
            }
            catch { }
            finally
            {
                Memory.ReleaseComObject(form);
            }
        }

        /// <summary>
        /// Rebuilds the layout after a resize. Any exception, such as a missing item, is swallowed
        /// by the outer catch and leaves the layout partly updated.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                Form form = itemEvent.CurrentForm;
                Items items = form.Items;
                Item rectangle = items.Item("Rectangle");
                Item layoutMatrix = items.Item("MatMtx");
                Item summaryMatrix = items.Item("SumMtx");
                Item resourceMatrix = items.Item("RscMtx");
                Item solveItem = items.Item("1");

                try
                {
                    int rectLeft = FormTools.UpdateByFontSize(5);
                    int rectTop = FormTools.UpdateByFontSize(193);
                    // Values pass through FormTools. If those calls return their argument
                    // unchanged, a 1200-wide form gives 1170 and a 900-wide form gives the 970
                    // floor. At exactly 1000 both branches meet at 970, so the width grows without
                    // a jump.
                    int rectWidth = form.Width > FormTools.UpdateFormByFontSize(1000) ? form.Width - FormTools.UpdateFormByFontSize(30) : FormTools.UpdateFormByFontSize(970);
                    // In the same way, a height of 700 gives 414 and anything up to 590 gives the
                    // 304 floor, since 590 - 286 = 304.
                    int rectHeight = form.Height > FormTools.UpdateFormByFontSize(590) ? form.Height - FormTools.UpdateFormByFontSize(286) : FormTools.UpdateFormByFontSize(304);

                    rectangle.Left = rectLeft;
                    rectangle.Top = rectTop;
                    rectangle.Width = rectWidth;
                    rectangle.Height = rectHeight;

                    layoutMatrix.Left = rectLeft + FormTools.UpdateByFontSize(5);
                    layoutMatrix.Top = rectTop + FormTools.UpdateByFontSize(5);
                    layoutMatrix.Width = rectWidth - FormTools.UpdateByFontSize(10);
                    // Leaves room below for the 77-high summary matrix and a 5 gap. With rectTop
                    // 193 and height 304, this matrix runs from 198 for 212, SumMtx starts at 415
                    // and ends at 492, which is 5 inside the rectangle's bottom.
                    layoutMatrix.Height = rectHeight - FormTools.UpdateByFontSize(10) - FormTools.UpdateByFontSize(5) - FormTools.UpdateByFontSize(77);

                    summaryMatrix.Left = rectLeft + FormTools.UpdateByFontSize(5);
                    summaryMatrix.Top = layoutMatrix.Top + layoutMatrix.Height + FormTools.UpdateByFontSize(5);
                    summaryMatrix.Width = rectWidth - FormTools.UpdateByFontSize(10);
                    summaryMatrix.Height = FormTools.UpdateByFontSize(77);

                    // RscMtx fills the same inner area that MatMtx and SumMtx share between them.
                    resourceMatrix.Left = rectLeft + FormTools.UpdateByFontSize(5);
                    resourceMatrix.Top = rectTop + FormTools.UpdateByFontSize(5);
                    resourceMatrix.Width = rectWidth - FormTools.UpdateByFontSize(10);
                    resourceMatrix.Height = rectHeight - FormTools.UpdateByFontSize(10);

                    // Item "1" sits 28 below the rectangle's bottom edge, so it follows the
                    // rectangle as the height changes.
                    solveItem.Top = rectTop + rectHeight + FormTools.UpdateByFontSize(28);

                    int summaryWidth = FormTools.UpdateByFontSize(203);
                    int itemSeparator = FormTools.UpdateByFontSize(220);
                    // columnWidth is the left edge of the first summary panel. It is chosen so the
                    // third panel ends flush with the rectangle's right edge. With left 5 and
                    // width 970, the right edge is 975, so panels start at 332, 552 and 772, and
                    // the last ends at 975.
                    int columnWidth = rectangle.Left + rectangle.Width - (summaryWidth + itemSeparator + itemSeparator);

                    int positionLeftSummary1 = columnWidth;
                    int positionLeftSummary2 = columnWidth + itemSeparator;
                    int positionLeftSummary3 = positionLeftSummary2 + itemSeparator;

                    SetControlsPosition(items, "Pln", positionLeftSummary1);
                    SetControlsPosition(items, "Act", positionLeftSummary2);
                    SetControlsPosition(items, "Var", positionLeftSummary3);

                    // Runs after the matrices are sized so that SumMtx columns follow the current
                    // MatMtx columns.
                    SetSummaryColumns(items);
                }
                finally
                {
                    Memory.ReleaseComObject(solveItem);
                    Memory.ReleaseComObject(resourceMatrix);
                    Memory.ReleaseComObject(summaryMatrix);
                    Memory.ReleaseComObject(layoutMatrix);
                    Memory.ReleaseComObject(rectangle);
                    Memory.ReleaseComObject(items);
                    Memory.ReleaseComObject(form);
                }
            }
            catch { }
        }

        /// <summary>
        /// Restricts this handler to the form type named in the class attribute.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return (itemEvent.FormTypeEx == "DORBEFEN_CstdMoMts");
        }

        /// <summary>
        /// Unlike the tab handler, this sets only MatrixUID and leaves the Enabled flag as it is.
        /// </summary>
        private void SetFormSettingsForMatrix(Form form, string matrixId)
        {
            FormSettings formSettings = form.Settings;

            try
            {
                form.Freeze(true);
                formSettings.MatrixUID = matrixId;
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(formSettings);
            }
        }

        /// <summary>
        /// Aligns each SumMtx column with the MatMtx column of the same UniqueID by copying Visible
        /// and Width, so the summary matrix lines up under the material matrix.
        /// </summary>
        private void SetSummaryColumns(Items items)
        {
            Item matLayout = items.Item("MatMtx");
            Matrix matMatrix = matLayout.Specific as Matrix;
            Columns matColumns = matMatrix.Columns;

            Item sumLayout = items.Item("SumMtx");
            Matrix sumMatrix = sumLayout.Specific as Matrix;
            Columns sumColumns = sumMatrix.Columns;

            try
            {
                // The column count is read once into columnIndex before the loop starts.
                for (int columnIndex = matColumns.Count, i = 0; i < columnIndex; i++)
                {
                    Column col = matColumns.Item(i);

                    try
                    {
                        // A MatMtx column with no counterpart in SumMtx throws here. The empty
                        // catch skips that column, and col is still released in finally.
                        Column targetCol = sumColumns.Item(col.UniqueID);

                        try
                        {
                            targetCol.Visible = col.Visible;
                            targetCol.Width = col.Width;
                        }
                        finally
                        {
                            Memory.ReleaseComObject(targetCol);
                        }
                    }
                    catch { }
                    finally
                    {
                        Memory.ReleaseComObject(col);
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(sumColumns);
                Memory.ReleaseComObject(sumMatrix);
                Memory.ReleaseComObject(sumLayout);

                Memory.ReleaseComObject(matColumns);
                Memory.ReleaseComObject(matMatrix);
                Memory.ReleaseComObject(matLayout);
            }
        }

        /// <summary>
        /// Lays out one summary panel whose items share controlIdPrefix: a 203 by 156 rectangle at
        /// the given left edge and top 7, 10 stacked labels and 9 text boxes, one row every 15.
        /// </summary>
        private void SetControlsPosition(Items items, string controlIdPrefix, int rectangleLeft)
        {
            Item rectangle = items.Item(controlIdPrefix + "Rec");

            int rectangleTop = FormTools.UpdateByFontSize(7);
            int rectangleWidth = FormTools.UpdateByFontSize(203);
            int rectangleHeight = FormTools.UpdateByFontSize(156);
            int itemHeight = FormTools.UpdateByFontSize(15);

            int labelLeft = rectangleLeft + FormTools.UpdateByFontSize(2);
            int labelTop = rectangleTop + FormTools.UpdateByFontSize(3);
            int labelWidth = FormTools.UpdateByFontSize(120);

            // The text box starts 128 to the right of the panel's left edge and is 70 wide, so it
            // ends at 198, inside the 203-wide rectangle.
            int textBoxLeft = rectangleLeft + FormTools.UpdateByFontSize(3) + labelWidth + FormTools.UpdateByFontSize(5);
            // Text boxes start one row below the first label. The heading label prefix+"Lbl" has
            // no text box, and QtyTbx lines up with QtyLbl at 25 (7 + 15 + 3).
            int textBoxTop = rectangleTop + itemHeight + FormTools.UpdateByFontSize(3);
            int textBoxWidth = FormTools.UpdateByFontSize(70);

            List<string> labelsIds = GetLabelsIds(controlIdPrefix);
            List<string> textBoxIds = GetTextBoxIds(controlIdPrefix);

            try
            {
                rectangle.Left = rectangleLeft;
                rectangle.Top = rectangleTop;
                rectangle.Width = rectangleWidth;
                rectangle.Height = rectangleHeight;

                foreach (string id in labelsIds)
                {
                    Item lblItem = items.Item(id);
                    try
                    {
                        lblItem.Left = labelLeft;
                        lblItem.Top = labelTop;
                        lblItem.Width = labelWidth;
                        if (id == controlIdPrefix + "Lbl")
                        {
                            // Only the heading label is 40 wider than the 120 used for the other
                            // labels.
                            lblItem.Width += FormTools.UpdateByFontSize(40);
                        }
                        labelTop += itemHeight;
                    }
                    finally
                    {
                        Memory.ReleaseComObject(lblItem);
                    }
                }

                foreach (string id in textBoxIds)
                {
                    Item item = items.Item(id);
                    try
                    {
                        item.Left = textBoxLeft;
                        item.Top = textBoxTop;
                        item.Width = textBoxWidth;
                        textBoxTop += itemHeight;
                    }
                    finally
                    {
                        Memory.ReleaseComObject(item);
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(rectangle);
            }
        }

        /// <summary>
        /// The list order sets the top-to-bottom order of the labels. It must stay one entry ahead
        /// of GetTextBoxIds, because that list has no entry for the heading label.
        /// </summary>
        private List<string> GetLabelsIds(string controlIdPrefix)
        {
            List<string> ids = new List<string> {
                controlIdPrefix + "Lbl", controlIdPrefix + "QtyLbl", controlIdPrefix + "MCstLbl",
                controlIdPrefix + "MFixLbl", controlIdPrefix + "MVarLbl", controlIdPrefix + "RCstLbl",
                controlIdPrefix + "RFixLbl", controlIdPrefix + "RVarLbl", controlIdPrefix + "TotLbl",
                controlIdPrefix + "UoMLbl"
            };
            return ids;
        }

        /// <summary>
        /// Entry n here lines up with label entry n + 1 from GetLabelsIds, so both lists must be
        /// reordered together.
        /// </summary>
        private List<string> GetTextBoxIds(string controlIdPrefix)
        {
            List<string> ids = new List<string> {
                controlIdPrefix + "QtyTbx", controlIdPrefix + "MCstTbx", controlIdPrefix + "MFixTbx", controlIdPrefix + "MVarTbx",
                controlIdPrefix + "RCstTbx", controlIdPrefix + "RFixTbx", controlIdPrefix + "RVarTbx", controlIdPrefix + "TotTbx",
                controlIdPrefix + "UoMTbx"
            };
            return ids;
        }

        /// <summary>
        /// Moves one item horizontally and releases the COM handle it fetched.
        /// </summary>
        private void SetLeftPosition(Items items, string itemId, int left)
        {
            Item item = items.Item(itemId);
            try
            {
                item.Left = left;
            }
            finally
            {
                Memory.ReleaseComObject(item);
            }
        }

        /// <summary>
        /// Reads the ItemCode user data source. The value is taken before the finally releases the
        /// COM objects.
        /// </summary>
        private string GetItemCode(Form form)
        {
            DataSource ds = form.DataSources;
            UserDataSources ods = ds.UserDataSources;
            UserDataSource itemCodeDataSource = ods.Item("ItemCode");
            try
            {
                return itemCodeDataSource.ValueEx;
            }
            finally
            {
                Memory.ReleaseComObject(itemCodeDataSource);
                Memory.ReleaseComObject(ods);
                Memory.ReleaseComObject(ds);
            }
        }

        /// <summary>
        /// Reads the RtgCode user data source in the same way, releasing the data source objects
        /// after the value is taken.
        /// </summary>
        private string GetRoutingCode(Form form)
        {
            DataSource ds = form.DataSources;
            UserDataSources ods = ds.UserDataSources;
            UserDataSource routingCodeDataSource = ods.Item("RtgCode");
            try
            {
                return routingCodeDataSource.ValueEx;
            }
            finally
            {
                Memory.ReleaseComObject(routingCodeDataSource);
                Memory.ReleaseComObject(ods);
                Memory.ReleaseComObject(ds);
            }
        }

        /// <summary>
        /// Reads the DocId user data source that the document link opens.
        /// </summary>
        private string GetManufacturingOrderId(Form form)
        {
            DataSource ds = form.DataSources;
            UserDataSources ods = ds.UserDataSources;
            UserDataSource manufacturingOrderIdDataSource = ods.Item("DocId");
            try
            {
                return manufacturingOrderIdDataSource.ValueEx;
            }
            finally
            {
                Memory.ReleaseComObject(manufacturingOrderIdDataSource);
                Memory.ReleaseComObject(ods);
                Memory.ReleaseComObject(ds);
            }
        }

        /// <summary>
        /// Looks up the Code column of dbTable where compareField equals compareValue. It returns
        /// an empty string when no record matches, and otherwise the Code field read from the
        /// recordset, which the using block disposes.
        /// </summary>
        private string GetCode(string dbTable, string compareField, string compareValue)
        {
            QueryManager qm = new QueryManager();
            qm.SimpleTableName = dbTable;
            qm.SetSimpleResultFields(new string[] { "Code" });
            qm.SetSimpleWhereFields(new string[] { compareField });

            using (CTRecordset rs = qm.ExecuteSimpleParameters("", compareValue))
            {
                if (rs.RecordCount == 0)
                    return "";
                return (rs.Fields.Item("Code").Value).ToString();
            }
        }
    }
}
