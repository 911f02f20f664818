/*
 * Prepares the manufacturing order form when it loads and offers helpers that read its state.
 * InitializeForm freezes the form and sets up columns, combo boxes, hidden linked buttons and
 * distribution-rule dimension columns. It also fills user fields on two background tasks, writes
 * the default series and next document number into the header data source, then makes sequence
 * columns sortable, resizes the form and unfreezes it. GetDocumentsLine copies one row of the
 * documents data table into a DocumentsRecord. The static flags and the QualityControlData
 * dictionary are static, so every instance of this form type shares them.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using CylaLia.Core;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Documents;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Misc;
using CylaLia.Core.UI;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.EventFilters;
using CylaLia.Core.UI.EventFilters.Args;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.Menu;
using CylaLia.Core.UI.Resizing;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API;
using CylaLia.ProcessForce.API.Core.Forms;
using CylaLia.ProcessForce.API.Core.Tools;
using CylaLia.ProcessForce.API.Documents;
using CylaLia.ProcessForce.API.Documents.DistributionRules;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder.Events;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder.Flows;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder.Flows.Information;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder.Helpers;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder.Helpers.Operations;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder.Helpers.Operations.DatesManagement;
using CylaLia.ProcessForce.API.Elements.Attachment;
using CylaLia.ProcessForce.API.Forms;
using CylaLia.ProcessForce.API.Forms.Custom.ManufacturingOrder;
using CylaLia.ProcessForce.API.Messaging;
using CylaLia.ProcessForce.API.Queries.ManufacturingOrder;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.API.Variables;
using CylaLia.ProcessForce.Constants.SqlQueries;
using CylaLia.ProcessForce.Excpetions;
using CylaLia.ProcessForce.Forms.Custom.ManufacturingOrder;
using CylaLia.ProcessForce.Reports.OperationReport;
using CylaLia.ProcessForce.UI.Events.Custom.Document;
using CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder;
using static CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest.QualityControlTestTools;
using CylaLia.ProcessForce.UI.Menu;

using SAPbouiCOM;

using PostSharp.Patterns.Diagnostics;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Forms.Custom.ManufacturingOrder
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    using CylaLia.ProcessForce.Excpetions;
    using CylaLia.ProcessForce.API.Documents.DistributionRules;

    using CylaLia.Core.DI.Database;
    using CylaLia.Core.DI.Tools;
    using CylaLia.Core.UI;
    using CylaLia.Core.UI.Attributes;
    using CylaLia.Core.UI.EventFilters;
    using CylaLia.Core.UI.EventFilters.Args;
    using CylaLia.Core.UI.Forms;
    using CylaLia.Core.UI.Menu;
    using CylaLia.Core.UI.Resizing;
    using CylaLia.Core.UI.Tools;

    using SAPbouiCOM;
    using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
    using CylaLia.ProcessForce.API.Documents.ManufacturingOrder.Helpers;
    using System.Data.SqlClient;
    using CylaLia.ProcessForce.Constants.SqlQueries;

    using CylaLia.ProcessForce.API;
    using CylaLia.ProcessForce.API.Documents.ManufacturingOrder.Helpers.Operations;
    using CylaLia.ProcessForce.API.Elements.Attachment;
    using CylaLia.ProcessForce.API.Forms;
    using CylaLia.ProcessForce.UI.Events.Custom.Document;
    using CylaLia.Core;
    using CylaLia.Core.DI.Documents;
    using CylaLia.Core.Connection;
    using static CylaLia.ProcessForce.UI.Events.Custom.QualityControl.QualityControlTest.QualityControlTestTools;
    using CylaLia.ProcessForce.API.Core.Tools;
    using CylaLia.ProcessForce.API.Forms.Custom.ManufacturingOrder;
    using CylaLia.ProcessForce.API.Documents;
    using CylaLia.ProcessForce.UI.Menu;
    using CylaLia.Core.Misc;
    using CylaLia.ProcessForce.API.Variables;
    using CylaLia.ProcessForce.Reports.OperationReport;
    using CylaLia.ProcessForce.UI.Events.Custom.ManufacturingOrder;
    using CylaLia.ProcessForce.API.Queries.ManufacturingOrder;
    using CylaLia.ProcessForce.API.Messaging;
    using CylaLia.ProcessForce.API.Data;
    using CylaLia.ProcessForce.API.Documents.ManufacturingOrder.Flows;
    using CylaLia.ProcessForce.API.Documents.ManufacturingOrder.Flows.Information;
    using CylaLia.ProcessForce.Forms.Custom.ManufacturingOrder;
    using CylaLia.ProcessForce.API.Documents.ManufacturingOrder.Helpers.Operations.DatesManagement;
    using CylaLia.ProcessForce.API.Documents.ManufacturingOrder.Events;

    using PostSharp.Patterns.Diagnostics;

    [LoadForm("DORBEFEN_ManufacOrd", "UI/Forms/Custom/ManufacturingOrder/DORBEFEN_ManufacturingOrderForm.xml", new string[] { "DORBEFEN_6", "3" }, RequiredLicenceType.ManufacturingOrder, RequiredLicenceType.QualityControl)]
    partial class ManufacturingOrderForm : AbstractFormInitializer
    {
        // Nested class with no members beyond its constructor and the nested UserDataSources
        // class, so it adds only a name scope under the form class.
        public class DataSources
        {
            public DataSources()
            {
            }
            public class UserDataSources
            {
                public UserDataSources()
                {

                }
            }
        }
        // Like DataSources, this holds only a constructor and an empty nested Operations class.
        public class ChooseFromLists
        {
            public ChooseFromLists()
            {
            }

            internal class Operations
            {
                public Operations()
                {

                }
            }
        }
        // Groups empty nested classes for attachments, operations and documents; none of them
        // declares fields or methods beyond parameterless constructors.
        public struct Controls
        {
            internal class Attachments
            {
                public Attachments()
                {
                }

                internal class Columns
                {
                    public Columns()
                    {

                    }
                }
            }
            public class Operations
            {
                public Operations()
                {
                }
                public class Operation
                {
                    public Operation()
                    {
                    }
                    internal class Columns
                    {
                        public Columns()
                        {

                        }
                    }

                    public class RoutingOperationsResourcesDT
                    {
                        public RoutingOperationsResourcesDT()
                        {
                        }
                    }
                }
            }
            internal class Documents
            {
                public Documents()
                {

                }

                internal class Columns
                {
                    public Columns()
                    {

                    }
                }
            }
        }
        // Static, so one flag is shared by every open manufacturing order form; it is read and
        // written only through IsFileDialogDisplayed, which adds no logic.
        private static bool isFileDialogDisplayed = false;

        // Empty array, so no table is listed for the add-row check in update mode.
        private static string[] tablesToValidateWhileFormMode_UpdateBeforeAddRow = { };

        // The same three matrix UIDs appear in matrixes_to_validate_by__status_and_editable_field
        // below; a matrix added to one list is not added to the other automatically.
        private static string[] tablesToValidateWhileFormMode_UpdateBeforeDelRow = { "mtx_2", "mtx_0", "mtx_3" };
        internal static string[] matrixes_to_validate_by__status_and_editable_field = { "mtx_2", "mtx_0", "mtx_3" };
        public static bool IsFileDialogDisplayed
        {
            get
            {
                return isFileDialogDisplayed;
            }
            set
            {
                isFileDialogDisplayed = value;
            }
        }

        // Static dictionary keyed by string and shared across all instances of the form; nothing
        // shown here clears it, so entries persist between forms.
        public static Dictionary<string, QcData> QualityControlData = new Dictionary<string, QcData>();

        // The constructor sets the inherited StoreXMLFile flag to true and does nothing else.
        public ManufacturingOrderForm(Application application) : base(application)
        {
            StoreXMLFile = true;
        }

        public override void InitializeForm(SAPbouiCOM.Form form)
        {
            SAPbouiCOM.Form frm = form;

            // Freezing stops the UI from redrawing while many items change; the matching
            // Freeze(false) is in the finally block near the end of this method.
            frm.Freeze(true);
            var items = frm.Items;

            // Makes the qtyCol column of the SALES_ORDERS_MATRIX_UID matrix editable on every
            // initialization.
            Column operationGrid = (items.Item(SALES_ORDERS_MATRIX_UID).Specific as SAPbouiCOM.Matrix).Columns.Item("qtyCol");

            operationGrid.Editable = true;
            // Resets the Resch user data source to "N" each time the form is initialized.
            frm.DataSources.UserDataSources.Item("Resch").Value = "N";
            frm.ReportType = ReportTypeTools.GetReportType(string.Empty, frm.TypeEx, ReportTypeTools.ReportTypeCategory.ProcessForce);

            // SelectDefaultFolder returns true when the XOR of the tab_0, tab_1 and tab_2 selected
            // flags equals tab_3's flag. For example, with no tab selected, false XOR false XOR
            // false equals false, so tab_2 is selected. With only tab_0 selected, true does not
            // equal false, so no tab is changed.
            if (SelectDefaultFolder(frm)) items.Item("tab_2").Specific.Select();

            // This document object is only used to supply field metadata to the initializers
            // below; it is created with an empty string key.
            var udo = global::CylaLia.ProcessForce.API.Core.Factory.UdoFactoryClass.CreateDocument(string.Empty, global::CylaLia.ProcessForce.API.Core.ObjectTypes.ManufacturingOrder) as IManufacturingOrder;
            Dictionary<string, string> datatables = new Dictionary<string, string>();

            // Created but not started here; both tasks start only on a fresh load and are waited
            // on later under the same condition, so with LoadedFromDictionary they never run.
            var setPrices = new Task(() =>
            {
                UDFInitializator.InitializeUserFields(udo, ref frm);
            });

            // Maps each grid UID to its backing table; the map feeds the data-table user-field
            // initializer and the arrow-key loop below.
            datatables.Add(MANUFACTURING_ORDER_OPERATION_RESOURCE_MATRIX_UID, MANUFACTURING_ORDER_OPERATION_RESOURCE_TABLE);
            datatables.Add(MANUFACTURING_ORDER_RESOURCE_PROPERTIES_MATRIX_UID, MANUFACTURING_ORDER_RESOURCE_PROPERTIES_TABLE);
            datatables.Add(OPERATIONS_PROPERTIES_MATRIX_UID, OPERATIONS_PROPERTIES_TABLE);
            var setDataTables = new Task(() =>
            {
                UDFInitializator.InitializeDataTableUserFields(udo, ref frm, datatables);
            });

            // Hides distribution dimension columns that are inactive in ODIM before the
            // distribution-rule columns are initialized.
            SetDistributionRuleControls(frm);

            SelectDistributionRuleColumnsInitializator.InitDistributionRuleColumns(udo, ref frm);

            // The distribution-rule edit text is bound to the header table only when
            // multi-dimension distribution is enabled.
            if (DistributionRules.UseMultiDimensions() == (int)DistributionRules.MultiDimension.Enabled)
            {
                SetDistributionRulesBind(frm);
            }

            // On a fresh load the user-field tasks start here so they run alongside the remaining
            // setup. Two linked buttons are then added at -10,-10, outside the visible area, tied
            // to forProd and fromProd with drafts as the linked object.
            if (!LoadedFromDictionary)
            {
                setPrices.Start();
                setDataTables.Start();
                var newItem1 = items.Add("igeLink", BoFormItemTypes.it_LINKED_BUTTON);
                items.Item("igeLink").Visible = true;

                SAPbouiCOM.LinkedButton oLink1 = ((SAPbouiCOM.LinkedButton)(newItem1.Specific));

                newItem1.LinkTo = "forProd";
                newItem1.Left = -10;
                newItem1.Top = -10;
                oLink1.LinkedObject = SAPbouiCOM.BoLinkedObject.lf_Drafts;


                var newItem2 = items.Add("ignLink", BoFormItemTypes.it_LINKED_BUTTON);
                items.Item("ignLink").Visible = true;
                var oLink2 = ((SAPbouiCOM.LinkedButton)(newItem2.Specific));
                newItem2.LinkTo = "fromProd";
                newItem2.Left = -10;
                newItem2.Top = -10;
                oLink2.LinkedObject = SAPbouiCOM.BoLinkedObject.lf_Drafts;
            }
            else
            {
                // When the form comes from the stored dictionary, arrow-key navigation is enabled
                // on the line matrices instead of adding the linked buttons.
                items.Item(ITEMS_MATRIX_UID).Specific.CommonSetting.EnableArrowKey = true;
                items.Item(CO_PRODUCTS_MATRIX_UID).Specific.CommonSetting.EnableArrowKey = true;
                items.Item(SCRAPS_MATRIX_UID).Specific.CommonSetting.EnableArrowKey = true;
                items.Item(PHANTOMS_MATRIX_UID).Specific.CommonSetting.EnableArrowKey = true;
                items.Item(PHANTOMS_MATRIX_UID).Specific.CommonSetting.EnableArrowKey = true;
            }

            // Each assignment to Settings.MatrixUID overwrites the previous one, so after the loop
            // it holds only the last key enumerated.
            foreach (var matrix in datatables)
            {
                frm.Settings.MatrixUID = matrix.Key;
                if (LoadedFromDictionary)
                    items.Item(matrix.Key).Specific.CommonSetting.EnableArrowKey = true;
            }

            // Every error in this block is rethrown, and the finally block unfreezes the form
            // whether or not setup succeeds.
            try
            {
                ComboBox oComboSeries = items.Item(SERIES_COMBO_BOX_ID).Specific as ComboBox;

                // Find mode loads series for viewing; every other mode loads series that can be
                // used to add a document.
                if (frm.Mode == BoFormMode.fm_FIND_MODE)
                    oComboSeries.ValidValues.LoadSeries(FORM_TYPE, BoSeriesMode.sf_View);
                else
                    oComboSeries.ValidValues.LoadSeries(FORM_TYPE, BoSeriesMode.sf_Add);

                oComboSeries.ExpandType = BoExpandType.et_DescriptionOnly;

                // The oComboSeries variable is reused to switch items 9, 27 and prodType to
                // description-only display.
                oComboSeries = items.Item("9").Specific;
                oComboSeries.ExpandType = BoExpandType.et_DescriptionOnly;

                oComboSeries = items.Item("27").Specific;
                oComboSeries.ExpandType = BoExpandType.et_DescriptionOnly;

                oComboSeries = items.Item("prodType").Specific;
                oComboSeries.ExpandType = BoExpandType.et_DescriptionOnly;

                PictureBox img = items.Item("59").Specific as PictureBox;
                // The image path is built from the process's current directory, so it resolves
                // only if UI\Images exists under that directory.
                var duePath = System.IO.Path.Combine(Environment.CurrentDirectory, "UI\\Images\\CFLComboReleasedIcon.bmp");
                img.Picture = duePath;

                // Line matrices show combo descriptions instead of codes in their col_10 and
                // issueType columns; the Operation matrix does the same for U_Status and RelTyp.
                UITools.SetExpandTypeToCombobox(frm, ITEMS_MATRIX_UID, new string[] { "col_10", "issueType" }, SAPbouiCOM.BoExpandType.et_DescriptionOnly);
                UITools.SetExpandTypeToCombobox(frm, CO_PRODUCTS_MATRIX_UID, new string[] { "col_10", "issueType" }, SAPbouiCOM.BoExpandType.et_DescriptionOnly);
                UITools.SetExpandTypeToCombobox(frm, SCRAPS_MATRIX_UID, new string[] { "col_10", "issueType" }, SAPbouiCOM.BoExpandType.et_DescriptionOnly);
                UITools.SetExpandTypeToCombobox(frm, PHANTOMS_MATRIX_UID, new string[] { "col_10", "issueType" }, SAPbouiCOM.BoExpandType.et_DescriptionOnly);
                UITools.SetExpandTypeToCombobox(frm, "Operation", new string[] { "U_Status", "RelTyp" }, SAPbouiCOM.BoExpandType.et_DescriptionOnly);
                UITools.SetExpandTypeToCombobox(frm, OPER_OPC_COMBOBOX);
                UITools.SetExpandTypeToCombobox(frm, OPER_RPC_COMBOBOX);
                UITools.SetExpandTypeToCombobox(frm, RSC_RPC_COMBOBOX);
                UITools.SetExpandTypeToCombobox(frm, REVISION_COMBO_BOX_ID);

                // Resource type is read-only on the operation-resource grid and is also one of the
                // combo columns switched to description display below.
                Grid oprGrid = (Grid)items.Item(MANUFACTURING_ORDER_OPERATION_RESOURCE_MATRIX_UID).Specific;
                oprGrid.Columns.Item("U_RscType").Editable = false;

                foreach (string uid in new string[] { "U_RunRate", "U_SetupRate", "U_QueueRate", "U_StockRate", "U_RscType", "U_IssueType", "U_Active", "U_Freeze" })
                {
                    var columnOPR = oprGrid.Columns.Item(uid) as ComboBoxColumn;
                    columnOPR.DisplayType = BoComboDisplayType.cdt_Description;
                    columnOPR.ExpandType = BoExpandType.et_DescriptionOnly;
                }

                // Both property grids get the same description-only display for U_PrpConType.
                foreach (string gridId in new string[] { OPERATIONS_PROPERTIES_MATRIX_UID, MANUFACTURING_ORDER_RESOURCE_PROPERTIES_MATRIX_UID })
                {
                    oprGrid = (Grid)items.Item(gridId).Specific;
                    var columnOPR = oprGrid.Columns.Item("U_PrpConType") as ComboBoxColumn;
                    columnOPR.DisplayType = BoComboDisplayType.cdt_Description;
                    columnOPR.ExpandType = BoExpandType.et_DescriptionOnly;
                }

                // Both property grids get the same linked object type on U_PrpCode so the code
                // cell acts as a link.
                oprGrid = items.Item(OPERATIONS_PROPERTIES_MATRIX_UID).Specific;
                var column = oprGrid.Columns.Item("U_PrpCode") as EditTextColumn;
                column.LinkedObjectType = "4";
                oprGrid = items.Item(MANUFACTURING_ORDER_RESOURCE_PROPERTIES_MATRIX_UID).Specific;
                column = oprGrid.Columns.Item("U_PrpCode") as EditTextColumn;
                column.LinkedObjectType = "4";
                // When branches are disabled, the branch header fields and the branch column of
                // the item, co-product and scrap matrices are hidden; the phantoms matrix is left
                // as is.
                if (!ItemUtils.BrancheEnabled())
                {
                    frm.Items.Item("brhHE").Visible = false;
                    frm.Items.Item("brhHlbl").Visible = false;
                    (frm.Items.Item(ITEMS_MATRIX_UID).Specific as SAPbouiCOM.Matrix).Columns.Item("branch").Visible = false;
                    (frm.Items.Item(CO_PRODUCTS_MATRIX_UID).Specific as SAPbouiCOM.Matrix).Columns.Item("branch").Visible = false;
                    (frm.Items.Item(SCRAPS_MATRIX_UID).Specific as SAPbouiCOM.Matrix).Columns.Item("branch").Visible = false;
                }

                int documentNumber = 0;
                // Returns the default series and fills documentNumber through the ref argument;
                // both values are written to row 0 of the header data source.
                int newSerieForDocument = DocumentsHelper.GetDefaultSeriesForDocument(ConnectionHolder.GetCompany(), FORM_TYPE, ref documentNumber);

                DBDataSource dbSource = frm.DataSources.DBDataSources.Item(MOR_DB_TABLE);
                dbSource.SetValue(SERIES_COMBO_BOX_ID, 0, newSerieForDocument.ToString());
                dbSource.SetValue(DOCNUM_TEXT_DB, 0, documentNumber.ToString());

                if (!LoadedFromDictionary)
                {
                    // Blocks until both user-field tasks finish. If either task threw, WaitAll
                    // raises an AggregateException, which reaches the outer catch and is rethrown.
                    Task.WaitAll(setDataTables, setPrices);
                }
                try
                {
                    // A failure to click tab_2 is swallowed, so initialization continues.
                    form.Items.Item("tab_2").Click();
                }
                catch
                {

                };

                // Maps each matrix UID to its sequence column: col_0 for the line matrices and
                // Sequence for Operation.
                Dictionary<string, string> gridsWithSequenceColumn = new Dictionary<string, string>(1);

                gridsWithSequenceColumn.Add(ITEMS_MATRIX_UID, "col_0");
                gridsWithSequenceColumn.Add(CO_PRODUCTS_MATRIX_UID, "col_0");
                gridsWithSequenceColumn.Add(SCRAPS_MATRIX_UID, "col_0");
                gridsWithSequenceColumn.Add("Operation", "Sequence");
                SetSequenceColumnsSorting(gridsWithSequenceColumn, form);

                // Resizes using the inherited originalXmlWidth and originalXmlHeight as the
                // reference size.
                FormResizer.ResizeFormOnInitialize(form, FORM_TYPE, originalXmlWidth, originalXmlHeight);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                form.Freeze(false);
            }

        }
        // rowNumClicked is 1-based and is turned into a 0-based data-table index below. With three
        // rows, a value of 3 reads index 2, while 4 exceeds the count and returns an empty
        // DocumentsRecord.
        internal static DocumentsRecord GetDocumentsLine(Form form, int rowNumClicked)
        {
            DocumentsRecord record = new DocumentsRecord();

            var ds = form.DataSources;
            var dts = ds.DataTables;
            var documents = dts.Item(DOCUMENTS_MATRIX_UID);

            if (rowNumClicked > documents.Rows.Count)
                return record;


            #region Record
            // No catch is present, so a failing GetValue propagates to the caller after the
            // finally releases the COM objects.
            try
            {
                var rowNum = rowNumClicked - 1;

                record.DocEntry = documents.GetValue(DOCENTRY_FIELD, rowNum);
                record.OperationEntry = documents.GetValue(OPERENTRY_FIELD, rowNum);
                record.OperationDocNum = documents.GetValue("OperationDocNum", rowNum);
                record.DocSeries = documents.GetValue("DocSeries", rowNum);
                record.OperationType = documents.GetValue("OperType", rowNum);
                record.LineNum = documents.GetValue(LINENUM_FIELD, rowNum);
                record.OperationLine = documents.GetValue("OperLine", rowNum);

                record.BaseOperationEntry = documents.GetValue(BASEENTRY_FIELD, rowNum);
                record.BaseOperationType = documents.GetValue("BaseType", rowNum);
                record.BaseOperationLine = documents.GetValue(BASELINE_FIELD, rowNum);

                record.ItemCode = documents.GetValue(ITEMCODE_FIELD, rowNum);
                record.ItemType = documents.GetValue("ItemType", rowNum);

                record.ItemLine = documents.GetValue(ITEM_LINE_FIELD, rowNum);

                record.Quantity = documents.GetValue(QUANTITY_EDIT_UID, rowNum);
                record.WarehouseCode = documents.GetValue(WHSCODE_FIELD, rowNum);
                record.AdjustOperationEntry = documents.GetValue("AdjustEntry", rowNum);
                record.AdjustOperationType = documents.GetValue("AdjustType", rowNum);
                record.AdjustOperationLine = documents.GetValue("AdjustLine", rowNum);

                record.PickEntry = documents.GetValue("PickEntry", rowNum);
                record.PickType = documents.GetValue("PickType", rowNum);
                record.PickLine = documents.GetValue("PickLine", rowNum);

                record.TimeEntry = documents.GetValue("TimeEntry", rowNum);

                record.SetlTransId = documents.GetValue("SetlTransId", rowNum);
                record.RevTransId = documents.GetValue(REVTRANSID_FIELD, rowNum);

                record.ResidualQty = documents.GetValue("ResidualQty", rowNum);
            }
            finally
            {
                // Releases the data table, the collection and the data sources whether or not
                // reading succeeded.
                Memory.ReleaseComObject(documents, dts, ds);
            }
            #endregion
            return record;
        }
        // For each matrix UID, marks the given column's title as sortable and releases that
        // iteration's COM objects innermost first. The outer empty catch means a missing matrix or
        // column silently stops the remaining matrices from being processed.
        private void SetSequenceColumnsSorting(Dictionary<string, string> matrixIds, Form form)
        {
            Items items = form.Items;
            try
            {
                foreach (var key in matrixIds.Keys)
                {
                    Item operationMatrtixUIDItem = items.Item(key);

                    Matrix operationMatrix = operationMatrtixUIDItem.Specific;
                    Columns operationMatrixColumns = operationMatrix.Columns;
                    Column itemSequenceColumn = operationMatrixColumns.Item(matrixIds[key]);
                    ColumnTitle columnTitle = itemSequenceColumn.TitleObject;

                    try
                    {
                        columnTitle.Sortable = true;
                    }
                    finally
                    {
                        columnTitle.ReleaseComObject();
                        itemSequenceColumn.ReleaseComObject();
                        operationMatrixColumns.ReleaseComObject();
                        operationMatrix.ReleaseComObject();
                        operationMatrtixUIDItem.ReleaseComObject();
                    }
                }
            }
            catch { }
            finally
            {
                items.ReleaseComObject();
            }
        }

        // Folds the four tab selected flags with XOR and compares the result to tab_3; see the
        // worked cases at the call in InitializeForm.
        private bool SelectDefaultFolder(SAPbouiCOM.Form form)
        {
            bool argumentsFolder = form.Items.Item("tab_0").Specific.Selected;
            bool argumentsFolderFlagValue = argumentsFolder ^ form.Items.Item("tab_1").Specific.Selected;
            bool additionalFolderFlagValue = argumentsFolderFlagValue ^ form.Items.Item("tab_2").Specific.Selected;
            bool manufacturingSettingsFolderValue = additionalFolderFlagValue == form.Items.Item("tab_3").Specific.Selected;

            return manufacturingSettingsFolderValue;
        }

        // Binds the distribution-rule edit text to the first dimension field of the header table.
        private void SetDistributionRulesBind(SAPbouiCOM.Form form)
        {
            (form.Items.Item(DISTRIBUTIONROLE_ITEM_UID).Specific as SAPbouiCOM.EditText).DataBind.SetBound(true, MOR_DB_TABLE, DIMESION_1_FIELD);
        }
        // Shows each dimension column of the operation-resource grid only when its dimension code
        // is active. For example, if ODIM returns active codes 1 and 3, the columns for dimensions
        // 1 and 3 stay visible and those for 2, 4 and 5 are hidden.
        private void SetDistributionRuleControls(SAPbouiCOM.Form form)
        {
            Dictionary<int, string> dimensionControls = new Dictionary<int, string>
            {
                {1,DIMESION_1_FIELD},
                {2,DIMESION_2_FIELD},
                {3,DIMESION_3_FIELD},
                {4,DIMESION_4_FIELD},
                {5,DIMESION_5_FIELD }
            };
            List<int> activeOcrCodes = new List<int>();
            QueryManager qm = new QueryManager();
            qm.SimpleTableName = "ODIM";
            qm.SetSimpleResultFields("DimCode");
            qm.SetSimpleWhereFields("DimActive");
            // Selects DimCode from ODIM where DimActive equals YES_TXT; the recordset is disposed
            // when the using block ends.
            using (CTRecordset rs = qm.ExecuteSimpleParameters(string.Empty, new object[] { YES_TXT }))
            {
                // Iterates by RecordCount and advances with MoveNext after reading each row, so
                // every returned code is added once.
                for (int i = 0; i < rs.RecordCount; i++)
                {
                    int entry = rs.Fields.Item("DimCode").Value;
                    activeOcrCodes.Add(entry);
                    rs.MoveNext();
                }
            }

            var items = form.Items;
            var operationResourceItem = items.Item(MANUFACTURING_ORDER_OPERATION_RESOURCE_MATRIX_UID);
            var operationResources = operationResourceItem.Specific as Grid;
            var columns = operationResources.Columns;

            try
            {
                foreach (KeyValuePair<int, string> controlToHide in dimensionControls)
                {
                    // Visibility is set for all five mapped columns, so columns hidden on an
                    // earlier initialization become visible again once their dimension is active.
                    columns.Item(controlToHide.Value).Visible = activeOcrCodes.Contains(controlToHide.Key);
                }
            }
            finally
            {
                // Releases the COM wrappers in reverse order of acquisition, even if a column
                // lookup throws.
                columns.ReleaseComObject();
                operationResources.ReleaseComObject();
                operationResourceItem.ReleaseComObject();
                items.ReleaseComObject();
            }
        }

    }
}
