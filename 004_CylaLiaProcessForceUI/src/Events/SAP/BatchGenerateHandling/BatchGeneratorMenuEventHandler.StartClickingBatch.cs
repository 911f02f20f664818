/*
 * Fills batch data for each document row that still has an open quantity. It walks the rows of
 * matrix "35" and reads each row's item code and quantities from the "SBDR" data source. For each
 * such row it looks up a matching entry in the supplied list and generates a batch through
 * BatchNumberGenerator. It then types the batch number, the quantity and each generated attribute
 * into the last row of matrix "3" and presses item "1". Attribute cells are found by position
 * through a running counter, which the error handlers also use to name the failing column.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.DI;
using CylaLia.Core.DI.Database;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Events;
using CylaLia.Core.UI.Events.ModalEventsInterface;
using CylaLia.Core.UI.SapUi;
using static CylaLia.Core.UI.Tools.Converters.DoubleConverter;
using CylaLia.ProcessForce.API.Generators;
using CylaLia.ProcessForce.Models.Extensions;
using SAPbouiCOM;
using System;
using System.Linq;
using SBOLayer.DataContainers;
using CylaLia.Core.Exceptions;
using SapEvents = SAPbouiCOM;
using System.Collections.Generic;
using CylaLia.ProcessForce.Models;
using CylaLia.Core.Translations;
using CylaLia.Core.Components;

namespace CylaLia.ProcessForce.UI.Events.SAP.BatchGenerateHandling
{
    public partial class BatchGeneratorMenuEventHandler : ApplicationContextMenuEvent
    {

        /// <summary>
        /// Rows with no open quantity, or with no list entry matching both item code and exact
        /// document quantity, are skipped without any message.
        /// </summary>
        private void StartClickingBatch(List<BatchGenerateItem> lst, Form frm, int baseFormType)
        {


            var matrix = (Matrix)frm.Items.Item("35").Specific;
            var datasource = frm.DataSources.DBDataSources.Item("SBDR");
            var itemHeaderOK = frm.Items.Item("1");
            var matrixHeader = (Matrix)frm.Items.Item("3").Specific;
            // Cell ids come from indexing columns with entries of listOfNeededColumns, so the
            // order returned by GetBatchColumns decides which value lands in which cell; attribute
            // filling starts at position 2.
            var columns = ObtainColumnInformations(matrixHeader);
            var listOfNeededColumns = GetBatchColumns();
            // UI matrix rows are 1-based while data source offsets are 0-based, so i serves both
            // through Cells.Item(i + 1) and GetValue(..., i).
            for (var i = 0; i < matrix.RowCount; i++)
            {
                // Row i + 1 is clicked first, then the batch cell in the last row of matrix "3" is
                // focused; every value below is written into that last row.
                matrix.Columns.Item("0").Cells.Item(i + 1).Click();
                matrixHeader.Columns.Item("2").Cells.Item(matrixHeader.RowCount).Click();
                var selItemCode = datasource.GetValue("ItemCode", i).Trim();
                // DoQty serves twice: to compute the open quantity and to match a list entry
                // exactly.
                var DoQty = Converter.Convert(datasource.GetValue("DocQuan", i).Trim());

                Core.DI.Tools.ItemUtils.GetPurchaseBoxQty(string.Empty, selItemCode);
                var creatQty = Converter.Convert(datasource.GetValue("TotalCreat", i).Trim());

                // For example, DocQuan 10 and TotalCreat 4 leave 6 to create, while 10 and 10 skip
                // the row.
                if ((DoQty - creatQty) > 0)
                {
                    // Matching compares Quantity with the full document quantity, not the open
                    // amount; if several entries match, only the first is used.
                    var currItemGroup = lst.FirstOrDefault(p => p.ItemCode == selItemCode && p.Quantity == DoQty);
                    if (currItemGroup != null)
                    {
                        // Tracks the position in listOfNeededColumns of the cell being filled, so
                        // the catch blocks can tell which column failed.
                        var currCounter = 0;
                        try
                        {
                            var result = BatchNumberGenerator.GenerateBatch(string.Empty, selItemCode,
                                currItemGroup.Classification, currItemGroup.Revision, currItemGroup.RevisionDscRiption);

                            // The quantity entered is the open amount, not the full document
                            // quantity.
                            var currQty = DoQty - creatQty;
                            var currSerialUI = (EditText)matrixHeader.GetCellSpecific("2", matrixHeader.RowCount);
                            // Each cell is activated before its Value is set, and the same pattern
                            // repeats for every field below.
                            currSerialUI.Active = true;
                            currSerialUI.Value = result.DistNumber;
                            currCounter++;
                            var currQuantityUI = (EditText)matrixHeader.GetCellSpecific("5", matrixHeader.RowCount);
                            currQuantityUI.Active = true;
                            // A value formatted with a decimal comma, such as "12,5", is entered
                            // as "12.5".
                            currQuantityUI.Value = (currQty).ToString().Replace(",", ".");
                            currCounter++;
                            // The post-increment reads position 2 and leaves the counter at 3
                            // before Select runs, so counter - 1 points back at this column if
                            // Select throws.
                            var currStatusUI = (ComboBox)matrixHeader.GetCellSpecific(columns[listOfNeededColumns[currCounter++]],
                                matrixHeader.RowCount);
                            currStatusUI.Active = true;

                            // Selection is by value; a value missing from the combo box throws and
                            // is handled by the "Valid Value" branch below.
                            currStatusUI.Select(result.StatusStr, BoSearchKey.psk_ByValue);

                            var currExpiryUI = (EditText)matrixHeader.GetCellSpecific(columns[listOfNeededColumns[currCounter++]],
                                matrixHeader.RowCount);
                            currExpiryUI.Active = true;
                            // Every date field goes through GetUIDateString before being written.
                            currExpiryUI.Value = GetUIDateString(result.ExpiryDate);

                            var currConsumeUI = (EditText)matrixHeader.GetCellSpecific(columns[listOfNeededColumns[currCounter++]],
                                matrixHeader.RowCount);
                            currConsumeUI.Active = true;
                            currConsumeUI.Value = GetUIDateString(result.ConsumeDate);

                            var currInspUI = (EditText)matrixHeader.GetCellSpecific(columns[listOfNeededColumns[currCounter++]],
                                matrixHeader.RowCount);
                            currInspUI.Active = true;
                            currInspUI.Value = GetUIDateString(result.InspectionDate);

                            var currSupplierUI = (EditText)matrixHeader.GetCellSpecific(columns[listOfNeededColumns[currCounter++]],
                                matrixHeader.RowCount);
                            currSupplierUI.Active = true;
                            currSupplierUI.Value = result.SuppNumber;

                            var currLastInspUI = (EditText)matrixHeader.GetCellSpecific(columns[listOfNeededColumns[currCounter++]],
                                matrixHeader.RowCount);
                            currLastInspUI.Active = true;
                            currLastInspUI.Value = GetUIDateString(result.LastInspectionDate);

                            var currNextInspUI = (EditText)matrixHeader.GetCellSpecific(columns[listOfNeededColumns[currCounter++]],
                                matrixHeader.RowCount);
                            currNextInspUI.Active = true;
                            currNextInspUI.Value = GetUIDateString(result.NextInspectionDate);

                            var currWarnConsUI = (EditText)matrixHeader.GetCellSpecific(columns[listOfNeededColumns[currCounter++]],
                                matrixHeader.RowCount);
                            currWarnConsUI.Active = true;
                            currWarnConsUI.Value = GetUIDateString(result.WarningConsumeDate);

                            var currWarnExpUI = (EditText)matrixHeader.GetCellSpecific(columns[listOfNeededColumns[currCounter++]],
                                matrixHeader.RowCount);
                            currWarnExpUI.Active = true;
                            currWarnExpUI.Value = GetUIDateString(result.WarningExpiryDate);


                            var currExpiryTimeUI = (EditText)matrixHeader.GetCellSpecific(columns[listOfNeededColumns[currCounter++]],
                                matrixHeader.RowCount);
                            // Packs the time as an HHmm integer, so 14:05 becomes 1405 and 0:30
                            // becomes 30.
                            var minutes = result.ExpiryTime.Hour * 100 + result.ExpiryTime.Minute;
                            currExpiryTimeUI.Active = true;
                            currExpiryTimeUI.Value = minutes.ToString();

                            var currQCStatusUI = (ComboBox)matrixHeader.GetCellSpecific(columns[listOfNeededColumns[currCounter++]],
                                matrixHeader.RowCount);
                            currQCStatusUI.Active = true;
                            currQCStatusUI.Select(result.QCStatusStr, BoSearchKey.psk_ByValue);

                            var currReleaseUI = (EditText)matrixHeader.GetCellSpecific(columns[listOfNeededColumns[currCounter++]],
                                matrixHeader.RowCount);
                            currReleaseUI.Active = true;
                            // The release cell receives the revision description from the
                            // generated result.
                            currReleaseUI.Value = result.RevisionDscription;

                            var currRevisionUI = (EditText)matrixHeader.GetCellSpecific(columns[listOfNeededColumns[currCounter++]],
                                matrixHeader.RowCount);
                            currRevisionUI.Active = true;
                            currRevisionUI.Value = result.Revision;

                            var currOriginUI = (EditText)matrixHeader.GetCellSpecific(columns[listOfNeededColumns[currCounter++]],
                                matrixHeader.RowCount);
                            currOriginUI.Active = true;
                            currOriginUI.Value = result.Origin;

                            var currWHSDateUI = (EditText)matrixHeader.GetCellSpecific(columns[listOfNeededColumns[currCounter++]],
                                matrixHeader.RowCount);
                            currWHSDateUI.Active = true;
                            currWHSDateUI.Value = GetUIDateString(result.BestBeforeDate);

                            // Item "1" is pressed once per processed row, and only after every
                            // cell has been filled without an exception.
                            itemHeaderOK.Click();

                        }
                        catch (BatchTemplateNotFoundException boMessage)
                        {
                            // A missing batch template shows a warning and ends the whole loop,
                            // leaving the remaining rows untouched.
                            ConnectionHolder.Application.StatusBar.SetText(boMessage.Message, BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                            break;
                        }
                        catch (SQLQueryException exc)
                        {
                            // Reports the query error and then the affected item code, and ends
                            // the loop.
                            ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_QueryError", new object[] { exc.Message }), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                            ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_BatchSerialGeneratedError", new object[] { selItemCode }), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Error);
                            break;
                        }
                        catch (Exception exception)
                        {
                            // Errors are told apart by the prefix of their message text.
                            if (exception.Message.StartsWith("Form - Bad Value"))
                            {
                                ((EditText)matrixHeader.GetCellSpecific("2", matrixHeader.RowCount)).Value = "";
                                // Clears the batch number cell in the last row of matrix "3" and
                                // stops processing further rows.
                                break;
                            }

                            else if (exception.Message.StartsWith("Valid Value - Value does not Exist") || exception.Message.StartsWith("Item - Form item is not editable"))
                            {
                                // Since the counter is already past the failing column, counter -
                                // 1 names it; for example, a failure in the expiry cell leaves the
                                // counter at 4 and names position 3. When the counter is 0 or 1,
                                // it is used as is.
                                var currColumnName = columns[listOfNeededColumns[currCounter > 1 ? currCounter - 1 : currCounter]];
                                ExceptionHandler.RegisterErrorAndDisplay(new Result { Errors = { new Error(string.Format(Translation.GetTranslatedMessage("DORBEFEN_BatchColumnNotActive"), currColumnName)) } });
                            }
                            else
                            {
                                // Any other error is reported, and the loop then continues with
                                // the next row.
                                ExceptionHandler.RegisterErrorAndDisplay(new Result { Errors = { new Error(exception.Message) } });
                            }
                        }

                    }
                }
            }

        }
    }
}
