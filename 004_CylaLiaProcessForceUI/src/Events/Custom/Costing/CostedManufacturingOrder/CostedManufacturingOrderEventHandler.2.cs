/*
 * Reacts to item events on one form type, accepted through HandleEvent, to open linked master data
 * and documents, keep the form's settings pointed at the matrix the user is working in, and lay
 * out the form's controls when it is resized. Link presses in the resource matrix and on three
 * link items turn a value from the form's data table or user data sources into a record code, by a
 * query in GetCode or by API helpers, and then open the matching form. Clicks and tab presses set
 * form.Settings.MatrixUID inside a Freeze so the form is redrawn once. On resize, a frame
 * rectangle is sized from the form's dimensions and the matrices are fitted inside it. Three cost
 * panels are right-aligned along the frame's right edge, and summary column widths are copied from
 * the material matrix. COM objects fetched from the form are released in finally blocks, mostly in
 * reverse order of fetching.
 */
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.UI.Events;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using static CylaLia.ProcessForce.API.Tools.ItemUtils;
using System;
using System.Collections.Generic;
using System.Linq;
using CylaLia.ProcessForce.API.UI;

namespace CylaLia.ProcessForce.UI.Events.Custom.Costing.CostedManufacturingOrder
{
    /// <summary>
    /// HandleEvent compares FormTypeEx with the same string that this attribute carries.
    /// </summary>
    [CylaLia.Core.UI.Attributes.EnableEvent("DORBEFEN_CstdMoMts")]
    internal class CostedManufacturingOrderEventHandler : CylaLia.Core.UI.Events.ApplicationItemEvent
    {
        public CostedManufacturingOrderEventHandler()
        {
        }

        /// <summary>
        /// Handles link presses in the RscMtx matrix: a press in the OprCode column opens the
        /// operation master record, and a press in the RscCode column opens the resource master
        /// record. Each branch resolves the row's original code to the table's Code key through
        /// GetCode before opening the form. If the row is out of range, the cell is empty or no
        /// record matches, nothing is opened and bubbling is left unchanged.
        /// </summary>
        public override void OnMatrixLinkPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            // The form is released in the outer finally, after the inner finally has released the
            // data table objects of whichever branch ran.
            var oForm = itemEvent.CurrentForm;

            try
            {
                if (itemEvent.ItemUID == "RscMtx" && itemEvent.ColUID == "OprCode")
                {
                    var oDataSrc = oForm.DataSources;
                    var oDataTables = oDataSrc.DataTables;
                    var oDataTable = oDataTables.Item("RscData");
                    var oRows = oDataTable.Rows;

                    try
                    {
                        // Matrix rows are numbered from 1 while data table rows are numbered from
                        // 0, so a press on the first matrix row reads data table row 0.
                        var row = itemEvent.Row - 1;

                        if (row < oRows.Count)
                        {
                            // This reads the OrgOprCode column rather than the displayed cell. The
                            // value must match U_OprCode in @DORBEFEN_OOPR for the lookup below to
                            // find a record.
                            var oprCode = oDataTable.GetValue("OrgOprCode", row).ToString();

                            // An empty original code skips the query entirely.
                            if (!string.IsNullOrEmpty(oprCode))
                            {
                                // GetCode returns "" when no row in the operations table has this
                                // U_OprCode, and the next check uses that empty result to detect a
                                // missing record.
                                var operationCode = GetCode("@DORBEFEN_OOPR", "U_OprCode", oprCode);

                                if (!string.IsNullOrEmpty(operationCode))
                                {
                                    FormOpener.OpenMasterDataForm(
                                        "DORBEFEN_14", operationCode, ObjectTypes.Operation);
                                    // Bubbling is switched off only after the form has been
                                    // opened, so a code with no match leaves the event's bubbling
                                    // as it was.
                                    SetBubbleEvent(false);
                                }
                            }
                        }
                    }
                    finally
                    {
                        // Released in reverse order of fetching, inside finally so they are freed
                        // even when GetValue, GetCode or the form opening throws.
                        Memory.ReleaseComObject(oRows);
                        Memory.ReleaseComObject(oDataTable);
                        Memory.ReleaseComObject(oDataTables);
                        Memory.ReleaseComObject(oDataSrc);
                    }

                    // The return ends the handler once this column has been handled; the RscCode
                    // test below could not match the same press anyway.
                    return;
                }

                if (itemEvent.ItemUID == "RscMtx" && itemEvent.ColUID == "RscCode")
                {
                    var oDataSrc = oForm.DataSources;
                    var oDataTables = oDataSrc.DataTables;
                    var oDataTable = oDataTables.Item("RscData");
                    var oRows = oDataTable.Rows;

                    try
                    {
                        // Same 1-based to 0-based row conversion as in the operation branch.
                        var row = itemEvent.Row - 1;

                        if (row < oRows.Count)
                        {
                            // This reads the OrgRscCode column, matched against U_RscCode in
                            // @DORBEFEN_ORSC.
                            var rscCode = oDataTable.GetValue("OrgRscCode", row).ToString();

                            if (!string.IsNullOrEmpty(rscCode))
                            {
                                // Resource lookup by U_RscCode; an empty result means no resource
                                // record, and the press is left as it is.
                                var resourceCode = GetCode("@DORBEFEN_ORSC", "U_RscCode", rscCode);

                                if (!string.IsNullOrEmpty(resourceCode))
                                {
                                    FormOpener.OpenMasterDataForm(
                                        "DORBEFEN_12", resourceCode, ObjectTypes.Resource);
                                    SetBubbleEvent(false);
                                }
                            }
                        }
                    }
                    finally
                    {
                        Memory.ReleaseComObject(oRows);
                        Memory.ReleaseComObject(oDataTable);
                        Memory.ReleaseComObject(oDataTables);
                        Memory.ReleaseComObject(oDataSrc);
                    }

                    return;
                }
            }
            finally
            {
                Memory.ReleaseComObject(oForm);
            }
        }

        /// <summary>
        /// Clicking either the material or the summary matrix points the form settings at that
        /// matrix through SetFormSettingsForMatrix. Clicks on other items do nothing, and no form
        /// object is fetched for them.
        /// </summary>
        public override void OnClickBefore(string FormUID, ref PItemEvent itemEvent)
        {
            if (itemEvent.ItemUID == "MatMtx"
                    || itemEvent.ItemUID == "SumMtx")
            {
                var oForm = itemEvent.CurrentForm;

                try
                {
                    SetFormSettingsForMatrix(oForm, itemEvent.ItemUID);
                }
                finally
                {
                    Memory.ReleaseComObject(oForm);
                }
            }
        }

        /// <summary>
        /// Each of the three link items turns off bubbling before any lookup, so bubbling is off
        /// for these presses even when nothing is opened.
        /// </summary>
        public override void OnItemPressedBefore(string FormUID, ref PItemEvent itemEvent)
        {
            var oForm = itemEvent.CurrentForm;

            try
            {
                if (itemEvent.ItemUID == "RevCodeLnk")
                {
                    SetBubbleEvent(false);

                    // The item code comes from the ItemCode user data source and is mapped to an
                    // item detail record code; an empty result ends the handler without opening
                    // anything.
                    var itemCode = GetItemCode(oForm);
                    var itmDetailCode = API.Tools.ItemUtils.ItemDetails.GetItemDetailCode("", itemCode);

                    if (string.IsNullOrEmpty(itmDetailCode))
                    {
                        return;
                    }

                    FormOpener.OpenMasterDataForm(
                        "DORBEFEN_1", itmDetailCode, ObjectTypes.ItemDetail, false);
                    return;
                }

                if (itemEvent.ItemUID == "RtgCodeLnk")
                {
                    SetBubbleEvent(false);

                    // Same pattern for routing: the RtgCode user data source value is mapped
                    // through Technology.GetRoutingCode, and only a non-empty result opens a form.
                    var routingCode = GetRoutingCode(oForm);
                    var routingDocCode = Technology.GetRoutingCode("", routingCode);

                    if (string.IsNullOrEmpty(routingDocCode))
                    {
                        return;
                    }

                    FormOpener.OpenMasterDataForm(
                        "DORBEFEN_13", routingDocCode, ObjectTypes.Technology, false);
                    return;
                }

                if (itemEvent.ItemUID == "DocNoLnk")
                {
                    SetBubbleEvent(false);

                    // DocId is used directly as the document key without a lookup; only an empty
                    // value stops the form from opening.
                    var docId = GetManufacturingOrderId(oForm);

                    if (string.IsNullOrEmpty(docId))
                    {
                        return;
                    }

                    FormOpener.OpenDocumentForm(
                        "DORBEFEN_6", docId, ObjectTypes.ManufacturingOrder);
                    return;
                }
            }
            finally
            {
                Memory.ReleaseComObject(oForm);
            }
        }

        /// <summary>
        /// Switching to the material or resource tab enables form settings and points them at that
        /// tab's matrix, so the settings follow the visible matrix. Exceptions in either branch are
        /// caught and discarded, and the form reference is still released.
        /// </summary>
        public override void OnItemPressedAfter(string FormUID, ref PItemEvent itemEvent)
        {
            var oForm = itemEvent.CurrentForm;

            try
            {
                if (itemEvent.ItemUID == "MatTab")
                {
                    var oSettings = oForm.Settings;

                    try
                    {
                        // Freeze is undone in the finally block, so the form is unfrozen even if
                        // setting Enabled or MatrixUID throws.
                        oForm.Freeze(true);

                        oSettings.Enabled = true;
                        oSettings.MatrixUID = "MatMtx";
                    }
                    finally
                    {
                        oForm.Freeze(false);
                        Memory.ReleaseComObject(oSettings);
                    }
                }
                else if (itemEvent.ItemUID == "RscTab")
                {
                    var oSettings = oForm.Settings;

                    try
                    {
                        oForm.Freeze(true);

                        oSettings.Enabled = true;
                        oSettings.MatrixUID = "RscMtx";
                    }
                    finally
                    {
                        oForm.Freeze(false);
                        Memory.ReleaseComObject(oSettings);
                    }
                }
            }
            catch
            {
            }
            finally
            {
                Memory.ReleaseComObject(oForm);
            }
        }

        /// <summary>
        /// Recomputes the layout each time the form is resized. Every size passes through the
        /// FormTools scaling helpers, so the worked numbers below hold only when scaling leaves a
        /// value unchanged. Any exception, including a missing item, is caught and discarded; items
        /// positioned before the failure keep their new place and the rest stay where they were.
        /// </summary>
        public override void OnFormResizeAfter(string FormUID, ref PItemEvent itemEvent)
        {
            try
            {
                var form = itemEvent.CurrentForm;
                var items = form.Items;
                var rectangle = items.Item("Rectangle");
                var material = items.Item("MatMtx");
                var summary = items.Item("SumMtx");
                var resource = items.Item("RscMtx");
                var closeButton = items.Item("1");

                try
                {
                    var newRectLeft = CylaLia.Core.UI.Tools.FormTools.UpdateByFontSize(5);
                    var newRectTop = CylaLia.Core.UI.Tools.FormTools.UpdateByFontSize(193);

                    // The width follows the form minus a margin, with a floor: a 1200-wide form
                    // gives 1200 - 30 = 1170, while any width up to 1000 gives 970, which equals
                    // 1000 - 30, so the width does not jump at the threshold.
                    var newRectWidth = form.Width > CylaLia.Core.UI.Tools.FormTools.UpdateFormByFontSize(1000) ? form.Width - CylaLia.Core.UI.Tools.FormTools.UpdateFormByFontSize(30) : CylaLia.Core.UI.Tools.FormTools.UpdateFormByFontSize(970);
                    // Height works the same way: a 700-high form gives 700 - 286 = 414, and any
                    // height up to 590 gives 304, which is 590 - 286.
                    var newRectHeight = form.Height > CylaLia.Core.UI.Tools.FormTools.UpdateFormByFontSize(590) ? form.Height - CylaLia.Core.UI.Tools.FormTools.UpdateFormByFontSize(286) : CylaLia.Core.UI.Tools.FormTools.UpdateFormByFontSize(304);

                    rectangle.Left = newRectLeft;
                    rectangle.Top = newRectTop;
                    rectangle.Width = newRectWidth;
                    rectangle.Height = newRectHeight;

                    // The material matrix is inset 5 on each side, and its height leaves room for
                    // a 5 gap and the 77-high summary matrix below it. Example: a frame height of
                    // 414 gives a material height of 414 - 10 - 5 - 77 = 322.
                    material.Left = newRectLeft + CylaLia.Core.UI.Tools.FormTools.UpdateByFontSize(5);
                    material.Top = newRectTop + CylaLia.Core.UI.Tools.FormTools.UpdateByFontSize(5);
                    material.Width = newRectWidth - CylaLia.Core.UI.Tools.FormTools.UpdateByFontSize(10);
                    material.Height = newRectHeight - CylaLia.Core.UI.Tools.FormTools.UpdateByFontSize(10) - CylaLia.Core.UI.Tools.FormTools.UpdateByFontSize(5) - CylaLia.Core.UI.Tools.FormTools.UpdateByFontSize(77);

                    summary.Left = newRectLeft + CylaLia.Core.UI.Tools.FormTools.UpdateByFontSize(5);
                    // Summary top is computed from the material Top and Height already assigned,
                    // so these lines must stay after the material ones. Continuing the example
                    // with frame top 193: material top is 198, summary top is 198 + 322 + 5 = 525,
                    // and its bottom at 602 sits 5 above the frame bottom at 607.
                    summary.Top = material.Top + material.Height + CylaLia.Core.UI.Tools.FormTools.UpdateByFontSize(5);
                    summary.Width = newRectWidth - CylaLia.Core.UI.Tools.FormTools.UpdateByFontSize(10);
                    summary.Height = CylaLia.Core.UI.Tools.FormTools.UpdateByFontSize(77);

                    // The resource matrix fills the same inner area as the material and summary
                    // matrices together, inset 5 on every side.
                    resource.Left = newRectLeft + CylaLia.Core.UI.Tools.FormTools.UpdateByFontSize(5);
                    resource.Top = newRectTop + CylaLia.Core.UI.Tools.FormTools.UpdateByFontSize(5);
                    resource.Width = newRectWidth - CylaLia.Core.UI.Tools.FormTools.UpdateByFontSize(10);
                    resource.Height = newRectHeight - CylaLia.Core.UI.Tools.FormTools.UpdateByFontSize(10);

                    // The close button is placed 28 below the frame's bottom edge; only its Top
                    // changes.
                    closeButton.Top = newRectTop + newRectHeight + CylaLia.Core.UI.Tools.FormTools.UpdateByFontSize(28);

                    // recWidth repeats the 203 rectangle width set in SetControlsPosition, so the
                    // last panel ends at the frame's right edge. With Left 5 and Width 1170 that
                    // edge is 1175, so Pln starts at 1175 - (203 + 220 + 220) = 532, Act at 752
                    // and Var at 972, whose 203-wide rectangle ends exactly at 1175.
                    var recWidth = CylaLia.Core.UI.Tools.FormTools.UpdateByFontSize(203);
                    var ctrlWidth = CylaLia.Core.UI.Tools.FormTools.UpdateByFontSize(220);
                    var rectXPos = rectangle.Left + rectangle.Width - (recWidth + ctrlWidth + ctrlWidth);
                    var ctrlXPos = rectXPos + ctrlWidth;
                    var ctrl2XPos = ctrlXPos + ctrlWidth;

                    SetControlsPosition(items, "Pln", rectXPos);
                    SetControlsPosition(items, "Act", ctrlXPos);
                    SetControlsPosition(items, "Var", ctrl2XPos);

                    // Runs after the matrices are resized, copying column visibility and widths
                    // from the material matrix onto the summary matrix.
                    SetSummaryColumns(items);
                }
                finally
                {
                    // Released in reverse order of fetching.
                    Memory.ReleaseComObject(closeButton);
                    Memory.ReleaseComObject(resource);
                    Memory.ReleaseComObject(summary);
                    Memory.ReleaseComObject(material);
                    Memory.ReleaseComObject(rectangle);
                    Memory.ReleaseComObject(items);
                    Memory.ReleaseComObject(form);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns true only for forms with this FormTypeEx.
        /// </summary>
        public override bool HandleEvent(ref PItemEvent itemEvent)
        {
            return itemEvent.FormTypeEx == "DORBEFEN_CstdMoMts";
        }

        /// <summary>
        /// Points the form's settings at the given matrix. Freeze is released in finally, so the
        /// form is unfrozen even if setting MatrixUID throws. Unlike the tab handler, this method
        /// does not change Enabled.
        /// </summary>
        private void SetFormSettingsForMatrix(SAPbouiCOM.Form form, string matrixId)
        {
            var settings = form.Settings;

            try
            {
                form.Freeze(true);

                settings.MatrixUID = matrixId;
            }
            finally
            {
                form.Freeze(false);
                Memory.ReleaseComObject(settings);
            }
        }

        /// <summary>
        /// Makes the summary matrix mirror the material matrix column by column: for each material
        /// column, the summary column with the same UniqueID gets the same Visible and Width.
        /// Columns are matched by ID rather than by position. When the lookup for a material column
        /// throws, the empty catch skips that column and the loop goes on to the next one.
        /// </summary>
        private void SetSummaryColumns(SAPbouiCOM.Items items)
        {
            var materialMatrixItem = items.Item("MatMtx");
            var materialMatrix = materialMatrixItem.Specific as SAPbouiCOM.Matrix;
            var materialColumns = materialMatrix.Columns;

            var summaryMatrixItem = items.Item("SumMtx");
            var summaryMatrix = summaryMatrixItem.Specific as SAPbouiCOM.Matrix;
            var summaryColumns = summaryMatrix.Columns;

            try
            {
                // The count is read once before the loop, and columns are indexed from 0.
                for (int count = materialColumns.Count, i = 0; i < count; i++)
                {
                    var materialColumn = materialColumns.Item(i);

                    try
                    {
                        var summaryColumn = summaryColumns.Item(materialColumn.UniqueID);

                        try
                        {
                            summaryColumn.Visible = materialColumn.Visible;
                            summaryColumn.Width = materialColumn.Width;
                        }
                        finally
                        {
                            Memory.ReleaseComObject(summaryColumn);
                        }
                    }
                    catch
                    {
                    }
                    finally
                    {
                        Memory.ReleaseComObject(materialColumn);
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(summaryColumns);
                Memory.ReleaseComObject(summaryMatrix);
                Memory.ReleaseComObject(summaryMatrixItem);
                Memory.ReleaseComObject(materialColumns);
                Memory.ReleaseComObject(materialMatrix);
                Memory.ReleaseComObject(materialMatrixItem);
            }
        }

        /// <summary>
        /// Lays out one cost panel, identified by its control prefix, with its rectangle at the
        /// given left position and a fixed top of 7. Labels stack down a left column and text boxes
        /// down a column to their right, one row every 15.
        /// </summary>
        private void SetControlsPosition(SAPbouiCOM.Items items, string controlIdPrefix, int rectangleLeft)
        {
            var rectangleItem = items.Item(string.Format("{0}Rec", controlIdPrefix));

            var recTop = CylaLia.Core.UI.Tools.FormTools.UpdateByFontSize(7);
            var recWidth = CylaLia.Core.UI.Tools.FormTools.UpdateByFontSize(203);
            var recHeight = CylaLia.Core.UI.Tools.FormTools.UpdateByFontSize(156);
            var rowDistance = CylaLia.Core.UI.Tools.FormTools.UpdateByFontSize(15);

            var controlOffset = CylaLia.Core.UI.Tools.FormTools.UpdateByFontSize(2);
            var labelLeft = rectangleLeft + controlOffset;
            var labelTop = recTop + CylaLia.Core.UI.Tools.FormTools.UpdateByFontSize(3);
            var lblWidth = CylaLia.Core.UI.Tools.FormTools.UpdateByFontSize(120);

            // Text boxes start 3 + 120 + 5 = 128 to the right of the rectangle's left edge; with a
            // width of 70 they end at 198, inside the 203-wide rectangle.
            var tbxLeft = rectangleLeft + CylaLia.Core.UI.Tools.FormTools.UpdateByFontSize(3) + lblWidth + CylaLia.Core.UI.Tools.FormTools.UpdateByFontSize(5);
            // Text boxes begin one row below the first label, because the first label,
            // {prefix}Lbl, is a heading with no text box. The second label, at 7 + 3 + 15 = 25,
            // therefore lines up with the first text box at 7 + 15 + 3 = 25.
            var tbxTop = recTop + rowDistance + CylaLia.Core.UI.Tools.FormTools.UpdateByFontSize(3);
            var tbxWidth = CylaLia.Core.UI.Tools.FormTools.UpdateByFontSize(70);

            // Both lists come back in display order. The label list has ten IDs and the text box
            // list nine, and the i-th text box shares a row with label i + 1.
            var labelIds = GetLabelsIds(controlIdPrefix);
            var textBoxIds = GetTextBoxIds(controlIdPrefix);

            try
            {
                rectangleItem.Left = rectangleLeft;
                rectangleItem.Top = recTop;
                rectangleItem.Width = recWidth;
                rectangleItem.Height = recHeight;

                foreach (var labelId in labelIds)
                {
                    var oLabel = items.Item(labelId);

                    try
                    {
                        oLabel.Left = labelLeft;
                        oLabel.Top = labelTop;
                        oLabel.Width = lblWidth;

                        // Only the heading label is widened, to 120 + 40 = 160, since it has no
                        // text box beside it.
                        if (labelId == string.Format("{0}Lbl", controlIdPrefix))
                        {
                            oLabel.Width += CylaLia.Core.UI.Tools.FormTools.UpdateByFontSize(40);
                        }

                        // Each label moves the next one down by one row: the tenth label,
                        // {prefix}UoMLbl, gets top 7 + 3 + 9 * 15 = 145, within the 156-high
                        // rectangle that ends at 163.
                        labelTop += rowDistance;
                    }
                    finally
                    {
                        Memory.ReleaseComObject(oLabel);
                    }
                }

                foreach (var textBoxId in textBoxIds)
                {
                    var oTextBox = items.Item(textBoxId);

                    try
                    {
                        oTextBox.Left = tbxLeft;
                        oTextBox.Top = tbxTop;
                        oTextBox.Width = tbxWidth;

                        tbxTop += rowDistance;
                    }
                    finally
                    {
                        Memory.ReleaseComObject(oTextBox);
                    }
                }
            }
            finally
            {
                Memory.ReleaseComObject(rectangleItem);
            }
        }

        /// <summary>
        /// Returns the label IDs for a panel prefix in top-to-bottom order. The heading label must
        /// stay first, because SetControlsPosition widens it and starts the text boxes one row
        /// lower to skip it. Example: prefix "Act" gives "ActLbl", then "ActQtyLbl", and so on.
        /// </summary>
        private List<string> GetLabelsIds(string controlIdPrefix)
        {
            return new List<string>()
            {
                string.Format("{0}Lbl", controlIdPrefix),
                string.Format("{0}QtyLbl", controlIdPrefix),
                string.Format("{0}MCstLbl", controlIdPrefix),
                string.Format("{0}MFixLbl", controlIdPrefix),
                string.Format("{0}MVarLbl", controlIdPrefix),
                string.Format("{0}RCstLbl", controlIdPrefix),
                string.Format("{0}RFixLbl", controlIdPrefix),
                string.Format("{0}RVarLbl", controlIdPrefix),
                string.Format("{0}TotLbl", controlIdPrefix),
                string.Format("{0}UoMLbl", controlIdPrefix),
            };
        }

        /// <summary>
        /// Returns the text box IDs in top-to-bottom order, one for each label after the heading
        /// and in the same order, so each box lines up with its label.
        /// </summary>
        private List<string> GetTextBoxIds(string controlIdPrefix)
        {
            return new List<string>()
            {
                string.Format("{0}QtyTbx", controlIdPrefix),
                string.Format("{0}MCstTbx", controlIdPrefix),
                string.Format("{0}MFixTbx", controlIdPrefix),
                string.Format("{0}MVarTbx", controlIdPrefix),
                string.Format("{0}RCstTbx", controlIdPrefix),
                string.Format("{0}RFixTbx", controlIdPrefix),
                string.Format("{0}RVarTbx", controlIdPrefix),
                string.Format("{0}TotTbx", controlIdPrefix),
                string.Format("{0}UoMTbx", controlIdPrefix),
            };
        }

        /// <summary>
        /// Sets only the Left of one item and releases the item reference afterwards.
        /// </summary>
        private void SetLeftPosition(SAPbouiCOM.Items items, string itemId, int left)
        {
            var item = items.Item(itemId);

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
        /// Reads ValueEx from the ItemCode user data source; the value is taken before the finally
        /// block releases the data source objects.
        /// </summary>
        private string GetItemCode(SAPbouiCOM.Form form)
        {
            var oDataSource = form.DataSources;
            var oUserDataSources = oDataSource.UserDataSources;
            var oUserDataSrc = oUserDataSources.Item("ItemCode");

            try
            {
                return oUserDataSrc.ValueEx;
            }
            finally
            {
                Memory.ReleaseComObject(oUserDataSrc);
                Memory.ReleaseComObject(oUserDataSources);
                Memory.ReleaseComObject(oDataSource);
            }
        }

        /// <summary>
        /// Same pattern for the RtgCode user data source.
        /// </summary>
        private string GetRoutingCode(SAPbouiCOM.Form form)
        {
            var oDataSource = form.DataSources;
            var oUserDataSources = oDataSource.UserDataSources;
            var oUserDataSrc = oUserDataSources.Item("RtgCode");

            try
            {
                return oUserDataSrc.ValueEx;
            }
            finally
            {
                Memory.ReleaseComObject(oUserDataSrc);
                Memory.ReleaseComObject(oUserDataSources);
                Memory.ReleaseComObject(oDataSource);
            }
        }

        /// <summary>
        /// Same pattern for the DocId user data source, whose value is used as the manufacturing
        /// order key.
        /// </summary>
        private string GetManufacturingOrderId(SAPbouiCOM.Form form)
        {
            var oDataSource = form.DataSources;
            var oUserDataSources = oDataSource.UserDataSources;
            var oUserDataSrc = oUserDataSources.Item("DocId");

            try
            {
                return oUserDataSrc.ValueEx;
            }
            finally
            {
                Memory.ReleaseComObject(oUserDataSrc);
                Memory.ReleaseComObject(oUserDataSources);
                Memory.ReleaseComObject(oDataSource);
            }
        }

        /// <summary>
        /// Looks up the Code key of a row in the given table whose compareField equals
        /// compareValue, using a parameterised query that selects Code and filters on that one
        /// field. Returns "" when no row matches, and callers treat an empty result as not found.
        /// Only one Code is read even when several rows match.
        /// </summary>
        private string GetCode(string dbTable, string compareField, string compareValue)
        {
            var oQueryMngr = new CylaLia.Core.DI.Database.QueryManager();

            oQueryMngr.SimpleTableName = dbTable;
            oQueryMngr.SetSimpleResultFields(new string[] { "Code" });
            oQueryMngr.SetSimpleWhereFields(new string[] { compareField });

            // The using block disposes the recordset on both return paths.
            using (var oCTRS = oQueryMngr.ExecuteSimpleParameters("", new object[] { compareValue }))
            {
                if (oCTRS.RecordCount == 0)
                {
                    return "";
                }

                return oCTRS.Fields.Item("Code").Value.ToString();
            }
        }
    }
}
