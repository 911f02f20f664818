/*
 * Fills a read-only matrix with the picked items of a pick order that is open on another form.
 * InitializeForm reads the static PickOrderFormUid, RequiredItemLineNo and ShowAll, so callers
 * must set them first. It loads the pick order from that form and collects picked-item line
 * numbers, either for one required item or for every required item that has an item code.
 * FillPickedItemsDataTable copies the matching picked lines into the ppiData data table, and
 * BindDataTableToMatrix then shows that table in the pitMtx matrix. If no line numbers are found,
 * a warning goes to the status bar and the matrix stays unfilled.
 */
using CylaLia.Core.Connection;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Options;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.PickOrder;
using PostSharp.Patterns.Diagnostics;
using SAPbouiCOM;
using System;
using System.Collections.Generic;
using System.Threading;
using Translation = CylaLia.Core.Translations.Translation;
using CylaLia.Core.Translations;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Forms.Custom.PickOrderPickedItems
{
    /// <summary>
    /// The attribute ties this initializer to the form type DORBEFEN_POPIF, its XML layout and the
    /// two ProcessForce licence types listed.
    /// </summary>
    [LoadForm("DORBEFEN_POPIF", @"UI/Forms/Custom/PickOrderPickedItems/DORBEFEN_PickOrderPickedItemsForm.xml", new string[] { "PickOrderPickedItemsForm" }, RequiredLicenceType.PROCESSFORCE_FOR_SAP_BUSINESS_ONE, RequiredLicenceType.PROCESSFORCE_FOR_SAP_BUSINESS_ONE_TRIAL)]
    internal class PickOrderPickedItemsForm : AbstractFormInitializer
    {
        public PickOrderPickedItemsForm(SAPbouiCOM.Application application) : base(application) { }

        public override void InitializeForm(Form form)
        {
            try
            {
                // The form stays frozen while it is filled; the finally block unfreezes it on
                // every path, including the early returns and a caught exception.
                form.Freeze(true);
                // With ShowAll false, only the required item whose line number is
                // RequiredItemLineNo is listed.
                if (!ShowAll)
                {
                    // The pick order document is rebuilt from the open form whose UID is held in
                    // PickOrderFormUid.
                    var pickOrderForm = ConnectionHolder.Application.Forms.Item(PickOrderFormUid);
                    var pickOrder_UDO = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Document_PickOrder) as IPickOrder;
                    pickOrder_UDO.LoadFromForm(pickOrderForm);
                    // The returned list holds the U_LineNum values of picked lines tied to the
                    // given required line of this document; an empty list means nothing was picked
                    // for it.
                    var lineNumbersList = ((PickOrderRequiredItems)pickOrder_UDO.RequiredItems).GetPickedItemsLineNumbers(RequiredItemLineNo, pickOrder_UDO.DocEntry);
                    if (lineNumbersList.Count == 0)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_PickedItems_NoPickedItemsAvailableMessage"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                        // Returning here skips the info label, the matrix and the resize thread;
                        // finally still unfreezes the form and clears ShowAll.
                        return;
                    }
                    SetInfoMessage(form, pickOrder_UDO, RequiredItemLineNo);
                    FillPickedItemsDataTable(form, pickOrder_UDO, lineNumbersList);
                    BindDataTableToMatrix(form);
                }
                else
                {
                    var pickOrderForm = ConnectionHolder.Application.Forms.Item(PickOrderFormUid);
                    var pickOrder_UDO = Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.Document_PickOrder) as IPickOrder;
                    pickOrder_UDO.LoadFromForm(pickOrderForm);
                    var lineNumbersList = new List<int>();
                    // Every required line is visited, blank ones without an item code are skipped,
                    // and each one's picked line numbers are appended in required-line order, so
                    // the matrix groups picked items by required item.
                    for (int i = 0; i < pickOrder_UDO.RequiredItems.Count; i++)
                    {
                        pickOrder_UDO.RequiredItems.SetCurrentLine(i);
                        if (string.IsNullOrEmpty(pickOrder_UDO.RequiredItems.U_ItemCode))
                        {
                            continue;
                        }
                        // Here the current required line's own U_LineNum is used, not
                        // RequiredItemLineNo.
                        var indexCollection = ((PickOrderRequiredItems)pickOrder_UDO.RequiredItems).GetPickedItemsLineNumbers(pickOrder_UDO.RequiredItems.U_LineNum, pickOrder_UDO.DocEntry);
                        foreach (var index in indexCollection)
                        {
                            lineNumbersList.Add(index);
                        }
                    }
                    if (lineNumbersList.Count == 0)
                    {
                        ConnectionHolder.Application.StatusBar.SetText(Translation.GetTranslatedMessage("DORBEFEN_PickedItems_NoAllPickedItemsAvailableMessage"), BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                        return;
                    }
                    SetInfoMessage(form);
                    FillPickedItemsDataTable(form, pickOrder_UDO, lineNumbersList);
                    BindDataTableToMatrix(form);
                    // Resets the static flag after a successful load so the next opening shows one
                    // required item unless a caller sets it again. The finally block also clears
                    // it when nothing was picked or loading fails.
                    ShowAll = false;
                }
                // Runs on a separate thread after a 10 ms pause, so InitializeForm returns without
                // waiting for the resize; any exception inside it is swallowed by the empty catch.
                ThreadStart ts = () =>
                {
                    try
                    {
                        Thread.Sleep(10);
                        form.Freeze(true);
                        try
                        {
                            // Each dimension is raised to at least the size loaded from XML, and a
                            // larger current size is kept. For example, height 250 against
                            // originalXmlHeight 400 gives 400, while width 900 against 700 stays
                            // 900.
                            int h = form.Height < originalXmlHeight ? originalXmlHeight : form.Height;
                            int w = form.Width < originalXmlWidth ? originalXmlWidth : form.Width;
                            form.Resize(w, h);
                        }
                        finally
                        {
                            form.Freeze(false);
                        }
                    }
                    catch { }
                };
                (new Thread(ts)).Start();
            }
            catch (Exception e)
            {
                // Any failure while loading is shown on the status bar as the translated message
                // followed by the full exception text, and it is not rethrown.
                ConnectionHolder.Application.StatusBar.SetText($"{Translation.GetTranslatedMessage("DORBEFEN_PickedItems_FormLoadException")}: {e}", SAPbouiCOM.BoMessageTime.bmt_Medium, SAPbouiCOM.BoStatusBarMessageType.smt_Error);
            }
            finally
            {
                form.Freeze(false);
                ShowAll = false;
            }
        }

        // Used in the all-items mode, where there is no single required item to name.
        private void SetInfoMessage(Form form)
        {
            (form.Items.Item("pitInfLbl").Specific as StaticText).Caption = Translation.GetTranslatedMessage("DORBEFEN_PickedItems_InformationAllMessage");
        }

        // Looks for the required line whose U_LineNum equals reqItemLineNo and formats its item
        // code and item name into the message as the first and second arguments. If no line
        // matches, the label keeps its previous caption.
        private void SetInfoMessage(Form form, IPickOrder udo, int reqItemLineNo)
        {
            for (int i = 0; i < udo.RequiredItems.Count; i++)
            {
                udo.RequiredItems.SetCurrentLine(i);
                if (udo.RequiredItems.U_LineNum == reqItemLineNo)
                {
                    (form.Items.Item("pitInfLbl").Specific as StaticText).Caption = string.Format(Translation.GetTranslatedMessage("DORBEFEN_PickedItems_InformationMessage"), udo.RequiredItems.U_ItemCode, udo.RequiredItems.DS_ItemName);
                    return;
                }
            }
        }

        private void FillPickedItemsDataTable(Form form, IPickOrder udo, List<int> pickedItems)
        {
            var dataTable = form.DataSources.DataTables.Item("ppiData");
            // Rows are cleared and then pre-allocated, one per line number, so each call starts
            // from an empty table.
            dataTable.Rows.Clear();
            dataTable.Rows.Add(pickedItems.Count);
            int destinationRow = 0;
            foreach (var index in pickedItems)
            {
                // Only the first picked line whose U_LineNum equals the wanted number is copied,
                // and the break below ends the scan. A number with no match writes nothing and
                // does not advance destinationRow, which leaves a blank row at the end. A
                // duplicate number copies the same line again.
                for (int i = 0; i < udo.PickedItems.Count; i++)
                {
                    udo.PickedItems.SetCurrentLine(i);
                    if (udo.PickedItems.U_LineNum != index)
                    {
                        continue;
                    }
                    dataTable.SetValue("itmCodCol", destinationRow, udo.PickedItems.U_ItemCode);
                    // If U_LicPlateItemCode is -100, the row gets N and an empty code; any other
                    // value gives Y and the number as text, so 42 gives Y and "42".
                    dataTable.SetValue("isLpCol", destinationRow, udo.PickedItems.U_LicPlateItemCode == -100 ? "N" : "Y");
                    dataTable.SetValue("lpItCdCol", destinationRow, udo.PickedItems.U_LicPlateItemCode == -100 ? string.Empty : udo.PickedItems.U_LicPlateItemCode.ToString());
                    dataTable.SetValue("qtyCol", destinationRow, udo.PickedItems.U_Quantity);

                    // Both columns are reset first, so a line with neither batch nor serial data
                    // shows blanks.
                    dataTable.SetValue("mgdByCol", destinationRow, string.Empty);
                    dataTable.SetValue("srBtNoCol", destinationRow, string.Empty);

                    if (!string.IsNullOrEmpty(udo.PickedItems.U_BnDistNumber))
                    {
                        dataTable.SetValue("mgdByCol", destinationRow, Translation.GetTranslatedMessage("DORBEFEN_PickedItems_ManagedByBatches"));
                        dataTable.SetValue("srBtNoCol", destinationRow, udo.PickedItems.U_BnDistNumber);
                    }

                    // The serial check runs after the batch check, so a line that has both a batch
                    // number and a U_SnSysNumber above zero shows serial data.
                    if (udo.PickedItems.U_SnSysNumber > 0)
                    {
                        dataTable.SetValue("mgdByCol", destinationRow, Translation.GetTranslatedMessage("DORBEFEN_PickedItems_ManagedBySerialNumbers"));
                        dataTable.SetValue("srBtNoCol", destinationRow, DetermineSerialNumberPropertyValue(udo.PickedItems.U_SnDistNumber, udo.PickedItems.U_SnMnfNumber, udo.PickedItems.U_SnLotNumber));
                    }

                    // Row numbers are one-based, so the first filled row gets 1.
                    dataTable.SetValue("rowNoCol", destinationRow, (destinationRow) + 1);
                    destinationRow++;
                    break;
                }
            }
        }

        // Returns the first non-empty value of distribution number, then manufacturer number; when
        // both are empty, snLotNumber is returned as it is, even if it is empty or null.
        private string DetermineSerialNumberPropertyValue(string snDistNumber, string snMnfNumber, string snLotNumber)
        {
            if (!string.IsNullOrEmpty(snDistNumber))
            {
                return snDistNumber;
            }
            else if (!string.IsNullOrEmpty(snMnfNumber))
            {
                return snMnfNumber;
            }
            return snLotNumber;
        }

        // Must run after FillPickedItemsDataTable. Each column of pitMtx is bound to the ppiData
        // column with the same ID, and LoadFromDataSource then copies the filled rows into the
        // matrix.
        private void BindDataTableToMatrix(Form form)
        {
            var matrix = form.Items.Item("pitMtx").Specific as Matrix;
            matrix.Columns.Item("rowNoCol").DataBind.Bind("ppiData", "rowNoCol");
            matrix.Columns.Item("itmCodCol").DataBind.Bind("ppiData", "itmCodCol");
            matrix.Columns.Item("isLpCol").DataBind.Bind("ppiData", "isLpCol");
            matrix.Columns.Item("lpItCdCol").DataBind.Bind("ppiData", "lpItCdCol");
            matrix.Columns.Item("qtyCol").DataBind.Bind("ppiData", "qtyCol");
            matrix.Columns.Item("mgdByCol").DataBind.Bind("ppiData", "mgdByCol");
            matrix.Columns.Item("srBtNoCol").DataBind.Bind("ppiData", "srBtNoCol");
            matrix.LoadFromDataSource();
        }

        #region Static values

        /*
         *  Indicates to which required item the matrix should be bound.
         */

        public static int RequiredItemLineNo = 0;

        // UID of the open pick order form that InitializeForm reads the document from; unlike
        // ShowAll, it is not cleared after use.
        public static string PickOrderFormUid = string.Empty;

        // When true, InitializeForm lists the picked items of every required line and ignores
        // RequiredItemLineNo; it is reset to false at the end of every InitializeForm call.
        public static bool ShowAll = false;

        /// <summary>
        /// Attributes of form's controls.
        /// </summary>
        internal class Controls
        {
            /// <summary>
            /// Attributes of form's Matrix columns.
            /// </summary>
            internal class PickedItemsMatrixColumns
            {
                /// <summary>
                /// These UniqueIds must stay equal to the column literals used in
                /// FillPickedItemsDataTable and BindDataTableToMatrix, or the bindings there will
                /// not find their columns.
                /// </summary>
                [MatrixColumnAttribute(UniqueId = "rowNoCol", ColumnType = nameof(BoFormItemTypes.it_EDIT))]
                public static string pitMtxRowColId;

                [MatrixColumnAttribute(UniqueId = "itmCodCol", ColumnType = nameof(BoFormItemTypes.it_EDIT))]
                public static string pitMItemCodeColId;

                [MatrixColumnAttribute(UniqueId = "isLpCol", ColumnType = nameof(BoFormItemTypes.it_EDIT))]
                public static string pitMIsLpColId;

                [MatrixColumnAttribute(UniqueId = "lpItCdCol", ColumnType = nameof(BoFormItemTypes.it_EDIT))]
                public static string pitMLpItCdColId;

                [MatrixColumnAttribute(UniqueId = "qtyCol", ColumnType = nameof(BoFormItemTypes.it_EDIT))]
                public static string pitMQtyColId;

                [MatrixColumnAttribute(UniqueId = "mgdByCol", ColumnType = nameof(BoFormItemTypes.it_EDIT))]
                public static string pitMMgdByColId;

                [MatrixColumnAttribute(UniqueId = "srBtNoCol", ColumnType = nameof(BoFormItemTypes.it_EDIT))]
                public static string pitMSrBtNoColId;

                public PickedItemsMatrixColumns() { }
            }
        }

        /// <summary>
        /// Attributes of form's DataSources.
        /// </summary>
        internal class DataSources
        {
            /// <summary>
            /// Attributes of form's DataTables.
            /// </summary>
            internal class DataTables
            {
                /// <summary>
                /// Attributes of form's PickedItems DataTable columns.
                /// </summary>
                internal class PickedItemsDataTableColumns
                {
                    /// <summary>
                    /// UniqueIds match the literals in FillPickedItemsDataTable. The size of 2 for
                    /// isLpCol fits its Y or N values, and the serial or batch number column allows
                    /// 254 characters.
                    /// </summary>
                    [DataTableColumn(UniqueId = "rowNoCol", DataType = BoFieldsType.ft_Integer)]
                    public static string RowNoCol;

                    [DataTableColumn(UniqueId = "itmCodCol", DataType = BoFieldsType.ft_AlphaNumeric, DataSize = 254)]
                    public static string ItmCodCol;

                    [DataTableColumn(UniqueId = "isLpCol", DataType = BoFieldsType.ft_AlphaNumeric, DataSize = 2)]
                    public static string IsLpCol;

                    [DataTableColumn(UniqueId = "lpItCdCol", DataType = BoFieldsType.ft_AlphaNumeric, DataSize = 55)]
                    public static string LpItCdCol;

                    [DataTableColumn(UniqueId = "qtyCol", DataType = BoFieldsType.ft_Quantity)]
                    public static string QtyCol;

                    [DataTableColumn(UniqueId = "mgdByCol", DataType = BoFieldsType.ft_AlphaNumeric, DataSize = 35)]
                    public static string MgdByCol;

                    [DataTableColumn(UniqueId = "srBtNoCol", DataType = BoFieldsType.ft_AlphaNumeric, DataSize = 254)]
                    public static string SrBtNoCol;
                }
            }

            /// <summary>
            /// Attributes of form's UserDataSources.
            /// </summary>
            internal class UserDataSources
            {
                /* None */
            }
        }

        #endregion Static values
    }
}
