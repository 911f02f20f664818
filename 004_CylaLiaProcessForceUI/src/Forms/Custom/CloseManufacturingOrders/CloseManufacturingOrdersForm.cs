/*
 * Builds and fills the grid of a screen for closing and finishing manufacturing orders.
 * InitializeForm reads the selection criteria stored under "morSelector" and binds them as
 * par1–par31 into SQL taken from a resource. It runs that SQL to get the name of a result table,
 * selects every row of that table, and passes the recordset XML through a namespace strip,
 * TimeValueConverter, an XSL transform and a date clean-up before loading it into the "morOrdrs"
 * grid. Grid setup then runs in a fixed order: column state, per-row check boxes and locks from
 * each order's stored status, hidden columns, translated captions and the price permission. A
 * background thread then enlarges the form to at least its original size.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Xsl;
using CylaLia.Core.Connection;
using CylaLia.Core.DI.Database;
using CylaLia.Core.DI.Tools;
using CylaLia.Core.Translations;
using CylaLia.Core.UI.Attributes;
using CylaLia.Core.UI.Forms;
using CylaLia.Core.UI.ProgressBars;
using CylaLia.Core.UI.Tools;
using CylaLia.ProcessForce.API.Core;
using CylaLia.ProcessForce.API.Documents.ManufacturingOrder;
using CylaLia.ProcessForce.API.Resources.MORSelector;
using CylaLia.ProcessForce.API.Tools;
using CylaLia.ProcessForce.API.UI;
using CylaLia.ProcessForce.API.UI.Tools;
using CylaLia.ProcessForce.Tools;
using CylaLia.ProcessForce.Tools.MORSelector;
using CylaLia.ProcessForce.UI.Events.Custom.CloseManufacturingOrdersSelectionCriteria;
using SAPbobsCOM;
using SAPbouiCOM;
using Factory = CylaLia.ProcessForce.API.Core.Factory;

namespace CylaLia.ProcessForce.UI.Forms.Custom.CloseManufacturingOrders
{
    [LoadForm("DORBEFEN_MORC", "UI/Forms/Custom/CloseManufacturingOrders/CloseManufacturingOrders.xml", new string[] {"ok"}, RequiredLicenceType.Administration,RequiredLicenceType.Base)]
    public partial class CloseManufacturingOrdersForm:AbstractFormInitializer
    {
        private static string query = string.Empty;

        // Maps grid column UniqueIDs to translation message keys for SetGridColumnTranslation. A
        // column without an entry keeps the caption left by FixColumnNames. Lookups use the
        // default case-sensitive comparer, and "Status"/"U_Status" and "Series"/"U_Series" share
        // one message key each.
        private static readonly Dictionary<string, string> columnNameToTranslationMessageMapping = new Dictionary<string, string>()
        {
            { "Close", "CloseManufacturingOrderCloseColumn" },
            { "Finish", "CloseManufacturingOrderFinishColumn" },
            { "StatusName", "CloseManufacturingOrderStatusNameColumn" },
            { "DocEntry", "CloseManufacturingOrderDocEntryColumn" },
            { "DocNum", "CloseManufacturingOrderDocNumColumn" },
            { "Period", "CloseManufacturingOrderPeriodColumn" },
            { "Instance", "CloseManufacturingOrderInstanceColumn" },
            { "Series", "CloseManufacturingOrderSeriesColumn" },
            { "Handwrtten", "CloseManufacturingOrderHandwrttenColumn" },
            { "Canceled", "CloseManufacturingOrderCanceledColumn" },
            { "Object", "CloseManufacturingOrderObjectColumn" },
            { "LogInst", "CloseManufacturingOrderLogInstColumn" },
            { "UserSign", "CloseManufacturingOrderUserSignColumn" },
            { "Transfered", "CloseManufacturingOrderTransferedColumn" },
            { "Status", "CloseManufacturingOrderStatusColumn" },
            { "CreateDate", "CloseManufacturingOrderCreateDateColumn" },
            { "CreateTime", "CloseManufacturingOrderCreateTimeColumn" },
            { "UpdateDate", "CloseManufacturingOrderUpdateDateColumn" },
            { "UpdateTime", "CloseManufacturingOrderUpdateTimeColumn" },
            { "DataSource", "CloseManufacturingOrderDataSourceColumn" },
            { "Type", "CloseManufacturingOrderTypeColumn" },
            { "U_ItemCode", "CloseManufacturingOrderItemCodeColumn" },
            { "U_Description", "CloseManufacturingOrderDescriptionColumn" },
            { "U_Status", "CloseManufacturingOrderStatusColumn" },
            { "U_Revision", "CloseManufacturingOrderRevisionColumn" },
            { "U_Quantity", "CloseManufacturingOrderQuantityColumn" },
            { "U_ActualQty", "CloseManufacturingOrderActualQtyColumn" },
            { "U_InventoryUoM", "CloseManufacturingOrderInventoryUoMColumn" },
            { "U_RequiredDate", "CloseManufacturingOrderRequiredDateColumn" },
            { "U_PlannedStartDate", "CloseManufacturingOrderPlannedStartDateColumn" },
            { "U_PlannedEndDate", "CloseManufacturingOrderPlannedEndDateColumn" },
            { "U_Priority", "CloseManufacturingOrderPriorityColumn" },
            { "U_SchedulingMtd", "CloseManufacturingOrderSchedulingMtdColumn" },
            { "U_Warehouse", "CloseManufacturingOrderWarehouseColumn" },
            { "U_Factor", "CloseManufacturingOrderFactorColumn" },
            { "U_Series", "CloseManufacturingOrderSeriesColumn" },
            { "U_BOMCode", "CloseManufacturingOrderBOMCodeColumn" },
            { "U_RtgCode", "CloseManufacturingOrderRtgCodeolumn" },
            { "U_OcrCode", "CloseManufacturingOrderOcrCodeColumn" },
            { "U_OcrCode2", "CloseManufacturingOrderOcrCode2Column" },
            { "U_OcrCode3", "CloseManufacturingOrderOcrCode3Column" },
            { "U_OcrCode4", "CloseManufacturingOrderOcrCode4Column" },
            { "U_OcrCode5", "CloseManufacturingOrderOcrCode5Column" },
            { "U_Project", "CloseManufacturingOrderProjectColumn" },
            { "U_PFVersion", "CloseManufacturingOrderPFVersionColumn" },
            { "U_CloseDate", "ClosedateTranslation" },
            { "U_PFDBVersion", "CloseManufacturingOrderPFDBVersionColumn" },
            { "U_Remarks", "CloseManufacturingOrderRemarksColumn" },
            { "U_Price", "CloseManufacturingOrderPriceColumn" },
            { "U_AbsManTime", "CloseManufacturingOrderAbsManTimeColumn" }
        };

        // Column UniqueIDs that SetCellVisible hides after loading. Matching is exact and
        // case-sensitive, and a name with no such column in the grid is simply never matched.
        private static readonly List<string> nonVisibleFieldsList = new List<string>()
        {
            "DocEntry", "Period", "Instance", "Series", "Handwrtten", "Canceled", "Object", "LogInst", "UserSign",
            "Transfered", "Status", "CreateDate", "CreateTime", "UpdateDate", "UpdateTime", "DataSource", "Type",
            "U_PFVersion", "U_PFDBVersion"
        };

        public CloseManufacturingOrdersForm(Application application) : base(application)
        {
            
        }

        // Work happens while the form is frozen. The finally block always stops the progress bar,
        // shows and unfreezes the form and, on an empty result, warns, so the form appears even
        // when loading throws.
        public override void InitializeForm(Form form)
        {
            // Passed by ref to the UDF initializer below, which may replace it. Everything after
            // that call, including the resize thread and the finally block, works on this variable
            // rather than on the parameter.
            Form mainForm = form;
            ProgressBarManager pbm = null;
            // Set when the result has no rows. The warning it triggers is issued in finally, after
            // the progress bar is stopped and the form is visible.
            var addProgresBar = false;
            SAPRecordset rs = null;
            try
            {
                // An empty document used only for its user-defined field definitions, which feed
                // both the grid's header columns and GetUdfCollection.
                IManufacturingOrder morUdo =
                    Factory.UdoFactoryClass.CreateDocument(string.Empty, ObjectTypes.oManufacturingOrder) as IManufacturingOrder;
                UDFInitializator.InitializeDataTableUserFieldsHeader(morUdo, ref mainForm, "morOrdrs", "DORBEFEN_OMOR");

                mainForm.Settings.MatrixUID = "morOrdrs";

                mainForm.Freeze(true);
                Grid gridItem = ((Grid)mainForm.Items.Item("morOrdrs").Specific);

                // The maximum is 3, but only steps 1 and 2 are set below. Stop in finally ends the
                // bar at whatever step was reached.
                pbm = new ProgressBarManager(ConnectionHolder.Application, string.Empty, 3);

                DataTable mainFormData = mainForm.DataSources.DataTables.Item("morDT");

                var loadProgressString = Translation.GetTranslatedMessage("DORBEFEN_GatheringInformations");
                pbm.SetText(loadProgressString);
                pbm.SetValue(1);
                // The six translated status texts are bound as par25–par30 in this order: NS, SC,
                // ST, RL, FI, CL. They go into the SQL as parameters rather than being applied to
                // rows afterwards.
                string enStatusNS = Translation.GetTranslatedMessage("DORBEFEN_MORC_STATUS_NS");
                string enStatusSC = Translation.GetTranslatedMessage("DORBEFEN_MORC_STATUS_SC");
                string enStatusST = Translation.GetTranslatedMessage("DORBEFEN_MORC_STATUS_ST");
                string enStatusRL = Translation.GetTranslatedMessage("DORBEFEN_MORC_STATUS_RL");
                string enStatusFI = Translation.GetTranslatedMessage("DORBEFEN_MORC_STATUS_FI");
                string enStatusCL = Translation.GetTranslatedMessage("DORBEFEN_MORC_STATUS_CL");

                // Precondition: a MORSelectorArguments must already be stored under this key. If
                // it is missing or of another type, `as` yields null and the first AddParameter
                // call throws NullReferenceException, which the finally block still handles.
                var morCriteria =
                    FormDataHolder.GetResource("morSelector", "morSelector") as MORSelectorArguments;

                // A string of the form ,t1."U_X",t1."U_Y" (empty when there are no non-time UDFs),
                // bound as par24.
                var udfCollection = GetUdfCollection(morUdo);

                QueryManager qm = new QueryManager();
                // The parameter names added below must match the placeholders in this resource
                // text. Range criteria come in from/to pairs, and ResourceGroup, the group,
                // warehouse, status and series lists and ItemsProps are each passed as a single
                // value.
                qm.CommandText = MORSelectorResourceManager.GetResurce("GetMORSelectorDynSQL");

                qm.AddParameter("par1", morCriteria.FromDocNum);
                qm.AddParameter("par2", morCriteria.ToDocNum);

                qm.AddParameter("par3", morCriteria.FromRequiredDate);
                qm.AddParameter("par4", morCriteria.ToRequiredDate);

                qm.AddParameter("par5", morCriteria.FromPlannedStartDate);
                qm.AddParameter("par6", morCriteria.ToPlannedStartDate);

                qm.AddParameter("par7", morCriteria.FromPlannedEndDate);
                qm.AddParameter("par8", morCriteria.ToPlannedEndDate);

                qm.AddParameter("par9", morCriteria.DistributionRules1From);
                qm.AddParameter("par10", morCriteria.DistributionRules1To);

                qm.AddParameter("par11", morCriteria.SalesOrderNumberFrom);
                qm.AddParameter("par12", morCriteria.SalesOrderNumberTo);

                qm.AddParameter("par13", morCriteria.CardCodeFrom);
                qm.AddParameter("par14", morCriteria.CardCodeTo);

                qm.AddParameter("par15", morCriteria.ResourceCodeFrom);
                qm.AddParameter("par16", morCriteria.ResourceCodeTo);
                qm.AddParameter("par17", morCriteria.ResourceGroup);

                qm.AddParameter("par18", morCriteria.ItemCodePart1From);
                qm.AddParameter("par19", morCriteria.ItemCodePart1To);

                qm.AddParameter("par20", morCriteria.ItemGroupCodesPart1);
                qm.AddParameter("par21", morCriteria.Warehouses);
                qm.AddParameter("par22", morCriteria.Statuses);
                qm.AddParameter("par23", morCriteria.Series);
                qm.AddParameter("par24", udfCollection);

                qm.AddParameter("par25", enStatusNS);
                qm.AddParameter("par26", enStatusSC);
                qm.AddParameter("par27", enStatusST);
                qm.AddParameter("par28", enStatusRL);
                qm.AddParameter("par29", enStatusFI);
                qm.AddParameter("par30", enStatusCL);
                qm.AddParameter("par31", morCriteria.ItemsProps);

                // This local shadows the static field of the same name, so the prepared SQL lives
                // only here.
                var query = qm.GetPreparedSQL();

                // The prepared SQL is not read as the grid data itself. Its result gives the name
                // of a table, and that table is then read with a plain SELECT *.
                var tableName = CreateMorSelectorTable(query);

                rs = QueryManager.CreateSAPRecordset(string.Empty);
                rs.DoQuery($@"SELECT * FROM ""{tableName}""");

                loadProgressString = Translation.GetTranslatedMessage("DORBEFEN_CloseManufacturingOrderLoadMessage");
                pbm.SetValue(2);
                // An empty result skips the load message and sets the flag for the warning shown
                // in finally. The XML and grid steps below still run.
                if (rs.RecordCount > 0)
                {
                    pbm.SetText(loadProgressString);
                }
                else
                {
                    addProgresBar = true;
                }

                #region make it work
                // Removes the SDK namespace from the root element, so the converter and stylesheet
                // below see elements in no namespace.
                string res1 = rs.origRec.GetFixedXML(RecordsetXMLModeEnum.rxmData).Replace("<Recordset xmlns=\"http://www.sap.com/SBO/SDK/DI\">", "<Recordset>");
                string res2 = string.Empty;

                // Rewrites time values inside the recordset XML text. GetConverterString returns
                // the rewritten XML, which the transform below reads.
                TimeValueConverter tvc = new TimeValueConverter(res1);
                tvc.ConvertTimeValues();

                using (var strRdr = new StringReader(tvc.GetConverterString()))
                using (var inXmlRdr = XmlReader.Create(strRdr))
                using (var strWriter = new StringWriter())
                using (var outXmlWriter = XmlWriter.Create(strWriter))
                {
                    // The stylesheet is loaded from xslFilePath each time the form opens. Its
                    // output is the XML the grid loads.
                    XslCompiledTransform toConvert = new XslCompiledTransform();
                    toConvert.Load(xslFilePath);
                    toConvert.Transform(inXmlRdr, outXmlWriter);

                    res2 = strWriter.ToString();
                }

                // Removes values dated before 1899 from the three listed date columns. res2 is
                // passed by ref and is replaced with the cleaned XML.
                XmlHelper.RemoveDatesBelow1899(ref res2, new System.Collections.Generic.List<string>() { "U_PlannedEndDate", "U_PlannedStartDate", "U_RequiredDate" });
                // dxs_DataOnly loads only data, so the DataTable must already have the columns,
                // which come from the form definition and the UDF initializer above.
                gridItem.DataTable.LoadSerializedXML(BoDataTableXmlSelect.dxs_DataOnly, res2);
                #endregion

                // SetGridState runs first. It fixes editability, check-box types, links and the
                // "U_"-stripped captions, and SetGridColumnTranslation later overwrites captions
                // only for mapped columns.
                SetGridState(gridItem);
                SetCellState(gridItem);

                pbm.SetText("");
                SetCellVisible(gridItem);
                SetGridColumnTranslation(gridItem);
                InitializePriceColumnByPermission(gridItem);
                // Runs on its own thread after a 10 ms sleep, so the finally block normally shows
                // and unfreezes the form before the resize. This is timing, not a guarantee. Any
                // exception in the thread is swallowed, so a failed resize leaves the form at its
                // current size.
                new Thread(() =>
                {
                    try
                    {
                        Thread.Sleep(10);
                        mainForm.Freeze(true);
                        try
                        {
                            // Each dimension only grows back to the original XML size. For
                            // example, a height of 800 against an original 900 becomes 900, while
                            // 1000 stays 1000.
                            int newHeigth = mainForm.Height < originalXmlHeight ? originalXmlHeight : mainForm.Height;
                            int newWidth = mainForm.Width < originalXmlWidth ? originalXmlWidth : mainForm.Width;
                            mainForm.Resize(newWidth, newHeigth);
                        }
                        finally
                        {
                            mainForm.Freeze(false);
                        }
                    }
                    catch
                    {
                    }
                }).Start();
            }
            finally
            {
                (rs as CTRecordset)?.CleanMemory();

                // Stop and Dispose run even when loading threw. pbm stays null only if the failure
                // came before its creation.
                if (pbm != null)
                {
                    pbm.Stop();
                    pbm.Dispose();
                }

                // Shown even after a failure, so the user sees the form with whatever data was
                // loaded.
                mainForm.Visible = true;
                mainForm.Freeze(false);
                if (addProgresBar)
                {
                    ConnectionHolder.Application.StatusBar.SetText(
                        Translation.GetTranslatedMessage("DORBEFEN_NoDataToLoadMessage"),
                        BoMessageTime.bmt_Short, BoStatusBarMessageType.smt_Warning);
                }
            }
        }

        // Hides U_Price only when the user's authorization for "DocBEFEN"-style key
        // "DORBEFEN_MorOthersPrice" is Denied; any other value leaves the column as it is. The
        // column and collection COM objects are released in finally even if hiding fails.
        private void InitializePriceColumnByPermission(Grid morDataGrid)
        {
            AuthorizationType canseePrice = AuthorizationUtils.GetAuthorizationType(string.Empty, ConnectionHolder.GetCompany().UserSignature, "DORBEFEN_MorOthersPrice");
            if(canseePrice == AuthorizationType.Denied)
            {
                var columns = morDataGrid.Columns;
                var priceCol = columns.Item("U_Price");

                try
                {
                    priceCol.Visible = false;
                }
                finally
                {
                    Memory.ReleaseComObject(priceCol, columns);
                }
            }
        }

        // Runs the prepared SQL and reads the TableName field of the current (first) row. The
        // using block disposes the recordset before the name is returned.
        private string CreateMorSelectorTable(string query)
        {
            var tableName = string.Empty;

            using (CTRecordset rs = (QueryManager.CreateSAPRecordset(string.Empty)))
            {
                rs.DoQuery(query);

                tableName = rs.Fields.Item("TableName").Value;

            }

            return tableName;
        }

        // Skips UDFs flagged as time fields and prefixes each remaining name with a comma and the
        // t1 alias. For example, UDFs U_A (time) and U_B give ,t1."U_B". It returns string.Empty
        // when nothing is left.
        private string GetUdfCollection(IManufacturingOrder mor)
        {
            StringBuilder sb = new StringBuilder();

            var names = mor.UDFItems.getUDFNames();

            foreach (var name in names)
            {
                var item = mor.UDFItems.Item(name);
                if (item.IsTime) continue;
                sb.AppendFormat(",t1.\"{0}\"", name);
            }

            if (sb.Length > 0)
                return sb.ToString();

            return string.Empty;
        }

        // Appends a comma and then the value's text, the same leading-comma form that
        // GetUdfCollection builds. The value is dynamic, so ToString is bound at run time.
        private void BuildUdfList(StringBuilder sb, dynamic value)
        {
            string tmp_value = value.ToString();
            sb.Append(',');
            sb.Append(tmp_value);
        }

        // Walks the recordset from its current row to EoF, calling Bar for each row. It does not
        // move to the first row itself, so the caller sets the starting position.
        private void Foo(DataTable morDataTable, Recordset rs)
        {
            while (!rs.EoF)
            {

                Bar(morDataTable, rs);
                rs.MoveNext();
            }
        }

        // Rows.Add appends one row at the end, so Count - 1 is the new row's index. For example,
        // an empty table gives Count 1 and index 0. Every named column must exist both in the
        // DataTable and in the recordset fields.
        private void Bar(DataTable morDataTable, Recordset rs)
        {
            morDataTable.Rows.Add();

            int currentNodeIndex = morDataTable.Rows.Count;
            morDataTable.SetValue("StatusName", (currentNodeIndex - 1), rs.Fields.Item("StatusName").Value);
            morDataTable.SetValue("DocEntry", (currentNodeIndex - 1), rs.Fields.Item("DocEntry").Value);
            morDataTable.SetValue("DocNum", (currentNodeIndex - 1), rs.Fields.Item("DocNum").Value);
            morDataTable.SetValue("U_Type", (currentNodeIndex - 1), rs.Fields.Item("U_Type").Value);
            morDataTable.SetValue("U_ItemCode", (currentNodeIndex - 1), rs.Fields.Item("U_ItemCode").Value);
            morDataTable.SetValue("U_Description", (currentNodeIndex - 1), rs.Fields.Item("U_Description").Value);
            morDataTable.SetValue("U_Status", (currentNodeIndex - 1), rs.Fields.Item("U_Status").Value);
            morDataTable.SetValue("U_Revision", (currentNodeIndex - 1), rs.Fields.Item("U_Revision").Value);
            morDataTable.SetValue("U_Quantity", (currentNodeIndex - 1), rs.Fields.Item("U_Quantity").Value);
            morDataTable.SetValue("U_ActualQty", (currentNodeIndex - 1), rs.Fields.Item("U_ActualQty").Value);
            morDataTable.SetValue("U_InventoryUoM", (currentNodeIndex - 1), rs.Fields.Item("U_InventoryUoM").Value);
            morDataTable.SetValue("U_RequiredDate", (currentNodeIndex - 1), rs.Fields.Item("U_RequiredDate").Value);
            morDataTable.SetValue("U_ActualQty", (currentNodeIndex - 1), rs.Fields.Item("U_ActualQty").Value);
            morDataTable.SetValue("U_InventoryUoM", (currentNodeIndex - 1), rs.Fields.Item("U_InventoryUoM").Value);
            morDataTable.SetValue("U_RequiredDate", (currentNodeIndex - 1), rs.Fields.Item("U_RequiredDate").Value);
            morDataTable.SetValue("U_PlannedStartDate", (currentNodeIndex - 1), rs.Fields.Item("U_PlannedStartDate").Value);
            morDataTable.SetValue("U_PlannedEndDate", (currentNodeIndex - 1), rs.Fields.Item("U_PlannedEndDate").Value);
            morDataTable.SetValue("U_Priority", (currentNodeIndex - 1), rs.Fields.Item("U_Priority").Value);
            morDataTable.SetValue("U_SchedulingMtd", (currentNodeIndex - 1), rs.Fields.Item("U_SchedulingMtd").Value);
            morDataTable.SetValue("U_Warehouse", (currentNodeIndex - 1), rs.Fields.Item("U_Warehouse").Value);
            morDataTable.SetValue("U_Factor", (currentNodeIndex - 1), rs.Fields.Item("U_Factor").Value);
            morDataTable.SetValue("U_Series", (currentNodeIndex - 1), rs.Fields.Item("U_Series").Value);
            morDataTable.SetValue("U_BOMCode", (currentNodeIndex - 1), rs.Fields.Item("U_BOMCode").Value);
            morDataTable.SetValue("U_RtgCode", (currentNodeIndex - 1), rs.Fields.Item("U_RtgCode").Value);
            morDataTable.SetValue("U_OcrCode", (currentNodeIndex - 1), rs.Fields.Item("U_OcrCode").Value);
            morDataTable.SetValue("U_OcrCode2", (currentNodeIndex - 1), rs.Fields.Item("U_OcrCode2").Value);
            morDataTable.SetValue("U_OcrCode3", (currentNodeIndex - 1), rs.Fields.Item("U_OcrCode3").Value);
            morDataTable.SetValue("U_OcrCode4", (currentNodeIndex - 1), rs.Fields.Item("U_OcrCode4").Value);
            morDataTable.SetValue("U_OcrCode5", (currentNodeIndex - 1), rs.Fields.Item("U_OcrCode5").Value);
            morDataTable.SetValue("U_Project", (currentNodeIndex - 1), rs.Fields.Item("U_Project").Value);
            morDataTable.SetValue("U_Remarks", (currentNodeIndex - 1), rs.Fields.Item("U_Remarks").Value);
            morDataTable.SetValue("U_Price", (currentNodeIndex - 1), rs.Fields.Item("U_Price").Value);
            morDataTable.SetValue("U_AbsManTime", (currentNodeIndex - 1), rs.Fields.Item("U_AbsManTime").Value);
            morDataTable.SetValue("U_PlannedStartTime", (currentNodeIndex - 1), rs.Fields.Item("U_PlannedStartTime").Value);
            morDataTable.SetValue("U_PlannedEndTime", (currentNodeIndex - 1), rs.Fields.Item("U_PlannedEndTime").Value);
        }

        // Compares each grid column against every name in nonVisibleFieldsList and hides the
        // column on an exact match.
        private void SetCellVisible(Grid morDataGrid)
        {
            foreach (GridColumn gridColumn in morDataGrid.Columns)
            {
                foreach (var notNeededColumn in nonVisibleFieldsList)
                {
                    if (gridColumn.UniqueID.Equals(notNeededColumn))
                    {
                        gridColumn.Visible = false;
                    }
                }
            }
        }
  
        // Translates only columns that have a mapping. A translated text starting with
        // "Translation" is not applied, so that column keeps the caption FixColumnNames gave it.
        private void SetGridColumnTranslation(Grid whsGrid)
        {
            foreach (GridColumn whsGridColumn in whsGrid.Columns)
            {
                var uniqueId = whsGridColumn.UniqueID;


                if (TryGetValue(uniqueId))
                {
                    var message = Translation.GetTranslatedColumnName(columnNameToTranslationMessageMapping[uniqueId]);
                    if (!message.StartsWith("Translation"))
                    {
                        whsGridColumn.TitleObject.Caption =
                            message;
                    }
                }
            }
        }

        // Only tests whether the key exists. The caller then reads the value with the indexer.
        private bool TryGetValue(string id)
        {
            return columnNameToTranslationMessageMapping.ContainsKey(id);
        }

        // DataCells indexes rows from 0, while CommonSetting.SetCellEditable gets i + 1 for the
        // same row. Column positions 1, 2 and 6 are fixed numbers, so reordering grid columns
        // changes which cells are locked.
        private void SetCellState(Grid morDataGrid)
        {
            DataTable morDataTable = morDataGrid.DataTable;
            var closeColumnRows = GetColumn(morDataTable, "Close");
            var finishColumnRows = GetColumn(morDataTable, "Finish");
            var docEntryColumnRows = GetColumn(morDataTable, "DocEntry");
            Recordset rs = (Recordset)ConnectionHolder.Company.GetBusinessObject(BoObjectTypes.BoRecordset);

            var gridCommonSetting = morDataGrid.CommonSetting;

            var rowCount = closeColumnRows.Count;

            for (var i = 0; i < rowCount; i++)
            {
                var docEntryValue = GetManufacturingOrderDocEntry(docEntryColumnRows, i);

                // This runs one database query per grid row, so load time grows with the number of
                // orders. The status is read again from @DORBEFEN_OMOR rather than taken from the
                // loaded data.
                var status = GetManufacturingOrderStatus(docEntryValue);

                // The status match is exact and case-sensitive. For "CL", both boxes are set to
                // "Y" and positions 1, 2 and 6 are locked. For "FI", only Finish is set and
                // position 2 is locked. Every other status locks positions 1 and 6 and leaves the
                // boxes as loaded.
                if (status.Equals("CL"))
                {
                    SetCellCheckStatus(closeColumnRows.Item(i), "Y");
                    SetCellCheckStatus(finishColumnRows.Item(i), "Y");

                    SetCellEditable((i + 1), 1, false, gridCommonSetting);
                    SetCellEditable((i + 1), 2, false, gridCommonSetting);
                    SetCellEditable((i + 1), 6, false, gridCommonSetting);
                }
                else if (status.Equals("FI"))
                {
                    SetCellCheckStatus(finishColumnRows.Item(i), "Y");
                    SetCellEditable((i + 1), 2, false, gridCommonSetting);
                }
                else
                {
                    SetCellEditable((i + 1), 1, false, gridCommonSetting);
                    SetCellEditable((i + 1), 6, false, gridCommonSetting);
                }
            }

            Memory.ReleaseComObject(rs);
        }

        // Reads U_Status from @DORBEFEN_OMOR for one DocEntry and returns the first row's value as
        // text. CleanMemory runs in finally whether or not the read succeeds.
        private string GetManufacturingOrderStatus(string docEntryValue)
        {
            CTRecordset recordSet = null;
            try
            {
                QueryManager queryManager = new QueryManager() { SimpleTableName = "@DORBEFEN_OMOR" };
                queryManager.SetSimpleResultFields(new string[] { "U_Status" });
                queryManager.SetSimpleWhereFields(new string[] { "DocEntry" });
                recordSet = queryManager.ExecuteSimpleParameters(string.Empty, docEntryValue);
                var fieldValue = recordSet.Fields.Item("U_Status").Value;

                return fieldValue.ToString();
            }
            finally
            {
                recordSet?.CleanMemory();
            }
        }

        // Returns the cell collection of the named DataTable column. The column must exist in the
        // DataTable.
        private static DataCells GetColumn(DataTable dt, string columnUid)
        {
            return dt.Columns.Item(columnUid).Cells;
        }

        // Converts the cell value to a string so it can be passed as the query parameter in
        // GetManufacturingOrderStatus.
        private static string GetManufacturingOrderDocEntry(DataCells docEntryColumnRows, int i)
        {
            var docEntry = docEntryColumnRows.Item(i).Value;
            return docEntry.ToString();
        }

        private void SetCellEditable(int rowNum, int columnNum, bool isEditable, CommonSetting commonSettings)
        {
            commonSettings.SetCellEditable(rowNum, columnNum, isEditable);
        }

        // With Close and Finish typed as check boxes, "Y" shows as checked.
        private void SetCellCheckStatus(DataCell dataCell, string status)
        {
            dataCell.Value = status;
        }

        // Close, Finish and U_CloseDate stay editable and keep their own sort setting. Every other
        // column becomes read-only and sortable.
        private static void SetGridState(Grid morDataGrid)
        {
            var exceptColumns = new List<string>() { "Close", "Finish", "U_CloseDate" };
            SetAllColumnsEditable(morDataGrid, false, exceptColumns);
            SetAllColumnsSortable(morDataGrid.Columns, true, exceptColumns);

            SetColumnType(morDataGrid.Columns.Item("Close"), BoGridColumnType.gct_CheckBox);
            SetColumnType(morDataGrid.Columns.Item("Finish"), BoGridColumnType.gct_CheckBox);

            // Hides the RowsHeader column.
            SetColumnVisible(morDataGrid.Columns.Item("RowsHeader"), false);

            // Set grid links to correct objects
            SetColumnLinkedButton(morDataGrid.Columns.Item("U_ItemCode"), "4");
            // Each linked column must be an EditTextColumn for the cast in SetColumnLinkedButton.
            // SetColumnType above changes only Close and Finish.
            SetColumnLinkedButton(morDataGrid.Columns.Item("DocNum"), "4");
            SetColumnLinkedButton(morDataGrid.Columns.Item("U_RtgCode"), "4");
            SetColumnLinkedButton(morDataGrid.Columns.Item("U_Warehouse"), "64");
            SetColumnLinkedButton(morDataGrid.Columns.Item("U_Revision"), "4");

            // Strips the "U_" prefix from captions, so "U_ItemCode" becomes "ItemCode". Mapped
            // columns are later given their translated captions.
            FixColumnNames(morDataGrid, "U_");

        }

        // Walks the columns by index and changes only captions that start with the given prefix.
        // Other captions are left as they are.
        private static void FixColumnNames(Grid morDataGrid, string sequenceToRemove)
        {
            var numberOfColumns = morDataGrid.Columns.Count;
            var gridDt = morDataGrid.DataTable;

            var newCaption = string.Empty;
            for (int i = 0; i < numberOfColumns; ++i)
            {
                var actualColumn = morDataGrid.Columns.Item(i);
                var captionMessage = actualColumn.TitleObject.Caption;

                if (captionMessage.StartsWith(sequenceToRemove))
                {
                    // Rebuilds the caption from the characters after the prefix. A caption equal
                    // to the prefix alone gives an empty sequence, and Aggregate without a seed
                    // then throws InvalidOperationException.
                    newCaption = captionMessage.Skip(sequenceToRemove.Length).Select(x => x.ToString())
                        .Aggregate((x, y) => x + y);
                    actualColumn.TitleObject.Caption = newCaption;
                }
            }
        }

        // Throws InvalidCastException if the column is not an EditTextColumn. The object type
        // string is set exactly as given.
        private static void SetColumnLinkedButton(GridColumn gridColumn, string objectType)
        {
            ((EditTextColumn)gridColumn).LinkedObjectType = objectType;
        }

        // Sets sortability on every column except those in exceptColumns, which keep whatever
        // setting they already had.
        private static void SetAllColumnsSortable(GridColumns gridColumns, bool isSortable,
            List<string> exceptColumns)
        {
            foreach (GridColumn gridColumn in gridColumns)
            {
                var uniqueId = gridColumn.UniqueID;
                if (!exceptColumns.Contains(uniqueId))
                {
                    gridColumn.TitleObject.Sortable = isSortable;
                }
            }
        }

        private static void SetColumnVisible(GridColumn rowsHeaderColumn, bool isVisible)
        {
            rowsHeaderColumn.Visible = isVisible;
        }

        private static void SetColumnType(GridColumn column, BoGridColumnType gridColumnType)
        {
            column.Type = gridColumnType;
        }

        // Same exception rule as SetAllColumnsSortable, applied to editability through
        // SetColumnEditable.
        private static void SetAllColumnsEditable(Grid morDataGrid, bool isEditable, List<string> exceptColumns)
        {
            foreach (GridColumn gridColumn in morDataGrid.Columns)
            {
                var uniqueId = gridColumn.UniqueID;
                if (!exceptColumns.Contains(uniqueId))
                {
                    SetColumnEditable(gridColumn, isEditable);
                }
            }
        }

        /// <summary>
        /// This method sets the column as editable or non-editable.
        /// </summary>
        /// <param name="column">UiApplication GridColumn</param>
        /// <param name="isEditable">bool value</param>
        private static void SetColumnEditable(GridColumn column, bool isEditable)
        {
            column.Editable = isEditable;
        }
    }
}
